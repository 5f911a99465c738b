using System;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// The notes kept for one owner (a profile), held decoded in NotesList. Edits are tracked
    /// through DataTable events; Save writes them, removing rows flagged DelRow, and the list
    /// also exports to and imports from the interchange XML and prints to PDF.
    /// </summary>
    public class Notes
    {
        private string _Owner = "";
        private bool _isSet = false;
        private bool _isDirty = false;

        private DataTable dtList = NotesDataHelper.GetEmptyNotesTable();
        public DataTable NotesList
        {
            get { return dtList; }
        }

        public Notes(string strOwnerID)
        {
            _Owner = strOwnerID;
            GetData();
        }

        /// <summary>
        /// Loads the owner's notes with subject and body decoded, as unchanged rows.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            dtList = NotesDataHelper.GetEmptyNotesTable();
            SQLCEDatabase tlDB = new SQLCEDatabase();
            DataTable dtStored = tlDB.GetDataTable(NotesDataHelper.NotesOwnerListSelect(_Owner));
            for (int i = 0; i < dtStored.Rows.Count; i++)
            {
                DataRow drNote = dtList.NewRow();
                drNote["ID"] = dtStored.Rows[i]["ID"];
                drNote["OwnerItem"] = dtStored.Rows[i]["OwnerItem"];
                drNote["SubOwnerItem"] = dtStored.Rows[i]["SubOwnerItem"];
                drNote["NoteSubject"] = DataHelper.DecodeString(dtStored.Rows[i]["NoteSubject"].ToString());
                drNote["NoteBody"] = DataHelper.DecodeString(dtStored.Rows[i]["NoteBody"].ToString());
                dtList.Rows.Add(drNote);
            }
            dtList.AcceptChanges();
            dtList.RowChanged += new DataRowChangeEventHandler(TableRowChanged);
            dtList.TableNewRow += new DataTableNewRowEventHandler(TableNewRow);
            _isSet = true;
        }

        /// <summary>
        /// Nothing is written unless a row changed after loading. Rows flagged DelRow are deleted
        /// from the database and the list; the others are saved through NotesDataHelper, whose
        /// result is returned. A failure keeps the list dirty, so a later Save tries again.
        /// </summary>
        public bool Save()
        {
            if (!_isDirty)
            {
                return true;
            }
            SQLCEDatabase tlDB = new SQLCEDatabase();
            System.Collections.Generic.Dictionary<string, object> colKey = new System.Collections.Generic.Dictionary<string, object>();
            for (int i = dtList.Rows.Count - 1; i >= 0; i--)
            {
                if (dtList.Rows[i].RowState != DataRowState.Deleted && dtList.Rows[i]["DelRow"].Equals(true))
                {
                    colKey["@ID"] = dtList.Rows[i]["ID"].ToString();
                    if (!tlDB.Delete("NotesData", "ID=@ID", colKey))
                    {
                        return false;
                    }
                    dtList.Rows[i].Delete();
                }
            }
            dtList.AcceptChanges();
            bool blnSaved = dtList.Rows.Count == 0 || NotesDataHelper.SaveNotesData(dtList, _Owner);
            if (blnSaved)
            {
                _isDirty = false;
            }
            return blnSaved;
        }

        private void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet)
            {
                _isDirty = true;
            }
        }

        /// <summary>
        /// A row created after loading gets a fresh GUID, this owner, empty text and DelRow unset.
        /// </summary>
        private void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            if (_isSet)
            {
                e.Row.SetField<string>("ID", Guid.NewGuid().ToString());
                e.Row.SetField<string>("OwnerItem", _Owner);
                e.Row.SetField<string>("SubOwnerItem", "");
                e.Row.SetField<string>("NoteSubject", "");
                e.Row.SetField<string>("NoteBody", "");
                e.Row.SetField<bool>("DelRow", false);
            }
        }

        /// <summary>
        /// Writes each note as a Note element with its subject and body encoded.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            for (int i = 0; i < dtList.Rows.Count; i++)
            {
                xwriter.WriteStartElement("Note");
                xwriter.WriteElementString("NoteSubject", DataHelper.EncodeString(dtList.Rows[i]["NoteSubject"].ToString()));
                xwriter.WriteElementString("NoteBody", DataHelper.EncodeString(dtList.Rows[i]["NoteBody"].ToString()));
                xwriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Adds a new note for each Note element under the root of strX, decoding subject and body.
        /// The rows are added to the list, and Save writes them.
        /// </summary>
        public bool ImportItem(string strX, bool _newProfile)
        {
            if (strX == "")
            {
                return true;
            }
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.LoadXml(strX);
                foreach (XmlNode xNote in xDoc.DocumentElement.ChildNodes)
                {
                    if (xNote.Name == "Note")
                    {
                        DataRow drNote = dtList.NewRow();
                        drNote.SetField<string>("ID", Guid.NewGuid().ToString());
                        drNote.SetField<string>("OwnerItem", _Owner);
                        foreach (XmlNode xValue in xNote.ChildNodes)
                        {
                            if (xValue.Name == "NoteSubject" || xValue.Name == "NoteBody")
                            {
                                drNote[xValue.Name] = DataHelper.DecodeString(xValue.InnerText);
                            }
                        }
                        dtList.Rows.Add(drNote);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Notes import error", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Prints the notes as a two-column table of subject and note.
        /// </summary>
        public void PrintToPdf(Section sectNotes)
        {
            Table tblNotes = sectNotes.AddTable();
            tblNotes.Style = "Table";
            tblNotes.Borders.Color = PDFSetStyles.TableBorder;
            tblNotes.Borders.Width = 0.25;
            tblNotes.Rows.LeftIndent = 0;
            tblNotes.AddColumn("6cm").Format.Alignment = ParagraphAlignment.Left;
            tblNotes.AddColumn("18cm").Format.Alignment = ParagraphAlignment.Left;

            Row row = tblNotes.AddRow();
            row.HeadingFormat = true;
            row.Format.Font.Bold = true;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Subject");
            row.Cells[1].AddParagraph("Note");

            for (int i = 0; i < dtList.Rows.Count; i++)
            {
                row = tblNotes.AddRow();
                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].AddParagraph(dtList.Rows[i]["NoteSubject"].ToString());
                row.Cells[1].AddParagraph(dtList.Rows[i]["NoteBody"].ToString());
            }
            sectNotes.AddParagraph("");
        }
    }
}
