using System;
using System.Xml;
using System.Data;
using System.ComponentModel;

using GalvaRo.Framework.Library;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

namespace Selsarix
{
    /// <summary>
    /// Holds a list of credit entries, each with a credit type, a note and two amounts (one for the
    /// taxpayer, one for the spouse). It moves that list between the rmList transaction rows, the
    /// local _ItemTable, XML and a PDF section, and keeps running totals of both amounts.
    /// </summary>
    class OtherCredits : TableItemBase
    {
        /// <summary>
        /// Sum of the Amount column, recomputed only by SetTotals; it stays 0 until SetTotals first
        /// runs.
        /// </summary>
        private decimal _TotalAmount;
        /// <summary>
        /// Sum of the AmountSpouse column, kept in step with _TotalAmount by the same SetTotals
        /// pass.
        /// </summary>
        private decimal _TotalAmountSpouse;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        public decimal TotalAmountSpouse
        {
            get { return _TotalAmountSpouse; }
        }

        public OtherCredits()
        {
            // The workpaper type string identifies this item kind and is reused as its display
            // name.
            _WorkpaperType = "OtherCredits";
            _DisplayName = _WorkpaperType;
        }
        public OtherCredits(string strProfileID) : base(strProfileID)
        {
            _WorkpaperType = "OtherCredits";
            _DisplayName = _WorkpaperType;
        }
        /// <summary>
        /// The base constructor receives strDisplayName, but _DisplayName is then set to the
        /// workpaper type, as in the other constructors.
        /// </summary>
        public OtherCredits(string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "OtherCredits";
            _DisplayName = _WorkpaperType;
        }

        /// <summary>
        /// Rebuilds _ItemTable from tList.rmList, one table row per transaction row. Text1 and
        /// Text2 are decoded into CreditType and Note, and Value1 and Value2 become Amount and
        /// AmountSpouse. Del is not copied, so each row takes the column default of false.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first means that repeated calls replace the rows instead of appending
            // duplicates, which the ID primary key would reject.
            _ItemTable.Clear();

            #region RM TNAS
            if (tList.rmList.Rows.Count > 0)
            {
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow newrow = _ItemTable.NewRow();

                    newrow.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    newrow.SetField("CreditType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    newrow.SetField("Note", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    // Field<decimal> throws on a DBNull value, so every transaction row must carry
                    // numeric Value1 and Value2.
                    newrow.SetField("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    newrow.SetField("AmountSpouse", tList.rmList.Rows[i].Field<decimal>("Value2"));

                    // ID is the table's primary key, so two transaction rows sharing an ID make
                    // this Add throw a ConstraintException.
                    _ItemTable.Rows.Add(newrow);
                }
            }
            #endregion

        }

        /// <summary>
        /// Writes _ItemTable back into tList.rmList after the base conversion has run. Each table
        /// row is matched to a transaction row by ID. A match is updated in place and an unmatched
        /// row is appended as a new transaction, so the work grows with table rows times
        /// transaction rows.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            DataRow trow;

            base.ConvertTransactionsFromTable();

