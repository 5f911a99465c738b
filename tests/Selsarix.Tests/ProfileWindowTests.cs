using System;
using System.Data;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// The data behind the profile window's tiles: the notes and budget that NotesUC and BudgetUC
    /// save, and the notes' section of the report, each on a saved profile in a fresh data folder.
    /// </summary>
    [Collection("DataFolder")]
    public class ProfileWindowTests : DataFolderTest
    {
        private readonly string _ProfileID;

        public ProfileWindowTests()
        {
            Profile profile = new Profile { ProfileName = "Smith", ProfileYear = "2024" };
            profile.SetStartAndEnd();
            Assert.True(profile.Save());
            _ProfileID = profile.ProfileID;
        }

        [Fact]
        public void Note_IsSavedReadBackChangedAndDeleted()
        {
            // A row added as the grid adds it: Notes gives it its ID and owner.
            Notes notes = new Notes(_ProfileID);
            DataRow row = notes.NotesList.NewRow();
            row["NoteSubject"] = "O'Brien & Co";
            row["NoteBody"] = "Call <Tuesday>\nabout the return";
            notes.NotesList.Rows.Add(row);
            Assert.True(notes.Save());

            Notes stored = new Notes(_ProfileID);
            Assert.Equal(1, stored.NotesList.Rows.Count);
            Assert.Equal("O'Brien & Co", stored.NotesList.Rows[0]["NoteSubject"]);
            Assert.Equal("Call <Tuesday>\nabout the return", stored.NotesList.Rows[0]["NoteBody"]);

            stored.NotesList.Rows[0]["NoteSubject"] = "Renamed";
            Assert.True(stored.Save());
            Assert.Equal("Renamed", new Notes(_ProfileID).NotesList.Rows[0]["NoteSubject"]);

            stored.NotesList.Rows[0]["DelRow"] = true;
            Assert.True(stored.Save());
            Assert.Equal(0, new Notes(_ProfileID).NotesList.Rows.Count);
        }

        [Fact]
        public void BudgetLines_ScheduledOverTheYear_AreReadBackAndDeletedThroughTheHelper()
        {
            BudgetSetter budget = new BudgetSetter(_ProfileID, _ProfileID, "Budget");
            budget.BudgetDetail = "Rent <flat>";
            budget.BudgetType = "Expense";
            budget.BudgetCategory = "Housing";
            budget.BudgetAmount = 1200m;
            budget.BudgetShare = 50m;
            budget.BudgetStartDate = new DateTime(2023, 7, 15);
            budget.BudgetFrequency = "Quarterly";
            Assert.True(budget.CreateBudgetEntries());

            // 1 July 2023 to 30 June 2024: July, October, January and April.
            DataTable dt = BudgetDataHelper.GetBudgetTransactionList(_ProfileID);
            Assert.Equal(4, dt.Rows.Count);
            DataRow first = dt.Select("", "Date")[0];
            Assert.Equal(new DateTime(2023, 7, 15), first["Date"]);
            Assert.Equal("Rent <flat>", DataHelper.DecodeString(first["Text1"].ToString()));
            Assert.Equal(600m, first["Value5"]);

            // As BudgetUC loads the rows (text decoded) and saves one ticked Del.
            foreach (DataRow dr in dt.Rows)
            {
                dr["Text1"] = DataHelper.DecodeString(dr["Text1"].ToString());
            }
            first["Del"] = true;
            Assert.True(BudgetDataHelper.SaveProfileDataBudgetTransaction(dt));
            // Saved again, as after a failed save: the deleted row is not put back.
            Assert.True(BudgetDataHelper.SaveProfileDataBudgetTransaction(dt));

            DataTable after = BudgetDataHelper.GetBudgetTransactionList(_ProfileID);
            Assert.Equal(3, after.Rows.Count);
            Assert.Equal("Rent <flat>", DataHelper.DecodeString(after.Rows[0]["Text1"].ToString()));
        }

        [Fact]
        public void StoredNotes_ArePrintedWithTheirSubjects()
        {
            Notes notes = new Notes(_ProfileID);
            DataRow note = notes.NotesList.NewRow();
            note["NoteSubject"] = "Receipts";
            notes.NotesList.Rows.Add(note);
            Assert.True(notes.Save());

            Assert.Contains("Receipts", Pdf(new Notes(_ProfileID).PrintToPdf));
        }
    }
}
