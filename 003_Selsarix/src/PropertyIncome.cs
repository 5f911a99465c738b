/*
 * Keeps a list of property income entries and moves them between three forms: the transaction rows
 * in tList.rmList, the editable DataTable _ItemTable, and XML Item elements. Each entry has a
 * date, a description, an agent amount, an owner amount and a total. ConvertTransactionsToTable
 * fills the table from the transaction rows, and ConvertTransactionsFromTable writes edits back,
 * matching rows by ID and adding new rows for IDs it cannot match. Table row events keep each
 * row's total equal to agent plus owner and refresh cached column totals, which the Ownership
 * percentage scales into share totals. TX15Import adds one transaction from an XML fragment, and
 * PrintToPdf renders the table with Total and Share rows taken from those cached totals.
 */
using System;
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Uses the table, transaction list, profile and dirty and set flags inherited from
    /// TableItemBase. The overrides here define the property income columns and map them onto the
    /// generic Date, Text1 and Value1 to Value3 transaction fields.
    /// </summary>
    class PropertyIncome : TableItemBase
    {
        #region Declarations
    
        /// <summary>
        /// Column sums over every row of _ItemTable. SetTotals rebuilds them from zero, and they
        /// stay as last computed until it runs again.
        /// </summary>
        private decimal _TotalPropertyAgentAmount = 0;
        private decimal _TotalOwnerAmount = 0;
        private decimal _TotalAmount = 0;
        /// <summary>
        /// The same three sums multiplied by _Ownership and divided by 100.
        /// </summary>
        private decimal _ShareTotalPropertyAgentAmount = 0;
        private decimal _ShareTotalOwnerAmount = 0;
        private decimal _ShareTotalAmount = 0;
        /// <summary>
        /// Percentage of the income that belongs to the owner. The default of 100 makes the share
        /// totals equal the full totals.
        /// </summary>
        private decimal _Ownership = 100;

        public decimal TotalPropertyAgentAmount
        {
            get { return _TotalPropertyAgentAmount; }
        }
        public decimal TotalOwnerAmount
        {
            get { return _TotalOwnerAmount; }
        }
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        public decimal ShareTotalPropertyAgentAmount
        {
            get { return _ShareTotalPropertyAgentAmount; }
        }
        public decimal ShareTotalOwnerAmount
        {
            get { return _ShareTotalOwnerAmount; }
        }
        public decimal ShareTotalAmount
        {
            get { return _ShareTotalAmount; }
        }
        public decimal Ownership
        {
            get { return _Ownership; }
            // Setting this marks the item dirty but does not recompute the share totals. They only
            // reflect the new percentage after SetTotals runs, for example through DoTotals.
            set { _Ownership = value; _isDirty = true; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Every constructor tags the item with the same workpaper type string. The other two
        /// constructors also pass the profile ID, and the display name, to the base class.
        /// </summary>
        public PropertyIncome()
        {
            _WorkpaperType = "Property Income";
        }

        public PropertyIncome(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Property Income";
        }
        public PropertyIncome(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Property Income";
        }
        #endregion

        #region Transactions

        /// <summary>
        /// Rebuilds _ItemTable from the transaction rows. Text1 becomes Description after
        /// DecodeString, Value1 becomes the agent amount, Value2 the owner amount and Value3 the
        /// total. Amounts are copied as stored and are not recalculated here.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            int iDay = 1;
            int iMnth = 1;
            int iYr = 1;

            // Clearing first means rows no longer in the transaction list do not linger in the
            // table. An empty transaction list leaves the table empty.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow dr = _ItemTable.NewRow();

                    dr.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    dr.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    dr.SetField("PropertyAgentAmount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    dr.SetField("OwnerAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    dr.SetField("TotalAmount", tList.rmList.Rows[i].Field<decimal>("Value3"));

                    // Dates are stored as eight-character yyyyMMdd text: characters 0 to 3 give
                    // the year, 4 and 5 the month, and 6 and 7 the day. A null date, or one of any
                    // other length, gets today's date instead.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string _d = tList.rmList.Rows[i].Field<string>("Date");
                        if (_d.Length == 8)
                        {
                            int.TryParse(_d.Substring(0, 4), out iYr);
                            int.TryParse(_d.Substring(4, 2), out iMnth);
                            int.TryParse(_d.Substring(6, 2), out iDay);

                            dr.SetField("DateCreated", new DateTime(iYr, iMnth, iDay));
                        }
                        else
                        {
                            dr.SetField("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        dr.SetField("DateCreated", DateTime.Today.Date);
                    }
                    
                    // The row keeps the transaction's ID. Because ID is the table's primary key,
                    // that is how ConvertTransactionsFromTable later finds the matching
                    // transaction again.
                    _ItemTable.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Pushes table edits back into tList.rmList after the base class has run. Each table row
        /// is looked up by ID with a linear scan of the transactions, so the work grows with table
        /// rows times transaction rows.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int i = 0;
                // go through table and update the transactions
                for (int r = 0; r < _ItemTable.Rows.Count; r++)
                {
                    i = 0;
                    // The loop stops at the first transaction with an equal ID. If none matches, i
                    // ends equal to the row count, which selects the add branch below.
                    while (i < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[r].Field<string>("ID"))
                            break;
                        i++;
                    }
                    // A match updates the date, description, amounts and Del flag in place.
                    // Transactions that have no table row with their ID are left untouched.
                    if (i < tList.rmList.Rows.Count)
                    {
                        // Written as yyyyMMdd so that ConvertTransactionsToTable can read it back
                        // with its eight-character parse. Descriptions are encoded here and
                        // decoded on the way back in.
                        tList.rmList.Rows[i].SetField("Date", _ItemTable.Rows[r].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[i].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("Description")));
                        tList.rmList.Rows[i].SetField("Value1", _ItemTable.Rows[r].Field<decimal>("PropertyAgentAmount"));
                        tList.rmList.Rows[i].SetField("Value2", _ItemTable.Rows[r].Field<decimal>("OwnerAmount"));
                        tList.rmList.Rows[i].SetField("Value3", _ItemTable.Rows[r].Field<decimal>("TotalAmount"));
                        tList.rmList.Rows[i].SetField("Del", _ItemTable.Rows[r].Field<bool>("Del"));
                    }
                    else
                    {
                        //Add new transaction as no match found
                        DataRow drnew = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        // The new transaction keeps the table row's ID, so the next pass updates
                        // it instead of adding it again. ProfileDataID and ProfileID tie it to
                        // this item and profile.
                        drnew.SetField("ID", _ItemTable.Rows[r].Field<string>("ID"));
                        drnew.SetField("ProfileDataID", _Item.ID);
                        drnew.SetField("ProfileID", _ProfileID);
                        drnew.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[r].Field<string>("Description")));
                        drnew.SetField("Date", _ItemTable.Rows[r].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        drnew.SetField("Value1", _ItemTable.Rows[r].Field<decimal>("PropertyAgentAmount"));
                        drnew.SetField("Value2", _ItemTable.Rows[r].Field<decimal>("OwnerAmount"));
                        drnew.SetField("Value3", _ItemTable.Rows[r].Field<decimal>("TotalAmount"));
                        drnew.SetField("Del", _ItemTable.Rows[r].Field<bool>("Del"));

                        tList.rmList.Rows.Add(drnew);
                    }
                }
            }
        }

        #endregion

        #region Data Table 

        /// <summary>
        /// Fills one column of a row from the text of one XML element during loading. The case
        /// labels match the element names written by WriteLocalXMLRow and CompileLocalXMLRow. Any
        /// other name, including Del, leaves the row unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime _dObj;
            decimal _decObj;
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // An unparsable date falls back to the profile start date. The value read back
                    // is the culture-formatted text that the XML writers produce.
                    _dObj = _Profile.StartDate;
                    if(DateTime.TryParse(strNodeValue,out _dObj))
                        row["DateCreated"] = _dObj;
                    else
                        row["DateCreated"] = _Profile.StartDate;
                    break;
                case "Description":
                    // Descriptions are encoded when written to XML, so they are decoded here so
                    // that the table holds plain text.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PropertyAgentAmount":
                    // Each amount that fails to parse is stored as zero instead of leaving the
                    // cell empty. A value such as "12.5" becomes 12.5, while "abc" becomes 0.
                    _decObj = 0;
                    if(decimal.TryParse(strNodeValue,out _decObj))
                        row["PropertyAgentAmount"] = _decObj;
                    else
                        row["PropertyAgentAmount"] = 0;
                    break;
                case "OwnerAmount":
                    _decObj = 0;
                    if (decimal.TryParse(strNodeValue, out _decObj))
                        row["OwnerAmount"] = _decObj;
                    else
                        row["OwnerAmount"] = 0;
                    break;
                case "TotalAmount":
                    _decObj = 0;
                    if (decimal.TryParse(strNodeValue, out _decObj))
                        row["TotalAmount"] = _decObj;
                    else
                        row["TotalAmount"] = 0;
                    break;
            }
            
            return row;
        }
        /// <summary>
        /// Returns an empty table for property income 
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            // ID is the primary key, so adding a second row with the same ID fails. Its default of
            // "1" is replaced by a GUID in TableNewRow while _isSet is true.
            DataTable dt = new DataTable("Data");
            DataColumn dc = new DataColumn("ID", System.Type.GetType("System.String"));
            dc.DefaultValue = "1";
            dt.Columns.Add(dc);

            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            dt.Columns.Add(dc);

            // DateCreated and the amount columns have no default value, so they stay empty until
            // TableNewRow, a loader or an edit fills them.
            dc = new DataColumn("DateCreated", typeof(DateTime));
            dt.Columns.Add(dc);
            dc = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("PropertyAgentAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);
            dc = new DataColumn("OwnerAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);
            dc = new DataColumn("TotalAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);

            dt.PrimaryKey = new DataColumn[] { dt.Columns["ID"] };

            // Called once the columns and key exist, so whatever SetTableHandlers attaches works
            // on the complete schema.
            SetTableHandlers(dt);

            return dt;
        }

        /// <summary>
        /// Writes one table row as an Item element. The Del column is not written, so it is not
        /// kept in this XML. Any failure is rethrown as TXDataException, keeping the original
        /// source and message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // A DateTime cell is written with ToString in the current culture. SetRowValues
                // reads it back with DateTime.TryParse, which also uses the current culture.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("PropertyAgentAmount", row["PropertyAgentAmount"].ToString());
                xwriter.WriteElementString("OwnerAmount", row["OwnerAmount"].ToString());
                xwriter.WriteElementString("TotalAmount", row["TotalAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch(Exception _xx)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome XML compile error", _xx.Message);
            }
        }
        /// <summary>
        /// Writes the same element layout as WriteLocalXMLRow, but to any XmlWriter. It returns
        /// that writer so that the caller can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("PropertyAgentAmount", row["PropertyAgentAmount"].ToString());
                xwriter.WriteElementString("OwnerAmount", row["OwnerAmount"].ToString());
                xwriter.WriteElementString("TotalAmount", row["TotalAmount"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception _xx)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome XML compile error", _xx.Message);
            }
        }
        /// <summary>
        /// Writes each entry of _List as an Item. Every entry must be a PropertyIncomeStruct,
        /// otherwise the cast fails and the error is rethrown as TXDataException. The struct's date
        /// and amount strings are written as they are, without parsing.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                PropertyIncomeStruct _obj;
                foreach (object obj in _List)
                {
                    _obj = (PropertyIncomeStruct)obj;
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is generated for every entry, so writing the same list twice
                    // gives different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", _obj.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(_obj.Description));
                    xwriter.WriteElementString("PropertyAgentAmount", _obj.PropertyAgentAmount);
                    xwriter.WriteElementString("OwnerAmount", _obj.OwnerAmount);
                    xwriter.WriteElementString("TotalAmount", _obj.TotalAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception _xx)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome XML compile error", _xx.Message);
            }
        }

        /// <summary>
        /// Wraps all rows in a Property_Income element with the same Item layout as the other
        /// writers. When the table is empty, nothing is written at all, not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Property_Income");

                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("PropertyAgentAmount", _ItemTable.Rows[i]["PropertyAgentAmount"].ToString());
                        xwriter.WriteElementString("OwnerAmount", _ItemTable.Rows[i]["OwnerAmount"].ToString());
                        xwriter.WriteElementString("TotalAmount", _ItemTable.Rows[i]["TotalAmount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception _xx)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome XML compile error", _xx.Message);
            }
        }
        /// <summary>
        /// Keeps TotalAmount equal to the agent amount plus the owner amount for the changed row.
        /// For example, 120.50 and 79.50 give 200.00. A null or unparsable amount counts as zero,
        /// because its ToString text fails to parse.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            decimal value1 = 0;
            decimal value2 = 0;

            // When _isSet is false, changes pass through without any recalculation or dirty
            // marking.
            if (_isSet)
            {
                if (!decimal.TryParse(dr["PropertyAgentAmount"].ToString(), out value1))
                    value1 = 0;
                if (!decimal.TryParse(dr["OwnerAmount"].ToString(), out value2))
                    value2 = 0;
                // _isSet is cleared before SetField, because writing TotalAmount changes the row
                // again. Without this, that change would re-enter this handler. The flag is
                // restored once the total is written.
                _isSet = false;
                try
                {
                    dr.SetField("TotalAmount", value1 + value2);
                }
                catch (Exception _xx)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome new row error", _xx.Message);
                }
                _isSet = true;
                _isDirty = true;

                // Column and share totals are refreshed after every handled row change.
                SetTotals();
            }
        }
        /// <summary>
        /// Gives a new row a GUID ID, the profile start date, a placeholder description and zero
        /// amounts. This happens only while _isSet is true; otherwise the row keeps its column
        /// defaults for the caller to fill.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet)
            {
                try
                {
                    dr.SetField("ID", Guid.NewGuid().ToString());
                    dr.SetField("DateCreated", _Profile.StartDate);
                    dr.SetField("Description", "[Enter Description]");
                    dr.SetField("PropertyAgentAmount", 0);
                    dr.SetField("OwnerAmount", 0);
                    dr.SetField("TotalAmount", 0);
                }
                catch (Exception _xx)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome new row error", _xx.Message);
                }
            }
            // Totals are recomputed whether or not _isSet is true.
            SetTotals();
        }

        /// <summary>
        /// Public way to run SetTotals, for example after Ownership changes or before PrintToPdf
        /// reads the cached totals.
        /// </summary>
        public void DoTotals()
        {
            SetTotals();
        }

        /// <summary>
        /// Recomputes all six totals from zero by summing each amount column over every row. A null
        /// or unparsable cell adds nothing. The share totals are then each sum times _Ownership
        /// over 100, so a 1,000.00 total at 25 percent ownership gives a 250.00 share.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalPropertyAgentAmount = 0;
            _TotalOwnerAmount = 0;
            _TotalAmount = 0;
            _ShareTotalPropertyAgentAmount = 0;
            _ShareTotalOwnerAmount = 0;
            _ShareTotalAmount = 0;

            int r;

            decimal _dec1 = 0;
            decimal _dec2 = 0;
            decimal _dec3 = 0;

            for (r = 0; r < _ItemTable.Rows.Count; r++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[r]["PropertyAgentAmount"].ToString(), out _dec1))
                    _dec1 = 0;
                _TotalPropertyAgentAmount += _dec1;

                if (!decimal.TryParse(_ItemTable.Rows[r]["OwnerAmount"].ToString(), out _dec2))
                    _dec2 = 0;
                _TotalOwnerAmount += _dec2;

                if (!decimal.TryParse(_ItemTable.Rows[r]["TotalAmount"].ToString(), out _dec3))
                    _dec3 = 0;
                _TotalAmount += _dec3;
            }
            _ShareTotalPropertyAgentAmount = (_TotalPropertyAgentAmount * _Ownership) / 100;
            _ShareTotalOwnerAmount = (_TotalOwnerAmount * _Ownership) / 100;
            _ShareTotalAmount = (_TotalAmount * _Ownership) / 100;
        }
	
        #endregion

        #region TX15Import
        /// <summary>
        /// Imports a property income item from an XML document.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            // Builds one transaction from the elements date, description, property_agent_amount
            // and owner_amount, then adds it to tList.rmList and returns true. Other elements are
            // ignored. A null reader adds nothing but still returns true.
            DateTime _date = new DateTime();

            string _desc;

            decimal _propamt = 0;
            decimal _ownramt = 0;
            decimal _totalamount = 0;

            // basic logic will be simple - need to go through watching for specific grammar
            try
            {
                if (xr != null)
                {
                    DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    bool _read = false;
                    // ReadElementContentAsString already moves the reader past the element it
                    // read. Setting _read skips the next Read call once, because calling Read
                    // again would step over the element that follows.
                    while ((_read && !xr.EOF) || xr.Read())
                    {
                        _read = false;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string strDate = xr.ReadElementContentAsString();
                                        _read = true;
                                        // Only ten-character dates are parsed. Any other length,
                                        // or text that does not parse, stores the profile start
                                        // date. Either way the value is stored in yyyyMMdd form.
                                        if (strDate.Length == 10)
                                        {
                                            if (DateTime.TryParse(strDate, out _date))
                                                dr.SetField("Date", _date.ToString("yyyyMMdd"));
                                            else
                                                dr.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            dr.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        break;
                                    case "description":
                                        _desc = xr.ReadElementContentAsString();
                                        _read = true;
                                        dr.SetField("Text1", _desc);
                                        break;
                                    case "property_agent_amount":
                                        string strPropAmt = xr.ReadElementContentAsString();
                                        _read = true;
                                        // A failed parse stores 0m and leaves _propamt at zero,
                                        // which also feeds the total below. A repeated element
                                        // overwrites the earlier value.
                                        _propamt = 0;
                                        if (decimal.TryParse(strPropAmt, out _propamt))
                                            dr.SetField("Value1", _propamt);
                                        else
                                            dr.SetField("Value1", 0m);
                                        break;
                                    case "owner_amount":
                                        string strOwnAmt = xr.ReadElementContentAsString();
                                        _read = true;
                                        // The owner amount follows the same rules, landing in
                                        // Value2 and in _ownramt for the total.
                                        _ownramt = 0;
                                        if (decimal.TryParse(strOwnAmt, out _ownramt))
                                            dr.SetField("Value2", _ownramt);
                                        else
                                            dr.SetField("Value2", 0m);
                                        break;
                                }
                                break;
                        }
                    }
                    // Value3 is computed from the parsed amounts, not read from the XML. An import
                    // that gives only one amount therefore has a total equal to that amount.
                    _totalamount = _propamt + _ownramt;
                    dr.SetField("Value3", _totalamount);
                    // The transaction always gets a new GUID, and ProfileID and ProfileDataID link
                    // it to this profile and item, as in ConvertTransactionsFromTable.
                    dr.SetField("ID", Guid.NewGuid().ToString());
                    dr.SetField("ProfileID", _ProfileID);
                    dr.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(dr);
                    _isDirty = true;
                }
            }
            catch (Exception _xx)
            {
                // Any failure inside the try, not only one caused by the argument, is rethrown
                // with this message. If it happens before the final Rows.Add, nothing is added.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, _xx.Source, "PropertyIncome import argument null error", _xx.Message);
            }
            return true;
        }
        #endregion

        #region PDF Print
        /// <summary>
        /// Adds a bold heading and a five-column table to the section. The table has a header row,
        /// one row per table entry, then a Total row and a Share row. Those two rows read the
        /// cached totals, so they match the entries only if SetTotals ran after the last change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph par = sectEmp.AddParagraph();
            par.AddFormattedText("Property Income", TextFormat.Bold).Font.Size = 12;
            par.AddLineBreak();

            Table tab = sectEmp.AddTable();
            tab.Style = "Table";
            tab.Borders.Color = PDFSetStyles.TableBorder;
            tab.Borders.Width = 0.25;
            tab.Borders.Left.Width = 0.5;
            tab.Borders.Right.Width = 0.5;
            tab.Rows.LeftIndent = 0;

            // The widths add up to 19cm. The date, description, agent, owner and total columns
            // follow in that order, matching the cell indexes 0 to 4 used below.
            Column col = tab.AddColumn("2.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;

            col = tab.AddColumn("6cm");
            col.Format.Alignment = ParagraphAlignment.Right;

            col = tab.AddColumn("3.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = tab.AddColumn("3.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = tab.AddColumn("3.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;

            Row row = tab.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page that the table
            // spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;

            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Agent Amount");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            row.Cells[3].AddParagraph("Owner Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            row.Cells[4].AddParagraph("Total Amount");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            tab.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> read the typed cells directly. The
                    // amounts print with N2, which gives two decimals and group separators in the
                    // current culture, so 1234.5 shows as 1,234.50 in an English culture.
                    DateTime _dt = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal _dec1 = _ItemTable.Rows[i].Field<decimal>("PropertyAgentAmount");
                    decimal _dec2 = _ItemTable.Rows[i].Field<decimal>("OwnerAmount");
                    decimal _dec3 = _ItemTable.Rows[i].Field<decimal>("TotalAmount");

                    row = tab.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    // The date and amount cells are shaded gray, and the description cell is left
                    // unshaded.
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(_dt.ToShortDateString());

                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    // Description is passed through DecodeString before printing.
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[2].AddParagraph(_dec1.ToString("N2"));

                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(_dec2.ToString("N2"));

                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(_dec3.ToString("N2"));
                }
            }

            // The Total row prints the unscaled column sums, with an empty description cell.
            row = tab.AddRow();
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

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalPropertyAgentAmount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalOwnerAmount.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            // The Share row prints the sums scaled by Ownership. For example, at 50 percent a
            // 400.00 total prints as 200.00.
            row = tab.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;

            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Share");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareTotalPropertyAgentAmount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_ShareTotalOwnerAmount.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_ShareTotalAmount.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table adds space before whatever the caller adds next
            // to the section.
            sectEmp.AddParagraph("");

        }

        #endregion
    }
}