            #region Load TNAs
            if (_ItemTable.Rows.Count > 0)
            {
                int i = 0;
                int j = 0;

                for (i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Linear search by ID. For example, with rmList IDs A and B and table rows B
                    // and C: B stops at j = 1 and updates that row, while C runs j up to 2 and is
                    // appended.
                    for (j = 0; j < tList.rmList.Rows.Count; j++)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    // j equals the row count only when the search ran to the end without a break,
                    // which means no transaction has this ID.
                    if (j < tList.rmList.Rows.Count)
                    {
                        tList.rmList.Rows[j].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("CreditType")));
                        tList.rmList.Rows[j].SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Note")));
                        tList.rmList.Rows[j].SetField("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[j].SetField("Value2", _ItemTable.Rows[i].Field<decimal>("AmountSpouse"));
                        // Deletion is carried as the Del flag on the transaction row. The row is
                        // not removed here.
                        tList.rmList.Rows[j].SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }

                    // It's a new entry
                    else
                    {
                        // A new transaction row is linked to its owner through ProfileDataID (from
                        // _Item.ID) and ProfileID. The table row's ID is kept, so the next pass
                        // matches it instead of adding it again.
                        trow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        trow.SetField("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        trow.SetField("ProfileDataID", _Item.ID);
                        trow.SetField("ProfileID", _ProfileID);
                        trow.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("CreditType")));
                        trow.SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Note")));
                        trow.SetField("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        trow.SetField("Value2", _ItemTable.Rows[i].Field<decimal>("AmountSpouse"));
                        trow.SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(trow);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Update node value to _ItemTable
        /// </summary>
        /// <param name="strNodeName">Node name for this item</param>
        /// <param name="strNodeValue">Node value</param>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            decimal dTest;
            decimal dTest2;

            // Node names other than the five listed fall through, and the row is returned
            // unchanged.
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "CreditType":
                    // Decoding here mirrors the EncodeString calls in the XML writers, so text
                    // read back from XML matches what was written.
                    row["CreditType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Note":
                    row["Note"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    dTest = 0;
                    // TryParse uses the current culture, so Amount must be read under the culture
                    // that wrote it. Input such as "12.50" stores 12.50, while "abc" or an empty
                    // string stores 0.
                    if (decimal.TryParse(strNodeValue, out dTest))
                    {
                        row["Amount"] = dTest;
                    }
                    else
                    {
                        row["Amount"] = 0;
                    }
                    break;
                case "AmountSpouse":
                    dTest2 = 0;
                    // Same parse rule as Amount: a value that cannot be parsed becomes 0 rather
                    // than raising an error.
                    if (decimal.TryParse(strNodeValue, out dTest2))
                    {
                        row["AmountSpouse"] = dTest2;
                    }
                    else
                    {
                        row["AmountSpouse"] = 0;
                    }
                    break;
            }

            return row;
        }

        /// <summary>
        /// Create an empty table for this item
        /// </summary>
        /// <returns>Empty DataTable for this item</returns>
        protected override DataTable GetEmptyTable()
        {
            // Column names here must match the names used by the conversion, XML and PDF code in
            // this class.
            DataTable newtable = new DataTable("Data");
            DataColumn dc;

            #region Add columns to table
            dc = new DataColumn("ID", Type.GetType("System.String"));
            // The default "1" applies to any row whose ID is never set. A second such row would
            // collide on the primary key, which is why TableNewRow assigns a GUID.
            dc.DefaultValue = "1";
            newtable.Columns.Add(dc);
            dc = new DataColumn("Del", Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            newtable.Columns.Add(dc);
            dc = new DataColumn("CreditType", Type.GetType("System.String"));
            newtable.Columns.Add(dc);
            dc = new DataColumn("Note", Type.GetType("System.String"));
            newtable.Columns.Add(dc);
            dc = new DataColumn("Amount", Type.GetType("System.Decimal"));
            newtable.Columns.Add(dc);
            dc = new DataColumn("AmountSpouse", Type.GetType("System.Decimal"));
            newtable.Columns.Add(dc);
            #endregion

            // Create the primary key
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            // Making ID the primary key enforces unique IDs within the table, and
            // ConvertTransactionsFromTable relies on the ID to pair rows.
            PrimaryKeyColumns[0] = newtable.Columns["ID"];
            newtable.PrimaryKey = PrimaryKeyColumns;

            #region Add data handlers
            SetTableHandlers(newtable);
            #endregion

            return newtable;
        }

        /// <summary>
        /// Writes one Item element per row. Del is not written, so deletion flags do not travel
        /// through this XML. Amounts are written with ToString in the current culture, and a DBNull
        /// amount becomes an empty element that SetRowValues later reads as 0.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("CreditType", DataHelper.EncodeString(row["CreditType"].ToString()));
                xwriter.WriteElementString("Note", DataHelper.EncodeString(row["Note"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("AmountSpouse", row["AmountSpouse"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any writer error is rethrown as a TXDataException that carries only the source
                // and message of the original exception.
                throw new TXDataException(ErrorSeverity.ApplicationException, ex.Source, "OtherCredits XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow but returns the writer, so the caller
        /// can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("CreditType", DataHelper.EncodeString(row["CreditType"].ToString()));
                xwriter.WriteElementString("Note", DataHelper.EncodeString(row["Note"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("AmountSpouse", row["AmountSpouse"].ToString());
                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.ApplicationException, ex.Source, "OtherCredits XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// This item adds no structure-level XML and hands the writer back unchanged.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, System.Collections.Generic.List<object> _List)
        {
            return xwriter;
        }

        /// <summary>
        /// Wraps every table row in a single OtherCredits element. When the table is empty, nothing
        /// is written, not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("OtherCredits");
                    for (int iRow = 0; iRow < _ItemTable.Rows.Count; iRow++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[iRow]["ID"].ToString());
                        xwriter.WriteElementString("CreditType", DataHelper.EncodeString(_ItemTable.Rows[iRow]["CreditType"].ToString()));
                        xwriter.WriteElementString("Note", DataHelper.EncodeString(_ItemTable.Rows[iRow]["Note"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[iRow]["Amount"].ToString());
                        xwriter.WriteElementString("AmountSpouse", _ItemTable.Rows[iRow]["AmountSpouse"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.ApplicationException, ex.Source, "OtherCredits XML compile error", ex.Message);
            }

        }

        #region Data Handling
        /// <summary>
        /// Changes are tracked only while _isSet is true. Each tracked change marks the item dirty
        /// and recomputes both totals over the whole table.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet)
            {
                _isDirty = true;

                SetTotals();
            }
        }
        /// <summary>
        /// Fills defaults for a row created by NewRow. That row is not yet in Rows, so the
        /// SetTotals call here sums only the rows already added.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet)
            {
                #region Add defaults for new row;
                try
                {
                    // A fresh GUID keeps new rows unique under the ID primary key, replacing the
                    // column default.
                    row.SetField("ID", Guid.NewGuid().ToString());
                    row.SetField("CreditType", "");
                    row.SetField("Note", "");
                    // Zero amounts keep later Field<decimal> reads, as in PrintToPdf, from meeting
                    // DBNull on rows made here.
                    row.SetField("Amount", 0);
                    row.SetField("AmountSpouse", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.ApplicationException, ex.Source, "OtherCredits new row error", ex.Message);
                }
                #endregion
            }

            SetTotals();
        }
        #endregion

        /// <summary>
        /// Sums each column by parsing the cell's string form instead of casting, so a DBNull cell
        /// ("") or a value that cannot be parsed counts as 0. For example, Amount values of 100.00,
        /// DBNull and 25.50 give a total of 125.50.
        /// </summary>
        protected override void SetTotals()
        {
            // Both totals are reset so that each call recomputes them from scratch instead of
            // accumulating.
            _TotalAmount = 0;
            _TotalAmountSpouse = 0;
            int i = 0;
            decimal dTest = 0;
            decimal dTest2 = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out dTest))
                {
                    dTest = 0;
                }
                _TotalAmount = _TotalAmount + dTest;

                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountSpouse"].ToString(), out dTest2))
                {
                    dTest2 = 0;
                }
                _TotalAmountSpouse = _TotalAmountSpouse + dTest2;
            }
        }

        // Tax Import Functionality
        public bool TX15Import(XmlReader xr)
        {
            return true;
        }

        /// <summary>
        /// Appends an "Other Credits" heading and a three-column table (17cm wide in total) to the
        /// given section: a header row, one row per item and a closing total row. The totals come
        /// from the stored fields, so they reflect the last SetTotals call rather than being summed
        /// here.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph par = sectEmp.AddParagraph();
            FormattedText ft = par.AddFormattedText("Other Credits", TextFormat.Bold);
            ft.Font.Size = 12;
            par.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("10cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Type");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[1].AddParagraph("My Credit");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Spouse Credit");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            // Draws a 0.75-point single box around the header row, from column 0 to column 2 of
            // row 0.
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);

            Row itemRow;
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<decimal> requires non-null amounts; rows created through TableNewRow
                    // meet this because it sets both amounts to 0.
                    decimal decMyAmount = _ItemTable.Rows[i].Field<decimal>("Amount");
                    decimal decSpouseAmount = _ItemTable.Rows[i].Field<decimal>("AmountSpouse");

                    itemRow = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    itemRow.TopPadding = 1.5;

                    itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    itemRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The credit type is decoded again before printing.
                    itemRow.Cells[0].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["CreditType"].ToString()));

                    itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                    itemRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
                    // "N2" gives two decimals with group separators in the current culture, so
                    // 1234.5 prints as "1,234.50" under en-US.
                    itemRow.Cells[1].AddParagraph(decMyAmount.ToString("N2"));

                    itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[2].AddParagraph(decSpouseAmount.ToString("N2"));

                }
            }

            // The total row is added even when there are no items, in which case it shows 0.00 for
            // both columns.
            itemRow = table.AddRow();
            itemRow.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            itemRow.Format.Font.Bold = true;
            itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            itemRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            itemRow.Cells[0].AddParagraph("Total");
            itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            itemRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[1].AddParagraph(_TotalAmount.ToString("N2"));
            itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[2].AddParagraph(_TotalAmountSpouse.ToString("N2"));
            itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            // Add space before next section
            Paragraph p = sectEmp.AddParagraph("");
        }

    }
}
