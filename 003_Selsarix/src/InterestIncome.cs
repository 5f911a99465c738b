/*
 * Keeps a profile's interest-income entries in an editable DataTable (_ItemTable) and moves them
 * to and from the generic transaction rows in tList.rmList. In those rows Text1 holds the encoded
 * Description, Value1 to Value4 hold Amount, ShareAmount, TaxWithheld and ShareTaxWithheld, and
 * Date holds DateCreated as a yyyyMMdd string. Edits to the table go through TableNewRow and
 * TableRowChanged, which fill in defaults and recompute the share columns from the Ownership
 * percentage. SetTotals sums the four money columns into the read-only totals. The class also
 * writes rows as XML, imports one entry from an XML reader, and renders the table with its totals
 * into a PDF section. The _isSet flag gates the edit handlers, and _isDirty marks unsaved changes.
 */
using System;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;


using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System.Collections.Generic;

namespace Selsarix
{
    /// <summary>
    /// Interest-income workpaper built on TableItemBase; the protected overrides supply the column
    /// layout and the row mapping for this kind of item.
    /// </summary>
    class InterestIncome : TableItemBase
    {
        /// <summary>
        /// Running sums of the four money columns. SetTotals zeroes and rebuilds them on each call,
        /// so they stay in step with _ItemTable only after it runs.
        /// </summary>
        private decimal _TotalAmount = 0;
        private decimal _TotalTax = 0;
        private decimal _TotalShareAmount = 0;
        private decimal _TotalShareTax = 0;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        public decimal TotalTax
        {
            get { return _TotalTax; }
        }
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
        }
        public decimal TotalShareTax
        {
            get { return _TotalShareTax; }
        }
        /// <summary>
        /// Ownership percentage used to derive the share columns. The default of 100 makes each
        /// share equal the full amount. For example, with 50 an Amount of 200 gives a ShareAmount
        /// of 100.
        /// </summary>
        private decimal _Ownership = 100;
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                // Setting this does not recompute the shares of rows already in the table; a row
                // picks up the new percentage only when it next changes or is imported.
                _Ownership = value;
                // Flags the item as changed so the new percentage counts as unsaved data.
                _isDirty = true;
            }
        }
        
        public InterestIncome(string strProfileID)
            : base(strProfileID)
        {
            // Both constructors set the same workpaper type label; only the base-class arguments
            // differ.
            _WorkpaperType = "Interest Income"; 
        }

        public InterestIncome(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName) 
        {
            _WorkpaperType = "Interest Income";
        }

        // GetData
        public override void GetData()
        {
            try
            {
                // Any failure in the base load is rethrown as a severe TXDataException carrying
                // the original source and message. In that case SetTotals is skipped.
                base.GetData();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                    e.Source, "InterestIncome getdata error", e.Message);
            }

            // Totals are rebuilt after a successful load so the Total properties match the loaded
            // rows.
            SetTotals();
		}

        // ConvertTransactionsToTable
        protected override void ConvertTransactionsToTable()
        {
            // The table is emptied first because ID is its primary key, and adding an ID that is
            // already present would be rejected.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // These hold the parsed year, month and day; each is overwritten by TryParse
                // before it is used.
                int idd = 1;
                int imm = 1;
                int iyy = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    // The ID is copied as is so that ConvertTransactionsFromTable can match the
                    // row back to its transaction by ID.
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text1 is stored encoded and decoded here for editing;
                    // ConvertTransactionsFromTable encodes it again on write-back.
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("TaxWithheld", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    row.SetField<decimal>("ShareTaxWithheld", tList.rmList.Rows[i].Field<decimal>("Value4"));
                    // A null Date, or one that is not exactly 8 characters long, falls back to
                    // today's date.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        String strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // The 8-character string is read as yyyyMMdd: characters 0 to 3 give the
                        // year, 4 to 5 the month and 6 to 7 the day, which is the format written
                        // back by ConvertTransactionsFromTable.
                        if (strDate.Length == 8)
                        {
                            Int32.TryParse(strDate.Substring(0, 4), out iyy);
                            Int32.TryParse(strDate.Substring(4, 2), out imm);
                            Int32.TryParse(strDate.Substring(6, 2), out idd);

                            row.SetField<DateTime>("DateCreated", new DateTime(iyy, imm, idd));
                        }
                        else
                        {
                            row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        // ConvertTransactionsFromTable
        protected override void ConvertTransactionsFromTable()
        {
            // Base processing runs first, before this class maps its own columns.
            base.ConvertTransactionsFromTable();
    
            if (_ItemTable.Rows.Count > 0)
            {
                // Each table row is matched to a transaction row by a linear search on ID. The
                // cost is the product of the two row counts.
                int j = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // check if key exists
                    j = 0;
                    for (; j < tList.rmList.Rows.Count; j++)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    // j reaches Count only when the inner loop found no matching ID, so this
                    // branch updates an existing transaction and the other branch creates one.
                    if (j < tList.rmList.Rows.Count)
                    {
                        tList.rmList.Rows[j].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[j].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("TaxWithheld"));
                        tList.rmList.Rows[j].SetField<decimal>("Value4", _ItemTable.Rows[i].Field<decimal>("ShareTaxWithheld"));
                        // The Del flag is copied across, so a row marked deleted in the table is
                        // marked on its transaction row rather than removed from rmList.
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // new
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        // The date is written as yyyyMMdd, the 8-character form that
                        // ConvertTransactionsToTable parses back.
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        row.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("TaxWithheld"));
                        row.SetField<decimal>("Value4", _ItemTable.Rows[i].Field<decimal>("ShareTaxWithheld"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(row);
                    }
                }
            }
		}

        // SetRowValues
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Parses one XML node's text into the matching column of row and returns the same row.
            // Unknown node names leave the row unchanged. Text that is not a valid number is
            // stored as 0, and text that is not a valid date is stored as the profile start date.
            DateTime dtDate;
            decimal dAmount;
            decimal dShareAmount;
            decimal dTaxWithheld;
            decimal dShareTaxWithheld;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // check if date and then set into row
                    dtDate = _Profile.StartDate;
                    // DateTime.TryParse uses the current culture, matching the DateTime.ToString()
                    // text written by the XML writers below.
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                    {
                        row["DateCreated"] = dtDate;
                    }
                    else
                    {
                        row["DateCreated"] = (DateTime)_Profile.StartDate;
                    }
                    break;
                case "Description":
                    // Decoding here mirrors the EncodeString call used when the Description
                    // element is written.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    // check if numeric and then set into row
                    dAmount = 0;
                    // For example, "12.50" stores 12.50, while "" or "abc" stores 0.
                    if (decimal.TryParse(strNodeValue, out dAmount))
                    {
                        row["Amount"] = dAmount;
                    }
                    else
                    {
                        row["Amount"] = 0;
                    }
                    break;
                case "ShareAmount":
                    // check if numeric and then set into row
                    dShareAmount = 0;
                    if (decimal.TryParse(strNodeValue, out dShareAmount))
                    {
                        row["ShareAmount"] = dShareAmount;
                    }
                    else
                    {
                        row["ShareAmount"] = 0;
                    }
                    break;
                case "TaxWithheld":
                    // check if numeric and then set into row
                    dTaxWithheld = 0;
                    if (decimal.TryParse(strNodeValue, out dTaxWithheld))
                    {
                        row["TaxWithheld"] = dTaxWithheld;
                    }
                    else
                    {
                        row["TaxWithheld"] = 0;
                    }
                    break;
                case "ShareTaxWithheld":
                    // check if numeric and then set into row
                    dShareTaxWithheld = 0;
                    if (decimal.TryParse(strNodeValue, out dShareTaxWithheld))
                    {
                        row["ShareTaxWithheld"] = dShareTaxWithheld;
                    }
                    else
                    {
                        row["ShareTaxWithheld"] = 0;
                    }
                    break;
                default:
                    break;
            }
            return row;
        }

        // GetEmptyTable
        protected override DataTable GetEmptyTable()
        {
            // Builds the empty item table: ID, Del, DateCreated, Description and the four decimal
            // money columns, keyed on ID.
            DataTable dtTable = new DataTable("Data");

			DataColumn dc;
			dc = new DataColumn("ID", System.Type.GetType("System.String"));
			// The ID default "1" is only a placeholder; TableNewRow replaces it with a new GUID
			// while _isSet is true.
			dc.DefaultValue = "1";
			dtTable.Columns.Add(dc);
            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            // New rows start undeleted, so ConvertTransactionsFromTable copies false into the
            // transaction's Del field unless the row is flagged.
            dc.DefaultValue = false;
            dtTable.Columns.Add(dc);
            // DateCreated has no default; TableNewRow supplies the profile start date.
            dc = new DataColumn("DateCreated", typeof(System.DateTime));
            dtTable.Columns.Add(dc);
			dc = new DataColumn("Description", System.Type.GetType("System.String"));
			dtTable.Columns.Add(dc);

			dc = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
			dtTable.Columns.Add(dc);

            dc = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            dtTable.Columns.Add(dc);

			dc = new DataColumn("TaxWithheld", System.Type.GetType("System.Decimal"));
			dtTable.Columns.Add(dc);

            dc = new DataColumn("ShareTaxWithheld", System.Type.GetType("System.Decimal"));
            dtTable.Columns.Add(dc);

			// Making ID the primary key means that two rows with the same ID are rejected by the
			// table.
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = dtTable.Columns["ID"];
            dtTable.PrimaryKey = PrimaryKeyColumns;

            // The table is passed to the base class's SetTableHandlers before it is returned.
            SetTableHandlers(dtTable);
			return dtTable;
		}

        // WriteLocalXMLRow
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            // Writes one Item element with the same child elements and order as
            // CompileLocalXMLRow. Any writer error is rethrown as a severe TXDataException.
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateCreated and the amounts are written with plain ToString(), so their text
                // depends on the current culture, the same one SetRowValues parses them with.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                // Only Description is encoded; the other values are written as their string forms.
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteElementString("TaxWithheld", row["TaxWithheld"].ToString());
                xwriter.WriteElementString("ShareTaxWithheld", row["ShareTaxWithheld"].ToString());
            
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                    e.Source, "InterestIncome XML compile error", e.Message);
            }
        }

        // CompileLocalXMLRow
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                // Same output as WriteLocalXMLRow, but on an XmlWriter. It returns that same
                // writer so callers can keep writing to it.
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteElementString("TaxWithheld", row["TaxWithheld"].ToString());
                xwriter.WriteElementString("ShareTaxWithheld", row["ShareTaxWithheld"].ToString());
            
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                    e.Source, "InterestIncome XML compile error", e.Message);
            }
        }

        // CompileLocalXMLStruct
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // Each list entry is cast to InterestIncomeStruct; an entry of any other type
                // throws, and the error is rethrown as a TXDataException.
                foreach (InterestIncomeStruct item in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is written as the ID on every call, so the same struct yields a
                    // different ID each time it is compiled.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    // The struct's fields are already strings and are written unchanged; only
                    // Description is encoded.
                    xwriter.WriteElementString("DateCreated", item.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(item.Description));
                    xwriter.WriteElementString("Amount", item.Amount);
                    xwriter.WriteElementString("ShareAmount", item.ShareAmount);
                    xwriter.WriteElementString("TaxWithheld", item.TaxWithheld);
                    xwriter.WriteElementString("ShareTaxWithheld", item.ShareTaxWithheld);
            
                    xwriter.WriteEndElement();           

                }
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                    e.Source, "InterestIncome XML compile error", e.Message);
            }
        }

        // ExportLocalXML
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // The Interest_Income wrapper element is written only when the table has rows, so
                // an empty table adds nothing to the output.
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Interest_Income");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());
                        xwriter.WriteElementString("TaxWithheld", _ItemTable.Rows[i]["TaxWithheld"].ToString());
                        xwriter.WriteElementString("ShareTaxWithheld", _ItemTable.Rows[i]["ShareTaxWithheld"].ToString());
            
                        xwriter.WriteEndElement();
                    }

                    xwriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                    e.Source, "InterestIncome XML compile error", e.Message);
            }
        }

        // TableNewRow
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
		{
			// Fills defaults into a newly created row: a GUID ID, the profile start date,
			// placeholder text and zero amounts. This happens only while _isSet is true.
			DataRow dr = e.Row;
            if (_isSet)
            {
                try
                {
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    dr.SetField<string>("Description", "[Enter Description]");
                    dr.SetField<int>("Amount", 0);
                    dr.SetField<int>("ShareAmount", 0);
                    dr.SetField<int>("TaxWithheld", 0);
                    dr.SetField<int>("ShareTaxWithheld", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Severe,
                    ex.Source, "InterestIncome new row error", ex.Message);
                }
            }
            // Totals are rebuilt whether or not defaults were applied.
            SetTotals();
		}

		// TableRowChanged
		protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
		{
			DataRow dr = e.Row;

            // When a row changes, its ShareAmount and ShareTaxWithheld are recomputed from Amount,
            // TaxWithheld and Ownership. For example, Amount 1000, TaxWithheld 100 and Ownership
            // 50 give 500 and 50.
            if (_isSet)
            {
                decimal dAmount;
                // An empty (DBNull) or non-numeric Amount turns into an empty or invalid string,
                // TryParse fails, and 0 is used.
                if (!decimal.TryParse(dr["Amount"].ToString(), out dAmount)) 
                { dAmount = 0; }
                decimal dTaxWithheld;
                if (!decimal.TryParse(dr["TaxWithheld"].ToString(), out dTaxWithheld)) 
                { dTaxWithheld = 0; }

                // Each SetField below raises RowChanged again. Clearing _isSet first makes those
                // nested calls skip this block instead of recursing.
                _isSet = false;
                try
                {
                    dr.SetField<decimal>("ShareAmount", dAmount * _Ownership / 100);
                    dr.SetField<decimal>("ShareTaxWithheld", dTaxWithheld * _Ownership / 100);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Severe,
                    ex.Source, "InterestIncome changed row error", ex.Message);
                }
                // Recalculation is re-enabled only after both share columns have been written.
                _isSet = true;
                // A recalculated row counts as an unsaved change.
                _isDirty = true;
            }
            SetTotals();
		}

        // DoTotals - set the totals
        public void DoTotals()
        {
            // Public entry point for recomputing totals, since SetTotals itself is protected.
            SetTotals();
        }
        // SetTotals - calculate the totals
        protected override void SetTotals()
        {
            // Totals are reset before summing so that repeated calls do not accumulate.
            _TotalAmount = 0;
            _TotalTax = 0;
            _TotalShareAmount = 0;
            _TotalShareTax = 0;

            int i;
            decimal dm1;
            decimal dm2;
            decimal dm3;
            decimal dm4;

            i = 0;
            dm1 = 0;
            dm2 = 0;
            dm3 = 0;
            dm4 = 0;
            // Each of the four loops sums one column. Values that fail to parse, such as DBNull,
            // count as 0. For example, Amount values 100 and DBNull give a TotalAmount of 100.
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out dm1)) 
                { dm1 = 0; }
                _TotalAmount += dm1;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["TaxWithheld"].ToString(), out dm2)) 
                { dm2 = 0; }
                _TotalTax += dm2;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out dm3)) 
                { dm3 = 0; }
                _TotalShareAmount += dm3;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareTaxWithheld"].ToString(), out dm4)) 
                { dm4 = 0; }
                _TotalShareTax += dm4;
            }
		}

        // TX15Import
        public bool TX15Import(XmlReader xr)
        {
            // Reads the XML reader to its end and builds a single transaction row from the date,
            // description, gross_interest and tfn_tax_withheld elements. If an element repeats,
            // its last value wins. It returns true whenever no exception occurs, including for a
            // null reader, which adds nothing.
            decimal dgrs = 0;
            decimal dshr = 0;
            decimal dtax = 0;
            decimal dsht = 0;

            try
            {
                if (xr != null)
                {
                    // The row is created from rmList's schema but is added to rmList only after
                    // the whole reader has been consumed.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    bool bAdvanced = false;
                    // ReadElementContentAsString already moves the reader past the element onto
                    // the next node. bAdvanced makes the loop examine that node before calling
                    // Read, which would otherwise skip it.
                    while (bAdvanced || xr.Read())
                    {
                        bAdvanced = false;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element.
                                switch (xr.Name)
                                {
                                    case "date":
                                        string _date = xr.ReadElementContentAsString();
                                        bAdvanced = true;
                                        // Only a 10-character string that DateTime.TryParse
                                        // accepts is used. Anything else stores the profile start
                                        // date in yyyyMMdd form.
                                        if (_date.Length == 10)
                                        {
                                            DateTime idate;
                                            if (DateTime.TryParse(_date, out idate))
                                            {
                                                row.SetField<string>("Date", idate.ToString("yyyyMMdd"));
                                                // This break leaves the switch, so the start-date
                                                // fallback below runs only when the date was
                                                // rejected.
                                                break;
                                            }
                                        }
                                        row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    case "description":
                                        string _desc = xr.ReadElementContentAsString();
                                        bAdvanced = true;
                                        row.SetField<string>("Text1", _desc);
                                        break;
                                    case "gross_interest":
                                        string _gross = xr.ReadElementContentAsString();
                                        bAdvanced = true;
                                        dgrs = 0;
                                        // A value that fails to parse stores 0 in Value1; TryParse
                                        // also sets dgrs to 0, so the share computed later is 0
                                        // too.
                                        if (!decimal.TryParse(_gross, out dgrs))
                                        {
                                            row.SetField<decimal>("Value1", 0);
                                            break;
                                        }
                                        row.SetField<decimal>("Value1", dgrs);
                                        break;
                                    case "tfn_tax_withheld":
                                        string _tax = xr.ReadElementContentAsString();
                                        bAdvanced = true;
                                        dtax = 0;
                                        if (!decimal.TryParse(_tax, out dtax))
                                        {
                                            row.SetField<decimal>("Value3", 0);
                                            break;
                                        }
                                        row.SetField<decimal>("Value3", dtax);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Shares are computed once, from the final gross and tax values. For example,
                    // gross 80 with Ownership 50 gives a share of 40; if an element is absent, its
                    // amount stays 0.
                    dshr = dgrs * _Ownership / 100;
                    dsht = dtax * _Ownership / 100;

                    row.SetField<decimal>("Value2", dshr);
                    row.SetField<decimal>("Value4", dsht);
                    // Each import gets a new GUID ID and is linked to this profile and item, as
                    // ConvertTransactionsFromTable does for new rows.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);

                    // The entry goes into rmList rather than _ItemTable; it appears in the table
                    // only after ConvertTransactionsToTable runs.
                    tList.rmList.Rows.Add(row);

                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Any read or parse exception is rethrown as a severe TXDataException with the
                // original message.
                throw new TXDataException(ErrorSeverity.Severe,
                ex.Source, "InterestIncome import argument null error", ex.Message);
            }
            return true;
        }

        // PrintToPdf
        public void PrintToPdf(Section sectEmp)
        {
            // Interest 
            Paragraph intHead = sectEmp.AddParagraph();
            // Renders a bold heading, then a six-column table: a header row, one row per item and
            // a totals row. The totals come from the stored fields, so SetTotals should have run
            // since the last change.
            intHead.AddFormattedText("Interest Income", TextFormat.Bold).Font.Size = 12;
            intHead.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;
            Column column;
            // The columns are 2.5 cm for the date, 4 cm for the description and 3.5 cm for each of
            // the four amounts, 20.5 cm in all.
            column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            Row row;
            // header
            row = table.AddRow();
            // MigraDoc repeats rows marked HeadingFormat at the top of each page the table spans.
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

            row.Cells[2].AddParagraph("Amount");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            row.Cells[3].AddParagraph("Share of Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            row.Cells[4].AddParagraph("Tax Withheld");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            row.Cells[5].AddParagraph("Share of Tax Withheld");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            // row
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Values are read straight from the typed columns of each row in table order;
                    // rows are not sorted or filtered, so rows flagged Del still print.
                    DateTime dt = _ItemTable.Rows[i].Field<DateTime>("DateCreated");

                    decimal dAmount = _ItemTable.Rows[i].Field<decimal>("Amount");
                    decimal dShareAm = _ItemTable.Rows[i].Field<decimal>("ShareAmount");
                    decimal dTax = _ItemTable.Rows[i].Field<decimal>("TaxWithheld");
                    decimal dShareTx = _ItemTable.Rows[i].Field<decimal>("ShareTaxWithheld");

                    row = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;

                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // ToShortDateString formats the date in the current culture.
                    row.Cells[0].AddParagraph(dt.ToShortDateString());

                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // "N2" gives group separators and two decimals; for example, 1234.5 prints as
                    // 1,234.50 under an English culture.
                    row.Cells[2].AddParagraph(dAmount.ToString("N2"));

                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(dShareAm.ToString("N2"));

                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].AddParagraph(dTax.ToString("N2"));
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;

                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].AddParagraph(dShareTx.ToString("N2"));
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                }
            }
            // row
            row = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.TopPadding = 1.5;

            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // An empty paragraph keeps the description cell present but blank in the totals row.
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalShareAmount.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalTax.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalShareTax.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;


			// Separator
			sectEmp.AddParagraph("");
		}
    }
}
