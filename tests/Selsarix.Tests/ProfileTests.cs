/*
 * Each test saves profiles, items, budget lines, settings or preferences through the program's own
 * classes and reads them back through fresh objects, so what is checked is what reached the store
 * in the data folder the base class makes for each test. SaveNewProfile and InsertItem set up the
 * state. InsertItem writes straight to the ProfileData table, without going through any workpaper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// Profiles, their data, the settings and the licence, on a fresh data folder per test (Mono
    /// takes the local application data from XDG_DATA_HOME).
    /// </summary>
    [Collection("DataFolder")]
    public class ProfileTests : DataFolderTest
    {

        /// <summary>
        /// SetStartAndEnd is called after jurisdiction and year are set, and the tests below check
        /// the dates it derives from them; Assert.True fails the calling test at once if Save
        /// reports failure.
        /// </summary>
        private static Profile SaveNewProfile(string name, string jurisdiction, string year)
        {
            Profile p = new Profile();
            p.ProfileName = name;
            p.TaxJurisdiction = jurisdiction;
            p.ProfileYear = year;
            p.SetStartAndEnd();
            Assert.True(p.Save());
            return p;
        }

        private static void InsertItem(string id, string profileID, string parentID)
        {
            Dictionary<string, object> colFields = new Dictionary<string, object>();
            colFields.Add("ID", id);
            colFields.Add("ProfileID", profileID);
            colFields.Add("ParentItemID", parentID);
            colFields.Add("RelatedItemID", "");
            colFields.Add("Workpaper", "Property");
            // DisplayName equals id, so ordering by DisplayName puts "child" before "parent" in
            // the clone test.
            colFields.Add("DisplayName", id);
            // Type ends with the source profile's name; the clone test expects it rewritten with
            // the copy's name.
            colFields.Add("Type", "Property for Smith");
            colFields.Add("XMLData", "<Workpaper />");
            Assert.True(new SQLCEDatabase("TaxstarData").Insert("ProfileData", colFields));
        }

        [Fact]
        public void NewProfile_IsSavedAndListed_WithAJulyToJuneYear()
        {
            Profile saved = SaveNewProfile("Smith", "Australia", "2013");

            DataRow[] rows = new ProfileList().rmList.Select("ID='" + saved.ProfileID + "'");
            Assert.Single(rows);
            Assert.Equal("Smith", rows[0]["ProfileName"]);

            Profile loaded = new Profile(saved.ProfileID);
            Assert.Equal("Australia", loaded.TaxJurisdiction);
            // Australia with year 2013 gives a July-to-June year: it starts in July 2012 and ends
            // in June 2013.
            Assert.Equal(new DateTime(2012, 7, 1), loaded.StartDate);
            Assert.Equal(new DateTime(2013, 6, 30), loaded.EndDate);
        }

        [Fact]
        public void UsaProfile_FollowsTheCalendarYear()
        {
            Profile loaded = new Profile(SaveNewProfile("Jones", "USA", "2013").ProfileID);

            Assert.Equal("USA", loaded.TaxJurisdiction);
            Assert.Equal(new DateTime(2013, 1, 1), loaded.StartDate);
            Assert.Equal(new DateTime(2013, 12, 31), loaded.EndDate);
        }

        [Fact]
        public void SavingAgain_UpdatesTheSameRow()
        {
            Profile p = SaveNewProfile("Smith", "Australia", "2013");
            p.ProfileName = "Smith-Jones";
            p.Save();

            // The folder is fresh, so a count of one shows the second Save updated the first row
            // instead of adding another.
            Assert.Equal(1, new ProfileList().rmList.Rows.Count);
            Assert.Equal("Smith-Jones", new Profile(p.ProfileID).ProfileName);
        }

        [Fact]
        public void CloneProfileData_CopiesAndRelinksItems_AndKeepsThemWhenTheSourceIsDeleted()
        {
            Profile source = SaveNewProfile("Smith", "Australia", "2013");
            Profile clone = SaveNewProfile("Smith copy", "Australia", "2013");
            InsertItem("parent", source.ProfileID, "");
            InsertItem("child", source.ProfileID, "parent");

            Assert.True(ProfileDataHelper.CloneProfileData(source.ProfileID, clone.ProfileID, clone.ProfileName));
            // The source is deleted after cloning, so the checks show the copies stand without it;
            // loading a deleted ID gives an empty name.
            Assert.True(ProfileHelper.DeleteProfile(source.ProfileID));

            Assert.Equal("", new Profile(source.ProfileID).ProfileName);
            DataTable copied = new SQLCEDatabase().GetDataTable(ProfileDataHelper.ProfileDataSelectBase() + "WHERE ProfileID='" + clone.ProfileID + "' ORDER BY DisplayName");
            Assert.Equal(2, copied.Rows.Count);
            // Ordered by DisplayName, Rows[0] is the copy of "child" and Rows[1] the copy of
            // "parent". The child's ParentItemID must equal the new parent ID, which is no longer
            // "parent", so cloning gives new IDs and remaps the links.
            DataRow child = copied.Rows[0], parent = copied.Rows[1];
            Assert.Equal(parent["ID"], child["ParentItemID"]);
            Assert.NotEqual("parent", parent["ID"]);
            Assert.Equal("Property for Smith copy", parent["Type"]);
        }

        [Fact]
        public void CloneProfileData_OfAProfileWithoutData_ReportsFalse()
        {
            // With no rows to copy, the call reports false; the target ID need not name a saved
            // profile.
            Assert.False(ProfileDataHelper.CloneProfileData(SaveNewProfile("Empty", "Australia", "2013").ProfileID, "P2", "Copy"));
        }

        [Fact]
        public void CloneProfileData_CopiesEachBudgetLineOnce_WhereTheBudgetTileReadsIt()
        {
            Profile source = SaveNewProfile("Smith", "Australia", "2013");
            InsertItem("one", source.ProfileID, "");
            InsertItem("two", source.ProfileID, "");
            BudgetSetter budget = new BudgetSetter(source.ProfileID, source.ProfileID, "Budget") { BudgetDetail = "Rent", BudgetType = "Expense", BudgetAmount = 100m, BudgetStartDate = new DateTime(2012, 7, 15), BudgetFrequency = "Quarterly" };
            Assert.True(budget.CreateBudgetEntries());

            Assert.True(ProfileDataHelper.CloneProfileData(source.ProfileID, "P2", "Copy"));

            DataTable dt = BudgetDataHelper.GetBudgetTransactionList("P2");
            // Quarterly from mid-July over a July-to-June year gives July, October, January and
            // April. Four rows means each entry was copied once, and the earliest keeps its
            // original date.
            Assert.Equal(4, dt.Rows.Count);
            Assert.Equal(new DateTime(2012, 7, 15), dt.Select("", "Date")[0]["Date"]);
        }

        [Fact]
        public void ExportedProfile_ImportsWithItsValues_AndAnExistingProfileKeepsItsName()
        {
            // The apostrophe and ampersand in the name check that the export escapes it and the
            // import restores it.
            Profile p = SaveNewProfile("O'Brien & Co", "USA", "2014");
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            p.ExportLocalXML(xw);
            // XmlTextWriter buffers its output, so Flush is needed before sw holds the whole
            // export.
            xw.Flush();

            Profile imported = new Profile();
            imported.ImportProfile(sw.ToString());
            Assert.Equal(p.ProfileID, imported.ProfileID);
            Assert.Equal("O'Brien & Co", imported.ProfileName);
            Assert.Equal(new DateTime(2014, 12, 31), imported.EndDate);

            Profile existing = new Profile(SaveNewProfile("Kept", "Australia", "2013").ProfileID);
            // Importing into a loaded profile keeps its name but takes the exported jurisdiction.
            existing.ImportProfile(sw.ToString());
            Assert.Equal("Kept", existing.ProfileName);
            Assert.Equal("USA", existing.TaxJurisdiction);
        }

        [Fact]
        public void Config_IsSavedAndReadBack_WithoutAKey()
        {
            TaxstarConfig config = new TaxstarConfig();
            config.StoreTFN = true;
            config.Save();

            TaxstarConfig reread = new TaxstarConfig();
            Assert.True(reread.StoreTFN);
            Assert.False(reread.StoreAccountNumber);
            // WriteKey is never called here, so the config is saved without a key and Validator
            // reads back empty.
            Assert.False(reread.HasKey);
            Assert.Equal("", reread.Validator);
        }

        [Fact]
        public void Preferences_AreReadFromThePreferencesFile_AndTheWizardShowsOnlyWithoutOne()
        {
            // The preferences window writes this file in the user's documents folder, which the
            // test project points at a temporary folder (HOME).
            string file = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Taxstar.pref";
            // Checks that the preferences path lies under the temporary folder before any file
            // there is deleted or written.
            Assert.StartsWith(Path.GetTempPath(), file);
            try
            {
                File.Delete(file);
                // With no preferences file ShowWizard is true; writing one, even one listing only
                // two settings, turns it off.
                Assert.True(new TaxstarPreferences().ShowWizard);

                File.WriteAllText(file, "<?xml version=\"1.0\" standalone=\"no\"?><Pref><SaveOnExit>False</SaveOnExit><PromptToSave>True</PromptToSave></Pref>");
                TaxstarPreferences prefs = new TaxstarPreferences();
                Assert.False(prefs.ShowWizard);
                Assert.False(prefs.SaveOnExit);
                Assert.True(prefs.PromptToSave);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
