/*
 * Keeps a workpaper of property expenses in an in-memory DataTable (_ItemTable) and moves it to
 * and from the shared transaction rows in tList.rmList, to XML and to a PDF section.
 * ConvertTransactionsToTable copies the generic Text, Value, Percent and Date columns of
 * tList.rmList into named columns, and ConvertTransactionsFromTable writes them back, matching
 * rows by ID. Row events fill defaults on new rows and keep TotalAmountPaid and ShareAmount
 * derived from the agent, owner and share columns, guarded by the inherited _isSet flag. SetTotals
 * sums the four money columns into private totals that the properties and the PDF total row read,
 * so it must run after edits for those figures to be current. TX15Import builds a transaction row
 * straight into tList.rmList from an XML reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

using GalvaRo.Framework.Library;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// property expense workpaper - agent and owner payments
    /// with the owner's share of each expense
    /// </summary>
    class PropertyExpense :
        TableItemBase
    {
        #region private variables
        /// <summary>
        /// Running sums over _ItemTable, reset and rebuilt by SetTotals; they keep their last
        /// values until SetTotals runs again, so the properties below can lag behind edits to the
        /// rows.
        /// </summary>
        decimal _TotalPropertyAgentPayment = 0;
        decimal _TotalOwnerPayment = 0;
        decimal _TotalShare = 0;
        decimal _TotalPayment = 0;

        /// <summary>
        /// Percentage that TableNewRow puts into ShareExpenses on each new row; changing it later
        /// leaves rows already in the table with their own share.
        /// </summary>
        decimal _Ownership = 100;
        #endregion

        #region public properties
//// TotalPropertyAgentPayment
        public decimal TotalPropertyAgentPayment { get { return _TotalPropertyAgentPayment; } }

//// TotalOwnerPayment
        public decimal TotalOwnerPayment { get { return _TotalOwnerPayment; } }

//// TotalShare
        public decimal TotalShare { get { return _TotalShare; } }

//// TotalPayment
        public decimal TotalPayment { get { return _TotalPayment; } }

//// Ownership
        public decimal Ownership
        {
            get { return _Ownership; }
            set 
            { 
                // Setting the ownership marks the workpaper dirty but touches no existing row; it
                // only changes the default share for rows created afterwards.
                _Ownership = value;
                _isDirty = true;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Each constructor forwards to the matching base constructor and then sets the same
        /// workpaper type label, so every instance reports that type whichever constructor is used.
        /// </summary>
        public PropertyExpense()
            : base()
        {
            _WorkpaperType = "Property Expenses";
        }

        public PropertyExpense(string strProfileID)        
            : base(strProfileID)
        {
            _WorkpaperType = "Property Expenses";
        }

        public PropertyExpense(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Property Expenses";
        }
        #endregion

        /// <summary>
        /// Rebuilds _ItemTable from tList.rmList: Text1 and Text2 are decoded into Description and
        /// ExpenseType, Value1 to Value4 become the agent, owner, total and share amounts, and
        /// Percent1 becomes ShareExpenses.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
			// clear the components just in case, to load new stuff
            _ItemTable.Clear();

            if(tList.rmList.Rows.Count > 0)
            {
                // The date parts are declared outside the loop and overwritten by every row whose
                // Date has eight characters, so each such row still builds its own date.
                int Day = 1; int Month = 1; int Year = 1;

                for(int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow newRow = _ItemTable.NewRow();
                    // Copying the ID unchanged is what lets ConvertTransactionsFromTable find this
                    // transaction row again when saving.
                    newRow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    newRow.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    newRow.SetField<string>("ExpenseType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    newRow.SetField<decimal>("PropertyAgentAmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    newRow.SetField<decimal>("OwnerAmountPaid", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    newRow.SetField<decimal>("TotalAmountPaid", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    newRow.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value4"));
                    newRow.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));
                    // A stored date is text of four year digits, two month digits and two day
                    // digits, the "yyyyMMdd" form ConvertTransactionsFromTable writes; a null date
                    // gets today's date instead.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string dt = tList.rmList.Rows[i].Field<string>("Date");

                        // Only the length is checked: eight characters are split by position into
                        // year, month and day with int.TryParse, and any other length also falls
                        // back to today's date.
                        if (dt.Length == 8)
                        {
                            int.TryParse(dt.Substring(0, 4), out Year);
                            int.TryParse(dt.Substring(4, 2), out Month);
                            int.TryParse(dt.Substring(6, 2), out Day);

                            newRow.SetField<DateTime>("DateCreated", new DateTime(Year, Month, Day));
                        }
                        else
                        {
                            newRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        newRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }

					// add the completed row to the new table
					_ItemTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Saves _ItemTable back into tList.rmList after the base class's own step: for each item
        /// row it searches tList.rmList by ID, updates the match in place, or appends a new
        /// transaction row when none has that ID. No transaction row is removed here; the Del flag
        /// is copied across instead.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if(_ItemTable.Rows.Count > 0)
            {
                // i is reset for each item row and left on the matching transaction row, or equal
                // to the row count when the linear scan finds no match, which the check below uses
                // to choose update or insert. The work grows with the product of the two row
                // counts.
                int i = 0;
                for (int k = 0; k < _ItemTable.Rows.Count; k++)
                {
                    i = 0;
                    for (; i < tList.rmList.Rows.Count; i++)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[k].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    // For a match, the data fields are overwritten from the item row, while ID,
                    // ProfileID and ProfileDataID keep what they held.
                    if (i < tList.rmList.Rows.Count)
                    {
                        // Dates are stored as "yyyyMMdd" text, the layout
                        // ConvertTransactionsToTable splits back apart by position.
                        tList.rmList.Rows[i].SetField<string>("Date", _ItemTable.Rows[k].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));

                        // Text columns are passed through DataHelper.EncodeString, the counterpart
                        // of the DecodeString call used when loading.
                        tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[k].Field<string>("Description")));
                        tList.rmList.Rows[i].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[k].Field<string>("ExpenseType")));
                        tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[k].Field<decimal>("PropertyAgentAmountPaid"));
                        tList.rmList.Rows[i].SetField<decimal>("Value2", _ItemTable.Rows[k].Field<decimal>("OwnerAmountPaid"));
                        tList.rmList.Rows[i].SetField<decimal>("Value3", _ItemTable.Rows[k].Field<decimal>("TotalAmountPaid"));
                        tList.rmList.Rows[i].SetField<decimal>("Value4", _ItemTable.Rows[k].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[i].SetField<decimal>("Percent1", _ItemTable.Rows[k].Field<decimal>("ShareExpenses"));

                        // Del is copied rather than acted on, so a row marked deleted in the
                        // workpaper stays in tList.rmList with the flag set.
                        tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[k].Field<bool>("Del"));
                    }
                    else
                    {
                        // An item row with no transaction row gets a fresh one from
                        // TransactionDataHelper.NewTransactionRow; only these new rows get
                        // ProfileDataID and ProfileID set here.
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        newRow.SetField<string>("ID", _ItemTable.Rows[k].Field<string>("ID"));
                        newRow.SetField<string>("ProfileDataID", _Item.ID);
                        newRow.SetField<string>("ProfileID", _ProfileID);

                        newRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[k].Field<string>("Description")));
                        newRow.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[k].Field<string>("ExpenseType")));
                        newRow.SetField<string>("Date", _ItemTable.Rows[k].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        newRow.SetField<decimal>("Value1", _ItemTable.Rows[k].Field<decimal>("PropertyAgentAmountPaid"));
                        newRow.SetField<decimal>("Value2", _ItemTable.Rows[k].Field<decimal>("OwnerAmountPaid"));
                        newRow.SetField<decimal>("Value3", _ItemTable.Rows[k].Field<decimal>("TotalAmountPaid"));
                        newRow.SetField<decimal>("Value4", _ItemTable.Rows[k].Field<decimal>("ShareAmount"));
                        newRow.SetField<decimal>("Percent1", _ItemTable.Rows[k].Field<decimal>("ShareExpenses"));

                        newRow.SetField<bool>("Del", _ItemTable.Rows[k].Field<bool>("Del"));

                        // The new row carries the item's ID, so the next save finds it and updates
                        // it instead of appending another.
                        tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }

        /// <summary>
        /// Maps one XML element, by name, onto the matching column of row and returns the same row.
        /// Names not listed are ignored, numbers that fail to parse become 0, and a date that fails
        /// to parse becomes the profile's StartDate.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // The cases match the element names WriteLocalXMLRow and CompileLocalXMLRow emit, so a
            // row they write reads back into the same columns.
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // dt starts at the profile start date, but TryParse overwrites it even on
                    // failure, so the failure branch assigns the fallback itself. The date text
                    // comes from DateTime.ToString in the writers, so reading it back relies on
                    // both sides using the same culture.
                    DateTime dt = _Profile.StartDate;
                    if (!DateTime.TryParse(strNodeValue, out dt))
                    {
                        row["DateCreated"] = _Profile.StartDate;
                    }
                    else
                        row["DateCreated"] = dt;
                    break;
                case "Description":
                    // Text columns are decoded here because the writers encode them with
                    // DataHelper.EncodeString.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ExpenseType":
                    row["ExpenseType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    // Example: "12.5" stores 12.5 in ShareExpenses, while "abc" or an empty
                    // element stores 0; no cap of 100 is applied here, only in TableRowChanged.
                    decimal _share = 0;
                    if (!decimal.TryParse(strNodeValue, out _share))
                    {
                        row["ShareExpenses"] = 0;
                    }
                    else
                        row["ShareExpenses"] = _share;
                    break;
                case "PropertyAgentAmountPaid":
                    decimal _pap = 0;
                    if (!decimal.TryParse(strNodeValue, out _pap))
                    {
                        row["PropertyAgentAmountPaid"] = 0;
                    }
                    else
                        row["PropertyAgentAmountPaid"] = _pap;
                    break;
                case "OwnerAmountPaid":
                    decimal _oap = 0;
                    if (!decimal.TryParse(strNodeValue, out _oap))
                    {
                        row["OwnerAmountPaid"] = 0;
                    }
                    else
                        row["OwnerAmountPaid"] = _oap;
                    break;
                // TotalAmountPaid and ShareAmount are taken as stored, not recomputed from the
                // agent and owner amounts.
                case "TotalAmountPaid":
                    decimal _tap = 0;
                    if (!decimal.TryParse(strNodeValue, out _tap))
                    {
                        row["TotalAmountPaid"] = 0;
                    }
                    else
                        row["TotalAmountPaid"] = _tap;
                    break;
                case "ShareAmount":
                    decimal _sa = 0;
                    if (!decimal.TryParse(strNodeValue, out _sa))
                    {
                        row["ShareAmount"] = 0;
                    }
                    else
                        row["ShareAmount"] = _sa;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Builds the empty schema of _ItemTable: a string ID used as primary key, a Del flag
        /// defaulting to false, the date, two text columns and five decimal columns.
        /// </summary>
        protected override System.Data.DataTable GetEmptyTable()
        {
            DataTable retTable = new DataTable("Data");

            DataColumn dc = new DataColumn("ID", Type.GetType("System.String"));
            // Because ID is the primary key, a second row added with the default "1", or any
            // repeated ID, is rejected by the DataTable's unique constraint; TableNewRow replaces
            // the default with a new GUID when _isSet is true.
            dc.DefaultValue = "1";
            retTable.Columns.Add(dc);

            dc = new DataColumn("Del", Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            retTable.Columns.Add(dc);

            // DateCreated has no default, so a row's date comes from whatever fills it, such as
            // TableNewRow, the loaders or SetRowValues.
            dc = new DataColumn("DateCreated", typeof(DateTime));
            retTable.Columns.Add(dc);

            dc = new DataColumn("Description", Type.GetType("System.String"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("ExpenseType", Type.GetType("System.String"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("ShareExpenses", Type.GetType("System.Decimal"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("PropertyAgentAmountPaid", Type.GetType("System.Decimal"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("OwnerAmountPaid", Type.GetType("System.Decimal"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("TotalAmountPaid", Type.GetType("System.Decimal"));
            retTable.Columns.Add(dc);

            dc = new DataColumn("ShareAmount", Type.GetType("System.Decimal"));
            retTable.Columns.Add(dc);

            DataColumn[] dcPK = new DataColumn[1];
            dcPK[0] = retTable.Columns["ID"];
            retTable.PrimaryKey = dcPK;

            // The table is passed to SetTableHandlers before it is returned, so each table built
            // here goes through that step.
            SetTableHandlers(retTable);

            return retTable;
        }

        /// <summary>
        /// Writes one row as an Item element whose child names match the cases in SetRowValues,
        /// encoding the two text columns; any failure, such as a missing column, is rethrown as a
        /// critical TXDataException carrying the original source and message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateCreated goes out through DateTime's default ToString in the current culture,
                // not the yyyyMMdd form used in tList.rmList; a null value gives an empty element,
                // which SetRowValues reads back as the profile start date.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(row["ExpenseType"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("PropertyAgentAmountPaid", row["PropertyAgentAmountPaid"].ToString());
                xwriter.WriteElementString("OwnerAmountPaid", row["OwnerAmountPaid"].ToString());
                xwriter.WriteElementString("TotalAmountPaid", row["TotalAmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Emits the same Item element as WriteLocalXMLRow on any XmlWriter and hands the writer
        /// back so calls can be chained across rows; only the wrapped error message differs.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLRow(System.Xml.XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(row["ExpenseType"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("PropertyAgentAmountPaid", row["PropertyAgentAmountPaid"].ToString());
                xwriter.WriteElementString("OwnerAmountPaid", row["OwnerAmountPaid"].ToString());
                xwriter.WriteElementString("TotalAmountPaid", row["TotalAmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes one Item per entry in _List, each cast to PropertyExpenseStruct; an entry of
        /// another type makes the cast throw, which surfaces as the wrapped TXDataException after
        /// any earlier Items have been written.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLStruct(System.Xml.XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (PropertyExpenseStruct rmp in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Every Item gets a fresh GUID rather than an ID from the entry, so writing
                    // the same list twice produces different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", rmp.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(rmp.Description));
                    // ExpenseType is written empty for every entry, and the struct's string values
                    // go out as they are, so SetRowValues turns any non-numeric amount into 0 when
                    // reading them back.
                    xwriter.WriteElementString("ExpenseType", "");
                    xwriter.WriteElementString("ShareExpenses", rmp.ShareExpenses);
                    xwriter.WriteElementString("PropertyAgentAmountPaid", rmp.PropertyAgentAmountPaid);
                    xwriter.WriteElementString("OwnerAmountPaid", rmp.OwnerAmountPaid);
                    xwriter.WriteElementString("TotalAmountPaid", rmp.TotalAmountPaid);
                    xwriter.WriteElementString("ShareAmount", rmp.ShareAmount);
                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// this is the old table - exports the old structure for the export back to TX15 workstation
        /// </summary>
        /// <param name="xwriter">out String file stream</param>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // An empty table writes nothing at all, not even the Property_Expense wrapper
                // element.
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Property_Expense");

                    // Each row gets the same child elements as WriteLocalXMLRow, nested in the
                    // single wrapper opened above and closed after the loop.
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ExpenseType", DataHelper.EncodeString(_ItemTable.Rows[i]["ExpenseType"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("PropertyAgentAmountPaid", _ItemTable.Rows[i]["PropertyAgentAmountPaid"].ToString());
                        xwriter.WriteElementString("OwnerAmountPaid", _ItemTable.Rows[i]["OwnerAmountPaid"].ToString());
                        xwriter.WriteElementString("TotalAmountPaid", _ItemTable.Rows[i]["TotalAmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());
                        xwriter.WriteEndElement();
                    }

                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Recomputes the derived columns of a changed row: TotalAmountPaid is agent plus owner,
        /// ShareAmount is that total times the share over 100, with ShareExpenses capped at 100.
        /// Example: agent 300, owner 200, share 40 gives total 500 and share amount 200; a share of
        /// 150 is first cut to 100, giving a share amount of 500.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            decimal dec_share = 0;
            decimal dec_propagent = 0;
            decimal dec_owner = 0;                      

            // Nothing happens while _isSet is false, which is how this handler keeps its own
            // writes below from starting another recomputation.
            if (_isSet)
            {
                // Values are read through ToString and TryParse, so a DBNull or unparsable cell
                // counts as 0 instead of throwing.
                if (!decimal.TryParse(dr["ShareExpenses"].ToString(), out dec_share))
                {
                    dec_share = 0;
                }

                if (!decimal.TryParse(dr["PropertyAgentAmountPaid"].ToString(), out dec_propagent))
                {
                    dec_propagent = 0;
                }

                if (!decimal.TryParse(dr["OwnerAmountPaid"].ToString(), out dec_owner))
                {
                    dec_owner = 0;
                }

                // Only the upper bound is enforced; a negative share is kept and yields a negative
                // share amount.
                if (dec_share > 100)
                {
                    dec_share = 100;
                    dr.SetField<decimal>("ShareExpenses", 100);
                }
                // _isSet is dropped around the two writes and restored afterwards; if a write
                // throws, the exception is rewrapped and _isSet stays false.
                _isSet = false;
                try
                {
                    dr.SetField<decimal>("TotalAmountPaid", dec_propagent + dec_owner);
                    dr.SetField<decimal>("ShareAmount", ((dec_propagent + dec_owner) * dec_share) / 100);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense changed row error", ex.Message);
                }
                _isSet = true;
                _isDirty = true;
            }    
        }

        /// <summary>
        /// Fills a new row with defaults: a GUID ID, the profile's start date, placeholder texts,
        /// ShareExpenses from Ownership and zero amounts. The defaults are skipped while _isSet is
        /// false, but SetTotals runs in both cases.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet)
            {
                try
                {
                    // A GUID replaces the column default "1", which keeps repeated new rows clear
                    // of the primary-key constraint.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    dr.SetField<string>("Description", "[Enter Description]");
                    dr.SetField<string>("ExpenseType", "[Select Description]");
                    // The share default is the current Ownership, 100 unless it has been set
                    // otherwise.
                    dr.SetField<decimal>("ShareExpenses", _Ownership);
                    dr.SetField<int>("PropertyAgentAmountPaid", 0);
                    dr.SetField<int>("OwnerAmountPaid", 0);
                    dr.SetField<int>("TotalAmountPaid", 0);
                    dr.SetField<int>("ShareAmount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpense new row error", ex.Message);
                }
            }
            // When raised by DataTable.NewRow, the row isn't in Rows yet, so these totals still
            // cover only the rows already in the table.
            SetTotals();
        }

        /// <summary>
        /// Public entry to SetTotals for callers outside the class that need the totals refreshed,
        /// for example before PrintToPdf.
        /// </summary>
        public void DoTotals()
        {
            SetTotals();
        }

        /// <summary>
        /// Resets the four totals and sums the money columns of every row into them, so repeated
        /// calls don't accumulate. Each cell goes through ToString and TryParse, so DBNull counts
        /// as 0, and stored TotalAmountPaid and ShareAmount are summed as they are, not recomputed.
        /// Example: rows with agent amounts 300 and 120 give a TotalPropertyAgentPayment of 420.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalPropertyAgentPayment = 0;
            _TotalOwnerPayment = 0;
            _TotalPayment = 0;
            _TotalShare = 0;


            decimal dpap = 0, doap = 0, dtap = 0, dsa = 0;
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["PropertyAgentAmountPaid"].ToString(), out dpap))
                {
                    dpap = 0;
                }

                _TotalPropertyAgentPayment += dpap;

                if(!decimal.TryParse(_ItemTable.Rows[i]["OwnerAmountPaid"].ToString(), out doap))
                {
                    doap = 0;
                }

                _TotalOwnerPayment += doap;

                if(!decimal.TryParse(_ItemTable.Rows[i]["TotalAmountPaid"].ToString(), out dtap))
                {
                    dtap = 0;
                }

                _TotalPayment += dtap;

                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out dsa))
                {
                    dsa = 0;
                }

                _TotalShare += dsa;
            }
        }

        /// <summary>
        /// reads a property expense item from a TX15 export and adds it as a new transaction;
        /// the total and share amounts are calculated from the agent and owner amounts
        /// </summary>
        /// <param name="xr">XmlReader</param>
        /// <returns>Boolean</returns>
        public bool TX15Import(XmlReader xr)
        {
            // sa starts at 100 so an import without a share element still uses a full share in the
            // computed amounts; paa and oa start at 0 for the same reason.
            decimal paa = new decimal(0), oa = new decimal(0), ta = new decimal(0), sa = new decimal(100), share = new decimal(0);

            try
            {
                // A null reader is skipped and the method still returns true without adding a row.
                if (xr != null)
                {
                    DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // ReadElementContentAsString leaves the reader on the node after the element's
                    // end, so _read makes the loop examine that node instead of calling Read and
                    // skipping it; Read advances only when no element was consumed.
                    bool _read = false;
                    while ((_read && !xr.EOF) || xr.Read())
                    {
                        _read = false;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        // YYYY-MM-DD
                                        string dt = xr.ReadElementContentAsString();
                                        _read = true;
                                        DateTime newDt;
                                        if (dt.Length == 10)   // & more importantly, a valid date
                                        {
                                            // A ten-character date that DateTime.TryParse accepts
                                            // is stored as yyyyMMdd; anything else falls back to
                                            // the profile's StartDate in the same form.
                                            if (DateTime.TryParse(dt, out newDt))
                                            {
                                                dr.SetField<string>("Date", newDt.ToString("yyyyMMdd"));
                                            }
                                            else
                                                dr.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                            dr.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    case "description":
                                        // The description is stored in Text1 exactly as read from
                                        // the element.
                                        dr.SetField<string>("Text1", xr.ReadElementContentAsString());
                                        _read = true;
                                        break;
                                    case "share_percentage_expenses":
                                        string share_percent = xr.ReadElementContentAsString();
                                        _read = true;
                                        // TryParse sets sa to 0 on failure, so sa is put back to
                                        // 100 there; example: "75" gives 75 and "n/a" gives 100.
                                        sa = 100;
                                        if (decimal.TryParse(share_percent, out sa))
                                        {
                                            dr.SetField<decimal>("Percent1", sa);
                                        }
                                        else
                                        {
                                            sa = 100;
                                            dr.SetField<decimal>("Percent1", 100);
                                        }
                                        break;
                                    case "property_agent_amount":
                                        string paamt = xr.ReadElementContentAsString();
                                        _read = true;
                                        // A failed parse leaves paa at 0, the same value stored in
                                        // Value1, so the sum below agrees with the stored amount;
                                        // owner_amount follows the same pattern into Value2.
                                        paa = 0;
                                        if (decimal.TryParse(paamt, out paa))
                                        {
                                            dr.SetField<decimal>("Value1", paa);
                                        }
                                        else
                                            dr.SetField<decimal>("Value1", 0);
                                        break;
                                    case "owner_amount":
                                        string oamt = xr.ReadElementContentAsString();
                                        _read = true;
                                        oa = 0;
                                        if (decimal.TryParse(oamt, out oa))
                                        {
                                            dr.SetField<decimal>("Value2", oa);
                                        }
                                        else
                                            dr.SetField<decimal>("Value2", 0);
                                        break;
                                }
                                break;
                        }
                    }

                    // With agent 300, owner 200 and share 75, ta is 500 and share is 375; these go
                    // into Value3 and Value4, the columns ConvertTransactionsToTable reads as
                    // TotalAmountPaid and ShareAmount.
                    ta = paa + oa;
                    share = ta * sa / 100;

                    dr.SetField<decimal>("Value4", share);
                    dr.SetField<decimal>("Value3", ta);
                    // The row gets a new GUID, the workpaper's ProfileID and the item's ID before
                    // it is added, as in the insert path of ConvertTransactionsFromTable.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<string>("ProfileID", _ProfileID);
                    dr.SetField<string>("ProfileDataID", _Item.ID);

                    // The row is added to tList.rmList, not _ItemTable; it appears in _ItemTable
                    // once ConvertTransactionsToTable runs again.
                    tList.rmList.Rows.Add(dr);

                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or adding, not only a null argument, is rethrown as
                // this critical TXDataException.
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PropertyExpenses import argument null error", ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Appends a bold heading, an eight-column table of _ItemTable rows and a total row to
        /// sectEmp. The total row reads the private totals, so SetTotals or DoTotals must have run
        /// after the last change for it to match the rows above.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            // prop as paragraph
            Paragraph paraP = sectEmp.AddParagraph();
            paraP.AddFormattedText("Property Expenses", TextFormat.Bold).Font.Size = Unit.FromPoint(12);
            paraP.AddLineBreak();

            Table tablePropEx = sectEmp.AddTable();
            tablePropEx.Style = "Table";
            tablePropEx.Borders.Color = PDFSetStyles.TableBorder;
            tablePropEx.Borders.Width = Unit.FromPoint(0.25);
            tablePropEx.Borders.Left.Width = Unit.FromPoint(0.5);
            tablePropEx.Borders.Right.Width = Unit.FromPoint(0.5);
            tablePropEx.Rows.LeftIndent = Unit.FromPoint(0);

            Column col;
            // Every column defaults to right alignment; the text cells override it per row. The
            // eight widths add up to 24 cm.
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //Date
            col = tablePropEx.AddColumn(Unit.FromCentimeter(6.0)); col.Format.Alignment = ParagraphAlignment.Right; //Expense Type
            col = tablePropEx.AddColumn(Unit.FromCentimeter(3.0)); col.Format.Alignment = ParagraphAlignment.Right; //Description
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //share of expenses
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //agent pay
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //owner pay
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //total pay
            col = tablePropEx.AddColumn(Unit.FromCentimeter(2.5)); col.Format.Alignment = ParagraphAlignment.Right; //share of pay

            Row row = tablePropEx.AddRow();
            // HeadingFormat makes MigraDoc repeat this header row at the top of each page the
            // table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = Unit.FromPoint(10);
            row.Shading.Color = PDFSetStyles.TableBlue;

            // Header cells 0 to 2 are left-aligned text headings and 3 to 7 right-aligned figures,
            // all aligned to the bottom of the row.
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Expense Type");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Description");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Share of Expenses");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Agent Amount Paid");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Owner Amount Paid");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[6].AddParagraph("Total Amount Paid");
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;
            row.Cells[7].AddParagraph("Share of Amount Paid");
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;

            tablePropEx.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, Unit.FromPoint(0.75), Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Each row prints its date in the current culture's short date format,
                    // ShareExpenses to four decimals and the amounts to two.
                    DateTime date = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal share = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal pap = _ItemTable.Rows[i].Field<decimal>("PropertyAgentAmountPaid");
                    decimal oap = _ItemTable.Rows[i].Field<decimal>("OwnerAmountPaid");
                    decimal tap = _ItemTable.Rows[i].Field<decimal>("TotalAmountPaid");
                    decimal sa = _ItemTable.Rows[i].Field<decimal>("ShareAmount");

                    row = tablePropEx.AddRow();
                    row.Format.Font.Size = Unit.FromPoint(10);
                    row.Format.Font.Bold = false;
                    row.TopPadding = Unit.FromPoint(1.5);
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(date.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    // Text columns are passed through DataHelper.DecodeString before printing.
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["ExpenseType"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(share.ToString("N4"));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(pap.ToString("N2"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(oap.ToString("N2"));
                    row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[6].AddParagraph(tap.ToString("N2"));
                    row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].AddParagraph(sa.ToString("N2"));
                }
            }

            // The total row leaves the text and share columns blank and shows the four sums from
            // SetTotals under their amount columns.
            row = tablePropEx.AddRow();
            row.TopPadding = Unit.FromPoint(1.5);
            row.Format.Font.Size = Unit.FromPoint(10);
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Total");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph("");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph("");
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalPropertyAgentPayment.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalOwnerPayment.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph(_TotalPayment.ToString("N2"));
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[7].AddParagraph(_TotalShare.ToString("N2"));
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table leaves space before whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
            // done with Property Expenses
        }
    }
}
