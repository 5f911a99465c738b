/*
 * Keeps a child care workpaper as an editable DataTable of payment rows and moves it between three
 * forms: the shared transaction list tList.rmList, XML, and a PDF section.
 * ConvertTransactionsToTable fills _ItemTable from the transaction rows by mapping the generic
 * Text1–Text3, Value1–Value3 and Date fields to named columns. ConvertTransactionsFromTable writes
 * edits back, matching rows on ID or appending new transaction rows. GetEmptyTable defines the
 * column layout every other method reads and writes, with NetPayment computed as GrossPayment
 * minus CCBPaid. The TableRowChanged and TableNewRow handlers call SetTotals, and PrintToPdf
 * prints those totals, so they are only as current as the last table event. Rows are written to
 * XML per item and read back element by element through SetRowValues, while TX15Import adds one
 * transaction row from an external XML stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Each instance holds one workpaper's rows in the inherited _ItemTable and reads and writes
    /// the inherited transaction list tList.rmList. The three totals below mirror the table and are
    /// rebuilt in full by SetTotals.
    /// </summary>
    class ChildCare: TableItemBase
    {
        /// <summary>
        /// Sum of GrossPayment over all table rows, rebuilt by SetTotals. It is printed in the PDF
        /// total row for both Australia and USA.
        /// </summary>
        private decimal _TotalPayment;
        /// <summary>
        /// Sum of CCBPaid over all table rows. It is printed only in the Australia layout.
        /// </summary>
        private decimal _TotalCCB;
        /// <summary>
        /// Sum of NetPayment over all rows. Because NetPayment is the computed column GrossPayment
        /// - CCBPaid, this equals _TotalPayment minus _TotalCCB when every amount is present.
        /// </summary>
        private decimal _TotalNetPayment;

        #region Properties
        /// <summary>
        /// The setters overwrite the stored totals directly, but the next SetTotals call replaces
        /// any value set here with the sums taken from the table.
        /// </summary>
        public decimal TotalPayment
        {
            get { return _TotalPayment; }
            set { _TotalPayment = value; }
        }

        public decimal TotalCCB
        {
            get { return _TotalCCB; }
            set { _TotalCCB = value; }
        }

        public decimal TotalNetPayment
        {
            get { return _TotalNetPayment; }
            set { _TotalNetPayment = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the fixed type text, which is used as both the workpaper type and the display name.
        /// </summary>
        public ChildCare()
        {
            _WorkpaperType = "Child Care";
            _DisplayName = _WorkpaperType;
        }

        public ChildCare(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Child Care";
            _DisplayName = _WorkpaperType;
        }

        /// <summary>
        /// strDisplayName is passed to the base constructor, after which _DisplayName is set again
        /// to the workpaper type. The type text is therefore the display name this instance keeps.
        /// </summary>
        public ChildCare(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Child Care";
            _DisplayName = _WorkpaperType;
        }
        #endregion
        /// <summary>
        /// Rebuilds _ItemTable from scratch out of the transaction rows. The table is cleared first
        /// so a repeat call does not duplicate rows. Every transaction row becomes one table row
        /// with the same ID, without checking its Del field. Text fields pass through
        /// DataHelper.DecodeString, the reverse of the EncodeString used when writing back.
        /// </summary>
        override protected void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            string strDate;
            int iDate, iMonth, iYear;
            // With no transaction rows the table is simply left empty after the clear.
            if (tList.rmList.Rows.Count > 0)
            {
                iDate = 1; iMonth = 1; iYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<string>("PersonName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    row.SetField<string>("PersonIdentifier", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
                    row.SetField<decimal>("GrossPayment", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("CCBPaid", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("NetPayment", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    // Stored dates are eight-character yyyyMMdd strings, the form
                    // ConvertTransactionsFromTable writes. A missing date, or one of any other
                    // length, is shown as today's date instead.
                    if(tList.rmList.Rows[i].Field<string>("Date")!=null)
                    {
                        strDate = tList.rmList.Rows[i].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out iYear);  // Format is YYYYMMDD, split it up
                            int.TryParse(strDate.Substring(4, 2), out iMonth);
                            int.TryParse(strDate.Substring(6, 2), out iDate);
                            row.SetField<DateTime>("Date", new DateTime(iYear, iMonth, iDate));
                        }
                        else
                            row.SetField<DateTime>("Date", DateTime.Today.Date);
                    }
                    else
                        row.SetField<DateTime>("Date", DateTime.Today.Date);

                    // Adding the row raises RowChanged on the table. If the table carries the ID
                    // primary key from GetEmptyTable, a second row with an ID already present is
                    // rejected here.
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Writes table edits back into tList.rmList after the base class step. For each table row
        /// it searches the transaction rows for the same ID. A match is updated in place, including
        /// its Del flag, so deletions travel as a flag rather than by removing the transaction row.
        /// No match means the row is new, and a transaction row is appended for it. The search is
        /// linear, so the work grows with table rows times transaction rows.
        /// </summary>
        override protected void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            // With no table rows nothing is written back here, though the base step has already
            // run.
            if (_ItemTable.Rows.Count > 0)
            {
                int j;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    j = 0;
                    for (j = 0; j < tList.rmList.Rows.Count; j++)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    // j equal to the row count means the search reached the end without finding
                    // the ID.
                    if (j < tList.rmList.Rows.Count)
                    {
                        // Dates are written as yyyyMMdd so that ConvertTransactionsToTable can
                        // split them back by position.
                        tList.rmList.Rows[j].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[j].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PersonName")));
                        tList.rmList.Rows[j].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PersonIdentifier")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("GrossPayment"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("CCBPaid"));
                        tList.rmList.Rows[j].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("NetPayment"));
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                    }
                    else
                    {
                        // A new transaction row is tied to this workpaper through ProfileDataID,
                        // taken from the item's ID, and ProfileID. These are the same two links
                        // TX15Import sets.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PersonName")));
                        row.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PersonIdentifier")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("GrossPayment"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("CCBPaid"));
                        row.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("NetPayment"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }

                }
            }
        }

        /// <summary>
        /// Applies one XML element to a row during loading. strNodeName picks the column and
        /// strNodeValue is parsed for it. Names not listed leave the row unchanged, and the same
        /// row is returned so the caller can apply the next element. Text fields are decoded,
        /// matching the EncodeString used by the XML writers in this class.
        /// </summary>
        override protected DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime dt;
            decimal dValue;
            decimal dMoney;
            decimal dTotal;

            switch (strNodeName)
            {
                case "ID":
                    {
                        row["ID"] = strNodeValue;
                        break;
                    }

                case "Date":
                    {
                        // TryParse overwrites dt when it fails, so the fallback to the profile
                        // start date has to be made explicitly in the failure branch.
                        dt = _Profile.StartDate;
                        if (!DateTime.TryParse(strNodeValue, out dt))
                        {
                            row["Date"] = _Profile.StartDate;
                        }
                        else
                        {
                            row["Date"] = dt;
                        }
                        break;
                    }

                case "Description":
                    {
                        row["Description"] = DataHelper.DecodeString(strNodeValue);
                        break;
                    }

                case "PersonName":
                    {
                        row["PersonName"] = DataHelper.DecodeString(strNodeValue);
                        break;
                    }

                case "PersonIdentifier":
                    {
                        row["PersonIdentifier"] = DataHelper.DecodeString(strNodeValue);
                        break;
                    }

                // An amount that fails to parse, including an empty value, is stored as zero
                // rather than left blank. For example, "abc" gives 0, while "12.50" gives 12.50.
                case "GrossPayment":
                    {
                        dValue = new decimal(0);
                        if (!decimal.TryParse(strNodeValue, out dValue))
                        {
                            row["GrossPayment"] = 0;
                        }
                        else
                        {
                            row["GrossPayment"] = dValue;
                        }
                        break;
                    }

                case "CCBPaid":
                    {
                        dMoney = new decimal(0);
                        if (!decimal.TryParse(strNodeValue, out dMoney))
                        {
                            row["CCBPaid"] = 0;
                        }
                        else
                        {
                            row["CCBPaid"] = dMoney;
                        }
                        break;
                    }

                case "NetPayment":
                    {
                        dTotal = new decimal(0);
                        if (!decimal.TryParse(strNodeValue, out dTotal))
                        {
                            row["NetPayment"] = 0;
                        }
                        else
                        {
                            row["NetPayment"] = dTotal;
                        }
                        break;
                    }
            }
            return row;
        }

        /// <summary>
        /// Builds the column layout shared by every method here. ID is the primary key, so two rows
        /// with the same ID cannot coexist. Its default of "1" applies only when nothing else sets
        /// an ID; TableNewRow replaces it with a GUID while _isSet is true. Del defaults to false
        /// so new rows are not marked deleted.
        /// </summary>
        override protected DataTable GetEmptyTable()
        {
            DataTable pTable = new DataTable("Data");

            DataColumn column = new DataColumn("ID", Type.GetType("System.String"));
            column.DefaultValue = "1";
            pTable.Columns.Add(column);

            column = new DataColumn("Del", Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            pTable.Columns.Add(column);

            // Date has no default value. Rows created through TableNewRow while _isSet is true get
            // the profile start date.
            column = new DataColumn("Date", typeof(DateTime));
            pTable.Columns.Add(column);

            column = new DataColumn("Description", Type.GetType("System.String"));
            pTable.Columns.Add(column);

            column = new DataColumn("PersonName", Type.GetType("System.String"));
            pTable.Columns.Add(column);

            column = new DataColumn("PersonIdentifier", Type.GetType("System.String"));
            pTable.Columns.Add(column);

            column = new DataColumn("GrossPayment", Type.GetType("System.Decimal"));
            pTable.Columns.Add(column);

            column = new DataColumn("CCBPaid", Type.GetType("System.Decimal"));
            pTable.Columns.Add(column);

            column = new DataColumn("NetPayment", Type.GetType("System.Decimal"));
            // NetPayment is computed by the table from the other two amounts and follows any later
            // change to either. For example, gross 100.00 and CCB 30.00 give 70.00.
            column.Expression = "GrossPayment - CCBPaid";
            pTable.Columns.Add(column);

            DataColumn[] pk = new DataColumn[1];
            pk[0] = pTable.Columns["ID"];
            pTable.PrimaryKey = pk;
            // Handlers are attached only after the columns and the key exist, so they see the
            // complete layout.
            SetTableHandlers(pTable);
            return pTable;
        }

        /// <summary>
        /// Writes one row as an Item element whose child names match the cases in SetRowValues, so
        /// the same XML can be read back. Any writer or conversion failure is rethrown as a
        /// TXDataException carrying the original message.
        /// </summary>
        override protected void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // Dates and amounts are written with ToString in the current culture, and
                // SetRowValues parses them with TryParse in the current culture. Reading back
                // therefore expects the same culture settings.
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("PersonName", DataHelper.EncodeString(row["PersonName"].ToString()));
                xwriter.WriteElementString("PersonIdentifier", DataHelper.EncodeString(row["PersonIdentifier"].ToString()));
                xwriter.WriteElementString("GrossPayment", row["GrossPayment"].ToString());
                xwriter.WriteElementString("CCBPaid", row["CCBPaid"].ToString());
                xwriter.WriteElementString("NetPayment", row["NetPayment"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception exx)
            {
                throw new TXDataException(ErrorSeverity.Significant, exx.Source, "ChildCare XML compile error", exx.Message);
            }
        }

        /// <summary>
        /// Uses the same element layout as WriteLocalXMLRow but targets a general XmlWriter. The
        /// writer is returned so calls can be chained.
        /// </summary>
        override protected XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("PersonName", DataHelper.EncodeString(row["PersonName"].ToString()));
                xwriter.WriteElementString("PersonIdentifier", DataHelper.EncodeString(row["PersonIdentifier"].ToString()));
                xwriter.WriteElementString("GrossPayment", row["GrossPayment"].ToString());
                xwriter.WriteElementString("CCBPaid", row["CCBPaid"].ToString());
                xwriter.WriteElementString("NetPayment", row["NetPayment"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception exx)
            {
                throw new TXDataException(ErrorSeverity.Significant, exx.Source, "ChildCare XML compile error", exx.Message);
            }
        }

        /// <summary>
        /// Writes Item elements from a list of ChildCareStruct values instead of table rows. The
        /// foreach casts each entry to ChildCareStruct, so any other type throws and is rethrown as
        /// a TXDataException. PersonName and PersonIdentifier are not written, so SetRowValues sets
        /// nothing for those columns when this XML is loaded. The date and amounts are copied as
        /// the struct's strings without parsing.
        /// </summary>
        override protected XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<Object> _List)
        {
            try
            {
                foreach (ChildCareStruct csdi in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is made for each entry, so writing the same list twice produces
                    // different IDs.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());   // new ID since structure list records not in table
                    xwriter.WriteElementString("Date", csdi.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(csdi.Description));
                    xwriter.WriteElementString("GrossPayment", csdi.GrossPayment);
                    xwriter.WriteElementString("CCBPaid", csdi.CCBPaid);
                    xwriter.WriteElementString("NetPayment", csdi.NetPayment);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Significant, e.Source, "ChildCare XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Writes the whole table inside a Child_Care element. With no rows nothing is written, not
        /// even an empty wrapper. Each Item has the same children as in WriteLocalXMLRow.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Child_Care");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("PersonName", DataHelper.EncodeString(_ItemTable.Rows[i]["PersonName"].ToString()));
                        xwriter.WriteElementString("PersonIdentifier", DataHelper.EncodeString(_ItemTable.Rows[i]["PersonIdentifier"].ToString()));
                        xwriter.WriteElementString("GrossPayment", _ItemTable.Rows[i]["GrossPayment"].ToString());
                        xwriter.WriteElementString("CCBPaid", _ItemTable.Rows[i]["CCBPaid"].ToString());
                        xwriter.WriteElementString("NetPayment", _ItemTable.Rows[i]["NetPayment"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Significant, e.Source, "ChildCare export XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Every row change recalculates all three totals. The workpaper is marked dirty only while
        /// _isSet is true.
        /// </summary>
        override protected void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet)
                _isDirty = true;  // if table changes make profile dirty
            SetTotals();
        }

        /// <summary>
        /// When _isSet is true, fills defaults into a freshly created row: a new GUID as ID, so it
        /// cannot clash with the primary key, the profile start date, a placeholder description,
        /// empty person fields and zero amounts. When _isSet is false, the row keeps the column
        /// defaults, such as ID "1" and Del false.
        /// </summary>
        override protected void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", Guid.NewGuid().ToString());  // Create permanent GUID
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<string>("PersonName", "");
                    row.SetField<string>("PersonIdentifier", "");
                    row.SetField<int>("GrossPayment", 0);
                    row.SetField<int>("CCBPaid", 0);
                    row.SetField<int>("NetPayment", 0);
                }
                catch (Exception exx)
                {
                    throw new TXDataException(ErrorSeverity.Significant, exx.Source, "ChildCare new row error", exx.Message);
                }
            }
            // The new row is not yet in the table at this point, so the recalculated totals still
            // reflect only the existing rows.
            SetTotals();
        }

        /// <summary>
        /// Rebuilds the three totals from zero by summing each column over every row, so the result
        /// never depends on earlier values. Each cell is turned into text and parsed; a null cell
        /// gives an empty string, which fails to parse and counts as zero. Example: gross 100.00
        /// and 50.00 with CCB 30.00 and 0 give _TotalPayment 150.00, _TotalCCB 30.00 and
        /// _TotalNetPayment 120.00.
        /// </summary>
        override protected void SetTotals()
        {
            _TotalPayment = 0;
            _TotalCCB = 0;
            _TotalNetPayment = 0;

            int i;
            decimal decColTotal;
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                decColTotal = new decimal(0);
                if (!decimal.TryParse(_ItemTable.Rows[i]["GrossPayment"].ToString(), out decColTotal))
                {
                    decColTotal = new decimal(0);
                }
                _TotalPayment += decColTotal;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                decimal decDeerisExpense = new decimal(0);
                if (!decimal.TryParse(_ItemTable.Rows[i]["CCBPaid"].ToString(), out decDeerisExpense))
                {
                    decDeerisExpense = new decimal(0);
                }
                _TotalCCB += decDeerisExpense;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                decimal decPriorDeer = new decimal(0);
                if (!decimal.TryParse(_ItemTable.Rows[i]["NetPayment"].ToString(), out decPriorDeer))
                {
                    decPriorDeer = new decimal(0);
                }
                _TotalNetPayment += decPriorDeer;
            }
        }

        // Tx15
        public bool TX15Import(XmlReader xr)
        {
            // Builds exactly one transaction row from everything the reader yields. The recognised
            // elements are date, description, gross_amount, rebate and net_payment; any other node
            // is passed over, and if an element appears more than once the last value wins. A null
            // reader adds nothing. Otherwise the row is appended and the workpaper is marked
            // dirty. The method returns true in both cases, and any exception is rethrown as a
            // TXDataException.
            decimal dValue = new decimal(0);
            try
            {
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    bool bAdvanced = false;
                    // ReadElementContentAsString leaves the reader on the node after the element's
                    // end tag, so bAdvanced skips the next Read. Without it, the node right after
                    // each element, such as a following sibling element, would be skipped.
                    while (bAdvanced || xr.Read())
                    {
                        bAdvanced = false;
                        // NodeType is compared by its enum name, so only element nodes are
                        // examined.
                        switch (xr.NodeType.ToString())
                        {
                            case "Element":
                                switch (xr.Name)
                                {
                                    case "date":
                                        {
                                            string strDate = xr.ReadElementContentAsString();
                                            bAdvanced = true;
                                            // Only ten-character dates are tried. Any other
                                            // length, or a ten-character string that fails to
                                            // parse, falls back to the profile start date. The
                                            // result is stored as yyyyMMdd, like the other
                                            // transaction dates.
                                            if (strDate.Length == 10)
                                            {
                                                DateTime dt;
                                                if (DateTime.TryParse(strDate, out dt))
                                                {
                                                    row.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                                }
                                                else
                                                {
                                                    row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                                }
                                            }
                                            else
                                            {
                                                row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            }
                                            break;
                                        }

                                    case "description":
                                        {
                                            string strDescription = xr.ReadElementContentAsString();
                                            bAdvanced = true;
                                            row.SetField<string>("Text1", strDescription);
                                            break;
                                        }

                                    case "gross_amount":
                                        {
                                            string strGross = xr.ReadElementContentAsString();
                                            bAdvanced = true;
                                            dValue = new decimal(0);
                                            if (!decimal.TryParse(strGross, out dValue))
                                            {
                                                row.SetField<decimal>("Value1", new decimal(0));
                                            }
                                            else
                                            {
                                                row.SetField<decimal>("Value1", dValue);
                                            }
                                            break;
                                        }

                                    // rebate fills Value2, the field shown as CCBPaid in the
                                    // table, just as gross_amount fills Value1 and net_payment
                                    // fills Value3.
                                    case "rebate":
                                        {
                                            string strRebate = xr.ReadElementContentAsString();
                                            bAdvanced = true;
                                            dValue = new decimal(0);
                                            if (!decimal.TryParse(strRebate, out dValue))
                                            {
                                                row.SetField<decimal>("Value2", new decimal(0));
                                            }
                                            else
                                            {
                                                row.SetField<decimal>("Value2", dValue);
                                            }
                                            break;
                                        }

                                    case "net_payment":
                                        {
                                            string strNet = xr.ReadElementContentAsString();
                                            bAdvanced = true;
                                            dValue = new decimal(0);
                                            if (!decimal.TryParse(strNet, out dValue))
                                            {
                                                row.SetField<decimal>("Value3", new decimal(0));
                                            }
                                            else
                                            {
                                                row.SetField<decimal>("Value3", dValue);
                                            }
                                            break;
                                        }

                                }
                                break;
                        }
                    }
                    // ID and the profile links are set after reading, so a new GUID is used
                    // whatever the stream contains.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;  // make dirty for rewriting
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Significant, ex.Source, "ChildCare import argument null error", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Adds a heading, a table of the rows and a total row to the given PDF section. The
        /// columns depend on the profile's TaxJurisdiction. "Australia" gives date, description,
        /// gross, CCB and net columns. "USA" gives date, provider name, person identifier and
        /// amount paid. Any other value gives three columns with only the date and the Total label
        /// filled. The totals come from the fields, so SetTotals must already have made them
        /// current.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            #region Child Care Table
            Paragraph paraTable = sectEmp.AddParagraph();
            paraTable.AddFormattedText("Child Care Expenses", TextFormat.Bold).Font.Size = 12;
            paraTable.AddLineBreak();

            Table tableCC = sectEmp.AddTable();
            tableCC.Style = "Table";
            tableCC.Borders.Color = PDFSetStyles.TableBorder;
            tableCC.Borders.Width = 0.25;
            tableCC.Borders.Left.Width = 0.5;
            tableCC.Borders.Right.Width = 0.5;
            tableCC.Rows.LeftIndent = 0;

            Column column = tableCC.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Center;


            column = tableCC.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            // USA adds 6cm and 4cm columns before the shared 3.5cm one, and Australia adds two
            // 3.5cm columns after it, so both layouts end with five columns. The cell indexes used
            // below must stay within those five.
            if (_Profile.TaxJurisdiction == "USA")
            {
                column = tableCC.AddColumn("6cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = tableCC.AddColumn("4cm");
                column.Format.Alignment = ParagraphAlignment.Center;
            }

            column = tableCC.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            if (_Profile.TaxJurisdiction == "Australia")
            {
                column = tableCC.AddColumn("3.5cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = tableCC.AddColumn("3.5cm");
                column.Format.Alignment = ParagraphAlignment.Center;
            }

            Row row = tableCC.AddRow();
            // HeadingFormat repeats this row at the top of each page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;

            // Header labels follow the same jurisdiction split. For any other jurisdiction only
            // the Date label is written.
            if (_Profile.TaxJurisdiction == "Australia")
            {
                row.Cells[1].AddParagraph("Description");
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[1].Format.Font.Bold = true;

                row.Cells[2].AddParagraph("Gross Payment");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[2].Format.Font.Bold = true;

                row.Cells[3].AddParagraph("CCB Paid");
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[3].Format.Font.Bold = true;

                row.Cells[4].AddParagraph("Net Payment");
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[4].Format.Font.Bold = true;
            }
            else if (_Profile.TaxJurisdiction == "USA")
            {
                row.Cells[1].AddParagraph("Care provider's name");
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[1].Format.Font.Bold = true;

                row.Cells[2].AddParagraph("Qualifying Person's SSN)");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[2].Format.Font.Bold = true;

                row.Cells[3].AddParagraph("Amount paid");
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
                row.Cells[3].Format.Font.Bold = true;
            }

            tableCC.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            // Amounts are shown with N2, two decimals with group separators; for example, 1234.5
            // appears as 1,234.50 in an English culture.
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime dateText = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal dGrossPayment = _ItemTable.Rows[i].Field<decimal>("GrossPayment");
                    decimal dNetPayment = _ItemTable.Rows[i].Field<decimal>("NetPayment");
                    decimal dCCBPayment = _ItemTable.Rows[i].Field<decimal>("CCBPaid");

                    row = tableCC.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;

                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(dateText.ToShortDateString());

                    if (_Profile.TaxJurisdiction == "Australia")
                    {
                        row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                        row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                        row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                        row.Cells[2].AddParagraph(dGrossPayment.ToString("N2"));

                        row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                        row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                        row.Cells[3].AddParagraph(dCCBPayment.ToString("N2"));

                        row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
                        row.Cells[4].AddParagraph(dNetPayment.ToString("N2"));
                        row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    }    

                    // For USA the amount column shows the gross payment, matching the
                    // _TotalPayment printed in the total row.
                    if (_Profile.TaxJurisdiction == "USA")
                    {
                        row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PersonName"].ToString()));

                        row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                        row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                        row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PersonIdentifier"].ToString()));

                        row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                        row.Cells[3].AddParagraph(dGrossPayment.ToString("N2"));
                        row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    }

                }
            }

            // The total row is always added, even with no item rows, in which case it shows the
            // totals as last computed.
            row = tableCC.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.TopPadding = 1.5;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            // Australia fills all three amount totals. USA fills only the amount paid under cell 3
            // and leaves cell 2 blank, lined up with the identifier column.
            if (_Profile.TaxJurisdiction == "Australia")
            {
                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].AddParagraph(_TotalPayment.ToString("N2"));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[3].AddParagraph(_TotalCCB.ToString("N2"));
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[4].AddParagraph(_TotalNetPayment.ToString("N2"));
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }

            if (_Profile.TaxJurisdiction == "USA")
            {
                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].AddParagraph("");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;

                row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[3].AddParagraph(_TotalPayment.ToString("N2"));
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
            }           

            #endregion

            // An empty paragraph after the table separates it from whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
    }
}
