/*
 * Writes the update arguments and the update result with DataContractSerializer and reads them
 * back, checking that each asserted field keeps its value after the trip.
 */
using System.IO;
using System.Runtime.Serialization;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    public class DataContractTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            // Rewinds the stream so that ReadObject starts at the written data rather than at its
            // end.
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        [Fact]
        public void UpdateServiceArguments_RoundTrip()
        {
            // Retranslation mode and the proxy flag are true here. If serialization dropped them
            // they would read back as false, instead of matching a default.
            UpdateServiceArguments copy = RoundTrip(TestData.Arguments(isRetranslationMode: true));

            Assert.Equal(BasesInstructionSet.X64, copy.BasesInstructionSet);
            Assert.Equal("SERIAL-1", copy.LicensingKey);
            Assert.Equal("file:///source", copy.UpdateSource.UpdateSourceUri);
            Assert.Equal(new[] { "av", "ids" }, copy.BasesParameters.Components);
            Assert.True(copy.BasesParameters.IsRetranslationMode);
            Assert.True(copy.ConnectionSettings.UseProxy);
        }

        [Fact]
        public void UpdateResult_RoundTrip()
        {
            // A non-success code, a non-empty action list and a non-empty report make each field's
            // survival visible.
            UpdateResult copy = RoundTrip(new UpdateResult(UpdateResultCode.ConnectionFailure, new[] { "Reboot" }, "report"));

            Assert.Equal(UpdateResultCode.ConnectionFailure, copy.UpdateResultCode);
            Assert.Equal(new[] { "Reboot" }, copy.UpdaterRequestedActions);
            Assert.Equal("report", copy.UpdateReport);
        }
    }
}
