/*
 * Keeps a list of education-expense items for one profile and moves it between three forms: stored
 * transaction rows (tList.rmList), an editable DataTable (_ItemTable) and XML.
 * ConvertTransactionsToTable loads the editable table from the transaction rows, and
 * ConvertTransactionsFromTable writes edits back by matching on ID. The table's change and new-row
 * handlers keep _TotalAmount and the dirty flag current once _isSet is true. TX15Import adds one
 * transaction row from an external XML reader. PrintToPdf renders the table and the total, and its
 * columns depend on the profile's tax jurisdiction.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class EducationExpenses : TableItemBase
    {
        /// <summary>
        /// Sum of every row's AmountPaid, rebuilt from scratch by SetTotals rather than adjusted
        /// row by row, so it is only as current as the last SetTotals call.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }


        public EducationExpenses()
            : base()
        {
            // Each constructor forces the display name to the workpaper type, so a display name
            // passed to the third overload is replaced after the base constructor has run.
            _WorkpaperType = "Education Expenses";
            _DisplayName = _WorkpaperType;
        }
        public EducationExpenses(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Education Expenses";
            _DisplayName = _WorkpaperType;
        }
        public EducationExpenses(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Education Expenses";
            _DisplayName = _WorkpaperType;
        }


        #region Protected Methods

        /// <summary>
        /// Rebuilds _ItemTable from the transaction rows, one table row per transaction. Text1,
        /// Text2 and Text3 map to Description, ChildName and SSN, and Value1 maps to AmountPaid.
        /// The table is cleared first, so calling this twice does not duplicate rows.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                int iDay = 1;
                int iMonth = 1;
                int iYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<string>("ChildName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    row.SetField<string>("SSN", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string d1 = tList.rmList.Rows[i].Field<string>("Date");
                        // Stored dates use the eight-character yyyyMMdd layout: characters 0-3 are
                        // the year, 4-5 the month and 6-7 the day. If a part is not numeric,
                        // TryParse sets it to 0 and the DateTime constructor throws.
                        if (d1.Length == 8)
                        {
                            Int32.TryParse(d1.Substring(0, 4), out iYear);
                            Int32.TryParse(d1.Substring(4, 2), out iMonth);
                            Int32.TryParse(d1.Substring(6, 2), out iDay);
                            row.SetField<DateTime>("Date", new DateTime(iYear, iMonth, iDay));
                        }
                        else
                        {
                            // A stored date of any other length, or a missing one (the else
                            // below), shows as today's date.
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
        /// Writes the editable table back into the transaction list after the base class's own step
        /// has run. For each table row it looks for a transaction with the same ID by linear
        /// search. If one is found it updates that transaction in place, including the Del flag, so
        /// deletions are carried as a flag and not by removing rows. Otherwise it appends a new
        /// transaction tagged with this item's ID and the profile ID.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int iCount = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    iCount = 0;
                    for (; iCount < tList.rmList.Rows.Count; iCount++)
                    {
                        if (tList.rmList.Rows[iCount].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    DataRow row;
                    // iCount equals the transaction count only when the inner loop ran to the end
                    // without a match, which is how a new row is told apart from an existing one.
                    if (iCount < tList.rmList.Rows.Count)
                    {
                        // Dates go back in the same yyyyMMdd string form that
                        // ConvertTransactionsToTable parses, so the two methods round-trip.
                        tList.rmList.Rows[iCount].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[iCount].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[iCount].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("ChildName")));
                        tList.rmList.Rows[iCount].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("SSN")));
                        tList.rmList.Rows[iCount].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[iCount].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("ChildName")));
                        row.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("SSN")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one table column from a single XML node name and value pair and returns the same
        /// row. Node names it does not recognise leave the row unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // A Date value that DateTime.TryParse cannot read falls back to the profile's
                    // start date.
                    DateTime dt = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dt))
                        row["Date"] = dt;
                    else
                        row["Date"] = _Profile.StartDate;
                    break;
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ChildName":
                    row["ChildName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "SSN":
                    row["SSN"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AmountPaid":
                    decimal amt = 0;
                    // An AmountPaid value that is not a valid decimal is stored as 0.
                    if (decimal.TryParse(strNodeValue, out amt))
                        row["AmountPaid"] = amt;
                    else
                        row["AmountPaid"] = 0;
                    break;
                default:
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the schema shared by every method here: ID (default "1", primary key), Del
        /// (default false), Date, Description, ChildName, SSN and AmountPaid. Because ID is the
        /// primary key, a second row with the same ID is rejected. TableNewRow replaces the "1"
        /// default with a GUID when _isSet is true.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable("Data");
            DataColumn dc = new DataColumn("ID", Type.GetType("System.String"));
            dc.DefaultValue = "1";
            dt.Columns.Add(dc);
            dc = new System.Data.DataColumn("Del", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            dt.Columns.Add(dc);
            dc = new DataColumn("Date", typeof(System.DateTime));
            dt.Columns.Add(dc);
            dc = new DataColumn("Description", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("ChildName", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("SSN", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("AmountPaid", Type.GetType("System.Decimal"));
            dt.Columns.Add(dc);
            //set primary key
            DataColumn[] pk = new DataColumn[1];
            pk[0] = dt.Columns["ID"];
            dt.PrimaryKey = pk;
            // The table is handed to SetTableHandlers before it is returned.
            SetTableHandlers(dt);
            return dt;
        }

        /// <summary>
        /// Writes one table row as an Item element whose child names match the cases SetRowValues
        /// reads. Text fields pass through EncodeString, and SetRowValues decodes them on the way
        /// back in. Any failure is rethrown as a major TXDataException carrying the original
        /// message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // Date is written with DateTime.ToString(), which depends on the current culture,
                // and SetRowValues reads it back with DateTime.TryParse in the same way.
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ChildName", DataHelper.EncodeString(row["ChildName"].ToString()));
                xwriter.WriteElementString("SSN", DataHelper.EncodeString(row["SSN"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Major, e.Source, "EducationExpenses XML compile argument error", e.Message);
            }
        }

        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow, but on a general XmlWriter, and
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
                xwriter.WriteElementString("ChildName", DataHelper.EncodeString(row["ChildName"].ToString()));
                xwriter.WriteElementString("SSN", DataHelper.EncodeString(row["SSN"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Major, e.Source, "EducationExpenses XML compile argument error", e.Message);
            }
        }

        /// <summary>
        /// Writes one Item for each EducationExpensesStruct in the list, and gives each a new GUID
        /// as its ID. A list element of any other type fails the cast in the foreach and is
        /// rethrown as a TXDataException. Date and AmountPaid are strings on the struct and are
        /// written as-is. No SSN element is written for these items.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (EducationExpensesStruct row in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", row.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(row.Description));
                    xwriter.WriteElementString("ChildName", DataHelper.EncodeString(row.ChildName));
                    xwriter.WriteElementString("AmountPaid", row.AmountPaid);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Major, e.Source, "EducationExpenses XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Writes the whole table inside an Education_Expenses wrapper element, with each row in
        /// the same Item layout as WriteLocalXMLRow. When the table is empty, nothing is written,
        /// not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Education_Expenses");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ChildName", DataHelper.EncodeString(_ItemTable.Rows[i]["ChildName"].ToString()));
                        xwriter.WriteElementString("SSN", DataHelper.EncodeString(_ItemTable.Rows[i]["SSN"].ToString()));
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Major, e.Source, "EducationExpenses XML compile error", e.Message);
            }
        }

        #endregion Protected Methods


        #region Event Handlers

        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Changes are ignored until _isSet is true, so loading rows does not mark the item
            // dirty. After that, any change marks it dirty and recalculates the total.
            if (_isSet)
            {
                DataRow row = e.Row;
                _isDirty = true;
                SetTotals();
                row = null;
            }
        }

        /// <summary>
        /// Gives a newly created row a fresh GUID ID, the profile's start date, placeholder
        /// description and child-name text, an empty SSN and a zero amount. These defaults apply
        /// only when _isSet is true. The total is recalculated either way.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<string>("ChildName", "[Enter the child's name]");
                    row.SetField<string>("SSN", "");
                    row.SetField<int>("AmountPaid", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Major, ex.Source, "EducationExpenses new row error", ex.Message);
                }
            }
            SetTotals();
            row = null;
        }

        /// <summary>
        /// Recomputes the total by summing each row's AmountPaid through its string form. A null
        /// AmountPaid becomes an empty string, which fails to parse and counts as 0. For example,
        /// rows of 120.50, 79.50 and an empty amount give 200.00.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            decimal mydec = 0;
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out mydec))
                    mydec = 0;
                _TotalAmount += mydec;
            }
        }

        /// <summary>
        /// Reads the whole XML stream and builds a single new transaction row from its elements,
        /// then appends that row and marks the item dirty. If an element name repeats, its later
        /// value overwrites the earlier one. A null reader adds nothing. The method returns true
        /// whenever no exception is thrown, and any failure is rethrown as a TXDataException.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal tuFeePaid = 0;
            decimal LLCperCent = 0;
            decimal DlikuaDeductableAmount = 0;
            decimal DlikuaAmountPaid = 0;
            decimal YlikuaAmountPaid = 0;
            decimal intYear = 0;

            try
            {
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    while (xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string sDateStr = xr.ReadString();
                                    DateTime dt;
                                    // Only ten-character date strings that DateTime.TryParse
                                    // accepts are kept, converted to the stored yyyyMMdd form. Any
                                    // other value uses the profile's start date.
                                    if (sDateStr.Length == 10)
                                    {
                                        if (DateTime.TryParse(sDateStr, out dt))
                                            row.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                        else
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                        row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "description":
                                    string pDesc = xr.ReadString();
                                    // Description and child name go into Text1 and Text2, the
                                    // columns that ConvertTransactionsToTable maps to Description
                                    // and ChildName.
                                    row.SetField<string>("Text1", pDesc);
                                    break;
                                case "child_name":
                                    string pCN = xr.ReadString();
                                    row.SetField<string>("Text2", pCN);
                                    break;
                                case "amount":
                                    string pAmt = xr.ReadString();
                                    tuFeePaid = 0;
                                    // An amount that does not parse is stored as 0 in Value1, the
                                    // column read back as AmountPaid.
                                    if (decimal.TryParse(pAmt, out tuFeePaid))
                                        row.SetField<decimal>("Value1", tuFeePaid);
                                    else
                                        row.SetField<decimal>("Value1", 0);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    DlikuaAmountPaid = tuFeePaid * LLCperCent / 100;
                    DlikuaDeductableAmount = DlikuaAmountPaid * (100 - intYear) / 100;
                    YlikuaAmountPaid = DlikuaAmountPaid * intYear / 100;

                    row.SetField<decimal>("Value2", YlikuaAmountPaid);
                    row.SetField<decimal>("Value3", DlikuaDeductableAmount);
                    // The new transaction gets its own GUID and is tied to this profile and item
                    // before being added, so the next ConvertTransactionsToTable picks it up.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);

                    _isDirty = true;
                }
            }
            catch (Exception ioe)
            {
                throw new TXDataException(ErrorSeverity.Major, ioe.Source, "EmploymentRelated import argument null error", ioe.Message);
            }
            return true;
        }
        #endregion Event Handlers

        #region Output Methods
        /// <summary>
        /// Adds a titled table of all items plus a total row to the given PDF section. The title
        /// and the column layout depend on the profile's TaxJurisdiction. Australia shows Date,
        /// Description, Child Name and Amount. USA adds an SSN column before Amount. Any other
        /// jurisdiction gets no title text and only the first three header cells filled.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph p = sectEmp.AddParagraph();
            if (_Profile.TaxJurisdiction == "Australia")
            {
                p.AddFormattedText("Education Expenses", TextFormat.Bold).Font.Size = 12.0;
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                p.AddFormattedText("Tuition and Fee Deductions", TextFormat.Bold).Font.Size = 12.0;
            }
            p.AddLineBreak();

            // Five columns are always added, and Australia uses only the first four.
            Table tbl = sectEmp.AddTable();
            tbl.Style = "Table";
            tbl.Borders.Color = PDFSetStyles.TableBorder;
            tbl.Borders.Width = 0.25;
            tbl.Borders.Left.Width = 0.5;
            tbl.Borders.Right.Width = 0.5;
            tbl.Rows.LeftIndent = 0;

            Column col1;
            col1 = tbl.AddColumn("2.5cm");
            col1.Format.Alignment = ParagraphAlignment.Right;
            col1 = tbl.AddColumn("4cm");
            col1.Format.Alignment = ParagraphAlignment.Right;
            col1 = tbl.AddColumn("4cm");
            col1.Format.Alignment = ParagraphAlignment.Right;
            col1 = tbl.AddColumn("4cm");
            col1.Format.Alignment = ParagraphAlignment.Right;
            col1 = tbl.AddColumn("3.5cm");
            col1.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            Row row3 = tbl.AddRow();
            // HeadingFormat makes MigraDoc repeat this header row at the top of each page when the
            // table spans pages.
            row3.HeadingFormat = true;
            row3.Format.Alignment = ParagraphAlignment.Center;
            row3.Format.Font.Bold = true;
            row3.Format.Font.Size = 10;
            row3.Shading.Color = PDFSetStyles.TableBlue;
            row3.Cells[0].AddParagraph("Date");
            row3.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row3.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row3.Cells[0].Format.Font.Bold = true;
            row3.Cells[1].AddParagraph("Description");
            row3.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row3.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row3.Cells[1].Format.Font.Bold = true;
            row3.Cells[2].AddParagraph("Child Name");
            row3.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row3.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row3.Cells[2].Format.Font.Bold = true;
            if (_Profile.TaxJurisdiction == "Australia")
            {
                row3.Cells[3].AddParagraph("Amount");
                row3.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row3.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
                row3.Cells[3].Format.Font.Bold = true;
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                row3.Cells[3].AddParagraph("SSN");
                row3.Cells[3].Format.Alignment = ParagraphAlignment.Left;
                row3.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
                row3.Cells[3].Format.Font.Bold = true;
                row3.Cells[4].AddParagraph("Amount");
                row3.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                row3.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
                row3.Cells[4].Format.Font.Bold = true;
            }
            tbl.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime iDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal amtpaid = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    Row row = tbl.AddRow();
                    row3.Format.Font.Size = 10;
                    row3.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(iDate.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["ChildName"].ToString()));
                    if (_Profile.TaxJurisdiction == "Australia")
                    {
                        row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                        row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                        // Amounts use the N2 format, which groups thousands and keeps two decimals
                        // in the current culture; for example, 1234.5 prints as 1,234.50 under
                        // en-US settings.
                        row.Cells[3].AddParagraph(amtpaid.ToString("N2"));
                    }
                    if (_Profile.TaxJurisdiction == "USA")
                    {
                        row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[3].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["SSN"].ToString()));
                        row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                        row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                        row.Cells[4].AddParagraph(amtpaid.ToString("N2"));
                    }


                }
            }
            // The total row shows _TotalAmount as last computed by SetTotals, under the same
            // column as the row amounts: cell 3 for Australia and cell 4 for USA.
            Row row1 = tbl.AddRow();
            row1.TopPadding = 1.5;
            row3.Format.Font.Size = 10;
            row1.Format.Font.Bold = true;
            row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row1.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[0].AddParagraph("Total");
            row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[1].AddParagraph("");
            row1.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[2].AddParagraph("");
            if (_Profile.TaxJurisdiction == "Australia")
            {
                row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                row1.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
                row1.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                row1.Cells[3].Format.Alignment = ParagraphAlignment.Left;
                row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                row1.Cells[3].AddParagraph("");
                row1.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                row1.Cells[4].AddParagraph(_TotalAmount.ToString("N2"));
                row1.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            }
            // An empty paragraph after the table adds space before whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
