/*
 * Data-contract result of an update: a result code, the actions the updater requested, and the
 * report text.
 */
using System.Linq;
using System.Runtime.Serialization;
using Enterprise.Configuration.Subsets.Updates;
using System.Globalization;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    [DataContract]
    public class UpdateResult
    {
        public UpdateResult(UpdateResultCode updateResultCode, string[] updaterRequestedActions, string updateReport)
        {
            UpdateResultCode = updateResultCode;
            UpdaterRequestedActions = updaterRequestedActions;
            UpdateReport = updateReport;
        }

        private UpdateResult()
        {
        }

        [DataMember]
        public UpdateResultCode UpdateResultCode { get; set; }

        [DataMember]
        public string[] UpdaterRequestedActions { get; set; }

        [DataMember]
        public string UpdateReport { get; set; }

        /// <summary>
        /// Creates a result with no requested actions and an empty report. The pool adapter uses it
        /// for its interrupted default.
        /// </summary>
        public static UpdateResult Create(UpdateResultCode updateResultCode)
        {
            return new UpdateResult(updateResultCode, Enumerable.Empty<string>().ToArray(), string.Empty);
        }

        public override string ToString()
        {
            // Prints only the report's length, not its text. A 500-character report prints as
            // "UpdateReport: 500 characters".
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}, ", nameof(UpdateResultCode), UpdateResultCode)
                + string.Format(CultureInfo.InvariantCulture, "{0}: {1}, ", nameof(UpdaterRequestedActions), UpdaterRequestedActions)
                + string.Format(CultureInfo.InvariantCulture, "{0}: {1} characters", nameof(UpdateReport), UpdateReport.Length);
        }
    }
}
