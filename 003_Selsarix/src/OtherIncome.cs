/*
 * Holds a list of other-income entries, each with a date, a description and an amount, in a
 * DataTable, and keeps that table in step with the shared transaction list tList.rmList. In rmList
 * the date is a "yyyyMMdd" string in "Date", the encoded description sits in "Text1" and the
 * amount in "Value1". ConvertTransactionsToTable fills _ItemTable from rmList, and
 * ConvertTransactionsFromTable writes edited rows back by matching IDs. Row events recompute the
 * cached TotalAmount and set the dirty flag. The remaining members write items to XML, read one
 * item from an XML reader into rmList, or render the table and its total into a PDF section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Fills in the TableItemBase hooks for the "Other Income" workpaper; it uses the base fields
    /// _ItemTable, tList, _Profile, _Item, _ProfileID, _isSet and _isDirty.
    /// </summary>
    class OtherIncome:TableItemBase
    {
        /// <summary>
        /// Cached sum of the AmountPaid column. SetTotals rebuilds it, so a value given through the
        /// setter lasts only until the next row event.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        public OtherIncome()
            :base()
        {
            // Each constructor sets both names after the base constructor has run, so these values
            // replace whatever the base set.
            _WorkpaperType = "Other Income";
            _DisplayName = "Other Income";
        }

        public OtherIncome(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Other Income";
            _DisplayName = "Other Income";
        }

        public OtherIncome(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Other Income";
            // _DisplayName ends as "Other Income" whatever strDisplayName was passed; the base
            // constructor still receives the argument.
            _DisplayName = "Other Income";
        }

        /// <summary>
        /// Rebuilds _ItemTable from scratch so that each rmList row gives exactly one item row with
        /// the same ID; the description is decoded here and encoded again on the way back.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                // These hold the parsed date parts, which are reused from one row to the next.
                int day = 1;
                int month = 1;
                int year = 1;

                for (int ctr = 0; ctr < tList.rmList.Rows.Count; ctr++)
                {
                    DataRow dr = _ItemTable.NewRow();

                    dr.SetField("ID", tList.rmList.Rows[ctr].Field<string>("ID"));
                    dr.SetField("Description", DataHelper.DecodeString(tList.rmList.Rows[ctr].Field<string>("Text1")));
                    dr.SetField("AmountPaid", tList.rmList.Rows[ctr].Field<decimal>("Value1"));

                    //Date is saved as string formatted as "yyyyMMdd"
                    if (tList.rmList.Rows[ctr].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[ctr].Field<string>("Date");
                        // Only an eight-character string is split by position into 4+2+2
                        // characters (year, month, day). Any other length gets today's date
                        // instead.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out year);
                            int.TryParse(strDate.Substring(4, 2), out month);
                            int.TryParse(strDate.Substring(6, 2), out day);

                            dr.SetField("DateCreated", new DateTime(year, month, day));
                        }
                        else 
                        {
                            dr.SetField("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        // A missing date also falls back to today, so every item row has a
                        // DateCreated value.
                        dr.SetField("DateCreated", DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Writes item rows back into rmList after the base step has run. Each item row is matched
        /// to a transaction by ID with a linear scan, so the cost grows as items times
        /// transactions. Rows are never removed from rmList here; a deletion reaches it only
        /// through the copied Del flag.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if ( _ItemTable.Rows.Count > 0)
            {
                int rctr = 0;
                for ( int ctr = 0; ctr < _ItemTable.Rows.Count; ctr++)
                {
                    // The scan index starts again for each item. If it runs to rmList.Rows.Count,
                    // the loop found no transaction with that ID.
                    rctr = 0;
                    for ( ; rctr < tList.rmList.Rows.Count; rctr++)
                    {
                        if (tList.rmList.Rows[rctr].Field<string>("ID") == _ItemTable.Rows[ctr].Field<string>("ID"))
                            break;
                    }
                    if (rctr < tList.rmList.Rows.Count)
                    {
                        // An existing transaction gets the date back in the "yyyyMMdd" form that
                        // ConvertTransactionsToTable splits by position.
                        tList.rmList.Rows[rctr].SetField("Date", _ItemTable.Rows[ctr].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[rctr].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[ctr].Field<string>("Description")));
                        tList.rmList.Rows[rctr].SetField("Value1", _ItemTable.Rows[ctr].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[rctr].SetField("Del", _ItemTable.Rows[ctr].Field<bool>("Del"));
                    }
                    else
                    {
                        //Add

                        DataRow drt = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        // An item row with no matching transaction becomes a new one. It keeps the
                        // item's ID, so the next conversion matches it instead of adding it again.
                        drt.SetField("ID", _ItemTable.Rows[ctr].Field<string>("ID"));
                        // Links the new transaction to the owning profile item and profile, as
                        // TX15Import does for imported rows.
                        drt.SetField("ProfileDataID", _Item.ID);
                        drt.SetField("ProfileID", _ProfileID);
                        drt.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[ctr].Field<string>("Description")));
                        drt.SetField("Date", _ItemTable.Rows[ctr].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        drt.SetField("Value1", _ItemTable.Rows[ctr].Field<decimal>("AmountPaid"));
                        drt.SetField("Del", _ItemTable.Rows[ctr].Field<bool>("Del"));
                        tList.rmList.Rows.Add(drt);
                    }
                }
            }

        }

        /// <summary>
        /// Maps one XML node, given by name and text, onto a column of the row. Unknown node names
        /// leave the row unchanged. Unreadable dates fall back to the profile start date and
        /// unreadable amounts to 0. For example, "AmountPaid" with "abc" stores 0.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // TryParse overwrites dc even when it fails, so the else branch sets the start
                    // date again explicitly.
                    DateTime dc = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dc))
                        row["DateCreated"] = dc;
                    else row["DateCreated"] = _Profile.StartDate;
                    break;
                case "Description":
                    // Reverses the EncodeString applied by the XML writers below.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AmountPaid":
                    decimal dobj = 0;
                    if (decimal.TryParse( strNodeValue, out dobj))
                        row["AmountPaid"] = dobj;
                    else 
                        row["AmountPaid"] = 0;
                    break;
                default: 
                    break;
            }

            return row;
        }

        protected override DataTable GetEmptyTable()
        {
            // ID is the primary key and defaults to "1", so a second row left at that default
            // would collide with the first; TableNewRow gives new rows a GUID when _isSet is true.
            DataTable dt = new DataTable("Data");
            DataColumn colid = new DataColumn("ID", System.Type.GetType("System.String"));
            colid.DefaultValue = "1";
            dt.Columns.Add(colid);

            DataColumn coldel = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            coldel.DefaultValue = false;
            dt.Columns.Add(coldel);

            DataColumn colDate = new DataColumn("DateCreated", Type.GetType("System.DateTime"));
            dt.Columns.Add(colDate);

            DataColumn coldesc = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(coldesc);

            // AmountPaid has no default value, so a row can hold DBNull there; SetTotals counts
            // such a row as 0.
            DataColumn colpaid = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(colpaid);

            DataColumn[] PrimaryKeyColumn = new DataColumn[1];
            PrimaryKeyColumn[0] = dt.Columns["ID"];
            dt.PrimaryKey = PrimaryKeyColumn;
            SetTableHandlers(dt);
            return dt;
        }

        /// <summary>
        /// Writes one row as an Item element. DateCreated and AmountPaid use plain ToString, so
        /// their text follows the current culture, and SetRowValues reads them back with
        /// DateTime.TryParse and decimal.TryParse.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception exc)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "Allowances XML compile error", exc.Message);
            }
        }

        /// <summary>
        /// Same element layout as WriteLocalXMLRow, but on a general XmlWriter, which is returned
        /// so calls can be chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());

                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception exc)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "OtherIncome XML compile error", exc.Message);
            }

        }

        /// <summary>
        /// Writes one Item per list entry. Each entry is cast to OtherIncomeStruct, and a cast
        /// failure surfaces as the wrapped TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {

                  try
                  {
                      foreach (OtherIncomeStruct os in _List)
                      {
                          xwriter.WriteStartElement("Item");
                          // A new GUID is made on every call, so writing the same list twice gives
                          // different IDs.
                          xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                          xwriter.WriteElementString("DateCreated", os.DateCreated);
                          xwriter.WriteElementString("Description", DataHelper.EncodeString(os.Description));
                          // The date and amount are written as the struct's strings, unchanged.
                          xwriter.WriteElementString("AmountPaid", os.AmountPaid);

                          xwriter.WriteEndElement();
                      }

                      return xwriter;
                  }
                  catch (Exception exc)
                  {
                      throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "OtherIncome XML compile error", exc.Message);
                  }

        }

        /// <summary>
        /// Wraps all item rows in an Other_Income element. With no rows it writes nothing at all,
        /// not even an empty wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try 
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Other_Income");
                    for (int ctr = 0; ctr < _ItemTable.Rows.Count; ctr++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[ctr]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[ctr]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[ctr]["Description"].ToString()));
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[ctr]["AmountPaid"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception exc)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "OtherIncome XML compile error", exc.Message);
            }
        }

        /// <summary>
        /// Any row change marks the data dirty only after _isSet is true. Totals are recomputed
        /// either way.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet == true)
                _isDirty = true;

            SetTotals();
        }

        /// <summary>
        /// Fills defaults into a newly created row once _isSet is true. The GUID stops the row from
        /// clashing on the "1" default of the key column.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet == true)
            {
                try
                {
                    row.SetField("ID", Guid.NewGuid().ToString());
                    // New entries start on the profile's start date, the same fallback
                    // SetRowValues uses.
                    row.SetField("DateCreated", _Profile.StartDate);
                    row.SetField("Description", "[Enter Description]");
                    row.SetField("AmountPaid", 0);
                }
                catch (Exception exc)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "OtherIncome new row error", exc.Message);
                }
            }
            SetTotals();
        }

        /// <summary>
        /// Sums AmountPaid by parsing each cell's text, so DBNull (empty text) or unparsable text
        /// adds 0. For example, rows holding 10.50, DBNull and 4 give 14.50.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            decimal dTemp = 0;

            for (int ctr = 0; ctr < _ItemTable.Rows.Count; ctr++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[ctr]["AmountPaid"].ToString(), out dTemp))
                    dTemp = 0;
                
                _TotalAmount += dTemp;
            }
        }

        /// <summary>
        /// Reads a whole XML fragment into a single new transaction row. It takes "date",
        /// "description" and "gross_amount" elements at any depth and skips everything else. If an
        /// element repeats, its last value wins. A null reader adds nothing and still returns true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal tempValue = 0;
            try
            {
                if (xr != null)
                {
                    DataRow dr = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    bool readNext = true;
                    // ReadElementContentAsString already moves the reader past the element. When
                    // readNext is false, the loop therefore skips Read and only checks EOF;
                    // otherwise a following sibling element would be skipped.
                    while (readNext ? xr.Read() : !xr.EOF)
                    {
                        readNext = true;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string strDate = xr.ReadElementContentAsString();
                                        readNext = false;
                                        // Only a ten-character date is parsed. Any other length,
                                        // or a failed parse, gets the profile start date in
                                        // "yyyyMMdd" form.
                                        if (strDate.Length == 10)
                                        {
                                            DateTime dateTemp;
                                            if (DateTime.TryParse(strDate, out dateTemp))
                                                dr.SetField("Date", dateTemp.ToString("yyyyMMdd"));
                                            else
                                                dr.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        else
                                            dr.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    case "description":
                                        string sDesc = xr.ReadElementContentAsString();
                                        readNext = false;
                                        dr.SetField("Text1", sDesc);
                                        break;
                                    case "gross_amount":
                                        string sAmt = xr.ReadElementContentAsString();
                                        readNext = false;
                                        tempValue = 0;
                                        // An unparsable amount is stored as the decimal 0m.
                                        if (!decimal.TryParse(sAmt, out tempValue))
                                            dr.SetField("Value1", 0m);
                                        else 
                                            dr.SetField("Value1", tempValue);

                                        break;
                                }
                                break;
                        }
                    }
                    // ID and owner links are set after reading, so no element in the fragment can
                    // override them.
                    dr.SetField("ID", Guid.NewGuid().ToString());
                    dr.SetField("ProfileID", _ProfileID);
                    dr.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(dr);
                    // The row is added to rmList directly, so it appears in _ItemTable only after
                    // the next ConvertTransactionsToTable.
                    _isDirty = true;
                }
            }
            catch (Exception exc)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.High, exc.Source, "OtherIncome import argument null error", exc.Message);
            }

            return true;
        }

        /// <summary>
        /// Appends a bold heading and a three-column table of date, description and amount, 2.5 cm,
        /// 10 cm and 3.5 cm wide, with one row per item and a closing total row.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph para = sectEmp.AddParagraph();
            para.AddFormattedText("Other Income", TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            MigraDoc.DocumentObjectModel.Tables.Table tableB1;

            tableB1 = sectEmp.AddTable();
            tableB1.Style = "Table";
            tableB1.Borders.Color = PDFSetStyles.TableBorder;
            tableB1.Borders.Width = 0.25;
            tableB1.Borders.Left.Width = 0.5;
            tableB1.Borders.Right.Width = 0.5;
            tableB1.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            MigraDoc.DocumentObjectModel.Tables.Column column = tableB1.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableB1.AddColumn("10cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = tableB1.AddColumn(@"3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            MigraDoc.DocumentObjectModel.Tables.Row row = tableB1.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Top;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Top;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Amount Paid");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Top;
            row.Cells[2].Format.Font.Bold = true;

            // Draws a 0.75-point box around the header row, cells 0 through 2.
            tableB1.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int ctr = 0; ctr < _ItemTable.Rows.Count; ctr++)
                {
                    // Field<DateTime> and Field<decimal> need non-null values in these columns.
                    DateTime dt = _ItemTable.Rows[ctr].Field<DateTime>("DateCreated");
                    decimal pd = _ItemTable.Rows[ctr].Field<decimal>("AmountPaid");

                    MigraDoc.DocumentObjectModel.Tables.Row row1 = tableB1.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row1.TopPadding = 1.5;

                    row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // The short date format follows the current culture.
                    row1.Cells[0].AddParagraph(dt.ToShortDateString());

                    row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row1.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[ctr]["Description"].ToString()));

                    row1.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row1.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // "N2" prints two decimals with group separators, in the current culture.
                    row1.Cells[2].AddParagraph(pd.ToString("N2"));
                }
            }

            MigraDoc.DocumentObjectModel.Tables.Row row2 = tableB1.AddRow();
            row2.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row2.Format.Font.Bold = true;
            row2.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row2.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row2.Cells[0].AddParagraph("Total");
            row2.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row2.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[1].AddParagraph("");

            row2.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            // Uses the cached total from the last SetTotals call; it is not recomputed here.
            row2.Cells[2].AddParagraph(TotalAmount.ToString("N2"));
            row2.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph leaves space after the table.
            sectEmp.AddParagraph("");
        }

    }
    
}
