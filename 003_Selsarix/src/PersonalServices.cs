/*
 * Keeps a Personal Services workpaper as a DataTable of ID, Del, Date, PayerName, Amount and Tax
 * rows that mirrors the transaction rows in tList.rmList. In those transactions PayerName is held
 * encoded in Text1, Amount in Value1, Tax in Value2, and Date as a yyyyMMdd string.
 * ConvertTransactionsToTable fills the table from the transactions, and
 * ConvertTransactionsFromTable writes edits back by matching IDs. Row events recompute TotalAmount
 * and TotalTax and mark the item dirty. The remaining methods write rows to XML, import one record
 * from an XML reader, and render the table with its totals into a PDF section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// _ItemTable, tList, _Item, _Profile, _ProfileID, _isSet and _isDirty come from TableItemBase.
    /// The overrides here supply the column layout and the field mapping for this workpaper type.
    /// </summary>
    class PersonalServices : TableItemBase
    {
        #region Private Data

        /// <summary>
        /// Running sums that SetTotals rebuilds from zero on every row change and new row, so a
        /// value assigned through the property setters lasts only until the next recalculation.
        /// </summary>
        decimal _TotalAmount;
        decimal _TotalTax;

        #endregion

        #region Public Properties

        public decimal TotalAmount
        {
            get
            {
                return _TotalAmount;
            }
            set 
            {
                _TotalAmount = value;
            }
        }

        public decimal TotalTax
        {
            get
            {
                return _TotalTax;
            }
            set
            {
                _TotalTax = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each constructor sets the workpaper type and display name to the same fixed text after
        /// the base constructor has run.
        /// </summary>
        public PersonalServices() 
            : base()
        {
            _WorkpaperType = "Personal Services";
            _DisplayName = "Personal Services";
        }

        public PersonalServices(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Personal Services";
            _DisplayName = "Personal Services";
        }

        public PersonalServices(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Personal Services";
            _DisplayName = "Personal Services";
        }

        #endregion

        #region Methods

       #region Protected

        /// <summary>
        /// Convert the Transactions data into the Table for this workpaper type
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first makes a repeated call rebuild the table instead of appending rows
            // whose IDs would clash with the ID primary key.
            _ItemTable.Clear();

            // add the rows to the workpaper table
            if (tList.rmList.Rows.Count > 0)
            {
                int day = 1;
                int month = 1;
                int year = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // Del keeps its column default of false, because the transaction's Del field
                    // is not copied into the table.
                    DataRow row = _ItemTable.NewRow();

                    // The ID is copied unchanged so ConvertTransactionsFromTable can find this
                    // transaction again. Text1 is decoded here and re-encoded on the way back.
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    row.SetField<string>("PayerName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));

                    // Field<decimal> throws if Value1 or Value2 is DBNull, so every transaction
                    // needs both values set.
                    row.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("Tax", tList.rmList.Rows[i].Field<decimal>("Value2"));

                    // add the date value
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string str = (string)tList.rmList.Rows[i].Field<string>("Date");
                        // Only an eight-character string is split by position into a four-digit
                        // year, then a two-digit month, then a two-digit day. Any other length, or
                        // a null Date, falls back to today. A non-numeric part parses to 0, and
                        // the DateTime constructor then throws.
                        if (str.Length == 8)
                        {
                            // yyyyMMdd

                            int.TryParse(str.Substring(0, 4), out year);
                            int.TryParse(str.Substring(4, 2), out month);
                            int.TryParse(str.Substring(6, 2), out day);

                            row.SetField<DateTime>("Date", (new DateTime(year, month, day)));
                        }
                        else
                        {
                            row.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField<DateTime>("Date", DateTime.Today.Date);
                    }

                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Convert the workpaper Table data back to the transaction records
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            // The base implementation runs first. The loop then either updates each transaction
            // whose ID matches a table row or appends a new transaction. Transactions with no
            // matching table row are left as they are.
            base.ConvertTransactionsFromTable();

            // update the transactions with the table data
            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;
                // This is a linear search for each table row, so the work grows with table rows
                // times transactions. When the inner loop ends with j equal to the transaction
                // count, no match was found.
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    for (j = 0; j < tList.rmList.Rows.Count; j++)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    // The date is written back as yyyyMMdd, the form ConvertTransactionsToTable
                    // parses, and PayerName is re-encoded. Del is copied so that rows flagged in
                    // the table carry the flag to their transaction.
                    if (j < tList.rmList.Rows.Count)
                    {
                        // update transaction
                        tList.rmList.Rows[j].SetField<string>("Date",
                                            _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1",
                                            DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));

                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // add new transaction
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        // The new transaction keeps the table row's ID and is tied to this
                        // workpaper item and profile through ProfileDataID and ProfileID.
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);

                        row.SetField<string>("Text1",
                                            DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        row.SetField<string>("Date",
                                            _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));

                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        // add row
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Set a workpaper row value from an XML node name and value.
        /// </summary>
        /// <param name="strNodeName"></param>
        /// <param name="strNodeValue"></param>
        /// <param name="row"></param>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime dt;
            decimal value1 = 0;
            decimal value2 = 0;

            // Node names not listed here fall through and leave the row unchanged.
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // The preset is overwritten by TryParse, which sets dt to its default on
                    // failure. For that reason the failure branch assigns the profile start date
                    // explicitly.
                    dt = _Profile.StartDate;
                    // Parsing uses the current culture, like the DateTime.ToString output the XML
                    // writers below produce. A file read under a different culture may be misread
                    // or fall back to the start date.
                    if (!DateTime.TryParse(strNodeValue, out dt))
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    else
                    {
                        row["Date"] = dt;
                    }
                    break;
                case "PayerName":
                    // The XML carries the payer name encoded, and the table holds it decoded.
                    row["PayerName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    // Text that is not a decimal stores 0. For example "12.50" gives 12.50, while
                    // "n/a" gives 0. Tax below follows the same rule.
                    value1 = 0;
                    if (!decimal.TryParse(strNodeValue, out value1))
                    {
                        row["Amount"] = 0;
                    }
                    else
                    {
                        row["Amount"] = value1;
                    }
                    break;
                case "Tax":
                    value2 = 0;
                    if (!decimal.TryParse(strNodeValue, out value2))
                    {
                        row["Tax"] = 0;
                    }
                    else
                    {
                        row["Tax"] = value2;
                    }
                    break;
            }

            return row;
        }

        /// <summary>
        /// Create the empty workpaper table
        /// </summary>
        /// <returns></returns>
        protected override DataTable GetEmptyTable()
        {
            DataTable t = new DataTable("Data");
            // The ID is the primary key and defaults to "1", so a second row that keeps the
            // default collides on the key unless a fresh ID is assigned.
            DataColumn AutoID = new DataColumn("ID", System.Type.GetType("System.String"));
            AutoID.DefaultValue = "1";
            t.Columns.Add(AutoID);
            // Del flags a row for deletion and defaults to false. None of the XML writers below
            // write it out.
            DataColumn DelCol = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            DelCol.DefaultValue = false;
            t.Columns.Add(DelCol);

            DataColumn col = new DataColumn("Date", typeof(System.DateTime));
            t.Columns.Add(col);

            col = new DataColumn("PayerName", System.Type.GetType("System.String"));
            t.Columns.Add(col);

            col = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
            t.Columns.Add(col);

            col = new DataColumn("Tax", System.Type.GetType("System.Decimal"));
            t.Columns.Add(col);

            // set primary key to ID
            DataColumn[] key = new DataColumn[1];
            key[0] = t.Columns["ID"];
            t.PrimaryKey = key;

            SetTableHandlers(t);

            return t;
        }

        /// <summary>
        /// Write a local workpaper DataRow to XML
        /// </summary>
        /// <param name="xwriter"></param>
        /// <param name="row"></param>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            // Writes one Item element holding ID, Date, encoded PayerName, Amount and Tax as text.
            // Date comes from DateTime.ToString, so its format follows the current culture, and a
            // DBNull cell writes an empty string. Any failure is rethrown as a TXDataException
            // carrying the original source and message.
            try
            {
                // Build the transaction record
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices XML compile argument error", error.Message);
            }
        }

        /// <summary>
        /// Compile a workpaper row into XML
        /// </summary>
        /// <param name="xwriter"></param>
        /// <param name="row"></param>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            // Uses the same element layout as WriteLocalXMLRow, but on a general XmlWriter, and
            // returns the writer so calls can be chained.
            try
            {
                // Build the transaction record
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());

                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices XML compile argument error", error.Message);
            }
        }

        /// <summary>
        /// Compile a list of personal services items into XML
        /// </summary>
        /// <param name="xwriter"></param>
        /// <param name="_List"></param>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // Every entry must be a PersonalServicesStruct. Any other type makes the foreach
                // cast throw, and the catch turns that into a TXDataException.
                foreach (PersonalServicesStruct svc in _List)
                {
                    // Build the transaction record
                    xwriter.WriteStartElement("Item");
                    // Each item gets a new GUID, and its date is the profile end date in short
                    // date form. Amount and Tax are written exactly as the struct's text, without
                    // being parsed.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", _Profile.EndDate.ToShortDateString());
                    xwriter.WriteElementString("PayerName", DataHelper.EncodeString(svc.PayerName));
                    xwriter.WriteElementString("Amount", svc.Amount);
                    xwriter.WriteElementString("Tax", svc.Tax);

                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices XML compile argument error", error.Message);
            }
        }

        /// <summary>
        /// Write the workpaper set details to XML for importing into another instance.
        /// </summary>
        /// <param name="xwriter"></param>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                int i = 0;

                // An empty table writes nothing, not even the Personal_Services wrapper element.
                if (this._ItemTable.Rows.Count > 0)
                {
                    // Output XML data: Personal_Services
                    xwriter.WriteStartElement("Personal_Services");

                    for (i = 0; i < this._ItemTable.Rows.Count; i++)
                    {
                        // Build the transaction record
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", this._ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", this._ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(this._ItemTable.Rows[i]["PayerName"].ToString()));
                        xwriter.WriteElementString("Amount", this._ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("Tax", this._ItemTable.Rows[i]["Tax"].ToString());

                        xwriter.WriteEndElement();
                    }
                    //End element: Personal_Services
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices XML compile argument error", error.Message);
            }
        }


        #endregion

        #region Private

        /// <summary>
        /// Table row changed event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Changes made while _isSet is false don't mark the item dirty, but the totals are
            // recalculated either way.
            if (_isSet)
            {
                _isDirty = true;
            }

            this.SetTotals();
        }

        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            // Defaults are filled only while _isSet is true. The new GUID keeps the ID key unique,
            // the date starts at the profile start date, and the payer name gets placeholder text.
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("PayerName", "[Enter Payer Name]");
                    row.SetField<int>("Amount", 0);
                    row.SetField<int>("Tax", 0);
                }
                catch (Exception error)
                {
                    throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices new row error", error.Message);
                }
            }

            // This event fires before the new row is added to the table, so the row is not counted
            // until a later change recalculates the totals.
            this.SetTotals();
        }

        protected override void SetTotals()
        {
            // Both sums start from zero and cover every row, including rows whose Del is set.
            // Values go through ToString and TryParse, so a DBNull cell counts as 0. For example,
            // amounts 100.00, empty and 50.25 total 150.25.
            _TotalAmount = 0;
            _TotalTax = 0;

            int i;

            decimal amt = 0;
            decimal val = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out amt))
                {
                    amt = 0;
                }

                _TotalAmount += (decimal)amt;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Tax"].ToString(), out val))
                {
                    val = 0;
                }

                this._TotalTax += val;
            }
        }

        public bool TX15Import(XmlReader xr)
        {
            decimal tmp = 0;

            try
            {
                // A null reader adds nothing. Any exception inside is rethrown as a
                // TXDataException, so the method only ever returns true.
                if (xr != null)
                {
                    // One transaction row collects every recognised element. If the reader holds
                    // several records, later values overwrite earlier ones and only one row is
                    // added.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    // ReadElementContentAsString leaves the reader on the node after the end tag.
                    // The first half of the condition handles that node when it is another
                    // recognised element, which a call to Read would skip past. The loop ends only
                    // when Read returns false at the end of the input.
                    while ((xr.NodeType == System.Xml.XmlNodeType.Element && (xr.Name == "date" || xr.Name == "payer_name" || xr.Name == "gross_amount" || xr.Name == "tax_withheld")) || xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element: // The node is an element.

                                switch (xr.Name)
                                {

                                    case "date":

                                        string strDate = xr.ReadElementContentAsString();
                                        // Only a ten-character value is parsed, using the current
                                        // culture, and it is stored as yyyyMMdd. Other lengths and
                                        // unparsable text store the profile start date instead.
                                        if (strDate.Length == 10)
                                        {
                                            DateTime dt;
                                            if (DateTime.TryParse(strDate, out dt))
                                            {
                                                // add the date
                                                row.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                            }
                                            else
                                            {
                                                // add an actual date
                                                row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            }
                                        }
                                        else
                                        {
                                            // add an actual date
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        break;

                                    case "payer_name":

                                        string strName = xr.ReadElementContentAsString();
                                        row.SetField<string>("Text1", strName);

                                        break;

                                    case "gross_amount":

                                        string strAmount = xr.ReadElementContentAsString();

                                        tmp = 0;
                                        // Amounts that don't parse in the current culture are
                                        // stored as 0. For example "1,250.00" gives 1250.00 under
                                        // a culture that uses comma grouping, while "abc" gives 0.
                                        // Tax below follows the same rule.
                                        if (!decimal.TryParse(strAmount, out tmp))
                                        {
                                            row.SetField<decimal>("Value1", 0);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value1", tmp);
                                        }
                                        break;

                                    case "tax_withheld":

                                        string strTax = xr.ReadElementContentAsString();

                                        tmp = 0;
                                        if (!decimal.TryParse(strTax, out tmp))
                                        {
                                            row.SetField<decimal>("Value2", 0);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value2", tmp);
                                        }
                                        break;
                                }
                                break;
                        }
                    }

                    // add ID
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    // The ID is always a new GUID, so importing the same data twice adds two
                    // transactions. ProfileID and ProfileDataID link the row to this profile and
                    // workpaper item.
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);

                    // The row goes into the transactions, not into _ItemTable, so the table and
                    // the totals reflect it only after ConvertTransactionsToTable runs again.
                    tList.rmList.Rows.Add(row);

                    // The item is marked dirty whatever the value of _isSet.
                    _isDirty = true;
                }
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Error, error.Source, "PersonalServices import argument null error", error.Message);
            }

            return true;
        }

        /// <summary>
        /// Write personal services table data to report pdf document
        /// </summary>
        /// <param name="sectEmp"></param>
        public void PrintToPdf(Section sectEmp)
        {
            // add a table of Personal Services items
            Paragraph paraEmp = sectEmp.AddParagraph();
            // Writes a heading, then a four-column table with a header row, one row per table row,
            // and a total row. The totals come from _TotalAmount and _TotalTax, so SetTotals must
            // have run for them to match the printed rows.
            paraEmp.AddFormattedText("Personal Services Income", TextFormat.Bold).Font.Size = 12;
            paraEmp.AddLineBreak();

            // init tables
            Table tabEmp = sectEmp.AddTable();

            // The column widths below add up to 19.5cm: 2.5 + 10 + 3.5 + 3.5.
            tabEmp.Style = "Table";
            tabEmp.Borders.Color = PDFSetStyles.TableBorder;
            tabEmp.Borders.Width = 0.25;
            tabEmp.Borders.Left.Width = 0.5;
            tabEmp.Borders.Right.Width = 0.5;
            tabEmp.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            Column column = tabEmp.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tabEmp.AddColumn("10cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tabEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tabEmp.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            Row row = tabEmp.AddRow();
            // HeadingFormat makes this header row repeat at the top of each page when the table
            // breaks across pages.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[1].AddParagraph("Payer Name");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Amount");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            row.Cells[3].AddParagraph("Tax");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            tabEmp.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            // add table
            if (this._ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < this._ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> throw on a DBNull cell, so every row
                    // needs Date, Amount and Tax set before printing.
                    DateTime svcDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal amt = _ItemTable.Rows[i].Field<decimal>("Amount");
                    decimal val = _ItemTable.Rows[i].Field<decimal>("Tax");

                    row = tabEmp.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(svcDate.ToShortDateString());

                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerName"].ToString()));

                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // N2 gives two decimals with group separators in the current culture. For
                    // example, 1234.5 prints as 1,234.50 under an English culture.
                    row.Cells[2].AddParagraph(amt.ToString("N2"));

                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].AddParagraph(val.ToString("N2"));
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                }
            }

            //total row
            row = tabEmp.AddRow();
            // The total row prints the cached sums rather than adding up the printed rows. It is
            // always written, even when the table is empty.
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;

            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalTax.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph leaves space between this table and whatever the section gets
            // next.
            sectEmp.AddParagraph("");
        }

        #endregion
        #endregion
    }
}
