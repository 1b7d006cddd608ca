/*
 * Checks two parts of BuildReport's text: the traffic total summed over download passes, and the
 * source line set by InitializeNew.
 */
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterPDK.Interfaces;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    public class UpdateReportBuilderTests
    {
        [Fact]
        public void BuildReport_TotalsEveryDownloadPass()
        {
            var builder = new UpdateReportBuilder();
            builder.InitializeNew(UpdateSource.CreateVendorUpdateSource());

            builder.PublishProgress(90, 800, 100);
            builder.PublishProgress(10, 100, 100);
            // Percent falls from 90 to 10, starting a second pass. The expected 2000 is 800 from
            // the first pass plus the 1200 that ends the second; the intermediate 100 is not
            // added.
            builder.PublishProgress(100, 1200, 100);

            Assert.Contains("; Estimated traffic size=2000", builder.BuildReport());
        }

        [Fact]
        public void InitializeNew_NamesTheSource()
        {
            var builder = new UpdateReportBuilder();

            builder.InitializeNew(UpdateSource.CreateVendorUpdateSource());
            // The vendor source is reported under its own fixed label.
            Assert.Contains("\tDaldario Servers", builder.BuildReport());

            // A second InitializeNew replaces the source line instead of adding a second one.
            builder.InitializeNew(UpdateSource.CreateUserSpecifiedUpdateSource("file:///mirror"));
            string report = builder.BuildReport();
            Assert.Contains("\tfile:///mirror", report);
            Assert.DoesNotContain("Daldario Servers", report);
        }
    }
}
