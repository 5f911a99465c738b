/*
 * Keeps overseas allowance transactions as rows in a display table, with a date, income type,
 * description, currency, foreign amount, exchange rate and home amount for each.
 * ConvertTransactionsToTable loads rows from the shared transaction memory table tList.rmList into
 * _ItemTable, decoding text and parsing yyyyMMdd dates. ConvertTransactionsFromTable writes them
 * back, matching rows by ID and appending any that are not found. Row events fill in defaults,
 * recompute the home amount as foreign amount times rate, and refresh the cached totals while
 * _isSet is true. The XML writers emit an Item element per row, SetRowValues parses those element
 * values back, and PrintToPdf renders the rows and totals with MigraDoc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using System.Windows;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using GalvaRo.Framework.Library;


namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    // represents the transaction data for allowances received overseas
    // extends the TableItemBase
    class AllowancesOS : TableItemBase
    {
        // workpaper specific totals
        private decimal _TotalAmountOS;
        /// <summary>
        /// Sum of the AmountHome column, paired with _TotalAmountOS above. Both are rebuilt from
        /// scratch by SetTotals, so they are only as current as the last row event or SetTotals
        /// call.
        /// </summary>
        private decimal _TotalAmountHome;

        #region Public Properties

        // total amount in foreign currency
        public decimal TotalAmountOS
        {
            get
            {
                // Returns the cached sum without recalculating it, so a value read before any row
                // event may not match the table.
                return _TotalAmountOS;
            }
            set
            {
                // A value set here is replaced the next time SetTotals runs, which happens on
                // every new or changed row.
                _TotalAmountOS = value;
            }
        }

        // total amount converted to domestic currency
        public decimal TotalAmountHome
        {
            get
            {
                // Cached like TotalAmountOS and refreshed only by SetTotals.
                return _TotalAmountHome;
            }
            set
            {
                // Overwritten by the next SetTotals call.
                _TotalAmountHome = value;
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Sets the workpaper type that identifies this kind of item; the two other constructors
        /// set the same values after calling the base constructor.
        /// </summary>
        public AllowancesOS()
        {
            _WorkpaperType = "AllowancesOS";
            _DisplayName = "AllowancesOS";
        }

        public AllowancesOS(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "AllowancesOS";
            _DisplayName = "AllowancesOS";
        }

        public AllowancesOS(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            // These assignments run after the base constructor, so _DisplayName holds the
            // workpaper name once construction finishes.
            _WorkpaperType = "AllowancesOS";
            _DisplayName = "AllowancesOS";
        }

        #endregion


        #region Virtual Method Implementions

        // copies the transactions into the table for UI display
        protected override void ConvertTransactionsToTable()
        {
            // Clears the table before reloading. ID is the primary key, so re-adding rows with IDs
            // that are already present would throw a ConstraintException.
            _ItemTable.Clear();

            // from transaction memory table to table for UI display
            if (tList.rmList.Rows.Count > 0)
            {
                // iYear starts at 1, but iDay and iMonth get their values only through the
                // TryParse out parameters below.
                int iDay, iMonth;
                int iYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // On a DataTable, NewRow raises TableNewRow and Rows.Add raises RowChanged. If
                    // _isSet is true here, defaults are applied and AmountHome is recomputed from
                    // AmountOS and ExchangeRate, replacing the stored Value2.
                    DataRow dr = _ItemTable.NewRow();
                    // The transaction ID becomes the display row's primary key, which lets
                    // ConvertTransactionsFromTable find the row again.
                    dr.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text columns are stored encoded in the transaction table and decoded for
                    // display. ConvertTransactionsFromTable encodes them again on the way back.
                    dr.SetField("IncomeType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1"))); // string Income Type
                    dr.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2"))); // string Description
                    dr.SetField("Currency", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3"))); // string Currency
                    // Value1, Value2 and Percent1 must hold values, because Field<decimal> throws
                    // an InvalidCastException on DBNull.
                    dr.SetField("AmountOS", tList.rmList.Rows[i].Field<decimal>("Value1")); // amount in foreign currency
                    dr.SetField("AmountHome", tList.rmList.Rows[i].Field<decimal>("Value2")); // amount converted to home currency
                    dr.SetField("ExchangeRate", tList.rmList.Rows[i].Field<decimal>("Percent1")); // exchange rate

                    // assign transaction date
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        // The date is stored as an eight-character yyyyMMdd string: characters 0
                        // to 3 hold the year, 4 to 5 the month and 6 to 7 the day.
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            // A failed TryParse sets its out value to 0. A month or day of 0 makes
                            // the DateTime constructor throw ArgumentOutOfRangeException.
                            int.TryParse(strDate.Substring(0, 4), out iYear);
                            int.TryParse(strDate.Substring(4, 2), out iMonth);
                            int.TryParse(strDate.Substring(6, 2), out iDay);
                            dr.SetField("Date", new DateTime(iYear, iMonth, iDay));
                        }
                        else
                        {
                            // A date string of any length other than eight falls back to today's
                            // date rather than failing.
                            dr.SetField("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        // A null date also falls back to today's date.
                        dr.SetField("Date", DateTime.Today.Date);
                    }

                    // Adding the row raises RowChanged, which recomputes AmountHome and the totals
                    // when _isSet is true.
                    _ItemTable.Rows.Add(dr);
                }
            }
        }

        // virtual method to copy data table rows and items back to transactions
        protected override void ConvertTransactionsFromTable()
        {
            // The base class conversion runs first, then this workpaper's own columns are copied
            // back.
            base.ConvertTransactionsFromTable();


            if (_ItemTable.Rows.Count > 0)
            {
                // Holds the index of the matching transaction row. When the search below ends at
                // Rows.Count, no match was found.
                int iSearch = 0;    // the search row for local transaction memory table

                // for each profile table row, copy to transaction memory table
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // find in transaction memory table
                    iSearch = 0;

                    // A linear search by ID for every display row, so the cost grows with display
                    // rows times transaction rows.
                    for (iSearch = 0; iSearch < tList.rmList.Rows.Count; iSearch++)
                    {
                        // Both IDs are strings, so == compares their text, not their references.
                        if (tList.rmList.Rows[iSearch].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    // found in local memory transactions table
                    if (iSearch < tList.rmList.Rows.Count)
                    {
                        // copy over updated transaction item
                        tList.rmList.Rows[iSearch].SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        // Text is encoded before storing, mirroring the decode in
                        // ConvertTransactionsToTable. Above, the date goes back as yyyyMMdd so it
                        // parses again on the next load.
                        tList.rmList.Rows[iSearch].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeType"))); // string Income Type
                        tList.rmList.Rows[iSearch].SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description"))); // string Description
                        tList.rmList.Rows[iSearch].SetField("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Currency"))); // string Currency
                        tList.rmList.Rows[iSearch].SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountOS")); // amount in foreign currency
                        tList.rmList.Rows[iSearch].SetField("Value2", _ItemTable.Rows[i].Field<decimal>("AmountHome")); // amount converted to home currency
                        tList.rmList.Rows[iSearch].SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ExchangeRate")); // exchange rate
                        // The Del flag is copied across, so a deletion is only marked here. The
                        // transaction row is not removed.
                        tList.rmList.Rows[iSearch].SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    // not found
                    else
                    {
                        // A display row with no matching transaction ID becomes a new transaction
                        // row with the same ID, so the next save finds it and updates it instead
                        // of adding it again.
                        DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        dr.SetField("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        // ProfileDataID and ProfileID tie the new transaction to this workpaper
                        // item and its profile. Updated rows above keep their existing links.
                        dr.SetField("ProfileDataID", _Item.ID);
                        dr.SetField("ProfileID", _ProfileID);
                        dr.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeType"))); // string Income Type
                        dr.SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description"))); // string Description
                        dr.SetField("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Currency"))); // string Currency
                        // Uses the same yyyyMMdd format that ConvertTransactionsToTable expects
                        // when it reads the date back.
                        dr.SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        dr.SetField("Value1", _ItemTable.Rows[i].Field<decimal>("AmountOS")); // amount in foreign currency
                        dr.SetField("Value2", _ItemTable.Rows[i].Field<decimal>("AmountHome")); // amount converted to home currency
                        dr.SetField("Percent1", _ItemTable.Rows[i].Field<decimal>("ExchangeRate")); // exchange rate
                        dr.SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        // The row joins the shared table, so later searches in this loop can match
                        // its ID.
                        tList.rmList.Rows.Add(dr);
                    }
                }
            }
        }

        // set row values
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Maps one XML element name onto its column. Names not listed leave the row unchanged,
            // and the same row is returned so values can build up across calls.
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // If the text does not parse, the profile start date is used. The text comes
                    // from DateTime.ToString in the writers, so it round-trips only under the same
                    // culture settings.
                    DateTime dtDate = _Profile.StartDate;
                    if (!DateTime.TryParse(strNodeValue, out dtDate))
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    else
                    {
                        row["Date"] = dtDate;
                    }
                    break;
                case "IncomeType":
                    // Text was encoded by the XML writers, so it is decoded here before it goes
                    // into the table.
                    row["IncomeType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Currency":
                    row["Currency"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AmountOS":
                    // Text that does not parse as a decimal stores 0, so a bad value never leaves
                    // the column empty.
                    decimal dcAmountOS = new decimal(0);
                    if (!decimal.TryParse(strNodeValue, out dcAmountOS))
                    {
                        row["AmountOS"] = 0;
                    }
                    else
                    {
                        row["AmountOS"] = dcAmountOS;
                    }
                    break;
                case "ExchangeRate":
                    decimal dcExchangeRate = new decimal(0);
                    // An unparsable rate stores 0, which makes the recomputed home amount 0 once
                    // the row changes.
                    if (!decimal.TryParse(strNodeValue, out dcExchangeRate))
                    {
                        row["ExchangeRate"] = 0;
                    }
                    else
                    {
                        row["ExchangeRate"] = dcExchangeRate;
                    }
                    break;
                // The saved home amount is read as it stands. TableRowChanged may replace it with
                // foreign amount times rate when the row is committed.
                case "AmountHome":
                    decimal dcAmountHome = new decimal(0);
                    if (!decimal.TryParse(strNodeValue, out dcAmountHome))
                    {
                        row["AmountHome"] = 0;
                    }
                    else
                    {
                        row["AmountHome"] = dcAmountHome;
                    }
                    break;
            }
            return row;
        }

        // virtual method to build the data table for this workpaper
        // builds the schema only
        protected override DataTable GetEmptyTable() // returns the schema
        {
            // Builds only the schema. Rows come from ConvertTransactionsToTable or from the XML
            // load through SetRowValues.
            DataTable dt = new DataTable("Data");

            // add the columns    
            DataColumn dc = new DataColumn("ID", System.Type.GetType("System.String"));
            // The default ID of "1" applies only when TableNewRow does not run with _isSet true.
            // In that case the row gets a new GUID instead.
            dc.DefaultValue = "1";
            dt.Columns.Add(dc);

            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            // New rows start undeleted. The flag is copied to the transaction table on save.
            dc.DefaultValue = false;
            dt.Columns.Add(dc);

            // Date has no default value. TableNewRow sets it to the profile start date.
            dc = new DataColumn("Date", typeof(DateTime));
            dt.Columns.Add(dc);            

            dc = new DataColumn("IncomeType", System.Type.GetType("System.String"));   
            dt.Columns.Add(dc);

            dc = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);

            dc = new DataColumn("Currency", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);

            dc = new DataColumn("AmountOS", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);

            dc = new DataColumn("AmountHome", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);

            dc = new DataColumn("ExchangeRate", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);

            // add the primary key info
            DataColumn[] dcKeys = new DataColumn[1];
            // With ID as the primary key, adding a duplicate ID throws a ConstraintException, and
            // rows can be looked up with Rows.Find.
            dcKeys[0] = dt.Columns["ID"];
            dt.PrimaryKey = dcKeys;

            // Attach the event handlers for the DataTable
            SetTableHandlers(dt);

            // The table is returned with its event handlers already attached, so later NewRow, Add
            // and field edits raise the row events.
            return dt;
        }


        // writes a row of item data
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            // Writes the same Item element as CompileLocalXMLRow, but to an XmlTextWriter. Date
            // and amounts use ToString in the current culture, which SetRowValues parses back.
            try
            {
                // <Item>
                // local transaction description fields
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());                
                xwriter.WriteElementString("Date", row["Date"].ToString());
                // Text fields are encoded before writing and decoded again by SetRowValues on
                // load.
                xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("AmountOS", row["AmountOS"].ToString());
                xwriter.WriteElementString("AmountHome", row["AmountHome"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteEndElement();

            }
            catch (Exception ex)
            {
                // Any writer or column error is rethrown as a critical TXDataException that
                // carries the source and message of the original exception.
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "AllowancesOS XML compile operation error", ex.Message);
            }

            return;
        }

        // writes a row of item data
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                // <Item>
                // local transaction description fields
                xwriter.WriteStartElement("Item");
                // Element names match the cases in SetRowValues, so a written row can be read back
                // field by field. Del is not written.
                xwriter.WriteElementString("ID", row["ID"].ToString());                
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("AmountOS", row["AmountOS"].ToString());
                xwriter.WriteElementString("AmountHome", row["AmountHome"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteEndElement();

            }
            catch (Exception ex)
            {
                // Errors are wrapped the same way as in WriteLocalXMLRow.
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "AllowancesOS XML compile operation error", ex.Message);
            }

            // The writer is returned so the caller can keep writing to it.
            return xwriter;
        }

        // this workpaper writes no structure data
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            // Writes nothing and returns the writer unchanged, because this workpaper has no
            // structure data.
            return xwriter;
        }


        // exports the allowance transaction data
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            // An empty table writes nothing at all, not even an empty AllowancesOS element.
            if (_ItemTable.Rows.Count > 0)
            {
                try
                {
                    // <AllowancesOS>
                    xwriter.WriteStartElement("AllowancesOS");
                    // transaction data
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        // <Item>
                        // local transaction description fields
                        xwriter.WriteStartElement("Item");
                        // Each row is written in the same Item layout as CompileLocalXMLRow,
                        // nested inside one AllowancesOS element.
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("Currency", DataHelper.EncodeString(_ItemTable.Rows[i]["Currency"].ToString()));
                        xwriter.WriteElementString("AmountOS", _ItemTable.Rows[i]["AmountOS"].ToString());
                        xwriter.WriteElementString("AmountHome", _ItemTable.Rows[i]["AmountHome"].ToString());
                        xwriter.WriteElementString("ExchangeRate", _ItemTable.Rows[i]["ExchangeRate"].ToString());
                        xwriter.WriteEndElement();

                    }
                    // </AllowancesOS>
                    xwriter.WriteEndElement();
                }
                catch (Exception ex)
                {
                    // Wrapped the same way. If a row fails partway, the elements already written
                    // stay in the writer's output.
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "AllowancesOS XML compile operation error", ex.Message);
                }
            }
        }
        #endregion


        #region Events

        // event handler for new row assignments (default values)
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            // NewRow raises this event before the row is in the table, so the defaults below are
            // set on a detached row.
            DataRow dr = e.Row;

            if (_isSet)
            {
                try
                {
                    // A new GUID keeps the primary key unique. The later default of exchange rate
                    // 1 makes the home amount equal the foreign amount until the rate is edited.
                    dr.SetField("ID", System.Guid.NewGuid().ToString());
                    dr.SetField("Date", _Profile.StartDate);
                    dr.SetField("IncomeType", "");
                    // Bracketed placeholder text marks fields the user has not filled in yet.
                    dr.SetField("Description", "[Description]");
                    dr.SetField("Currency", "[Currency]");
                    dr.SetField("AmountOS", 0);
                    dr.SetField("AmountHome", 0);
                    dr.SetField("ExchangeRate", 1);
                }
                catch (Exception ex)
                {
                    // A failure while setting defaults is rethrown as a critical TXDataException.
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "AllowancesOS new row error", ex.Message);
                }
            }

            // Runs even when _isSet is false. The new row is not in the table yet, so the totals
            // cover only the existing rows.
            SetTotals();
        }

        // event handler for changed rows, recalculates the home currency amount
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet)
            {
                decimal dcAmountOS = new decimal(0);
                decimal dcExchangeRate = new decimal(0);
                // Values are parsed from their string form, so DBNull, which gives an empty
                // string, counts as 0.
                if (!decimal.TryParse(dr["AmountOS"].ToString(), out dcAmountOS))
                {
                    dcAmountOS = new decimal(0);
                }
                if (!decimal.TryParse(dr["ExchangeRate"].ToString(), out dcExchangeRate))
                {
                    dcExchangeRate = new decimal(0);
                }
                // SetField raises RowChanged again. Clearing _isSet first stops this handler from
                // recalculating in an endless loop. For example, 250 times 0.8 stores 200 without
                // starting another pass.
                _isSet = false;
                try
                {
                    dr.SetField("AmountHome", dcAmountOS * dcExchangeRate);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "AllowancesOS changed row error", ex.Message);
                }
                // Recalculation is turned back on and the item is marked as needing a save.
                _isSet = true;
                _isDirty = true;
            }

            // Totals are refreshed after every row change, including changes made while _isSet is
            // false.
            SetTotals();            
        }

        #endregion

        #region Totals

        // recalc totals
        protected override void SetTotals()
        {
            // Both totals are reset and summed again from every row, so deleted-flagged rows still
            // in the table are counted.
            _TotalAmountOS = new decimal(0);
            _TotalAmountHome = new decimal(0);

            int i;
            decimal estAmountOS = new decimal(0), estAmountHome = new decimal(0);

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                // Parsing the string form treats empty or unparsable cells as 0. For example, rows
                // with AmountOS 100 and an empty cell give a total of 100.
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountOS"].ToString(), out estAmountOS))
                {
                    estAmountOS = new decimal(0);
                }
                _TotalAmountOS += estAmountOS;

                // Sums the stored home amounts rather than recomputing them from the rates.
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountHome"].ToString(), out estAmountHome))
                {
                    estAmountHome = new decimal(0);
                }
                _TotalAmountHome += estAmountHome;
            }
        }

        #endregion

        #region PDF Print

        // prints the detail rows and the totals
        public void PrintToPdf(Section sectEmp)
        {
            // Adds a titled seven-column table to the given section: a header row, one row per
            // table row and a bold total row.
            Table emptbl;
            Row empRow;
            Cell empCell;

            // create paragraph for title
            Paragraph paraEmp = sectEmp.AddParagraph();
            // The heading text is fixed and does not depend on the workpaper's display name.
            paraEmp.AddFormattedText("Foreign Employment Income", TextFormat.Bold).Font.Size = 12;
            paraEmp.AddLineBreak();
            // insert table for display
            emptbl = sectEmp.AddTable();
            // Table style and border colour come from shared style names, so all PDF workpapers
            // render the same way.
            emptbl.Style = "Table";
            emptbl.Borders.Color = PDFSetStyles.TableBorder;
            emptbl.Borders.Width = 0.25;
            emptbl.Borders.Left.Width = 0.5;
            emptbl.Borders.Right.Width = 0.5;
            emptbl.Rows.LeftIndent = 0;
            // table columns
            Column empCol = emptbl.AddColumn("2.5cm");
            // Seven columns in this order: date, income type, description, foreign amount, rate,
            // currency, home amount. Cell indices below must follow this order. The widths add up
            // to 22.5 cm.
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("2.5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("2.5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("2.5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;
            empCol = emptbl.AddColumn("2.5cm");
            empCol.Format.Alignment = ParagraphAlignment.Center;

            // create the header of the table
            empRow = emptbl.AddRow();
            // HeadingFormat makes MigraDoc repeat this header row at the top of each page the
            // table spans.
            empRow.HeadingFormat = true;
            empRow.Format.Alignment = ParagraphAlignment.Left;
            empRow.Format.Font.Bold = true;
            empRow.Shading.Color = PDFSetStyles.TableBlue;

            empCell = empRow.Cells[0];
            empCell.AddParagraph("Date");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Left;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[1];
            empCell.AddParagraph("Income Type");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Left;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[2];
            empCell.AddParagraph("Description");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Left;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[3];
            // The foreign amount heading sits in column 3, ahead of the rate and currency columns,
            // which matches the data cell order below.
            empCell.AddParagraph("Amount (Foreign)");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[4];
            empCell.AddParagraph("Exchange Rate");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[5];
            empCell.AddParagraph("Currency");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            empCell = empRow.Cells[6];
            // Column 6 holds the home currency amount.
            empCell.AddParagraph("Amount ");
            empCell.Format.Font.Bold = true;
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            emptbl.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);

            // print the data rows

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> throw on DBNull, so every row needs a
                    // date and all three amounts before printing.
                    DateTime dtDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal dcAmountOS = _ItemTable.Rows[i].Field<decimal>("AmountOS");
                    decimal dcAmountHome = _ItemTable.Rows[i].Field<decimal>("AmountHome");
                    decimal dcExchangeRate = _ItemTable.Rows[i].Field<decimal>("ExchangeRate");

                    empRow = emptbl.AddRow();
                    empRow.TopPadding = 1.5;

                    empCell = empRow.Cells[0];
                    empCell.Shading.Color = PDFSetStyles.TableGray;
                    empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // The short date string follows the current culture.
                    empCell.AddParagraph(dtDate.ToShortDateString());

                    empCell = empRow.Cells[1];
                    empCell.Format.Alignment = ParagraphAlignment.Left;
                    // Text from the table is decoded once more before printing.
                    empCell.AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));

                    empCell = empRow.Cells[2];
                    empCell.Format.Alignment = ParagraphAlignment.Left;
                    empCell.AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    empCell = empRow.Cells[3];
                    empCell.Format.Alignment = ParagraphAlignment.Center;
                    empCell.Shading.Color = PDFSetStyles.TableGray;
                    // N2 prints two decimals with group separators, so 1234.5 prints as 1,234.50
                    // under an English culture.
                    empCell.AddParagraph(dcAmountOS.ToString("N2"));

                    empCell = empRow.Cells[4];
                    empCell.Format.Alignment = ParagraphAlignment.Center;
                    empCell.Shading.Color = PDFSetStyles.TableGray;
                    // The rate is also printed with N2, so a rate of 0.8125 appears as 0.81 while
                    // the stored home amount keeps full precision.
                    empCell.AddParagraph(dcExchangeRate.ToString("N2"));

                    empCell = empRow.Cells[5];
                    empCell.Format.Alignment = ParagraphAlignment.Center;
                    empCell.AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Currency"].ToString()));

                    empCell = empRow.Cells[6];
                    empCell.Format.Alignment = ParagraphAlignment.Center;
                    empCell.Shading.Color = PDFSetStyles.TableGray;
                    // Prints the stored home amount, not a recomputed one.
                    empCell.AddParagraph(dcAmountHome.ToString("N2"));
                }
            }

            // create the total row

            empRow = emptbl.AddRow();
            // The total row is added even when the table has no rows, in which case it shows the
            // cached totals.
            empRow.TopPadding = 1.5;
            empRow.Format.Font.Bold = true;

            empCell = empRow.Cells[0];
            empCell.Shading.Color = PDFSetStyles.TableGray;
            empCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            empCell.Format.Alignment = ParagraphAlignment.Left;           
            // Column 0 holds the label. Columns 4 and 5 are left empty because the rates and
            // currencies may differ between rows.
            empCell.AddParagraph("Total");

            empCell = empRow.Cells[1];
            empCell.Format.Alignment = ParagraphAlignment.Left;
            empCell.Shading.Color = PDFSetStyles.TableGray;
            empCell.Format.Alignment = ParagraphAlignment.Left;

            empCell = empRow.Cells[2];
            empCell.Shading.Color = PDFSetStyles.TableGray;
            empCell.AddParagraph("");

            empCell = empRow.Cells[3];
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.Shading.Color = PDFSetStyles.TableGray;
            // The cached total from the last SetTotals call, which can differ from the printed
            // rows if they were not refreshed.
            empCell.AddParagraph(_TotalAmountOS.ToString("N2"));

            empCell = empRow.Cells[6];
            empCell.Format.Alignment = ParagraphAlignment.Center;
            empCell.Shading.Color = PDFSetStyles.TableGray;
            // The home total sits under the home amount column.
            empCell.AddParagraph(_TotalAmountHome.ToString("N2"));

            // add end paragraph

            sectEmp.AddParagraph("");
        }


        #endregion     
    }
}
