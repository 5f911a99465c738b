/*
 * Keeps a list of foreign income entries in the DataTable _ItemTable and converts them to and from
 * the generic transaction rows in tList.rmList. It also reads and writes them as XML, imports one
 * entry from an XmlReader, keeps four running totals and renders the entries as a PDF table. The
 * usual flow is that ConvertTransactionsToTable fills _ItemTable from rmList, and edits then raise
 * TableRowChanged, which recomputes the converted columns and the totals.
 * ConvertTransactionsFromTable then writes the rows back into rmList. The _isSet flag controls
 * whether the table event handlers do anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

namespace Selsarix
{
    /// <summary>
    /// Both conversion directions use one column mapping. Description goes to Text1, IncomeType to
    /// Text2, ForeignCurrency to Text3, ForeignAmount to Value1, ForeignTax to Value2, ExchangeRate
    /// to Value3, AmountAUD to Value4 and TaxAUD to Value5. Date is a DateTime in the table and an
    /// eight-character yyyyMMdd string in rmList.
    /// </summary>
    class ForeignIncome:TableItemBase
    {

        /// <summary>
        /// These four sums cover every row of _ItemTable and are rebuilt from zero by SetTotals.
        /// PrintToPdf prints them in its Total row without recomputing them, so the PDF shows
        /// whatever the last SetTotals call produced.
        /// </summary>
        private decimal _TotalForeignAmount;
        /// <summary>
        /// The public setters store the given value directly, but the next SetTotals call replaces
        /// it with the summed value.
        /// </summary>
        public decimal TotalForeignAmount { get { return _TotalForeignAmount; } set { _TotalForeignAmount = value; } }
        private decimal _TotalForeignTax;
        public decimal TotalForeignTax { get { return _TotalForeignTax; } set { _TotalForeignTax = value; } }
        private decimal _TotalAUDAmount;
        public decimal TotalAUDAmount { get { return _TotalAUDAmount; } set { _TotalAUDAmount = value; } }
        private decimal _TotalAUDTax;
        public decimal TotalAUDTax { get { return _TotalAUDTax; } set { _TotalAUDTax = value; } }

        /// <summary>
        /// Each constructor ends with the same fixed _WorkpaperType and _DisplayName, so all
        /// instances carry the same type label.
        /// </summary>
        public ForeignIncome()
        {
            _WorkpaperType = "Foreign Income";
            _DisplayName = "Foreign Income";
        }

        public ForeignIncome(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Foreign Income";
            _DisplayName = "Foreign Income";
        }

        /// <summary>
        /// strDisplayName is passed only to the base constructor. The body then assigns the fixed
        /// _DisplayName, as the other two constructors do.
        /// </summary>
        public ForeignIncome(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Foreign Income";
            _DisplayName = "Foreign Income";
        }

        /// <summary>
        /// Rebuilds _ItemTable from scratch using rmList, one item row per transaction row, in
        /// rmList order. Text columns pass through DataHelper.DecodeString and the five value
        /// columns are copied unchanged. If rmList is empty, the table is simply left empty.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first means the table ends up holding exactly the rows of rmList, with
            // nothing left over from an earlier load.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                DataRow dr;
                int day = 1, month = 1, year = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // NewRow raises the TableNewRow event. When _isSet is true, that handler fills
                    // in a fresh Guid ID and placeholder text, which the SetField calls below then
                    // overwrite with the stored values.
                    dr = _ItemTable.NewRow();
                    dr.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Description, IncomeType and ForeignCurrency are decoded here.
                    // ConvertTransactionsFromTable applies DataHelper.EncodeString when writing
                    // them back.
                    dr.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    dr.SetField<string>("IncomeType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    dr.SetField<string>("ForeignCurrency", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
                    dr.SetField<decimal>("ForeignAmount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    dr.SetField<decimal>("ForeignTax", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    dr.SetField<decimal>("ExchangeRate", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    dr.SetField<decimal>("AmountAUD", tList.rmList.Rows[i].Field<decimal>("Value4"));
                    dr.SetField<decimal>("TaxAUD", tList.rmList.Rows[i].Field<decimal>("Value5"));
                    // Each stored date becomes a DateTime. A null string, or one whose length is
                    // not exactly 8, falls back to DateTime.Today.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            // The eight characters are read as fixed fields: positions 0 to 3 give
                            // the year, 4 to 5 the month and 6 to 7 the day. This matches the
                            // yyyyMMdd format that ConvertTransactionsFromTable writes.
                            Int32.TryParse(strDate.Substring(0, 4), out year);
                            Int32.TryParse(strDate.Substring(4, 2), out month);
                            Int32.TryParse(strDate.Substring(6, 2), out day);
                            dr.SetField<DateTime>("Date", new DateTime(year, month, day));
                        }
                        else
                            dr.SetField<DateTime>("Date", DateTime.Today.Date);
                    }
                    else
                        dr.SetField<DateTime>("Date", DateTime.Today.Date);
                    // ID is the table's primary key, so adding a row whose ID is already present
                    // throws a ConstraintException. Adding also raises RowChanged. When _isSet is
                    // true, TableRowChanged then recomputes AmountAUD and TaxAUD from
                    // ForeignAmount times ExchangeRate, replacing the Value4 and Value5 just
                    // copied.
                    _ItemTable.Rows.Add(dr);
                }
            }

        }

        /// <summary>
        /// Writes every row of _ItemTable back into rmList, matching rows by ID. A row whose ID
        /// already exists there has its fields overwritten, and any other row is appended as a new
        /// transaction. Transactions whose ID appears in no item row are left as they are.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int i = 0;
                // The inner search is linear. It leaves i equal to rmList.Rows.Count when no ID
                // matches, and that value selects the append branch below. The total cost is the
                // number of item rows times the number of transactions.
                for (int r = 0; r < _ItemTable.Rows.Count; r++)
                {
                    i = 0;
                    while (i < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[r].Field<string>("ID"))
                            break;
                        i++;
                    }

                    if (i < tList.rmList.Rows.Count)
                    {
                        // The date is written in the eight-character yyyyMMdd form, which is the
                        // only length ConvertTransactionsToTable parses back.
                        tList.rmList.Rows[i].SetField<string>("Date", _ItemTable.Rows[r].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("Description")));
                        tList.rmList.Rows[i].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("IncomeType")));
                        tList.rmList.Rows[i].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("ForeignCurrency")));
                        tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[r].Field<decimal>("ForeignAmount"));
                        tList.rmList.Rows[i].SetField<decimal>("Value2", _ItemTable.Rows[r].Field<decimal>("ForeignTax"));
                        tList.rmList.Rows[i].SetField<decimal>("Value3", _ItemTable.Rows[r].Field<decimal>("ExchangeRate"));
                        tList.rmList.Rows[i].SetField<decimal>("Value4", _ItemTable.Rows[r].Field<decimal>("AmountAUD"));
                        tList.rmList.Rows[i].SetField<decimal>("Value5", _ItemTable.Rows[r].Field<decimal>("TaxAUD"));
                        // The Del flag is copied as is. This method removes no rows from rmList,
                        // whatever the flag holds.
                        tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[r].Field<bool>("Del"));
                    }
                    else
                    {
                        // New transactions are tied to their owner through ProfileDataID, taken
                        // from _Item.ID, and ProfileID, taken from _ProfileID. The existing-row
                        // branch above leaves these two fields unchanged.
                        DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        dr.SetField<string>("ID", _ItemTable.Rows[r].Field<string>("ID"));
                        dr.SetField<string>("ProfileDataID", _Item.ID);
                        dr.SetField<string>("ProfileID", _ProfileID);
                        dr.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("Description")));
                        dr.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("IncomeType")));
                        dr.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("ForeignCurrency")));
                        dr.SetField<string>("Date", _ItemTable.Rows[r].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        dr.SetField<decimal>("Value1", _ItemTable.Rows[r].Field<decimal>("ForeignAmount"));
                        dr.SetField<decimal>("Value2", _ItemTable.Rows[r].Field<decimal>("ForeignTax"));
                        dr.SetField<decimal>("Value3", _ItemTable.Rows[r].Field<decimal>("ExchangeRate"));
                        dr.SetField<decimal>("Value4", _ItemTable.Rows[r].Field<decimal>("AmountAUD"));
                        dr.SetField<decimal>("Value5", _ItemTable.Rows[r].Field<decimal>("TaxAUD"));
                        dr.SetField<bool>("Del", _ItemTable.Rows[r].Field<bool>("Del"));
                        tList.rmList.Rows.Add(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column of row from one stored XML node and returns the same row object. The
        /// node names handled are the element names written by WriteLocalXMLRow and
        /// CompileLocalXMLRow. Any other name leaves the row unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Find right field to adjust and adjust with string representation of object from storage
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    {
                        // A date that DateTime.TryParse rejects is replaced by _Profile.StartDate
                        // rather than left empty. WriteLocalXMLRow writes dates with
                        // DateTime.ToString(), so both sides use the current culture's format.
                        DateTime dt = _Profile.StartDate;
                        if (DateTime.TryParse(strNodeValue, out dt))
                            row["Date"] = dt;
                        else
                            row["Date"] = _Profile.StartDate;
                        break;
                    }
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "IncomeType":
                    row["IncomeType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ForeignCurrency":
                    row["ForeignCurrency"] = DataHelper.DecodeString(strNodeValue);
                    break;
                // Each numeric column uses the same rule: a value that decimal.TryParse rejects,
                // including an empty string, is stored as 0.
                case "ForeignAmount":
                    {
                        decimal dfvalue = 0;
                        if (decimal.TryParse(strNodeValue, out dfvalue))
                            row["ForeignAmount"] = dfvalue;
                        else
                            row["ForeignAmount"] = 0;
                        break;
                    }
                case "ForeignTax":
                    {
                        decimal dfvalue = 0;
                        if (decimal.TryParse(strNodeValue, out dfvalue))
                            row["ForeignTax"] = dfvalue;
                        else
                            row["ForeignTax"] = 0;
                        break;
                    }
                case "ExchangeRate":
                    {
                        decimal dfvalue = 0;
                        if (decimal.TryParse(strNodeValue, out dfvalue))
                            row["ExchangeRate"] = dfvalue;
                        else
                            row["ExchangeRate"] = 0;
                        break;
                    }
                case "AmountAUD":
                    {
                        decimal dfvalue = 0;
                        if (decimal.TryParse(strNodeValue, out dfvalue))
                            row["AmountAUD"] = dfvalue;
                        else
                            row["AmountAUD"] = 0;
                        break;
                    }
                case "TaxAUD":
                    {
                        decimal dfvalue = 0;
                        if (decimal.TryParse(strNodeValue, out dfvalue))
                            row["TaxAUD"] = dfvalue;
                        else
                            row["TaxAUD"] = 0;
                        break;
                    }
                // Unknown node names, including Del, which the XML writers never emit, are ignored
                // rather than treated as an error.
                default:
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the schema shared by every item row: eleven columns with ID as the single primary
        /// key.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable("Data");
            DataColumn dcol = new DataColumn("ID", Type.GetType("System.String"));
            // A row whose ID is never set gets "1". A second such row would then clash with the
            // primary key.
            dcol.DefaultValue = "1";
            dt.Columns.Add(dcol);

            // Del defaults to false, so rows added without touching it count as not deleted.
            dcol = new DataColumn("Del", Type.GetType("System.Boolean"));
            dcol.DefaultValue = false;
            dt.Columns.Add(dcol);

            // Date has no default value. Rows rely on TableNewRow or the conversion code to set
            // it.
            dcol = new DataColumn("Date", typeof(DateTime));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("Description", Type.GetType("System.String"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("IncomeType", Type.GetType("System.String"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("ForeignCurrency", Type.GetType("System.String"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("ForeignAmount", Type.GetType("System.Decimal"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("ForeignTax", Type.GetType("System.Decimal"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("ExchangeRate", Type.GetType("System.Decimal"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("AmountAUD", Type.GetType("System.Decimal"));
            dt.Columns.Add(dcol);

            dcol = new DataColumn("TaxAUD", Type.GetType("System.Decimal"));
            dt.Columns.Add(dcol);

            // Making ID the primary key enforces unique IDs within the table.
            // ConvertTransactionsFromTable depends on ID to find the matching transaction.
            DataColumn[] pk = new DataColumn[1];
            pk[0] = dt.Columns["ID"];
            dt.PrimaryKey = pk;

             // SetTableHandlers receives the finished table, with its columns and key already in
             // place, before it is returned.
             SetTableHandlers(dt);

            return dt;
        }

        /// <summary>
        /// Writes one row as an Item element, in the order ID, Date, text columns, amounts. The
        /// three text columns are encoded with DataHelper.EncodeString, and the remaining values
        /// use their default ToString form, which SetRowValues parses back. Any failure is rethrown
        /// as a Warning-level TXDataException.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
                xwriter.WriteElementString("ForeignCurrency", DataHelper.EncodeString(row["ForeignCurrency"].ToString()));
                xwriter.WriteElementString("ForeignAmount", row["ForeignAmount"].ToString());
                xwriter.WriteElementString("ForeignTax", row["ForeignTax"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteElementString("AmountAUD", row["AmountAUD"].ToString());
                xwriter.WriteElementString("TaxAUD", row["TaxAUD"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow, but it accepts any XmlWriter and
        /// returns that writer so the caller can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
                xwriter.WriteElementString("ForeignCurrency", DataHelper.EncodeString(row["ForeignCurrency"].ToString()));
                xwriter.WriteElementString("ForeignAmount", row["ForeignAmount"].ToString());
                xwriter.WriteElementString("ForeignTax", row["ForeignTax"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteElementString("AmountAUD", row["AmountAUD"].ToString());
                xwriter.WriteElementString("TaxAUD", row["TaxAUD"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes one Item element for each ForeignIncomeStruct in _List. The struct's string
        /// fields are written directly, with only the three text fields passed through
        /// EncodeString. An empty list writes nothing.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // The foreach casts each element to ForeignIncomeStruct. An element of another
                // type throws InvalidCastException, which the catch below turns into a
                // TXDataException.
                foreach (ForeignIncomeStruct orItem in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Every compiled item gets a new Guid. Compiling the same list twice therefore
                    // yields different IDs, and no ID from the struct is carried over.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", orItem.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(orItem.Description));
                    xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(orItem.IncomeType));
                    xwriter.WriteElementString("ForeignCurrency", DataHelper.EncodeString(orItem.ForeignCurrency));
                    xwriter.WriteElementString("ForeignAmount", orItem.ForeignAmount);
                    xwriter.WriteElementString("ForeignTax", orItem.ForeignTax);
                    xwriter.WriteElementString("ExchangeRate", orItem.ExchangeRate);
                    xwriter.WriteElementString("AmountAUD", orItem.AmountAUD);
                    xwriter.WriteElementString("TaxAUD", orItem.TaxAUD);
                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the whole table inside one Foreign_Income element, with each row in the same Item
        /// layout the other XML writers use.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // An empty table writes nothing at all, not even the Foreign_Income wrapper
                // element.
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Foreign_Income");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));
                        xwriter.WriteElementString("ForeignCurrency", DataHelper.EncodeString(_ItemTable.Rows[i]["ForeignCurrency"].ToString()));
                        xwriter.WriteElementString("ForeignAmount", _ItemTable.Rows[i]["ForeignAmount"].ToString());
                        xwriter.WriteElementString("ForeignTax", _ItemTable.Rows[i]["ForeignTax"].ToString());
                        xwriter.WriteElementString("ExchangeRate", _ItemTable.Rows[i]["ExchangeRate"].ToString());
                        xwriter.WriteElementString("AmountAUD", _ItemTable.Rows[i]["AmountAUD"].ToString());
                        xwriter.WriteElementString("TaxAUD", _ItemTable.Rows[i]["TaxAUD"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Runs after any row change. It keeps AmountAUD and TaxAUD equal to ForeignAmount and
        /// ForeignTax multiplied by ExchangeRate, marks the item dirty and refreshes the totals.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            // While _isSet is false, row changes pass through without any recalculation.
            if (_isSet)
            {
                decimal foreignamount;
                // Values are read through ToString and reparsed, so a DBNull cell, which gives an
                // empty string, counts as 0.
                if (!Decimal.TryParse(dr["ForeignAmount"].ToString(), out foreignamount))
                    foreignamount = 0;
                decimal foreigntax;
                if (!Decimal.TryParse(dr["ForeignTax"].ToString(), out foreigntax))
                    foreigntax = 0;
                decimal exchagerate;
                if (!Decimal.TryParse(dr["ExchangeRate"].ToString(), out exchagerate))
                    exchagerate = 0;
                // Clearing _isSet stops the RowChanged events raised by the two SetField calls
                // below from running this recalculation again.
                _isSet = false;
                try
                {
                    // For example, ForeignAmount 200 with ExchangeRate 0.65 gives AmountAUD 130,
                    // and ForeignTax 30 gives TaxAUD 19.5. An ExchangeRate of 0 makes both results
                    // 0.
                    dr.SetField<Decimal>("AmountAUD", foreignamount * exchagerate);
                    dr.SetField<Decimal>("TaxAUD", foreigntax * exchagerate);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome new row error", ex.Message);
                }
                _isSet = true;
                // The dirty flag and the totals are updated only after both converted columns have
                // been written.
                _isDirty = true;
                SetTotals();
            }
        }

        /// <summary>
        /// Fills a newly created row with defaults when _isSet is true. The row is not yet in the
        /// table at this point.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet)
            {
                try
                {
                    // Each new row gets a fresh Guid as its ID, so it does not clash with the
                    // primary key the way the column default "1" would.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<DateTime>("Date", _Profile.StartDate);
                    // The bracketed placeholder text stays in the row until the user or a
                    // conversion overwrites it.
                    dr.SetField<string>("Description", "[Enter Description]");
                    dr.SetField<string>("IncomeType", "[Enter Income Type]");
                    dr.SetField<string>("ForeignCurrency", "[Enter Currency]");
                    dr.SetField<int>("ForeignAmount", 0);
                    dr.SetField<int>("ForeignTax", 0);
                    dr.SetField<int>("ExchangeRate", 0);
                    dr.SetField<int>("AmountAUD", 0);
                    dr.SetField<int>("TaxAUD", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Warning, ex.Source, "ForeignIncome new row error", ex.Message);
                }
            }
            // SetTotals runs even when _isSet is false. The new row is not part of _ItemTable.Rows
            // yet, so the totals do not include it.
            SetTotals();
        }
        /// <summary>
        /// Rebuilds all four totals from zero by summing the matching column over every row of
        /// _ItemTable. With no rows, each total is 0.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalForeignAmount = 0;
            _TotalForeignTax = 0;
            _TotalAUDAmount = 0;
            _TotalAUDTax = 0;
            int i;
            decimal amt, tax, amtaud, taxaud;
            amt = 0;
            tax = 0;
            amtaud = 0;
            taxaud = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                // A cell that does not parse, such as DBNull, which gives an empty string, adds 0
                // instead of stopping the sum.
                if (!Decimal.TryParse(_ItemTable.Rows[i]["ForeignAmount"].ToString(), out amt))
                    amt = 0;
                _TotalForeignAmount += amt;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
               if (!Decimal.TryParse(_ItemTable.Rows[i]["ForeignTax"].ToString(), out tax))
                    tax = 0;
                _TotalForeignTax += tax;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[i]["AmountAUD"].ToString(), out amtaud))
                    amtaud = 0;
                _TotalAUDAmount += amtaud;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!Decimal.TryParse(_ItemTable.Rows[i]["TaxAUD"].ToString(), out taxaud))
                    taxaud = 0;
                _TotalAUDTax += taxaud;
            }
        }
        /// <summary>
        /// Reads one entry from xr and appends it to rmList as a single new transaction row. The
        /// reader is consumed to its end. Recognised element names fill the matching Date, Text or
        /// Value field, and any other node is skipped.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal dDecValue = 0;
            decimal dExchg = 0;

            try
            {
                if (xr != null)
                {
                    // Only one transaction row exists per call, so repeated elements with the same
                    // name overwrite the earlier value in that row.
                    DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    // The first Read positions the reader on its first node before the loop checks
                    // ReadState.
                    xr.Read();
                    // The loop ends once ReadState stops being Interactive, for example at the end
                    // of the input.
                    while (xr.ReadState == System.Xml.ReadState.Interactive)
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    // ReadElementContentAsString moves the reader past the
                                    // element's end tag. For that reason, only the default branch
                                    // and non-element nodes call Read explicitly.
                                    string svalue = xr.ReadElementContentAsString();
                                    // Only a ten-character value is handed to DateTime.TryParse.
                                    // Any other length, or a failed parse, stores
                                    // _Profile.StartDate in yyyyMMdd form.
                                    if (svalue.Length == 10)
                                    {
                                        DateTime dt;
                                        if (DateTime.TryParse(svalue, out dt))
                                            dr.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                        else
                                            dr.SetField<string>("Date", this._Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                        dr.SetField<string>("Date", this._Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "investment_description":
                                    string strdescription = xr.ReadElementContentAsString();
                                    // Text values go into the row exactly as read from the XML.
                                    dr.SetField<string>("Text1", strdescription);
                                    break;
                                case "foreign_income_type":
                                    string straddress = xr.ReadElementContentAsString();
                                    dr.SetField<string>("Text2", straddress);
                                    break;
                                case "foreign_currency":
                                    string strsuburb = xr.ReadElementContentAsString();
                                    dr.SetField<string>("Text3", strsuburb);
                                    break;
                                case "foreign_amount":
                                    string strgrossvalue = xr.ReadElementContentAsString();
                                    dDecValue = 0;
                                    if (Decimal.TryParse(strgrossvalue, out dDecValue))
                                        dr.SetField<decimal>("Value1", dDecValue);
                                    else
                                        dr.SetField<decimal>("Value1", 0);
                                    break;
                                case "foreign_tax_paid":
                                    string strfrkcredits = xr.ReadElementContentAsString();
                                    dDecValue = 0;
                                    if (Decimal.TryParse(strfrkcredits, out dDecValue))
                                        dr.SetField<decimal>("Value2", dDecValue);
                                    else
                                        dr.SetField<decimal>("Value2", 0);
                                    break;
                                case "exchange_rate":
                                    string strforeigntax = xr.ReadElementContentAsString();
                                    // A value that Decimal.TryParse rejects is stored as 100 in
                                    // Value3.
                                    dExchg = 100;
                                    if (Decimal.TryParse(strforeigntax, out dExchg))
                                        dr.SetField<decimal>("Value3", dExchg);
                                    else
                                        dr.SetField<decimal>("Value3", 100);
                                    break;
                                case "foreign_amount_aus_curr":
                                    string strfrkincome = xr.ReadElementContentAsString();
                                    dDecValue = 0;
                                    if (Decimal.TryParse(strfrkincome, out dDecValue))
                                        dr.SetField<decimal>("Value4", dDecValue);
                                    else
                                        dr.SetField<decimal>("Value4", 0);
                                    break;
                                case "foreign_tax_paid_aus_curr":
                                    string strnonfrkincome = xr.ReadElementContentAsString();
                                    dDecValue = 0;
                                    if (Decimal.TryParse(strnonfrkincome, out dDecValue))
                                        dr.SetField<decimal>("Value5", dDecValue);
                                    else
                                        dr.SetField<decimal>("Value5", 0);
                                    break;
                                // Unrecognised elements are stepped over with a single Read, and
                                // the loop carries on with the next node.
                                default:
                                    xr.Read();
                                    break;
                            }
                        }
                        else
                            xr.Read();
                    }
                    // The ID is a new Guid, and the ProfileID and ProfileDataID links are set
                    // here, after all elements have been read.
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<string>("ProfileID", _ProfileID);
                    dr.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(dr);
                    _isDirty = true;
                }

                // The method returns true both when a row was added and when xr is null, in which
                // case nothing is added.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from reading or from setting fields is rethrown as a Warning-level
                // TXDataException.
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "EmploymentRelated import argument null error", ex.Message);
            }
        }
        /// <summary>
        /// Appends a heading and a nine-column table to sectEmp. The table has a header row, one
        /// row per item in table order, and a Total row built from the stored total fields.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph para = sectEmp.AddParagraph();
            para.AddFormattedText("Other Foreign Income", TextFormat.Bold).Font.Size = 12;

            para.AddLineBreak();

            Table oTable = sectEmp.AddTable();
            oTable.Style = "Table";
            oTable.Borders.Color = PDFSetStyles.TableBorder;
            oTable.Borders.Width = 0.25;
            oTable.Borders.Left.Width = 0.5;
            oTable.Borders.Right.Width = 0.5;
            oTable.Rows.LeftIndent = 0;

            // The nine column widths add up to 25cm. Columns default to right alignment, and
            // individual cells below override this to left for the text columns.
            Column column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = oTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            Row row = oTable.AddRow();
            // With HeadingFormat set, the header row counts as a table heading, so the layout
            // repeats it when the table breaks across pages.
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
            row.Cells[2].AddParagraph("Income Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Foreign Currency");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Foreign Amount");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Foreign Tax");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[6].AddParagraph("Exchange Rate");
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;
            row.Cells[7].AddParagraph("Home Amount");
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;
            row.Cells[8].AddParagraph("Home Tax");
            row.Cells[8].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[8].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[8].Format.Font.Bold = true;


            // SetEdge draws a single-line box border, 0.75 wide, starting at column 0 of row 0,
            // which is the header row.
            oTable.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // The date and decimal cells are read with Field<T>, which expects each cell
                    // to hold a value of that type.
                    DateTime date = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal famount = _ItemTable.Rows[i].Field<decimal>("ForeignAmount");
                    decimal ftax = _ItemTable.Rows[i].Field<decimal>("ForeignTax");
                    decimal audamt = _ItemTable.Rows[i].Field<decimal>("AmountAUD");
                    decimal audtax = _ItemTable.Rows[i].Field<decimal>("TaxAUD");
                    decimal excrate = _ItemTable.Rows[i].Field<decimal>("ExchangeRate");
                    row = oTable.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // ToShortDateString formats the date using the current culture.
                    row.Cells[0].AddParagraph(date.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[3].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["ForeignCurrency"].ToString()));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    // Amounts are printed with two decimals and group separators. The exchange
                    // rate at cell 6 uses four decimals instead.
                    row.Cells[4].AddParagraph(famount.ToString("N2"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(ftax.ToString("N2"));
                    row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[6].AddParagraph(excrate.ToString("N4"));
                    row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].AddParagraph(audamt.ToString("N2"));
                    row.Cells[8].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[8].AddParagraph(audtax.ToString("N2"));
                }
            }
            // The Total row shows sums only in the two foreign columns and the two converted
            // columns. The exchange rate column is left blank, since rates are not summed.
            row = oTable.AddRow();
            row.TopPadding = 1.5;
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
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            // These values come from the fields last set by SetTotals. This method does not
            // recompute them.
            row.Cells[4].AddParagraph(_TotalForeignAmount.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalForeignTax.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph("");
            row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[7].AddParagraph(_TotalAUDAmount.ToString("N2"));
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[8].AddParagraph(_TotalAUDTax.ToString("N2"));
            row.Cells[8].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph is added after the table, so anything added to the section next
            // starts in a separate paragraph.
            Paragraph lbl = sectEmp.AddParagraph("");
        }
   }
}
