/*
 * Keeps the income/loss detail lines of one workpaper item in sync with the stored transaction
 * list, and exports, imports and prints them. Postrequisites loads the transactions for the item
 * and copies them into the editable _ItemTable, mapping the generic Text/Value/Percent columns to
 * named ones and decoding the text. Table events then keep AmountConverted equal to Amount times
 * ExchangeRate and refresh the running totals. ConvertTransactionsFromTable writes edits,
 * deletions and new rows back into the transaction list by matching on ID. The XML writers emit
 * one Item element per row with encoded text, and SetRowValues reads those values back.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Fields;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Stores each line as one transaction row: IRSCode in Text1, IncomeLoss in Text2, Currency in
    /// Text3, Amount in Value1, AmountConverted in Value2 and ExchangeRate in Percent1.
    /// </summary>
    internal class IncomeLossDetail : TableItemBase
    {
        
        /// <summary>
        /// Running sums over _ItemTable, rebuilt from zero by SetTotals on every row event and
        /// after loading.
        /// </summary>
        decimal _TotalAmount = 0;
        decimal _TotalAmountConverted = 0;
        public decimal TotalAmount
        {
            get
            {
                return _TotalAmount;
            }
        }

        public decimal TotalAmountConverted
        {
            get
            {
                return _TotalAmountConverted;
            }
        }

        /// <summary>
        /// Defaults to 100 until a caller sets it.
        /// </summary>
        private decimal _Ownership = 100;

        /// <summary>
        /// Setting this does not mark the item dirty, unlike Ownership. The value is written as
        /// Cargo only on transaction rows created in ConvertTransactionsFromTable, and existing
        /// rows keep their Cargo.
        /// </summary>
        public string DetailType
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        public decimal Ownership
        {
            get
            {
                return _Ownership;
            }
            set
            {
                _Ownership = value;
                _isDirty = true;
            }
        }

        private string _Type = "";

        public IncomeLossDetail()
            : base()
        {
            _WorkpaperType = "IncomeLossDetail";
        }

        public IncomeLossDetail(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "IncomeLossDetail";
        }

        /// <summary>
        /// Passes both values to the base constructor and also assigns the fields directly here.
        /// </summary>
        public IncomeLossDetail(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _ProfileID = strProfileID;
            _DisplayName = strDisplayName;
            _WorkpaperType = "IncomeLossDetail";
        }

        /// <summary>
        /// Runs the parameterless base constructor implicitly, so the caller chooses the workpaper
        /// type instead of getting "IncomeLossDetail".
        /// </summary>
        public IncomeLossDetail(string strProfileID, string strDisplayName, string strWorkpaperType)
        {
            _ProfileID = strProfileID;
            _DisplayName = strDisplayName;
            _WorkpaperType = strWorkpaperType;
        }

        /// <summary>
        /// The order matters here. The transaction list for _Item.ID must be fetched before it can
        /// be copied into _ItemTable, and SetTotals sums _ItemTable, so it has to run after the
        /// copy or the totals would reflect the old rows.
        /// </summary>
        public override void Postrequisites()
        {
            tList = new TransactionList(_Item.ID, false);
            tList.GetData();
            ConvertTransactionsToTable();
            SetTotals();
        }

        protected override void PostSave()
        {
            base.PostSave();
        }

        public void MarkDirty()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Rebuilds _ItemTable from scratch, so unsaved table edits are discarded. Stored strings
        /// pass through DataHelper.DecodeString, and ConvertTransactionsFromTable and the XML
        /// writers encode them again. ProfileDataID becomes OwnerID and ProfileID becomes
        /// SubOwnerID.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // Any defaults a new-row handler puts into this row are replaced by the
                    // SetField calls that follow. Del is not copied, so it takes the column
                    // default of false.
                    DataRow transactionRow = _ItemTable.NewRow();

                    transactionRow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    transactionRow.SetField<string>("OwnerID", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("ProfileDataID")));
                    transactionRow.SetField<string>("SubOwnerID", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("ProfileID")));
                    transactionRow.SetField<string>("IRSCode", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    transactionRow.SetField<string>("IncomeLoss", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    transactionRow.SetField<string>("Currency", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
                    transactionRow.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    transactionRow.SetField<decimal>("AmountConverted", tList.rmList.Rows[i].Field<decimal>("Value2"));

                    transactionRow.SetField<decimal>("ExchangeRate", tList.rmList.Rows[i].Field<decimal>("Percent1"));

                    _ItemTable.Rows.Add(transactionRow);
                }
            }
        }

        /// <summary>
        /// Matches each table row to a transaction by ID with a linear search, which costs rows
        /// times transactions comparisons. base.ConvertTransactionsFromTable runs before the loop.
        /// Rows with no matching ID are appended as new transactions, and matched rows are updated
        /// in place.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int t = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // t is declared outside the loop so that it can be read after the search. It
                    // equals the transaction count exactly when no row matched, and that selects
                    // the insert branch below.
                    for (t = 0; t < tList.rmList.Rows.Count; t++)
                    {
                        if (tList.rmList.Rows[t].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                            break;
                    }

                    if (t < tList.rmList.Rows.Count)
                    {
                        if (_ItemTable.Rows[i].Field<bool>("Del") == true)
                        {
                            // Del marks the stored transaction for removal on saving, and the table
                            // row's other fields are not copied into it.
                            tList.rmList.Rows[t].SetField<bool>("Del", true);
                        }
                        else
                        {
                            // Text is encoded before storage, mirroring the decode in
                            // ConvertTransactionsToTable, so a round trip returns the same
                            // strings.
                            tList.rmList.Rows[t].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IRSCode")));
                            tList.rmList.Rows[t].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeLoss")));
                            tList.rmList.Rows[t].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Currency")));
                            tList.rmList.Rows[t].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                            tList.rmList.Rows[t].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("AmountConverted"));
                            tList.rmList.Rows[t].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ExchangeRate"));
                            // Always false here, because this branch runs only when Del was false.
                            tList.rmList.Rows[t].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        }
                    }
                    else
                    {
                        // The new transaction takes its owner from _Item.ID and its profile from
                        // _ProfileID, not from the row's OwnerID and SubOwnerID columns, and it is
                        // tagged with the current DetailType as Cargo.
                        DataRow transactionRow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        transactionRow.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        transactionRow.SetField<string>("ProfileDataID", _Item.ID);
                        transactionRow.SetField<string>("ProfileID", _ProfileID);
                        transactionRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IRSCode")));
                        transactionRow.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeLoss")));
                        transactionRow.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Currency")));
                        transactionRow.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        transactionRow.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("AmountConverted"));
                        transactionRow.SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ExchangeRate"));
                        transactionRow.SetField<string>("Cargo", _Type);
                        transactionRow.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        
                        tList.rmList.Rows.Add(transactionRow);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column from one XML element value, the reverse of the XML writers. ID and the
        /// owner columns are stored raw, text is decoded, and numbers that fail decimal.TryParse
        /// become 0, so an Amount of "abc" is stored as 0. Parsing uses the current culture, so
        /// values written under another culture may not parse. Unknown element names leave the row
        /// unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "OwnerID":
                    row["OwnerID"] = strNodeValue;
                    break;
                case "SubOwnerID":
                    row["SubOwnerID"] = strNodeValue;
                    break;
                case "IRSCode":
                    row["IRSCode"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "IncomeLoss":
                    row["IncomeLoss"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Currency":
                    row["Currency"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    decimal decAmount = 0;
                    if (!decimal.TryParse(strNodeValue, out decAmount))
                        row["Amount"] = 0;
                    else
                        row["Amount"] = decAmount;
                    break;
                case "AmountConverted":
                    decimal decAmountConverted = 0;
                    if (!decimal.TryParse(strNodeValue, out decAmountConverted))
                        row["AmountConverted"] = 0;
                    else
                        row["AmountConverted"] = decAmountConverted;
                    break;
                case "ExchangeRate":
                    decimal decExchangeRate = 0;
                    if (!decimal.TryParse(strNodeValue, out decExchangeRate))
                        row["ExchangeRate"] = 0;
                    else
                        row["ExchangeRate"] = decExchangeRate;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Builds the schema that the rest of the class reads. ID is the primary key, so adding a
        /// second row with the same ID raises a ConstraintException. Del defaults to false so that
        /// rows loaded from transactions count as kept. SetTableHandlers is called on the table
        /// before it is returned.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("IncomeLossDetail");
            DataColumn column;

            column = new DataColumn("ID", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("OwnerID", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("SubOwnerID", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("IRSCode", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("IncomeLoss", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("Currency", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("ExchangeRate", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("AmountConverted", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            table.Columns.Add(column);
            column.DefaultValue = false;

            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = table.Columns["ID"];
            table.PrimaryKey = PrimaryKeyColumns;

            SetTableHandlers(table);

            return table;
        }

        /// <summary>
        /// Writes one row as an Item element with the same fields and encoding as
        /// CompileLocalXMLRow and ExportLocalXML. Del is not written. DBNull cells become empty
        /// strings through ToString. Any failure is rethrown as a fatal TXDataException carrying
        /// the original message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("OwnerID", row["OwnerID"].ToString());
                xwriter.WriteElementString("SubOwnerID", row["SubOwnerID"].ToString());
                xwriter.WriteElementString("IRSCode", DataHelper.EncodeString(row["IRSCode"].ToString()));
                xwriter.WriteElementString("IncomeLoss", DataHelper.EncodeString(row["IncomeLoss"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("AmountConverted", row["AmountConverted"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLoss XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Same output as WriteLocalXMLRow, but it takes any XmlWriter and returns the writer so
        /// the caller can keep writing.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("OwnerID", row["OwnerID"].ToString());
                xwriter.WriteElementString("SubOwnerID", row["SubOwnerID"].ToString());
                xwriter.WriteElementString("IRSCode", DataHelper.EncodeString(row["IRSCode"].ToString()));
                xwriter.WriteElementString("IncomeLoss", DataHelper.EncodeString(row["IncomeLoss"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("AmountConverted", row["AmountConverted"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLoss XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Writes nothing for this type and returns the writer as it was given.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLoss XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Wraps all rows in one IncomeLoss element. When the table is empty, it writes nothing at
        /// all, not even the wrapper, so a reader must treat a missing IncomeLoss element as no
        /// lines.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("IncomeLoss");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("OwnerID", _ItemTable.Rows[i]["OwnerID"].ToString());
                        xwriter.WriteElementString("SubOwnerID", _ItemTable.Rows[i]["SubOwnerID"].ToString());
                        xwriter.WriteElementString("IRSCode", DataHelper.EncodeString(_ItemTable.Rows[i]["IRSCode"].ToString()));
                        xwriter.WriteElementString("IncomeLoss", DataHelper.EncodeString(_ItemTable.Rows[i]["IncomeLoss"].ToString()));
                        xwriter.WriteElementString("Currency", DataHelper.EncodeString(_ItemTable.Rows[i]["Currency"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("AmountConverted", _ItemTable.Rows[i]["AmountConverted"].ToString());
                        xwriter.WriteElementString("ExchangeRate", _ItemTable.Rows[i]["ExchangeRate"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLoss XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Recomputes AmountConverted whenever a row changes while _isSet is true. For example,
        /// Amount 250 and ExchangeRate 1.2 give 300. An unparsable Amount counts as 0, and an
        /// unparsable rate counts as 1, so the converted value then equals the amount.
        /// </summary>
        protected override void TableRowChanged(Object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            decimal decAmount = 0;
            decimal decExchangeRate = 0;

            if (_isSet == true)
            {
                if (!decimal.TryParse(row["Amount"].ToString(), out decAmount))
                    decAmount = 0;
                if (!decimal.TryParse(row["ExchangeRate"].ToString(), out decExchangeRate))
                    decExchangeRate = 1;

                // Setting AmountConverted raises another row-changed event. With _isSet cleared,
                // that nested call skips the recalculation and only refreshes totals, which
                // prevents endless recursion. _isSet is restored once the write succeeds.
                _isSet = false;
                try
                {
                    row.SetField<decimal>("AmountConverted", decAmount * decExchangeRate);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLossDetail changed row error", ex.Message);
                }
                _isSet = true;

                _isDirty = true;
            }
            // Runs even when _isSet is false, so the totals follow every change, including nested
            // ones.
            SetTotals();
        }

        /// <summary>
        /// Gives each row created by NewRow a fresh GUID ID and the current item and profile as
        /// owners, but only while _isSet is true. Amount starts at 100, and AmountConverted and
        /// ExchangeRate start at 0.
        /// </summary>
        protected override void TableNewRow(Object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet == true)
            {
                try
                {
                    row.SetField<string>("ID",  Guid.NewGuid().ToString());
                    row.SetField<string>("OwnerID", _Item.ID);
                    row.SetField<string>("SubOwnerID", _ProfileID);
                    row.SetField<string>("IRSCode", "");
                    row.SetField<string>("IncomeLoss", "");
                    row.SetField<string>("Currency", "");
                    row.SetField<int>("Amount", 100);  
                    row.SetField<int>("AmountConverted", 0);  
                    row.SetField<int>("ExchangeRate", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "IncomeLoss new row error", ex.Message);
                }
            }
            SetTotals();
        }

        /// <summary>
        /// Sums Amount and AmountConverted over all rows, including rows flagged Del. Each cell
        /// goes through ToString and TryParse, so DBNull or unparsable cells add 0. For example,
        /// rows with Amount 100 and an empty Amount give a TotalAmount of 100.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalAmountConverted = 0;

            int i;
            decimal decAmount = 0;
            decimal decAmountConverted = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out decAmount))
                    decAmount = 0;
                _TotalAmount += decAmount;

                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountConverted"].ToString(), out decAmountConverted))
                    decAmountConverted = 0;
                _TotalAmountConverted += decAmountConverted;
            }
        }

        /// <summary>
        /// Reads nothing from the reader and always returns true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            return true;
        }
        /// <summary>
        /// Appends a titled four-column table to the given section: a bold header row, one row per
        /// entry in _ItemTable, and a total row. The column widths sum to 15cm. The total shown is
        /// _TotalAmount as of the last SetTotals call, not the converted total.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Income/Loss", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            // Gives the outer left and right borders twice the width of the inner lines.
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;


            // Create the header of the table
            Row row = table.AddRow();
            // HeadingFormat repeats this row at the top of each page when the table spans pages.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Expense Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("AmountPaid");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            // Set the borders of the specified cell range
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Each detail row reads DateCreated, AmountPaid, Description and ExpenseType
                    // from the row. The date is printed in short format, the amount with two
                    // decimals, and the text is decoded first.
                    DateTime dtDateCreated = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal decAmountPaid = _ItemTable.Rows[i].Field<decimal>("AmountPaid");

                    // Create a new rows for the expenses
                    row = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    // Shades only the date and amount cells, leaving the two text columns white.
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row.Cells[0].AddParagraph((dtDateCreated.ToShortDateString()));
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph((DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString())));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph((DataHelper.DecodeString(_ItemTable.Rows[i]["ExpenseType"].ToString())));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph((decAmountPaid.ToString("N2")));
                } //' i
            } //' If

            // Add the total Expense row
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph(("Total"));
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(("")); //' Description
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(("")); //' Expense Type
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            // The N2 format prints the total with thousands separators and two decimals, so 1234.5
            // appears as 1,234.50 under an en-US culture.
            row.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table puts space before whatever the section adds next.
            sectEmp.AddParagraph(("")); //<-- Add break
        }
    }
}
