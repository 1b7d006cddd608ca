/*
 * Checks placeholder expansion in UpdaterEnvironment. The environment is built with fixed folder
 * names and a fixed version, and its bases folder is set to "bases".
 */
using System;
using Enterprise.Common.Ksn;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    public class UpdaterEnvironmentTests
    {
        private readonly UpdaterEnvironment _environment =
            new UpdaterEnvironment("selfupdate", "queue.dat", "storage", new KsnPathProvider(), new KsnProductInfo(), "1.2.3", Guid.Empty);

        public UpdaterEnvironmentTests()
        {
            // The data, blacklist, DSKM and product placeholders all expand to this folder.
            _environment.SetBasesFolder("bases");
        }

        /// <summary>
        /// Only a leading placeholder is replaced, so in the last row the second one stays literal.
        /// "%UpdateTarget%" is expected to give "0".
        /// </summary>
        [Theory]
        [InlineData("%DataFolder%/av", "bases/av")]
        [InlineData("%BlstFolder%", "bases")]
        [InlineData("%DSKM%", "bases")]
        [InlineData("%ProductFolder%", "bases")]
        [InlineData("%SelfUpdateFolder%/x", "selfupdate/x")]
        [InlineData("%KLAVA_STORAGE_PATH%", "storage")]
        [InlineData("%UpdateTarget%", "0")]
        [InlineData("%ProductVersion%/%DataFolder%", "1.2.3/%DataFolder%")]
        public void ExpandEnvironmentVariable_ExpandsEachPlaceholder(string variableName, string expected)
        {
            Assert.True(_environment.ExpandEnvironmentVariable(variableName, out string result));
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// A placeholder that is not at the start, or an unknown name, returns false with an empty
        /// string rather than null.
        /// </summary>
        [Theory]
        [InlineData("x%UpdateTarget%")]
        [InlineData("%Unknown%")]
        public void ExpandEnvironmentVariable_FailsWithAnEmptyResult(string variableName)
        {
            Assert.False(_environment.ExpandEnvironmentVariable(variableName, out string result));
            Assert.Equal(string.Empty, result);
        }
    }
}
