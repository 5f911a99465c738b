/*
 * Expands one budget item (amount, type, category, share and a repeating frequency) into dated
 * rows between a profile's start and end dates, then inserts them into BudgetTrans. Callers set
 * ProfileID, BudgetDataID and DisplayName, through the constructor or properties, plus the item
 * and schedule properties, then call CreateBudgetEntries. That method loads the Profile, resets
 * dtBudget through BudgetDataHelper.NewBudgetTable, steps the start date by the frequency while
 * calling NewBudgetItem for each date, and finally calls Save. The private fields are shared
 * mutable state: NewBudgetItem overwrites the item fields and scheduling moves _StartDate forward,
 * so properties read after a call reflect the last generated entry.
 */
using GalvaRo.Framework.Library;
using System;
using System.Data;

namespace Selsarix
{
    internal class BudgetSetter
    {
        //Unique reference
        private string _ProfileID = "";
        private string _ProfileDataID = "";
        /// <summary>
        /// Only needs to be non-empty: an empty DisplayName stops CreateBudgetEntries and
        /// NewBudgetItem in the same way as a missing ID.
        /// </summary>
        private string _DisplayName = "Budget"; // For display on forms

        //Budget item
        private DateTime _BudgetDate = DateTime.Today.Date;
        private string _Category = "Undefined";
        /// <summary>
        /// Only the exact value "Income" counts as income in NewBudgetItem and Save; any other
        /// text, including this default, is booked as an expense.
        /// </summary>
        private string _Type = "Expense";
        private string _Detail = "Undefined expense";
        private decimal _Amount;
        private decimal _Income;
        private decimal _Expense;
        /// <summary>
        /// A percentage: each share column is Amount * _Ownership / 100, so the default of 100
        /// gives the full amount.
        /// </summary>
        private decimal _Ownership = 100;
        /// <summary>
        /// Stays zero until GetData recognises the frequency; CreateBudgetEntries uses the zero
        /// value to decide whether to call GetData.
        /// </summary>
        private int _NoItems;
        /// <summary>
        /// Rebuilt at the start of each CreateBudgetEntries run, filled by NewBudgetItem and read
        /// by Save, so Save only writes the rows from the latest run.
        /// </summary>
        private DataTable dtBudget;

        public string BudgetCategory{get { return _Category; } set { _Category = value; }}
        public string BudgetType{get { return _Type; } set { _Type = value; }}
        public string BudgetDetail{get { return _Detail; } set { _Detail = value; }}
        public decimal BudgetAmount{get { return _Amount; } set { _Amount = value; }}
        public decimal BudgetShare{get { return _Ownership; } set { _Ownership = value; }}

        // Schedule
        private DateTime _StartDate = DateTime.Today.Date;
        /// <summary>
        /// Must match one of the exact case labels below, such as "Monthly"; any other value
        /// creates no rows and Save then inserts nothing.
        /// </summary>
        private string _Frequency = "Annual";
        public DateTime BudgetStartDate { get { return _StartDate; }set { _StartDate = value; }}
        public string BudgetFrequency { get { return _Frequency; }set { _Frequency = value; }}



        //Unique reference
        public string ProfileID{get { return _ProfileID; } set { _ProfileID = value; }}
        public string BudgetDataID {get { return _ProfileDataID; }set { _ProfileDataID = value; }}
        public string DisplayName {get { return _DisplayName; }set { _DisplayName = value; }}
 
        //Constructor
        public BudgetSetter()
        {           
        }
        public BudgetSetter(string strProfileID,string strProfileDataID, string strDisplayName)
        {
            _ProfileID = strProfileID;
            _ProfileDataID = strProfileDataID;
            _DisplayName = strDisplayName;
        }

