/*
 * Loads the transaction rows for one profile data set into a DataTable, keeps running column
 * totals and a dirty flag through table events, and writes the table back. GetData picks the
 * budget or the ordinary helper and an optional filter, then swaps the table and moves the event
 * handlers onto it. RefreshList reloads and clears the dirty flag. While _isSet is false, row
 * events neither mark the list dirty nor fill defaults into new rows, but totals are still
 * recomputed. Save turns rows flagged in the Del column into real deletions before passing the
 * table to the helper.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Windows;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    class TransactionList
    {
        private string _ProfileDataID = "";
        private string _ProfileID = "";
        /// <summary>
        /// GetData replaces this reference rather than refilling it, so code holding an earlier
        /// reference keeps a table that no longer updates totals or the dirty flag here.
        /// </summary>
        public DataTable rmList = new DataTable();
        /// <summary>
        /// Set by row changes made while _isSet is true; within this class only RefreshList clears
        /// it.
        /// </summary>
        public Boolean isDirty;
        /// <summary>
        /// True while the three table handlers are attached to rmList; GetData uses it to decide
        /// whether the previous table must be detached first.
        /// </summary>
        private Boolean _Handlers;
        /// <summary>
        /// Gate for event side effects: it starts true, and GetData and Save lower it while they
        /// change rows themselves, so those changes are not counted as edits.
        /// </summary>
        private Boolean _isSet = true;
        /// <summary>
        /// An empty string selects the unfiltered query in GetData; any other value, null included,
        /// is passed to the helper as the filter.
        /// </summary>
        private string _FilterCondition = "";


        public string ProfileDataID
        {
            get { return _ProfileDataID; }
            set { _ProfileDataID = value; }
        }
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }

        /// <summary>
        /// Chooses the budget helpers over the transaction helpers for both loading and saving;
        /// fixed at construction.
        /// </summary>
        private bool _isBudget = false;
        /// <summary>
        /// Decimal sums of Value1 to Value5 over non-deleted rows, filled by SetTotals; the
        /// IntTotal fields below hold the matching sums of Int1 to Int5.
        /// </summary>
        private decimal _Total1;
        private decimal _Total2;
        private decimal _Total3;
        private decimal _Total4;
        private decimal _Total5;

        private int _IntTotal1;
        private int _IntTotal2;
        private int _IntTotal3;
        private int _IntTotal4;
        private int _IntTotal5;



        public Decimal Total1
        {
            get { return _Total1; }
            set { _Total1 = value; }
        }
        public Decimal Total2
        {
            get { return _Total2; }
            set { _Total2 = value; }
        }
        public Decimal Total3
        {
            get { return _Total3; }
            set { _Total3 = value; }
        }
        public Decimal Total4
        {
            get { return _Total4; }
            set { _Total4 = value; }
        }
        public Decimal Total5
        {
            get { return _Total5; }
            set { _Total5 = value; }
        }
        public int IntTotal1
        {
            get { return _IntTotal1; }
            set { _IntTotal1 = value; }
        }
        public int IntTotal2
        {
            get { return _IntTotal2; }
            set { _IntTotal2 = value; }
        }
        public int IntTotal3
        {
            get { return _IntTotal3; }
            set { _IntTotal3 = value; }
        }
        public int IntTotal4
        {
            get { return _IntTotal4; }
            set { _IntTotal4 = value; }
        }
        public int IntTotal5
        {
            get { return _IntTotal5; }
            set { _IntTotal5 = value; }
        }

        public string FilterCondition
        {
            get { return _FilterCondition; }
            set { _FilterCondition = value; }
        }


        public TransactionList()
        {
        }

        public TransactionList(string strProfileDataID)
        {
            _ProfileDataID = strProfileDataID;
        }

        public TransactionList(string strProfileDataID, bool isBudget)
        {
            _ProfileDataID = strProfileDataID;
            _isBudget = isBudget;
        }



        /// <summary>
        /// Any failure from the helpers is rethrown as a high-severity TXDataException carrying the
        /// original source and message.
        /// </summary>
        public void GetData()
        {
            try
            {
                _isSet = false;
                // Kept so the handlers can be detached from the table being replaced.
                DataTable oldList = rmList;

                if (_isBudget)
                {
                    rmList = BudgetDataHelper.GetBudgetTransactionList(_ProfileDataID);
                }
                else
                {
                    if (_FilterCondition == "")
                    {
                        rmList = TransactionDataHelper.GetTransactionList(_ProfileDataID);
                    }
                    else
                    {
                        rmList = TransactionDataHelper.GetTransactionList(_ProfileDataID, _FilterCondition);
                    }
                }
                // Handlers are moved from the previous table to the newly loaded one, so its
                // edits set isDirty and recompute totals.
                if (_Handlers) { UnsetOtherExpensesTableHandlers(oldList); }
                if (!_Handlers) { SetTableHandlers(rmList); }

               _isSet = true;
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.High, es.Source, "TransactionList GetData", es.Message);
            }
        }
        /// <summary>
        /// Discards unsaved edits in the current table, reloads it from the store and marks the
        /// list clean.
        /// </summary>
        public void RefreshList()
        {
            rmList.Clear();
            GetData();
            isDirty = false;
        }

        /// <summary>
        /// Returns whatever the chosen helper's save returns.
        /// </summary>
        public bool Save()
        {
            _isSet = false;
            // Walks from the last row down: deleting a row added since the last load removes it
            // from Rows at once, and in a forward loop that would shift the rows not yet visited.
            for (int i = rmList.Rows.Count - 1; i >= 0; i--)
            {
                // Rows already marked deleted are skipped, because reading a column of a deleted
                // row throws. Equals(true) keeps any row whose Del value is false or DBNull.
                if (rmList.Rows[i].RowState != DataRowState.Deleted && rmList.Rows[i]["Del"].Equals(true))
                {
                    rmList.Rows[i].Delete();
                }
            }
            _isSet = true;
            if (_isBudget)
            {
                return BudgetDataHelper.SaveProfileDataBudgetTransaction(rmList);
            }
            else
            {
                return TransactionDataHelper.SaveProfileDataTransaction(rmList);
                
            }
        }

        /// <summary>
        /// Attaches the three handlers and records it in _Handlers, which GetData checks so one
        /// table is not subscribed twice.
        /// </summary>
        protected virtual void SetTableHandlers(DataTable dt)
        {
            dt.RowChanged += new DataRowChangeEventHandler(TableRowChanged);
            dt.ColumnChanged += new DataColumnChangeEventHandler(TableColumnChanged);
            dt.TableNewRow += new DataTableNewRowEventHandler(TableNewRow);
            _Handlers = true;
        }

        /// <summary>
        /// Unsubscribing with a new delegate over the same method and instance removes the matching
        /// earlier subscription.
        /// </summary>
        protected virtual void UnsetOtherExpensesTableHandlers(DataTable dt)
        {
            dt.RowChanged -= new DataRowChangeEventHandler(TableRowChanged);
            dt.ColumnChanged -= new DataColumnChangeEventHandler(TableColumnChanged);
            dt.TableNewRow -= new DataTableNewRowEventHandler(TableNewRow);
            _Handlers = false;
        }

        /// <summary>
        /// Raised for adds, edits, deletions and commits; totals are recomputed even when _isSet is
        /// false, so they stay current during loads and saves.
        /// </summary>
        protected virtual void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet) { isDirty = true; }
            SetTotals();
        }
        /// <summary>
        /// Raised by NewRow before the row is added to the table, so the defaults are in place
        /// before a grid or caller edits it. The SetTotals call that follows does not yet include
        /// this row.
        /// </summary>
        protected virtual void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;
            try
            {
                if (_isSet)
                {
                    // Each new row gets a fresh GUID string as its ID and is tied to the current
                    // profile data and profile IDs. Paid starts as N and Del as false, so Save
                    // keeps the row.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<string>("ProfileDataID", _ProfileDataID);
                    dr.SetField<string>("ProfileID", _ProfileID);

                    dr.SetField<string>("Text1", "");
                    dr.SetField<string>("Text2", "");
                    dr.SetField<string>("Text3", "");
                    dr.SetField<string>("Text4", "");
                    dr.SetField<string>("Text5", "");

                    dr.SetField<int>("Value1", 0);
                    dr.SetField<int>("Value2", 0);
                    dr.SetField<int>("Value3", 0);
                    dr.SetField<int>("Value4", 0);
                    dr.SetField<int>("Value5", 0);

                    dr.SetField<int>("Percent1", 0);
                    dr.SetField<int>("Percent2", 0);
                    dr.SetField<int>("Percent3", 0);
                    dr.SetField<int>("Percent4", 0);
                    dr.SetField<int>("Percent5", 0);

                    dr.SetField<string>("Cargo", "");

                    dr.SetField<int>("Int1", 0);
                    dr.SetField<int>("Int2", 0);
                    dr.SetField<int>("Int3", 0);
                    dr.SetField<int>("Int4", 0);
                    dr.SetField<int>("Int5", 0);

                    dr.SetField<string>("Paid", "N");
                    dr.SetField<bool>("Del", false);
                }
                SetTotals();
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "Transaction new row error", es.Message);
            }



        }
        protected virtual void TableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            DataColumn dc = e.Column;
            DataRow dr = e.Row;

        }

        /// <summary>
        /// Sums from scratch on each call; with an empty table the totals keep their last values.
        /// Example: live rows with Value1 2.50 and 3.00 plus a deleted row with 9.00 give Total1
        /// 5.50.
        /// </summary>
        protected virtual void SetTotals()
        {
            if (rmList.Rows.Count > 0)
            {
                this.Total1 = 0;
                this.Total2 = 0;
                this.Total3 = 0;
                this.Total4 = 0;
                this.Total5 = 0;

                this.IntTotal1 = 0;
                this.IntTotal2 = 0;
                this.IntTotal3 = 0;
                this.IntTotal4 = 0;
                this.IntTotal5 = 0;

                for (int i = 0; i < rmList.Rows.Count; i++)
                {
                    if (rmList.Rows[i].RowState != DataRowState.Deleted)
                    {
                        this.Total1 = this.Total1 + rmList.Rows[i].Field<Decimal>("Value1");
                        this.Total2 = this.Total2 + rmList.Rows[i].Field<Decimal>("Value2");
                        this.Total3 = this.Total3 + rmList.Rows[i].Field<Decimal>("Value3");
                        this.Total4 = this.Total4 + rmList.Rows[i].Field<Decimal>("Value4");
                        this.Total5 = this.Total5 + rmList.Rows[i].Field<Decimal>("Value5");

                        this.IntTotal1 = this.IntTotal1 + rmList.Rows[i].Field<int>("Int1");
                        this.IntTotal2 = this.IntTotal2 + rmList.Rows[i].Field<int>("Int2");
                        this.IntTotal3 = this.IntTotal3 + rmList.Rows[i].Field<int>("Int3");
                        this.IntTotal4 = this.IntTotal4 + rmList.Rows[i].Field<int>("Int4");
                        this.IntTotal5 = this.IntTotal5 + rmList.Rows[i].Field<int>("Int5");
                    }
                }
            }
        }
    }
}
