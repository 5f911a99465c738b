/*
 * Keeps one owner's file attachments in a DataTable and moves them between storage, an XML
 * export/import format and a PDF section. The owner constructors load rows through FilesList, fall
 * back to an empty table from FilesDataHelper when nothing or an error comes back, and only then
 * attach row event handlers. Those handlers mark the object dirty on any row change and fill
 * defaults into new rows, but only once _isSet is true, so the load itself neither dirties nor
 * defaults anything. Save does nothing unless dirty; otherwise it deletes rows flagged DelRow,
 * hands the table to FilesDataHelper and reloads when rows were removed.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class FileAttachments
    {
        /// <summary>
        /// Loader from the last GetData call; its rmList becomes dtList.
        /// </summary>
        FilesList _List;
        private string _Owner = "";
        private string _SubOwner = "";

        /// <summary>
        /// True only after GetData has loaded a table and attached handlers; both handlers check it
        /// before marking dirty or filling defaults.
        /// </summary>
        private bool _isSet = false;
        /// <summary>
        /// Set by any row change after loading and not cleared anywhere in this class; SaveData
        /// does nothing while it is false.
        /// </summary>
        private bool _isDirty = false;

        public string OwnerID
        {
            get
            {
                return _Owner;
            }
            set
            {
                _Owner = value;
            }
        }
        public string SubOwnerID
        {
            get
            {
                return _SubOwner;
            }
            set
            {
                _SubOwner = value;
            }
        }
        /// <summary>
        /// Starts as an empty table with no columns or handlers, so an object built without an
        /// owner never becomes dirty and Save returns true without writing; a table assigned
        /// through FilesList gets no handlers either.
        /// </summary>
        private DataTable dtList = new DataTable();
        public DataTable FilesList
        {
            get
            {
                return dtList;
            }
            set
            {
                dtList = value;
            }
        }
        /// <summary>
        /// Leaves the owner empty and loads nothing, because GetData is not called on this path.
        /// </summary>
        public FileAttachments()
        {

        }
        public FileAttachments(string strOwnerID)
        {
            _Owner = strOwnerID;
            // _Owner must be set before GetData, which skips loading for an empty owner.
            GetData();
        }
        public FileAttachments(string strOwnerID, string strSubOwnerID)
        {
            _Owner = strOwnerID;           
            // The sub-owner plays no part in loading; it only goes into rows created through
            // TableNewRow.
            _SubOwner = strSubOwnerID;
            GetData();
        }
        private void GetData()
        {
            // With an empty owner nothing is loaded, and dtList keeps whatever table it already
            // held.
            if (_Owner != "")
            {
                // Cleared while the table is replaced, so no handler reacts to the rows coming in.
                _isSet = false;
                try
                {
                    _List = new FilesList();
                    _List.OwnerID = _Owner;
                    _List.GetList();
                    dtList = _List.rmList;
                    // A null list and any exception both end in an empty files table, so dtList is
                    // never left null or holding the previous owner's rows.
                    if (dtList == null)
                    {
                        dtList = FilesDataHelper.GetEmptyFilesTable();
                    }
                }
                catch (Exception ex)
                {
                    dtList = FilesDataHelper.GetEmptyFilesTable();
                }

                // Handlers are attached to each newly loaded table; a table replaced by an earlier
                // load keeps its own handlers.
                SetTableHandlers(dtList);
                _isSet = true;
            }
        }

        public bool Save()
        {
            return SaveData();
        }
        private bool SaveData()
        {
            bool blnNeedReload = false;
            bool TaskSuccessful = true;
            if (_isDirty)
            {
                // Runs backwards because Delete removes a newly added row from the collection at
                // once, which would shift the indexes still to be visited in a forward loop.
                for (int i = dtList.Rows.Count - 1; i >= 0; i--)
                {
                    // Equals(true) matches only a boxed true, so a false or DBNull value leaves
                    // the row in place.
                    if (dtList.Rows[i]["DelRow"].Equals(true))
                    {
                        dtList.Rows[i].Delete();
                        // A reload afterwards gives dtList a fresh table without the rows marked
                        // for deletion.
                        blnNeedReload = true;
                    }
                }
               
                //Save the data if there is something to update
                try
                {
                    // The owner ID goes along with the table; any exception is rethrown as a
                    // critical TXDataException tagged "Files".
                    TaskSuccessful = FilesDataHelper.SaveFilesData(dtList, _Owner);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, "Files", ex.Source, ex.Message);
                }

                // A false result from FilesDataHelper skips the reload and is returned to the
                // caller as it is.
                if (TaskSuccessful)
                {
                    if(blnNeedReload == true)
                        GetData();
                }

            }
            // True when nothing was dirty, otherwise the result of FilesDataHelper.SaveFilesData.
            return TaskSuccessful;
        }

        private void SetTableHandlers(DataTable dt)
        {
            dt.RowChanged += new DataRowChangeEventHandler(TableRowChanged);
            dt.TableNewRow += new DataTableNewRowEventHandler(TableNewRow);
        }

        /// <summary>
        /// Any RowChanged event after loading, adds and deletes included, marks the attachments
        /// dirty.
        /// </summary>
        private void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow r = e.Row;
            if (_isSet)
            {
                _isDirty = true;
            }
        }
        /// <summary>
        /// Rows created with dtList.NewRow after loading get a new GUID as ID, the current owner
        /// and sub-owner, placeholder file name and description, and DelRow false; a failure such
        /// as a missing column is rethrown as a critical TXDataException.
        /// </summary>
        private void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow drNew = e.Row;
            if (_isSet)
            {
                try
                {
                    drNew.SetField<string>("ID", Guid.NewGuid().ToString());
                    drNew.SetField<string>("OwnerItem", _Owner);
                    drNew.SetField<string>("SubOwnerItem", _SubOwner);
                    drNew.SetField<string>("FileName", "[File name and path]");
                    drNew.SetField<string>("FileDescription", "[Description of File]");
                    drNew.SetField<bool>("DelRow", false);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Critical, ex.Source, "FileAttachments new row error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes one File element per row, holding the encoded FileName and FileDescription, into
        /// whatever element is open in the caller's writer; an empty table writes nothing, and any
        /// writer error is rethrown as a critical TXDataException.
        /// </summary>
        public void ExportLocalXML(System.Xml.XmlTextWriter xwriter)
        {
            if (dtList.Rows.Count > 0)
            {
                for (int intCheck = 0; intCheck < dtList.Rows.Count; intCheck++)
                {
                    try
                    {
                        xwriter.WriteStartElement("File");
                        xwriter.WriteElementString("FileName", DataHelper.EncodeString(dtList.Rows[intCheck]["FileName"].ToString()));
                        xwriter.WriteElementString("FileDescription", DataHelper.EncodeString(dtList.Rows[intCheck]["FileDescription"].ToString()));
                        xwriter.WriteEndElement();
                    }
                    catch (Exception ex)
                    {
                        throw new TXDataException(ErrorSeverity.Critical, ex.Source, "File export XML compile error", ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Appends a bold heading, a two-column table (3 cm for the file name, 5 cm for the
        /// description) and a trailing empty paragraph to the given section.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph head;
            head = sectEmp.AddParagraph();
            head.AddFormattedText("Files attached to Profile", TextFormat.Bold).Font.Size = 12;
            head.AddLineBreak();

            Table tblGridAssets;
            tblGridAssets = sectEmp.AddTable();
            tblGridAssets.Style = "Table";
            tblGridAssets.Borders.Color = PDFSetStyles.TableBorder;
            tblGridAssets.Borders.Width = 0.25;
            tblGridAssets.Borders.Left.Width = 0.5;
            tblGridAssets.Borders.Right.Width = 0.5;
            tblGridAssets.Rows.LeftIndent = 0;

            Column coldol;

            coldol = tblGridAssets.AddColumn("3cm");
            coldol.Format.Alignment = ParagraphAlignment.Right;
            coldol = tblGridAssets.AddColumn("5cm");
            coldol.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            MigraDoc.DocumentObjectModel.Tables.Row row = tblGridAssets.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // continues onto.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("File Name");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].AddParagraph("File Description");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;

            // Puts a single box edge of width 0.75 on the header, starting at column 0, row 0 and
            // spanning two columns.
            tblGridAssets.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            if (dtList.Rows.Count > 0)
            {
                for (int intElm = 0; intElm < dtList.Rows.Count; intElm++)
                {
                    row = tblGridAssets.AddRow();
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The file name is printed as stored, while the description is first passed
                    // through DecodeString.
                    row.Cells[0].AddParagraph(dtList.Rows[intElm]["FileName"].ToString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(dtList.Rows[intElm]["FileDescription"].ToString()));
                }
            }
            sectEmp.AddParagraph("");
        }
        /// <summary>
        /// Appends one row for each File element under the root of strX and leaves existing rows in
        /// place. Other root children, Version and ProfileID among them, are skipped. An empty
        /// string returns true without changes, and any error, malformed XML included, is rethrown
        /// as a critical TXDataException.
        /// </summary>
        public bool ImportItem(string strX, bool _newProfile)
        {
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external references such as DTDs or entities are not fetched while
            // the XML loads.
            xDoc.XmlResolver = null;
            try
            {
                if (strX != "")
                {

                    xDoc.LoadXml(strX);

                    if (xDoc == null || xDoc.ToString() == "")
                        return false;

                    XmlNode xnodRoot = xDoc.DocumentElement;
                    if (xnodRoot.HasChildNodes)
                    {
                        for (int i = 0; i < xnodRoot.ChildNodes.Count; i++)
                        {
                            string nodeName = xnodRoot.ChildNodes[i].Name.ToString();
                            XmlNode xmlTax = xnodRoot.ChildNodes[i];
                            string nodeValue = xmlTax.InnerText;
                            switch (nodeName)
                            {
                                case "Version":
                                case "ProfileID":
                                    //ignore
                                    break;
                                case "File":
                                    // A deep copy, so its children are read independently of the
                                    // loaded document.
                                    XmlNode tax = xmlTax.CloneNode(true);

                                    if (tax != null)
                                    {
                                        DataRow newRow;
                                        try
                                        {
                                            // A File element with no child nodes adds no row.
                                            if (tax.ChildNodes.Count > 0)
                                            {
                                                // Once loaded, NewRow also runs TableNewRow, which
                                                // sets the sub-owner, placeholders and DelRow; ID
                                                // and owner are then set again here, and the Add
                                                // below marks the object dirty. For example,
                                                // <File><FileName>a</FileName></File> gives a row
                                                // whose FileName is decoded from a, with the
                                                // placeholder description and DelRow false.
                                                newRow = dtList.NewRow();
                                                newRow.SetField<string>("ID", System.Guid.NewGuid().ToString());
                                                newRow.SetField<string>("OwnerItem", _Owner);
                                                for (int x = 0; x < tax.ChildNodes.Count; x++)
                                                {
                                                    string nodeEL_SummName = tax.ChildNodes[x].Name.ToString();
                                                    XmlNode xmlEL_Summ = tax.ChildNodes[x];
                                                    string nodeEL_SummValue = xmlEL_Summ.InnerText;

                                                    newRow = SetRowValues(nodeEL_SummName, nodeEL_SummValue, newRow);
                                                }
                                                if (newRow["ID"].ToString() != "")
                                                {
                                                    dtList.Rows.Add(newRow);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Files createrow error", ex.Message);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "FileAttachments import error", ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Copies a decoded FileName or FileDescription value into the row and returns that same
        /// row; any other child name leaves the row unchanged.
        /// </summary>
        private DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "FileName":
                    row["FileName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "FileDescription":
                    row["FileDescription"] = DataHelper.DecodeString(strNodeValue);
                    break;
            }
            return row;
        }
    }
}
