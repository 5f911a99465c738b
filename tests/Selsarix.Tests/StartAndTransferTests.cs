using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// Bringing an exported profile's holdings back in, on a fresh data folder per test (Mono
    /// takes the local application data from XDG_DATA_HOME). Only what runs without WPF is here:
    /// ProfileExporter holds a WPF SaveFileDialog, the backup, restore and roll-from are methods of
    /// WPF controls, and every workpaper save goes through ProfileDataHelper.SaveProfileData, which
    /// names MessageBox; so the import helper is tried on the paths that save nothing.
    /// </summary>
    [Collection("DataFolder")]
    public class StartAndTransferTests : DataFolderTest
    {

        [Fact]
        public void ImportInterest_DropsRecordsBeforeTheirAccount_AndReportsBadXml()
        {
            // An income record that comes before any Interest_Details has no account to join.
            ProfileImportHelper.ImportInterest("<Interest><Interest_Income><Item /></Interest_Income></Interest>", "P1", true);
            Assert.Equal(0, ProfileDataItemListHelper.GetProfileDataList("P1", "Interest Income").Rows.Count);

            TXDataException ex = Assert.Throws<TXDataException>(() => ProfileImportHelper.ImportInterest("<Interest>", "P1", true));
            Assert.Equal("ProfileImport interest error", ex.Cause);
        }
    }
}
