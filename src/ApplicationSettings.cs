/*
 * Mutable record of one application's name, numeric id, component list and a flag, with a
 * culture-invariant text form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Enterprise.UpdaterFacade
{
	public sealed class ApplicationSettings
	{
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public string[] Components { get; set; } = new string[0];

		public int ApplicationId { get; set; }

		public bool UseIndex1901 { get; set; }

		public string ApplicationName { get; set; } = string.Empty;

		public override string ToString()
		{
			// Example: name "A", id 5, components {"x","y"} gives "ApplicationName: A,
			// ApplicationId: 5, Components: x, y". An empty list leaves the text ending in
			// "Components: ".
			return string.Format(CultureInfo.InvariantCulture, "{0}: {1}, {2}: {3}, {4}: ", nameof(ApplicationName), ApplicationName, nameof(ApplicationId), ApplicationId, nameof(Components))
				+ string.Join(", ", Components);
		}
	}
}
