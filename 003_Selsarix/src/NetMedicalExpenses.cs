/*
 * Keeps a list of medical expense items in a DataTable and moves them to and from the shared
 * transaction list, where Text1, Value1, Value2 and Value3 hold the description, gross payment,
 * benefit and net payment, and Date holds a yyyyMMdd string. ConvertTransactionsToTable fills the
 * item table from the transaction rows, and ConvertTransactionsFromTable writes edits back,
 * matching rows by ID. Row events on the table keep the three running totals current. Those totals
 * feed the PDF total row. The XML writers and SetRowValues form a matching pair for saving and
 * reloading items, and TX15Import adds one transaction from an external XML fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class NetMedicalExpenses : TableItemBase
    {
        /// <summary>
        /// Running sums over every item row. SetTotals rebuilds them from scratch, so a value set
        /// through the public setters lasts only until the next row change.
        /// </summary>
        private decimal _TotalPayment;
        private decimal _TotalNet;
        private decimal _TotalBenefit;

        #region Property Definitions
        public decimal TotalPayment
        {
            get
            {
                return _TotalPayment;
            }
            set
            {
                _TotalPayment = value;
            }
        }

        public decimal TotalNet
        {
            get
            {
                return _TotalNet;
            }
            set
            {
                _TotalNet = value;
            }
        }

        public decimal TotalBenefit
        {
            get
            {
                return _TotalBenefit;
            }
            set
            {
                _TotalBenefit = value;
            }
        }
        #endregion

        public NetMedicalExpenses()
        {
            // Every constructor assigns the same fixed type and display name after the base
            // constructor has run.
            _WorkpaperType = "Medical Expenses";
            _DisplayName = "Medical Expenses";
        }
        public NetMedicalExpenses(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Medical Expenses";
            _DisplayName = "Medical Expenses";
        }
        public NetMedicalExpenses(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Medical Expenses";
            // This replaces any display name the base constructor stored from strDisplayName.
            _DisplayName = "Medical Expenses";
        }

        #region Table handling
        /// <summary>
        /// Rebuilds the item table from tList.rmList, one item row per transaction row in the same
        /// order. Clearing first means calling it twice does not duplicate items.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // Placeholders for the parsed date parts; int.TryParse overwrites each one below.
                int iDay = 1;
                int iMonth = 1;
                int iYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<decimal>("GrossPayment", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("BenefitPaid", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("NetPayment", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string sdate = tList.rmList.Rows[i].Field<string>("Date");
                        // Only an eight-character string is read as a date. Characters 0–3 give
                        // the year, 4–5 the month and 6–7 the day. This is the same yyyyMMdd
                        // layout that ConvertTransactionsFromTable and TX15Import write.
                        if (sdate.Length == 8)
                        {
                            int.TryParse(sdate.Substring(0, 4), out iYear);
                            int.TryParse(sdate.Substring(4, 2), out iMonth);
                            int.TryParse(sdate.Substring(6, 2), out iDay);
                            row.SetField<DateTime>("DateCreated", new DateTime(iYear, iMonth, iDay));
                        }
                        else
                        {
                            // Any other length falls back to today's date, with no time part.
                            row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        // A missing date also becomes today.
                        row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Pushes item-table edits back into the transaction list after the base class has done its
        /// own work. Each item is matched to a transaction by ID with a linear scan, so the cost
        /// grows as items times transactions.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int iRowFound = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Reset for every item, so each search starts at the first transaction row.
                    // The loop leaves iRowFound at the match, or at Rows.Count when there is none.
                    iRowFound = 0;
                    for (; iRowFound < tList.rmList.Rows.Count; iRowFound++)
                    {
                        if (tList.rmList.Rows[iRowFound].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                            break;
                    }
                    if (iRowFound < tList.rmList.Rows.Count)
                    {
                        // The date goes back as a yyyyMMdd string, which is the same layout
                        // ConvertTransactionsToTable parses.
                        tList.rmList.Rows[iRowFound].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        // The description is encoded here and decoded again in
                        // ConvertTransactionsToTable, so the text round-trips through Text1.
                        tList.rmList.Rows[iRowFound].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[iRowFound].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("GrossPayment"));
                        tList.rmList.Rows[iRowFound].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("BenefitPaid"));
                        tList.rmList.Rows[iRowFound].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("NetPayment"));
                        // The Del flag is copied across rather than removing the transaction, so
                        // marking an item deleted only flags the matching row.
                        tList.rmList.Rows[iRowFound].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                    }
                    else
                    {
                        // No transaction has this ID yet, so a new one is created and tied to this
                        // profile and item through ProfileID and ProfileDataID.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("GrossPayment"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("BenefitPaid"));
                        row.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("NetPayment"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Loads one XML child value into an item row by element name. Names it does not know are
        /// ignored, and the row is returned for chaining.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime tstdate;
            decimal tstDecimal = new decimal();

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // The date is parsed with DateTime.TryParse, which uses the current culture
                    // and matches how the XML writers format DateCreated with ToString(). If
                    // parsing fails, the profile start date is used.
                    if (!DateTime.TryParse(strNodeValue, out tstdate))
                        row["DateCreated"] = _Profile.StartDate;
                    else
                        row["DateCreated"] = tstdate;
                    break;
                case "Description":
                    // Reverses the EncodeString applied by the XML writers.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "GrossPayment":
                    // A value that does not parse as a decimal, such as an empty element, is
                    // stored as 0 instead of failing the load. The same applies to BenefitPaid and
                    // NetPayment.
                    tstDecimal = 0;
                    if (decimal.TryParse(strNodeValue, out tstDecimal))
                        row["GrossPayment"] = tstDecimal;
                    else
                        row["GrossPayment"] = 0;
                    break;
                case "BenefitPaid":
                    tstDecimal = 0;
                    if (decimal.TryParse(strNodeValue, out tstDecimal))
                        row["BenefitPaid"] = tstDecimal;
                    else
                        row["BenefitPaid"] = 0;
                    break;
                case "NetPayment":
                    tstDecimal = 0;
                    if (decimal.TryParse(strNodeValue, out tstDecimal))
                        row["NetPayment"] = tstDecimal;
                    else
                        row["NetPayment"] = 0;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Builds the item table schema. ID is the primary key, so two rows with the same ID cannot
        /// both be in the table.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");

            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            // Default ID of "1". TableNewRow replaces it with a GUID while _isSet is true, so
            // added rows do not clash on the key.
            column.DefaultValue = "1";
            table.Columns.Add(column);
            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            table.Columns.Add(column);
            column = new DataColumn("DateCreated", typeof(System.DateTime));
            table.Columns.Add(column);
            column = new DataColumn("Description", System.Type.GetType("System.String"));
            table.Columns.Add(column);
            column = new DataColumn("GrossPayment", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);
            column = new DataColumn("BenefitPaid", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);
            column = new DataColumn("NetPayment", System.Type.GetType("System.Decimal"));
            // Computed column holding gross minus benefit for the same row. For example, 120.00
            // gross and 45.50 benefit gives 74.50 net.
            column.Expression = "GrossPayment - BenefitPaid";
            table.Columns.Add(column);

            DataColumn[] PrimaryCol = new DataColumn[1];
            PrimaryCol[0] = table.Columns["ID"];
            table.PrimaryKey = PrimaryCol;

            // Hooks the table up before it is returned. The TableRowChanged and TableNewRow
            // overrides below keep the dirty flag, defaults and totals in step.
            SetTableHandlers(table);

            return table;
        }

        /// <summary>
        /// Writes one item row as an Item element. The element names and order are the same as in
        /// CompileLocalXMLRow, and SetRowValues reads them back by name.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateTime and decimal values are written with ToString(), so the text follows the
                // current culture. SetRowValues parses them back under the same rules.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("GrossPayment", row["GrossPayment"].ToString());
                xwriter.WriteElementString("BenefitPaid", row["BenefitPaid"].ToString());
                xwriter.WriteElementString("NetPayment", row["NetPayment"].ToString());
                xwriter.WriteEndElement();
            }

            catch (Exception ex)
            {
                // Any writer failure is rethrown as a TXDataException that carries the source and
                // message of the original error.
                throw new TXDataException(ErrorSeverity.Normal, ex.Source, "NetMedical XML compile error", ex.Message);
            }
        }
        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow, but on a general XmlWriter, and
        /// returns that writer so calls can be chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("GrossPayment", row["GrossPayment"].ToString());
                xwriter.WriteElementString("BenefitPaid", row["BenefitPaid"].ToString());
                xwriter.WriteElementString("NetPayment", row["NetPayment"].ToString());
                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Normal, ex.Source, "NetMedical XML compile argument error", ex.Message);
            }
        }
        /// <summary>
        /// Writes one Item element per NetMedicalStruct. A list entry of any other type throws on
        /// the cast, and that is reported as a TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<Object> _List)
        {
            try
            {
                foreach (NetMedicalStruct item in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A new GUID is written for every struct on every call, so the same list
                    // compiled twice gives different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    // The struct's string values are written as they are, with no parsing or
                    // formatting; only the description is encoded.
                    xwriter.WriteElementString("DateCreated", item.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(item.Description));
                    xwriter.WriteElementString("GrossPayment", item.GrossPayment);
                    xwriter.WriteElementString("BenefitPaid", item.BenefitPaid);
                    xwriter.WriteElementString("NetPayment", item.NetPayment);
                    xwriter.WriteEndElement();
                }

                return xwriter;
            }

            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Normal, ex.Source, "NetMedical XML compile error", ex.Message);
            }

        }

        /// <summary>
        /// Writes all items inside one Net_Medical_Expenses element. With no rows it writes nothing
        /// at all, not even an empty wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Net_Medical_Expenses");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("GrossPayment", _ItemTable.Rows[i]["GrossPayment"].ToString());
                        xwriter.WriteElementString("BenefitPaid", _ItemTable.Rows[i]["BenefitPaid"].ToString());
                        xwriter.WriteElementString("NetPayment", _ItemTable.Rows[i]["NetPayment"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }

            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Normal, ex.Source, "NetMedical XML compile error", ex.Message);
            }
        }

        #endregion

        #region Implementation of abstract methods
        /// <summary>
        /// Any change to a row marks the object dirty only while _isSet is true. The totals are
        /// recomputed on every change, so they also stay current while the table is being filled.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
                _isDirty = true;
            SetTotals();
        }
        /// <summary>
        /// A newly created row gets a GUID ID, the profile start date, placeholder text and zero
        /// amounts, but only while _isSet is true; otherwise it keeps the column defaults.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    // A fresh GUID replaces the column default of "1", which would break the
                    // primary key as soon as a second row was added.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<int>("GrossPayment", 0);
                    row.SetField<int>("BenefitPaid", 0);
                    row.SetField<int>("NetPayment", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Normal, ex.Source, "NetMedical new row error", ex.Message);
                }

            }
            SetTotals();
        }

        /// <summary>
        /// Rebuilds all three totals from zero over every row, one column per pass. Each cell goes
        /// through ToString and decimal.TryParse, so a null cell, which gives an empty string,
        /// counts as 0. For example, rows with gross 100 and 50 and benefit 30 and 0 give totals of
        /// 150, 30 and 120.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalPayment = 0;
            _TotalBenefit = 0;
            _TotalNet = 0;
            decimal tstDecimal = 0;

            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["GrossPayment"].ToString(), out tstDecimal))
                    tstDecimal = 0;
                _TotalPayment = _TotalPayment + tstDecimal;
            }

            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["BenefitPaid"].ToString(), out tstDecimal))
                    tstDecimal = 0;
                _TotalBenefit = _TotalBenefit + tstDecimal;
            }

            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["NetPayment"].ToString(), out tstDecimal))
                    tstDecimal = 0;
                _TotalNet = _TotalNet + tstDecimal;
            }
        }

        /// <summary>
        /// Reads the whole reader up to EOF into a single new transaction row, then adds it to the
        /// list and marks the object dirty. If an element name appears twice, the later value
        /// overwrites the earlier one. A null reader adds nothing, and the method still returns
        /// true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            DateTime tstDate;
            decimal tstDecimal = new decimal();

            try
            {
                if (xr != null)
                {
                    // One row is created before reading, and every recognised element fills a
                    // column of this same row.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    while (!xr.EOF)
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    // ReadElementContentAsString moves the reader past the
                                    // element, so these cases do not call Read themselves.
                                    string strDate = xr.ReadElementContentAsString();
                                    // Only a ten-character string is tried as a date. Any other
                                    // length, or a string that fails DateTime.TryParse, gets the
                                    // profile start date, stored as yyyyMMdd.
                                    if (strDate.Length == 10)
                                    {
                                        if (DateTime.TryParse(strDate, out tstDate))
                                            row.SetField<string>("Date", tstDate.ToString("yyyyMMdd"));
                                        else
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                        row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "description":
                                    string strText = xr.ReadElementContentAsString();
                                    // The description is stored exactly as read, without the
                                    // EncodeString used when rows are written from the item table.
                                    row.SetField<string>("Text1", strText);
                                    break;
                                case "gross_amount":
                                    string strValue1 = xr.ReadElementContentAsString();
                                    tstDecimal = 0;
                                    // Amounts that do not parse, whether gross, rebate or net, are
                                    // stored as 0, so one bad value does not abort the import.
                                    if (decimal.TryParse(strValue1, out tstDecimal))
                                        row.SetField<decimal>("Value1", tstDecimal);
                                    else
                                        row.SetField<decimal>("Value1", 0);
                                    break;
                                case "rebate":
                                    string strValue2 = xr.ReadElementContentAsString();
                                    tstDecimal = 0;
                                    if (decimal.TryParse(strValue2, out tstDecimal))
                                        row.SetField<decimal>("Value2", tstDecimal);
                                    else
                                        row.SetField<decimal>("Value2", 0);
                                    break;
                                case "net_payment":
                                    string strValue3 = xr.ReadElementContentAsString();
                                    tstDecimal = 0;
                                    if (decimal.TryParse(strValue3, out tstDecimal))
                                        row.SetField<decimal>("Value3", tstDecimal);
                                    else
                                        row.SetField<decimal>("Value3", 0);
                                    break;
                                default:
                                    // Unknown elements, including wrapper elements, are stepped
                                    // into with Read, so their child elements are still visited.
                                    xr.Read();
                                    break;
                            }
                        }
                        else
                            xr.Read();
                    }

                    // ID and owner links are set only after the read loop, so they cannot be
                    // overwritten by element content.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }

            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Normal, e.Source, "NetMedical import argument null error", e.Message);
            }
            return true;
        }

        /// <summary>
        /// Adds a bold heading and a five-column table to the given section: one row per item, then
        /// a total row. The total row uses the stored totals, so it relies on SetTotals having run
        /// after the last row change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Net Medical Expenses", TextFormat.Bold).Font.Size = Unit.FromPoint(12);
            paragraph.AddLineBreak();
            MigraDoc.DocumentObjectModel.Tables.Table table;
            table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            MigraDoc.DocumentObjectModel.Tables.Column column = table.AddColumn("2.5cm");
            // The column widths add up to 21 cm (2.5 + 8 + 3 × 3.5). Every column is right-aligned
            // by default; left alignment is set per cell where it is needed.
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            MigraDoc.DocumentObjectModel.Tables.Row row = table.AddRow();
            // As a heading row, it is repeated at the top of each page when the table breaks
            // across pages.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = Unit.FromPoint(10);
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Gross Payment");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Benefit Paid");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Net Payment");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            // Set a borders for the Heading
            table.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            //*********************fill with data
            MigraDoc.DocumentObjectModel.Tables.Row dataRow;

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // The values are read typed from the item table. The net value comes from the
                    // computed column, so it always equals gross minus benefit.
                    DateTime dCreated = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal dPayment = _ItemTable.Rows[i].Field<decimal>("GrossPayment");
                    decimal dNet = _ItemTable.Rows[i].Field<decimal>("NetPayment");
                    decimal dBenefit = _ItemTable.Rows[i].Field<decimal>("BenefitPaid");

                    dataRow = table.AddRow();
                    row.Format.Font.Size = Unit.FromPoint(10);
                    row.Format.Font.Bold = false;
                    dataRow.TopPadding = 1.5;
                    dataRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    dataRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    dataRow.Cells[0].AddParagraph(dCreated.ToShortDateString());
                    dataRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    dataRow.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    dataRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    dataRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The N2 format gives two decimals with group separators from the current
                    // culture, for example 1234.5 becomes 1,234.50 under en-US.
                    dataRow.Cells[2].AddParagraph(dPayment.ToString("N2"));
                    dataRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    dataRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    dataRow.Cells[3].AddParagraph(dBenefit.ToString("N2"));
                    dataRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    dataRow.Cells[4].AddParagraph(dNet.ToString("N2"));
                    dataRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                }
            }


            // Add the total row
            dataRow = table.AddRow();
            dataRow.TopPadding = 1.5;
            row.Format.Font.Size = Unit.FromPoint(10);
            dataRow.Format.Font.Bold = true;
            dataRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            dataRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            dataRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            dataRow.Cells[0].AddParagraph("Total");
            dataRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            dataRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            dataRow.Cells[1].AddParagraph("");
            dataRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            dataRow.Cells[2].AddParagraph(_TotalPayment.ToString("N2"));
            dataRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            dataRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            dataRow.Cells[3].AddParagraph(_TotalBenefit.ToString("N2"));
            dataRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            dataRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            dataRow.Cells[4].AddParagraph(_TotalNet.ToString("N2"));
            dataRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            // The empty paragraph leaves space after the table before whatever the section holds
            // next.
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
