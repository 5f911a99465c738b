/*
 * Presents capital depreciable expense items for editing in a typed DataTable (_ItemTable) that
 * mirrors rows of the shared transaction list tList.rmList, whose generic Text, Value and Percent
 * columns hold the same data. ConvertTransactionsToTable rebuilds the item table from the
 * transactions, and ConvertTransactionsFromTable writes edits back by matching IDs. While rows are
 * edited, TableRowChanged and TableNewRow fill in defaults and derive the private and business
 * share amounts, guarded by the shared _isSet flag. SetTotals refreshes the column totals that
 * PrintToPdf shows. The XML writers emit items in the element layout SetRowValues reads, and
 * TX15Import adds a transaction from a different XML layout straight to the transaction list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Data;
using System.Windows.Controls;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Maps the generic transaction columns to named item columns: Text1 Description, Text2
    /// Supplier, Value1 AmountPaid, Value2 ShareAmountPrivate, Value3 ShareAmountBusiness, Percent1
    /// ShareExpenses, Percent2 ShareExpensesPrivate. Date is a yyyyMMdd string on the transaction
    /// side and a DateTime in the item table. This mapping has to stay identical in both conversion
    /// methods and in TX15Import.
    /// </summary>
    class CapitalDepreciable : TableItemBase
    {

        //Expenses
        private decimal _TotalAmount;

        /// <summary>
        /// Together with _TotalAmount, these hold column sums over _ItemTable, rebuilt from zero on
        /// every SetTotals call. A value assigned through the setters lasts only until the next row
        /// event recalculates the totals.
        /// </summary>
        private decimal _TotalShareAmountPrivate;
        private decimal _TotalShareAmountBusiness;

        //Public Members
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        public decimal TotalShareAmountPrivate
        {
            get { return _TotalShareAmountPrivate; }
            set { _TotalShareAmountPrivate = value; }
        }

        public decimal TotalShareAmountBusiness
        {
            get { return _TotalShareAmountBusiness; }
            set { _TotalShareAmountBusiness = value; }
        }

        //Constructors
        public CapitalDepreciable()
            : base()
        {
            _WorkpaperType = "Capital Depreciable";
            _DisplayName = "Capital Depreciable";
        }

        public CapitalDepreciable(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Capital Depreciable";
            _DisplayName = "Capital Depreciable";
        }

        public CapitalDepreciable(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            // _DisplayName is assigned after the base constructor runs, so the stored display name
            // is this literal whatever strDisplayName was passed.
            _WorkpaperType = "Capital Depreciable";
            _DisplayName = "Capital Depreciable";
        }

        //Functions
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first makes this a full rebuild, so running it twice yields one item row
            // per transaction rather than duplicates. When rmList is empty, the item table is
            // simply left empty.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                int dict_Day;
	            int dict_Month;
            	// dict_Year starts at 1 and the other two start unassigned; all three are written
            	// by the TryParse calls before the DateTime is built.
            	int dict_Year = 1;
                for(int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    // Each transaction row becomes one item row with the same ID, which is how
                    // ConvertTransactionsFromTable finds its way back. Del is not copied here, so
                    // the item column keeps its default of false.
                    row.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text fields are stored encoded in the transaction list and decoded here for
                    // display; EncodeString reverses this when writing back.
                    row.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField("Supplier", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    row.SetField("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField("ShareAmountPrivate", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField("ShareAmountBusiness", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    row.SetField("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));
                    row.SetField("ShareExpensesPrivate", tList.rmList.Rows[i].Field<decimal>("Percent2"));
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string dateX = tList.rmList.Rows[i].Field<string>("Date");
                        // Only an exact 8-character value is taken as yyyyMMdd: characters 0 to 3
                        // give the year, 4 and 5 the month, and 6 and 7 the day. Any other length,
                        // and a null value in the outer else, falls back to today's date.
                        if (dateX.Length == 8)
                        {
                            int.TryParse(dateX.Substring(0, 4), out dict_Year);
                            int.TryParse(dateX.Substring(4, 2), out dict_Month);
                            int.TryParse(dateX.Substring(6, 2), out dict_Day);
                            row.SetField("Date", new DateTime(dict_Year, dict_Month, dict_Day));
                        }
                        else
                        {
                            row.SetField("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField("Date", DateTime.Today.Date);
                    }
                    
                    _ItemTable.Rows.Add(row);
                }
                
            }
        }

        /// <summary>
        /// Pushes item table edits back into rmList. The base implementation runs first; the loop
        /// below then only updates or appends transaction rows and never removes one.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int itterator = 0;
                // For each item row, a linear search over rmList looks for the same ID, so the
                // pass costs items times transactions comparisons. The index is reset per item
                // because after the inner loop it doubles as the position of the match.
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    itterator = 0;
                    for (; itterator < tList.rmList.Rows.Count; itterator++)
                    {
                        if (tList.rmList.Rows[itterator].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID")) { break; }
                    }

                    // An index equal to the row count means the inner loop ran off the end without
                    // a match. A match overwrites every mapped field, with Date turned back into a
                    // yyyyMMdd string, text re-encoded, and the Del flag copied as well.
                    if (itterator < tList.rmList.Rows.Count) //matching ID transaction
                    {
                        //edit to current transaction table
                        tList.rmList.Rows[itterator].SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[itterator].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[itterator].SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Supplier")));
                        tList.rmList.Rows[itterator].SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[itterator].SetField("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmountPrivate"));
                        tList.rmList.Rows[itterator].SetField("Value3", _ItemTable.Rows[i].Field<decimal>("ShareAmountBusiness"));
                        tList.rmList.Rows[itterator].SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        tList.rmList.Rows[itterator].SetField("Percent2", _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate"));
                        tList.rmList.Rows[itterator].SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        //add to current transaction table
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        // Unmatched item rows become new transactions that keep the item's ID, so
                        // a second write-back finds and updates them instead of adding them again.
                        // ProfileDataID and ProfileID tie the new row to this item and profile.
                        row.SetField("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField("ProfileDataID", _Item.ID);
                        row.SetField("ProfileID", _ProfileID);
                        row.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Supplier")));
                        row.SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        row.SetField("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmountPrivate"));
                        row.SetField("Value3", _ItemTable.Rows[i].Field<decimal>("ShareAmountBusiness"));
                        row.SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        row.SetField("Percent2", _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate"));
                        row.SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);

                    }                            //endif else
                }                                //endfor
            }                                    //endif
        }                                        //endfunction

        /// <summary>
        /// Fills one item row from a single XML child element, chosen by element name; it is the
        /// reading side of the Compile and Write methods below. Unknown names are ignored and the
        /// row is returned unchanged. Unparsable numbers become 0 and an unparsable date becomes
        /// the profile start date.
        /// </summary>
        protected override DataRow SetRowValues(String strNodeName, String strNodeValue, DataRow row)
        {
            decimal testx;
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // The initial value is not what ends up in the row on failure, because
                    // DateTime.TryParse overwrites its out argument; the else branch restores the
                    // start date. Parsing uses the current culture, matching the culture-dependent
                    // row["Date"].ToString() used by the writers.
                    DateTime dtype = _Profile.StartDate;
                    if(DateTime.TryParse(strNodeValue, out dtype))
                    {
                        row["Date"] = dtype;
                    }
                    else
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    break;
                case "Description":
                    // Text arrives encoded with DataHelper.EncodeString, as the writers emit it,
                    // and is decoded before storage.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Supplier":
                    row["Supplier"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    testx = new decimal(0);
                    // Decimal.TryParse also uses the current culture, so a value written under one
                    // decimal separator may fail to parse under another and is then stored as 0.
                    if(Decimal.TryParse(strNodeValue, out testx))
                    {
                        row["ShareExpenses"] = testx;
                    }
                    else
                    {
                        row["ShareExpenses"] = 0;
                    }
                    break;
                case "ShareExpensesPrivate":
                    testx = new decimal(0);
                    if (Decimal.TryParse(strNodeValue, out testx))
                    {
                        row["ShareExpensesPrivate"] = testx;
                    }
                    else
                    {
                        row["ShareExpensesPrivate"] = 0;
                    }
                    break;
                case "AmountPaid":
                    testx = new decimal(0);
                    if (Decimal.TryParse(strNodeValue, out testx))
                    {
                        row["AmountPaid"] = testx;
                    }
                    else
                    {
                        row["AmountPaid"] = 0;
                    }
                    break;
                case "ShareAmountPrivate":
                    testx = new decimal(0);
                    if (Decimal.TryParse(strNodeValue, out testx))
                    {
                        row["ShareAmountPrivate"] = testx;
                    }
                    else
                    {
                        row["ShareAmountPrivate"] = 0;
                    }
                    break;
                case "ShareAmountBusiness":
                    testx = new decimal(0);
                    if (Decimal.TryParse(strNodeValue, out testx))
                    {
                        row["ShareAmountBusiness"] = testx;
                    }
                    else
                    {
                        row["ShareAmountBusiness"] = 0;
                    }
                    break;
                default:
                    break;

            }
            return row;
        }

        /// <summary>
        /// Builds the empty item schema. ID is a string primary key defaulting to "1", so adding a
        /// row whose ID is already present raises a constraint error; TableNewRow normally replaces
        /// it with a GUID. Date and the decimal columns have no default and start as DBNull until
        /// set.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");
            DataColumn dc;

            dc = new DataColumn("ID", System.Type.GetType("System.String"));
            dc.DefaultValue = "1";
            table.Columns.Add(dc);
            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            table.Columns.Add(dc);
            dc = new DataColumn("Date", typeof(DateTime));
            table.Columns.Add(dc);
            dc = new DataColumn("Description", System.Type.GetType("System.String"));
            table.Columns.Add(dc);
            dc = new DataColumn("Supplier", System.Type.GetType("System.String"));
            table.Columns.Add(dc);
            dc = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            table.Columns.Add(dc);
            dc = new DataColumn("ShareExpensesPrivate", System.Type.GetType("System.Decimal"));
            table.Columns.Add(dc);
            dc = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            table.Columns.Add(dc);
            dc = new DataColumn("ShareAmountPrivate", System.Type.GetType("System.Decimal"));
            table.Columns.Add(dc);
            dc = new DataColumn("ShareAmountBusiness", System.Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = table.Columns["ID"];
            table.PrimaryKey = PrimaryKeyColumns;

            // The table goes through SetTableHandlers before it is returned, so that happens
            // before any caller adds rows.
            SetTableHandlers(table);
            return table;
        }

        /// <summary>
        /// Writes one Item element with the same child names that SetRowValues reads. Date and
        /// numbers go through ToString() in the current culture, and text is encoded. Any writer
        /// failure is rethrown as a TXDataException with Terminate severity, carrying the original
        /// source and message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Supplier", DataHelper.EncodeString(row["Supplier"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmountPrivate", row["ShareAmountPrivate"].ToString());
                xwriter.WriteElementString("ShareAmountBusiness", row["ShareAmountBusiness"].ToString());
                xwriter.WriteEndElement();
                
            }
            catch (Exception excp)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapDepreciable XML compile error", excp.Message);
            }

        }

        /// <summary>
        /// Produces the same output as WriteLocalXMLRow but for any XmlWriter, and returns the
        /// writer so calls can be chained; only the error text differs.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Supplier", DataHelper.EncodeString(row["Supplier"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmountPrivate", row["ShareAmountPrivate"].ToString());
                xwriter.WriteElementString("ShareAmountBusiness", row["ShareAmountBusiness"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception excp)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable XML compile error", excp.Message);
            }  

        }
        
        /// <summary>
        /// Writes one Item per entry in _List, and each entry must be a CapDeprecItemsStruct. The
        /// foreach cast sits outside the try, so a wrong element type surfaces as an
        /// InvalidCastException rather than a TXDataException. The struct fields are already
        /// strings and are written as given, apart from encoding the text.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {

            foreach (CapDeprecItemsStruct row in _List)
            {
                try
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is issued for every item, so repeated compiles of the same list
                    // produce different IDs and none is carried over from the source.
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", row.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(row.Description));
                    xwriter.WriteElementString("Supplier", DataHelper.EncodeString(row.Supplier));
                    xwriter.WriteElementString("ShareExpenses", row.ShareExpenses);
                    xwriter.WriteElementString("ShareExpensesPrivate", row.ShareExpensesPrivate);
                    xwriter.WriteElementString("AmountPaid", row.AmountPaid);
                    xwriter.WriteElementString("ShareAmountPrivate", row.ShareAmountPrivate);
                    xwriter.WriteElementString("ShareAmountBusiness", row.ShareAmountBusiness);
                    xwriter.WriteEndElement();

                }
                catch (Exception excp)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable XML compile error", excp.Message);
                }
            }
            return xwriter;
        }

        /// <summary>
        /// Writes nothing at all, not even an empty wrapper, when the item table has no rows;
        /// otherwise every row is wrapped in one Capital_Depreciable element. Unlike the Compile
        /// methods, it reads _ItemTable directly rather than receiving a row.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            if (_ItemTable.Rows.Count > 0)
            {

                xwriter.WriteStartElement("Capital_Depreciable");

                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    try
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("Supplier", DataHelper.EncodeString(_ItemTable.Rows[i]["Supplier"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("ShareExpensesPrivate", _ItemTable.Rows[i]["ShareExpensesPrivate"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmountPrivate", _ItemTable.Rows[i]["ShareAmountPrivate"].ToString());
                        xwriter.WriteElementString("ShareAmountBusiness", _ItemTable.Rows[i]["ShareAmountBusiness"].ToString());
                        xwriter.WriteEndElement();

                    }
                    catch (Exception excp)
                    {
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable export XML compile error", excp.Message);
                    }
                }
                xwriter.WriteEndElement();                    //endLocalDepreciable
            }
        }                                                     //endExportLocal

        /// <summary>
        /// Recomputes the two share amounts of the changed row from its amount and percentages.
        /// _isSet acts as a re-entry guard: it is cleared while the derived columns are written so
        /// those writes do not run the calculation again, and it is restored afterwards. SetTotals
        /// runs whether or not the guard let the calculation run.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {

            if (_isSet)
            {
                DataRow dr = e.Row;

                decimal testx;
                

                decimal deprecAmount;
                decimal temp_ShareAmountPrivate;
                decimal temp_Percent2;

                // Despite its name, temp_ShareAmountPrivate holds the ShareExpenses percentage. A
                // value that does not parse, including DBNull whose ToString() is empty, counts as
                // 100, and so does an unparsable private percentage; an unparsable amount counts
                // as 0.
                if(!decimal.TryParse(dr["ShareExpenses"].ToString(), out temp_ShareAmountPrivate))
                {
                    temp_ShareAmountPrivate= new Decimal(100);
                }

                if (!decimal.TryParse(dr["ShareExpensesPrivate"].ToString(), out temp_Percent2))
                {
                    temp_Percent2 = new Decimal(100);
                }

                if(!decimal.TryParse(dr["AmountPaid"].ToString(), out testx))
                {
                    testx = new Decimal(0);
                }

                // Only the upper bound is enforced: a percentage above 100 is cut to 100 both for
                // this calculation and in the row itself. These two writes happen while _isSet is
                // still true, unlike the derived writes below.
                if (temp_ShareAmountPrivate > 100)
                {
                    temp_ShareAmountPrivate = 100;
                    dr.SetField("ShareExpenses", new Decimal(100));
                }

                if(temp_Percent2 > 100)
                {
                    temp_Percent2 = 100;
                    dr.SetField("ShareExpensesPrivate", new Decimal(100));
                }

                // The shared amount is the paid amount times the share percentage. Example:
                // AmountPaid 2000 with ShareExpenses 50 gives 1000. With ShareExpensesPrivate 20,
                // the business share is 1000 × 80 / 100 = 800 and the private share is 1000 × 20 /
                // 100 = 200, so the two always add up to the shared amount.
                deprecAmount = (testx * temp_ShareAmountPrivate / 100);      //Share of cin

                // Cleared so that the SetField calls below, which change the row again, skip the
                // calculation block if this handler is re-entered.
                _isSet = false;
                try
                {
                    dr.SetField("ShareAmountBusiness", deprecAmount * (100 - temp_Percent2) / 100);  //Business of Shared
                    dr.SetField("ShareAmountPrivate", deprecAmount * temp_Percent2 / 100);    //Amt*percent

                }
                catch (Exception excp)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable changed row error", excp.Message);
                }
                
                _isSet = true;
                // Unsaved changes are flagged only when the calculation actually ran.
                _isDirty = true;
            }
            SetTotals();
        }

        /// <summary>
        /// When _isSet is true, gives a new row its starting values: a GUID as ID so it does not
        /// clash with the primary key, the profile start date, placeholder text, a 100 percent
        /// share with 0 percent private, and zero amounts. With _isSet false, the row keeps the
        /// column defaults from GetEmptyTable.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet)
            {
                try
                {
                    dr.SetField("ID", System.Guid.NewGuid().ToString());
                    dr.SetField("Date", _Profile.StartDate);
                    dr.SetField("Description", "[Enter Description]");
                    dr.SetField("Supplier", "[Enter Supplier Name]");
                    dr.SetField("ShareExpenses", 100);
                    dr.SetField("ShareExpensesPrivate", 0);
                    dr.SetField("AmountPaid", 0);
                    dr.SetField("ShareAmountPrivate", 0);
                    dr.SetField("ShareAmountBusiness", 0);
                }
                catch (Exception excp)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable new row error", excp.Message);
                }
                
            }
            // Totals are recomputed here as well, even though a new row's amounts are zero at this
            // point.
            SetTotals();
        }

        /// <summary>
        /// Resets the three totals to zero, then sums AmountPaid, ShareAmountPrivate and
        /// ShareAmountBusiness over every item row in three separate passes. A cell that does not
        /// parse, such as DBNull, adds 0. Example: rows with AmountPaid 2000 and 500 give a
        /// _TotalAmount of 2500; with an empty table all three totals stay 0.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = new decimal(0);
            _TotalShareAmountPrivate = new decimal(0);
            _TotalShareAmountBusiness = new decimal(0);

            int i;
            decimal testx = new decimal(0);
            decimal test2 = new decimal(0);
            decimal test3 = new decimal(0);

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out testx))
                {
                    testx = new decimal(0);
                }
                _TotalAmount += testx;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[i]["ShareAmountPrivate"].ToString(), out test2))
                {
                    test2 = new decimal(0);
                }
                _TotalShareAmountPrivate += test2;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[i]["ShareAmountBusiness"].ToString(), out test3))
                {
                    test3 = new decimal(0);
                }
                _TotalShareAmountBusiness += test3;
            }
        }


        /// <summary>
        /// Reads one item from an element-based XML stream and appends it as a new transaction
        /// directly to rmList, bypassing _ItemTable. ConvertTransactionsToTable has to run
        /// afterwards for it to appear among the items. Element names are matched case-sensitively
        /// in lower case. A null reader adds nothing yet still returns true, and any failure inside
        /// is rethrown as TXDataException.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            // These locals carry parsed values into the share calculation after the loop. An
            // element missing from the input leaves its value at 0 there, while the row column
            // keeps whatever NewTransactionRow gave it.
            decimal AmountPaid = 0;
            decimal sharePerc = 0;
            decimal ShareAmountBusiness = 0;
            decimal ShareAmountPrivate = 0;
            decimal Percent2 = 0;

            try
            {
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // ReadElementContentAsString moves the reader past the element it consumed,
                    // often onto the next element already. The current node is therefore tested
                    // before Read() is called, which would otherwise skip that element. The loop
                    // ends only when Read() returns false, so it consumes the rest of the reader
                    // and yields one transaction per call.
                    while (xr.NodeType == XmlNodeType.Element || xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string dater = xr.ReadElementContentAsString();
                                    // Only a 10-character value is parsed, using the current
                                    // culture; any other length or a failed parse stores the
                                    // profile start date. Either way, Date is stored in the
                                    // transaction's yyyyMMdd form.
                                    if (dater.Length==10)
                                    {                                       
                                        DateTime datepart;
                                        if (DateTime.TryParse(dater, out datepart))
                                        {
                                            row.SetField("Date", datepart.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            row.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }                            
                                    }
                                    else
                                    {
                                        row.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    break;
                                case "description":
                                    string description = xr.ReadElementContentAsString();
                                    row.SetField("Text1", description);
                                    break;
                                case "supplier":
                                    string supplier = xr.ReadElementContentAsString();
                                    row.SetField("Text2", supplier);
                                    break;
                                case "share_percentage_deduction":
                                    string ShareExPercent = xr.ReadElementContentAsString();
                                    // Presetting 100 has no effect because TryParse overwrites it;
                                    // the else branch restores 100 for both the calculation and
                                    // the row when the text does not parse. A missing element
                                    // leaves sharePerc at its initial 0.
                                    sharePerc = new decimal(100);
                                    if(Decimal.TryParse(ShareExPercent, out sharePerc))
                                    {
                                        row.SetField("Percent1", sharePerc);
                                    }
                                    else
                                    {
                                        sharePerc = new decimal(100);
                                        row.SetField("Percent1", new decimal(100));
                                    }
                                    
                                    break;
                                case "private_use_percentage":
                                    string PrivPercent = xr.ReadElementContentAsString();
                                    // An unparsable private percentage is stored as 0, and
                                    // Percent2 is already 0 after the failed TryParse, so the
                                    // calculation agrees with the row.
                                    Percent2 = new decimal(0);
                                    if(Decimal.TryParse(PrivPercent, out Percent2))
                                    {
                                        row.SetField("Percent2", Percent2);
                                    }
                                    else
                                    {
                                        row.SetField("Percent2", new decimal(0));
                                    }
                                    
                                    break;
                                case "amount_paid":
                                    string amt_paidX = xr.ReadElementContentAsString();
                                    AmountPaid = new decimal(0);
                                    if(Decimal.TryParse(amt_paidX, out AmountPaid))
                                    {
                                        row.SetField("Value1", AmountPaid);
                                    }
                                    else
                                    {
                                        row.SetField("Value1", new decimal(0));
                                    }
                                    
                                    break;
                                default:
                                    //unknown node
                                    xr.Read();
                                    // For an unrecognised element, Read() moves to the next node,
                                    // which may be its first child, and the loop keeps scanning.
                                    // Children of unknown elements are therefore still matched by
                                    // name.
                                    break;
                            }
                        }
                    }

                    // The local names do not match their content, but the stored values agree with
                    // TableRowChanged. The shared amount is AmountPaid × share% / 100; Value3
                    // (business) gets shared × (100 − private%) / 100, and Value2 (private) gets
                    // shared × private% / 100. Example: amount 1000, share 80 and private 25 give
                    // shared 800, Value3 600 and Value2 200.
                    ShareAmountBusiness = (AmountPaid * sharePerc / 100);      //Share of cin
                    ShareAmountPrivate = (ShareAmountBusiness * (100 - Percent2) / 100);  //Business of Shared
                    ShareAmountBusiness = (ShareAmountBusiness * Percent2 / 100);    //Amt*percent

                    row.SetField("Value2", ShareAmountBusiness);
                    row.SetField("Value3", ShareAmountPrivate);

                    // Each import gets a new GUID ID, so importing the same data twice yields two
                    // separate transactions.
                    row.SetField("ID", System.Guid.NewGuid().ToString());
                    row.SetField("ProfileID", _ProfileID);
                    row.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }
            catch (Exception excp)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Terminate, excp.Source, "CapitalDepreciable import argument null error", excp.Message);
            }
            return true;
        }


        /// <summary>
        /// Appends a bold heading and an eight-column table to the given section: a header row, one
        /// row per item and a closing Total row. The totals come from the fields last filled by
        /// SetTotals rather than being recomputed here, so they match the rows only if SetTotals
        /// ran after the last change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Table tablex;

            Paragraph para = sectEmp.AddParagraph();
            para.AddFormattedText("Capital Depreciable Expenses", TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            tablex = sectEmp.AddTable();
            tablex.Style = "Table";
            tablex.Borders.Color = PDFSetStyles.TableBorder;
            tablex.Borders.Width = 0.25;
            tablex.Borders.Left.Width = 0.5;
            tablex.Borders.Right.Width = 0.5;
            tablex.Rows.LeftIndent = 0;

                                        // Before you can add a row, you must define the columns
                                        // Create the item table
            Column column;
            // The eight widths add up to 25.5 cm. Every column is right-aligned by default, and
            // individual cells override this below.
            column = tablex.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tablex.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
                                // Create the header of the table

            Row row = tablex.AddRow();
            // HeadingFormat marks this row as a table heading, which MigraDoc repeats at the top
            // of each page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Supplier");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Share Expenses");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Share Expenses (Private)");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Amount");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[6].AddParagraph("Amount Share (Private)");
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;
            row.Cells[7].AddParagraph("Amount Share (Business)");
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;
                                      
            tablex.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);

                                // fill table
            if (this._ItemTable.Rows.Count > 0)
            {
                // Each item row prints its date in the current culture's short form, decoded text,
                // the two percentages with four decimals (N4) in cells 3 and 4, and the three
                // amounts with two decimals (N2) in cells 5 to 7.
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                                //PRINT ROWS
                    DateTime tempDate = _ItemTable.Rows[i].Field<DateTime>("Date");

                    // Field<decimal> and Field<DateTime> raise an InvalidCastException on a DBNull
                    // cell, so every printed column needs a value in each row.
                    decimal v0 = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal v2 = _ItemTable.Rows[i].Field<decimal>("ShareAmountPrivate");
                    decimal v3 = _ItemTable.Rows[i].Field<decimal>("ShareAmountBusiness");
                    decimal test3 = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal test6 = _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate");

                    row = tablex.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = (Unit)1.5;
                    
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(tempDate.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Supplier"].ToString()));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(test3.ToString("N4"));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(test6.ToString("N4"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(v0.ToString("N2"));
                    row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[6].AddParagraph(v2.ToString("N2"));
                    row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[7].AddParagraph(v3.ToString("N2"));
                    row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                }
            }

            // The Total row leaves the text and percentage cells empty and fills only the three
            // amount columns from the stored totals.
            row = tablex.AddRow();
            row.TopPadding = (Unit)1.5;
            row.Format.Font.Size = 10;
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
            row.Cells[4].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph("");
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph(_TotalShareAmountPrivate.ToString("N2"));
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[7].AddParagraph(_TotalShareAmountBusiness.ToString("N2")); 
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table separates it from whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
    }
}
