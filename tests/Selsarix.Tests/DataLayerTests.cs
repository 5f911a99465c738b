/*
 * Checks the database layer by writing rows through one path and reading them back through
 * another: items go in as raw ProfileData rows, transactions through TransactionList.Save, and the
 * helper classes then find, list and delete them. Each test starts on empty tables, so IDs such as
 * I1 and P1 are reused from test to test without clashing. Several tests check that a delete
 * reaches only the rows it keys on, whether that key is the workpaper name, the item ID or the
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// The SQL database layer on a fresh database per test. The data folder follows the user's
    /// local application data, which Mono takes from XDG_DATA_HOME, so each test points that at
    /// a new temporary folder.
    /// </summary>
    [Collection("DataFolder")]
    public class DataLayerTests : DataFolderTest
    {

        /// <summary>
        /// Writes one complete ProfileData row. parentID defaults to empty, which the
        /// parent-filtered list treats differently from H1 or H2. Type becomes, for example,
        /// "Interest Details for Smith", and XMLData is the text that ProfileDataItem later reads
        /// back.
        /// </summary>
        private static void InsertItem(string id, string profileID, string workpaper, string display, string parentID = "")
        {
            Dictionary<string, object> colFields = new Dictionary<string, object>();
            colFields.Add("ID", id);
            colFields.Add("ProfileID", profileID);
            colFields.Add("ParentItemID", parentID);
            colFields.Add("RelatedItemID", "");
            colFields.Add("Workpaper", workpaper);
            colFields.Add("DisplayName", display);
            colFields.Add("Type", workpaper + " for Smith");
            colFields.Add("XMLData", "<Workpaper />");
            // Insert reports failure as false instead of throwing, so without this assert a failed
            // setup would go unnoticed.
            Assert.True(new SQLCEDatabase("TaxstarData").Insert("ProfileData", colFields));
        }

        [Fact]
        public void Insert_ReportsFalse_WhenTheDatabaseRejectsTheRow()
        {
            // The row stored here holds ID I1, which the next insert reuses with another profile
            // and with most columns left out.
            InsertItem("I1", "P1", "Interest Details", "Bank");
            Dictionary<string, object> colFields = new Dictionary<string, object> { { "ID", "I1" }, { "ProfileID", "P2" } };

            // Both inserts are expected to return false rather than throw: first for the rejected
            // row, then for a table name the database does not have.
            Assert.False(new SQLCEDatabase().Insert("ProfileData", colFields));
            Assert.False(new SQLCEDatabase().Insert("NoSuchTable", colFields));
        }

        [Fact]
        public void ProfileDataItems_AreFoundListedAndDeleted()
        {
            // Inserted in non-alphabetical order, so the expected Alpha-then-Zeta listing shows
            // that the list is ordered by DisplayName. I3 shares a display name with I1 but
            // belongs to another workpaper.
            InsertItem("I2", "P1", "Interest Details", "Zeta Bank");
            InsertItem("I1", "P1", "Interest Details", "Alpha Bank");
            InsertItem("I3", "P1", "Share Details", "Alpha Bank");

            Assert.True(ProfileDataHelper.ExistsProfileDataItem("P1", "Interest Details", "Alpha Bank"));
            DataTable dtList = ProfileDataItemListHelper.GetProfileDataList("P1", "Interest Details");
            Assert.Equal(new[] { "Alpha Bank", "Zeta Bank" }, new[] { dtList.Rows[0]["DisplayName"], dtList.Rows[1]["DisplayName"] });
            // The constructor looks the item up by profile, workpaper and display name. It must
            // find I1 and not I3, which has the same name under Share Details.
            ProfileDataItem item = new ProfileDataItem("P1", "Interest Details", "Alpha Bank");
            Assert.Equal("I1", item.ID);
            Assert.Equal("<Workpaper />", item.XMLData);

            Assert.True(ProfileDataHelper.DeleteItems("P1", "Interest Details", "Alpha Bank"));

            Assert.False(ProfileDataHelper.ExistsProfileDataItem("P1", "Interest Details", "Alpha Bank"));
            // The same display name under another workpaper survives the delete.
            Assert.True(ProfileDataHelper.ExistsProfileDataItem("P1", "Share Details", "Alpha Bank"));
        }

        [Fact]
        public void DeleteItems_KeepsTheTransactionsOfTheSameNameInAnotherWorkpaper()
        {
            InsertItem("A1", "P1", "Share Details", "Alpha Bank");
            InsertItem("B1", "P1", "Interest Details", "Alpha Bank");
            // Each item gets one transaction. GetData runs before a row is added so that rmList
            // has its columns.
            foreach (string id in new[] { "A1", "B1" })
            {
                TransactionList tList = new TransactionList(id);
                tList.ProfileID = "P1";
                tList.GetData();
                tList.rmList.Rows.Add(tList.rmList.NewRow());
                Assert.True(tList.Save());
            }

            Assert.True(ProfileDataHelper.DeleteItems("P1", "Interest Details", "Alpha Bank"));

            // Only B1's transaction goes, so transactions are removed by the deleted item's ID and
            // not by its display name.
            Assert.Single(TransactionDataHelper.GetTransactionList("A1").Rows);
            Assert.Empty(TransactionDataHelper.GetTransactionList("B1").Rows);
        }

        [Fact]
        public void ProfileDataList_OfAParent_HoldsOnlyItsChildren()
        {
            InsertItem("C1", "P1", "Insurance", "Home cover", "H1");
            InsertItem("C2", "P1", "Insurance", "Flat cover", "H2");

            // The three-argument overload takes the parent item ID in the middle. Of the two
            // children, only C1 sits under H1.
            DataTable dtList = ProfileDataItemListHelper.GetProfileDataList("P1", "H1", "Insurance");

            Assert.Single(dtList.Rows);
            Assert.Equal("C1", dtList.Rows[0]["ID"]);
        }

        [Fact]
        public void ExistsProfileDataItem_WithAnEmptyKey_Throws()
        {
            // An empty key makes the lookup throw TXDataException instead of returning false.
            Assert.Throws<TXDataException>(new Action(() => ProfileDataHelper.ExistsProfileDataItem("P1", "")));
        }

        [Fact]
        public void Transaction_IsSavedAndListedWithItsTypes()
        {
            TransactionList tList = new TransactionList("I1");
            tList.ProfileID = "P1";
            tList.GetData();
            DataRow row = tList.rmList.NewRow();
            // Date is stored here as text, and Text1 holds characters that the store encodes.
            row.SetField("Date", "20240305");
            row.SetField("Text1", "Fees & \"charges\"");
            row.SetField("Value1", 12.5m);
            row.SetField("Int1", 3);
            tList.rmList.Rows.Add(row);

            Assert.True(tList.Save());

            // The list is reloaded without setting ProfileID, yet the row reads back P1: Save
            // wrote the list's ProfileID into the row.
            TransactionList tLoaded = new TransactionList("I1");
            tLoaded.GetData();
            DataRow stored = tLoaded.rmList.Rows[0];
            Assert.Equal("P1", stored.Field<string>("ProfileID"));
            Assert.Equal("20240305", stored.Field<string>("Date"));
            // Text1 comes back encoded, so it only matches after DecodeString.
            Assert.Equal("Fees & \"charges\"", stored.Field<string>("Text1").DecodeString());
            Assert.Equal(12.5m, stored.Field<decimal>("Value1"));
            Assert.Equal(3, stored.Field<int>("Int1"));
        }

        [Fact]
        public void Transaction_MarkedDel_IsDeletedOnSave()
        {
            TransactionList tList = new TransactionList("I1");
            tList.GetData();
            tList.rmList.Rows.Add(tList.rmList.NewRow());
            tList.rmList.Rows.Add(tList.rmList.NewRow());
            Assert.True(tList.Save());

            // The other loaded row is saved as it was loaded.
            DataTable dtStored = TransactionDataHelper.GetTransactionList("I1");
            // The whole table goes back to the helper with one row ticked Del, and the count drops
            // from 2 to 1.
            dtStored.Rows[0].SetField("Del", true);
            Assert.True(TransactionDataHelper.SaveProfileDataTransaction(dtStored));

            Assert.Equal(1, TransactionDataHelper.GetTransactionList("I1").Rows.Count);
        }

        [Fact]
        public void BudgetTransaction_IsSavedAndListed()
        {
            // The second argument makes this a budget list. Its row lands where BudgetDataHelper
            // reads, and the transaction list for B1 stays empty.
            TransactionList tList = new TransactionList("B1", true);
            tList.GetData();
            DataRow row = tList.rmList.NewRow();
            row.SetField("Date", new DateTime(2024, 3, 5));
            row.SetField("Text1", "Rent");
            row.SetField("Value1", 250m);
            tList.rmList.Rows.Add(row);

            Assert.True(tList.Save());

            DataTable dtStored = BudgetDataHelper.GetBudgetTransactionList("B1");
            Assert.Single(dtStored.Rows);
            Assert.Equal(new DateTime(2024, 3, 5), dtStored.Rows[0].Field<DateTime>("Date"));
            Assert.Equal(250m, dtStored.Rows[0].Field<decimal>("Value1"));
            Assert.Equal(0, TransactionDataHelper.GetTransactionList("B1").Rows.Count);
        }

        [Fact]
        public void DeleteProfile_RemovesItsDataNotesFilesAndTransactions()
        {
            DataTable dtProfile = ProfileHelper.GetEmptyProfileTable();
            // Values are given by column position, in the order that GetEmptyProfileTable defines.
            dtProfile.Rows.Add("P1", "Smith", "", 1, 7, 30, 6, "2024", "", "", "", "");
            Assert.True(ProfileHelper.SaveProfile(dtProfile, "P1"));
            InsertItem("I1", "P1", "Interest Details", "Bank");
            TransactionList tList = new TransactionList("I1");
            tList.ProfileID = "P1";
            tList.GetData();
            tList.rmList.Rows.Add(tList.rmList.NewRow());
            tList.Save();
            Notes notes = new Notes("P1");
            notes.NotesList.Rows.Add(notes.NotesList.NewRow());
            notes.Save();
            DataTable dtFiles = FilesDataHelper.GetEmptyFilesTable();
            dtFiles.Rows.Add("F1", "P1", "", "/tmp/a.pdf", "Receipt", false);
            FilesDataHelper.SaveFilesData(dtFiles, "P1");
            FilesList files = new FilesList();
            files.OwnerID = "P1";
            files.GetList();
            // The file is confirmed as listed before the delete, so the zero count afterwards
            // means something.
            Assert.Single(files.rmList.Rows);

            Assert.True(ProfileHelper.DeleteProfile("P1"));

            Assert.False(ProfileHelper.ExistsProfile("P1"));
            Assert.False(ProfileDataHelper.ExistsProfileDataItem("P1", "Interest Details"));
            Assert.Equal(0, TransactionDataHelper.GetTransactionList("I1").Rows.Count);
            Assert.Equal(0, new Notes("P1").NotesList.Rows.Count);
            // Calling GetList again on the same FilesList reloads rmList from the database.
            files.GetList();
            Assert.Equal(0, files.rmList.Rows.Count);
        }

        [Fact]
        public void Codes_OfANewDatabase_ListTheStatesAndAddressTypes()
        {
            DataTable dtStates = CodesHelper.GetCodesList("StatesAU");
            DataTable dtAddress = CodesHelper.GetCodes("Address");

            // A new database already holds the codes, and the states come back in alphabetical
            // order with Code as their only column.
            Assert.Equal(new[] { "ACT", "NSW", "NT", "QLD", "SA", "TAS", "VIC", "WA" }, dtStates.AsEnumerable().Select(r => r.Field<string>("Code")));
            Assert.Single(dtStates.Columns);
            Assert.Contains(dtAddress.AsEnumerable(), r => r.Field<string>("Code") == "Street");
            Assert.Contains(dtAddress.AsEnumerable(), r => r.Field<string>("Code") == "Postal");
            // The codes live in their own TaxstarCodes data file, which the lookups above have
            // caused to exist.
            Assert.True(File.Exists(DataHelper.GetDataFileLocation("TaxstarCodes")));
        }

        [Fact]
        public void ReportSettingsList_ListsSavedSettingsAfterRefresh()
        {
            ProfileReportSettingsList list = new ProfileReportSettingsList();
            list.GetList();
            // A new database starts with no saved settings.
            Assert.Equal(0, list.rmList.Rows.Count);

            Assert.True(ProfileReportSettingsHelper.SaveReportSettings("R1", "Full report", "<Settings />", null));
            // The list only shows the saved row after RefreshList, not from the earlier GetList.
            list.RefreshList();

            Assert.Equal("Full report", list.rmList.Rows[0]["SettingsName"]);
        }
    }
}