        /// <summary>
        /// Replaces dtBudget with an empty budget table and sets _NoItems to the number of entries
        /// per year for the frequency, for example 26 for "Fortnightly".
        /// </summary>
        public void GetData()
        {
             dtBudget = BudgetDataHelper.NewBudgetTable();

            // calculate no items
            switch (_Frequency)
            {
                case "Annual":
                    _NoItems = 1;
                    break;
                case "Half-yearly":
                    _NoItems = 2;
                    break;
                case "Quarterly":
                    _NoItems = 4;
                    break;
                case "Monthly":
                    _NoItems = 12;
                    break;
                case "Fortnightly":
                    _NoItems = 26;
                    break;
                case "Weekly":
                    _NoItems = 52;
                    break;
                // An unknown frequency leaves _NoItems at its previous value, so
                // CreateBudgetEntries calls GetData again on each run while it stays zero.
                default: // Do nothing !
                    break;
            }
         
        }
        public bool CreateBudgetEntries()
        {
            bool bResults = true;
            // Used only by the annual case, to hold the date one year past a start that still
            // falls before the profile start.
            DateTime budgetStartDate = DateTime.Today.Date;

            // Check Name selected
            if (_ProfileID == "" | _ProfileDataID == "" | _DisplayName == "")
            {
                return false;
            }

            // Get Profile information
            Profile mProfile = new Profile(_ProfileID);
            if (_NoItems == 0)
            {
                GetData();
            }

            try
            {
                // Resets the table even after GetData, so rows from an earlier run are never
                // inserted twice by this run's Save.
                dtBudget = BudgetDataHelper.NewBudgetTable();
                
                // Start to schedule the budget entries
                switch (_Frequency)
                {
                    case "Annual":
                        // Moves the start forward whole years while the next anniversary is still
                        // before the profile start. For example, a start 26 months before the
                        // profile start moves to 2 months before it.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddYears(1) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddYears(1);
                            }
                        }
                        // Annual produces exactly one entry and does not repeat up to EndDate.
                        // Continuing the example, the start is still 2 months early, so the entry
                        // is placed one year later, 10 months after the profile start.
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        else
                        {
                            budgetStartDate = _StartDate.AddYears(1);
                            NewBudgetItem(budgetStartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        break;
                    case "Half-yearly":
                        // Same catch-up as the annual case. A start 8 months early moves to 2
                        // months early, because the next step would pass the profile start.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddMonths(6) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddMonths(6);
                            }
                        }
                        // A first date still before the profile start is skipped. In the example,
                        // the first entry becomes the next step, 4 months after the profile start.
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        _StartDate = _StartDate.AddMonths(6);
                        // Emits one entry every six months while the date is on or before the
                        // profile end, and leaves _StartDate one step past it, so BudgetStartDate
                        // no longer holds the caller's value afterwards.
                        while (_StartDate <= mProfile.EndDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                            _StartDate = _StartDate.AddMonths(6);
                        }
                        break;
                    case "Quarterly":
                        // Quarterly repeats the half-yearly pattern with three-month steps: catch
                        // up, keep the first date only if it is not before the profile start, then
                        // step until past EndDate.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddMonths(3) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddMonths(3);
                            }
                        }
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        _StartDate = _StartDate.AddMonths(3);
                        while (_StartDate <= mProfile.EndDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                            _StartDate = _StartDate.AddMonths(3);
                        }
                        break;
                    case "Monthly":
                        // AddMonths clamps to the month's last day, so a start on the 31st moves
                        // to the 28th or 29th after February, and later steps keep that earlier
                        // day.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddMonths(1) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddMonths(1);
                            }
                        }
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        _StartDate = _StartDate.AddMonths(1);
                        while (_StartDate <= mProfile.EndDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                            _StartDate = _StartDate.AddMonths(1);
                        }
                        break;
                    case "Fortnightly":
                        // Day-based steps have no month clamping: each entry falls exactly 14 days
                        // after the previous one, so the day of the month drifts.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddDays(14) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddDays(14);
                            }
                        }
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        _StartDate = _StartDate.AddDays(14);
                        while (_StartDate <= mProfile.EndDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                            _StartDate = _StartDate.AddDays(14);
                        }
                        break;
                    case "Weekly":
                        // Same day-based pattern in 7-day steps; a profile spanning a full year
                        // gives about 52 entries, matching the weekly count in GetData.
                        if (_StartDate < mProfile.StartDate)
                        {
                            while (_StartDate.AddDays(7) < mProfile.StartDate)
                            {
                                _StartDate = _StartDate.AddDays(7);
                            }
                        }
                        if (_StartDate >= mProfile.StartDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                        }
                        _StartDate = _StartDate.AddDays(7);
                        while (_StartDate <= mProfile.EndDate)
                        {
                            NewBudgetItem(_StartDate, _Detail, _Type, _Category, _Amount, _Ownership);
                            _StartDate = _StartDate.AddDays(7);
                        }
                        break;
                    default: // Do nothing
                        break;
                }
                // Rows are written only after the whole schedule is built, so a failure in
                // scheduling leaves nothing inserted.
                if (!Save()) { 
                    bResults =  false;
                }
            }
            catch (Exception ex)
            {
                // Errors from Profile loading, scheduling or Save, which already throws its own
                // TXDataException, are all rewrapped here as a critical "Budget save error".
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Budget save error", ex.Message);
            }
            
            return bResults;
        }

        /// <summary>
        /// Returns without adding a row when any identifier is empty, so direct callers must set
        /// them first. It also copies its arguments into the item fields, overwriting the object's
        /// current item.
        /// </summary>
        public void NewBudgetItem(DateTime dtBudgetDate, string strDetail, string strType, string strCategory, decimal dAmount, decimal dShare)
        {
            if (_ProfileID == "" | _ProfileDataID == "" | _DisplayName == "")
            {
                return;
            }

            _BudgetDate = dtBudgetDate;
            _Detail = strDetail;
            _Type = strType;
            _Category = strCategory;
            _Amount = dAmount;
            _Ownership = dShare;

            DataRow dr = dtBudget.NewRow();
            // A new GUID per row satisfies the ID primary key from NewBudgetTable, so repeated
            // dates never collide.
            dr.SetField<string>("ID", Guid.NewGuid().ToString());
            dr.SetField<string>("Detail", _Detail);
            dr.SetField<string>("BudgetType", _Type);
            dr.SetField<string>("Category", _Category);
            dr.SetField<DateTime>("BudgetDate", _BudgetDate.Date);
            dr.SetField<Decimal>("Amount", _Amount);
            if (_Type == "Income")
            {
                _Income = _Amount;
                dr.SetField<Decimal>("IncomeAmount", _Amount);
                // The share is the owned portion, so an amount of 250 at a 40 share gives 100. The
                // matching expense columns stay null on an income row.
                dr.SetField<Decimal>("ShareIncomeAmount", _Amount * _Ownership / 100);
            }
            else
            {
                _Expense = _Amount;
                dr.SetField<Decimal>("ExpenseAmount", _Expense);
                dr.SetField<Decimal>("ShareExpenseAmount", _Amount *_Ownership / 100);
            }
            dtBudget.Rows.Add(dr);
        }

        /// <summary>
        /// Inserts every row in dtBudget as a new BudgetTrans record without checking whether it
        /// already exists, so calling Save twice on the same table writes the rows twice.
        /// </summary>
        public bool Save()
        {
            bool bResults = true;
            for (int i = 0; i < dtBudget.Rows.Count; i++)
            {
                var parameters = new System.Collections.Generic.Dictionary<string, object>();
                parameters.Add("ID",dtBudget.Rows[i].Field<string>("ID"));
                parameters.Add("ProfileDataID",_ProfileDataID);
                parameters.Add("ProfileID",_ProfileID);
                // The date is stored as yyyyMMdd text, dropping the time, and the three text
                // columns are encoded before storage.
                parameters.Add("[Date]",dtBudget.Rows[i].Field<DateTime>("BudgetDate").ToString("yyyyMMdd"));
                parameters.Add("Text1", DataHelper.EncodeString(dtBudget.Rows[i].Field<string>("Detail")));
                parameters.Add("Text2", DataHelper.EncodeString(dtBudget.Rows[i].Field<string>("BudgetType")));
                parameters.Add("Text3", DataHelper.EncodeString(dtBudget.Rows[i].Field<string>("Category")));
                parameters.Add("Text4", "");
                parameters.Add("Text5", "");
                parameters.Add("Value1", dtBudget.Rows[i].Field<Decimal>("Amount"));
                // Income versus expense is decided from the current _Type field, not from each
                // row's BudgetType column. Within one CreateBudgetEntries run every row carries
                // that same type.
                if (_Type == "Income")
                {
                    parameters.Add("Value2", dtBudget.Rows[i].Field<Decimal>("Amount"));
                    parameters.Add("Value3", 0);
                    // Value2 and Value3 hold the full income or expense amount, and Value4 and
                    // Value5 hold the owned share, using the same columns as the DataTable's
                    // split.
                    parameters.Add("Value4", dtBudget.Rows[i].Field<Decimal>("Amount") * _Ownership / 100);
                    parameters.Add("Value5", 0);
                }
                else
                {
                    parameters.Add("Value2", 0);
                    parameters.Add("Value3", dtBudget.Rows[i].Field<Decimal>("Amount"));
                    parameters.Add("Value4", 0);
                    parameters.Add("Value5", dtBudget.Rows[i].Field<Decimal>("Amount") * _Ownership / 100);
                }
                parameters.Add("Percent1", 0);
                parameters.Add("Percent2", 0);
                parameters.Add("Percent3", 0);
                parameters.Add("Percent4", 0);
                parameters.Add("Percent5", 0);
                parameters.Add("Cargo",  "" );
                parameters.Add("Int1",  0);
                parameters.Add("Int2",  0);
                parameters.Add("Int3",  0);
                parameters.Add("Int4",  0);
                parameters.Add("Int5",  0);
                // New entries are always stored unpaid as "N", and unused Percent, Int, Cargo and
                // Text columns are filled with zero or empty values.
                parameters.Add("Paid", "N"); 
                       
                SQLCEDatabase mDB = new SQLCEDatabase();
                try
                {
                    // A failed insert marks the result false but the loop continues with the
                    // remaining rows; an exception stops at the current row and leaves earlier
                    // inserts in place.
                    if (!mDB.Insert("[BudgetTrans]", parameters)) {
                        bResults = false;
                    }
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "BudgetTransaction save error", ex.Message);
                }
            }
           return bResults;
        }
    }
}
