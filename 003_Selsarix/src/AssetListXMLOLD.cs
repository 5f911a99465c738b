/*
 * Keeps a per-profile list of assets as an in-memory DataTable of ID and DisplayName, and mirrors
 * it to an XML file at <data folder>\<profile>\<asset type>.list. GetList must run first. It
 * creates the table, then either loads the file through ReadList, which hands each Asset element
 * to ReadAsset, or calls SaveList when no file exists. Add and Save write the whole table back
 * over the file, and RefreshList reloads it from disk. Framework and I/O errors are rethrown as
 * TXDataException with Warning severity and a short caption naming the step that failed.
 */
using System;
using System.Data;
using System.Xml;


namespace Selsarix
{
    class AssetListXMLOLD
    {
        /// <summary>
        /// Null until GetList runs; RefreshList, Add, Save and ReadAsset all assume it has been
        /// created.
        /// </summary>
        public DataTable rmList;

        #region streams

        private string _AssetType = "";
        #endregion
        public string AssetType
        {
            get
            {
                return _AssetType;
            }
            set
            {
                _AssetType = value;
            }
        }
        private string _ProfileID = "";
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }


        /// <summary>
        /// Only stores the two keys; no table or file is touched until GetList is called.
        /// </summary>
        public AssetListXMLOLD(string _profileID, string _assetType)
        {
            _AssetType = _assetType;
            _ProfileID = _profileID;
        }
        public void GetList()
        {
            // Both keys are needed to build the file path, so with either empty the call does
            // nothing and rmList keeps its previous value, which may still be null.
            if (_ProfileID != "" & _AssetType != "")
            {

                // Each call starts from a fresh empty table, so rows loaded earlier are dropped
                // rather than merged.
                rmList = GetEmptyAssetTable();


                try
                {
                    String strApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
                }
                catch (ArgumentException ex)
                {
                    throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List load error", ex.Message);
                }

                // For profile "P1" and type "Car" the path is <data folder>\P1\Car.list.
                if (System.IO.File.Exists(DataHelper.GetDataFolder() + "\\" + _ProfileID + "\\" + _AssetType + ".list"))
                {
                    ReadList();
                }
                else
                {
                    // With a freshly emptied table SaveList writes nothing, so no file is created
                    // here; the file first appears when a row is added.
                    SaveList();
                }
            }
        }
        public void ReadList()
        {
            try
            {
                // Read the XML file.
                String strApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
                XmlTextReader reader = new XmlTextReader(DataHelper.GetDataFolder() + "\\" + _ProfileID + "\\" + _AssetType + ".list");
                // Stops the reader from resolving external resources such as a referenced DTD.
                reader.XmlResolver = null;

                // Only start elements named Asset are acted on; the root element, text, end tags
                // and elements with other names pass through without effect.
                while (reader.Read())
                {
                    XmlReader xr;
                    XmlNodeType nType = reader.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                case "Asset":
                                    // The subtree reader is limited to this Asset element, so
                                    // ReadAsset cannot read past its end tag.
                                    xr = reader.ReadSubtree();
                                    ReadAsset(xr);

                                    break;
                            }
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement:
                            break;

                    }
                }

                reader.Close();
            }
            catch (System.Xml.XmlException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List XML error", ex.Message);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List file error", ex.Message);
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List directory error", ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List operation error", ex.Message);
            }
            catch (System.ArgumentNullException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List argument error", ex.Message);
            }
            catch (ArgumentException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset List load error", ex.Message);
            }
        }
        /// <summary>
        /// Builds one row from the ID and DisplayName children of an Asset; other child elements
        /// are skipped and a missing child leaves that field unset.
        /// </summary>
        private void ReadAsset(XmlReader xr)
        {
            try
            {
                DataRow drNewRow = rmList.NewRow();

                string strValue = "";

                if (xr != null)
                {
                    while (xr.Read())
                    {
                        XmlNodeType nType = xr.NodeType;
                        if (nType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "ID":
                                    strValue = xr.ReadElementContentAsString();
                                    drNewRow.SetField<string>("ID", strValue);
                                    break;
                                case "DisplayName":
                                    strValue = xr.ReadElementContentAsString();
                                    drNewRow.SetField<string>("DisplayName", strValue);
                                    break;
                            }
                        }
                    }
                    // Because ID is the primary key, an Asset without an ID fails here with
                    // NoNullAllowedException and a repeated ID with ConstraintException; neither
                    // is among the exceptions caught below.
                    rmList.Rows.Add(drNewRow);
                }
            }
            catch (System.Xml.XmlException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset read XML error", ex.Message);
            }
            catch (System.InvalidOperationException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset read XML operation error", ex.Message);
            }
            catch (System.ArgumentNullException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset read XML argument null error", ex.Message);
            }
        }
        public void Save()
        {
            SaveList();
        }
        /// <summary>
        /// Rewrites the whole file from rmList, replacing any existing content; with no rows the
        /// method returns without touching the file.
        /// </summary>
        private void SaveList()
        {
            if (rmList.Rows.Count > 0)
            {
                try
                {

                    string strFolderName = DataHelper.GetDataFolder();
                    // Write to file system.
                    XmlTextWriter writer = new XmlTextWriter(strFolderName + "\\" + _ProfileID + "\\" + _AssetType + ".list", null);
                    writer.Formatting = Formatting.Indented;
                    // Writes the XML declaration with standalone="no".
                    writer.WriteStartDocument(false);
                    writer.WriteComment("Taxstar Asset List");
                    writer.WriteStartElement("AssetList");

                    // Fields are written with ToString, so a DBNull value is stored as an empty
                    // element.
                    for (int x = 0; x < rmList.Rows.Count; x++)
                    {
                        writer.WriteStartElement("Asset");
                        writer.WriteElementString("ID", rmList.Rows[x]["ID"].ToString());
                        writer.WriteElementString("DisplayName", rmList.Rows[x]["DisplayName"].ToString());

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                }
                catch (System.InvalidOperationException ex)
                {
                    throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Profile List XML compile operation error", ex.Message);
                }
                catch (System.ArgumentNullException ex)
                {
                    throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Profile List write error", ex.Message);
                }
                catch (System.ArgumentException ex)
                {
                    throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Profile List XML compile argument error", ex.Message);
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Profile List write error", ex.Message);
                }
            }
        }
        /// <summary>
        /// Needs GetList to have created rmList and the file to exist; a missing file surfaces as a
        /// TXDataException from ReadList after the table has already been cleared.
        /// </summary>
        public void RefreshList()
        {
            rmList.Clear();

            ReadList();
        }
        public void Add(string _ID, string _DisplayName)
        {
            // Empty strings are ignored silently; null passes this check because it does not equal
            // "".
            if (_ID == "" | _DisplayName == "")
            {
                return;
            }

            try
            {
                DataRow drNewRow = rmList.NewRow();

                drNewRow.SetField<string>("ID", _ID);
                drNewRow.SetField<string>("DisplayName", _DisplayName);

                // A duplicate ID raises ConstraintException here, which the catch below wraps, so
                // the file is not rewritten for it.
                rmList.Rows.Add(drNewRow);

                SaveList();
            }
            catch (Exception ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset save load error", ex.Message);
            }
        }
        /// <summary>
        /// Removes files named after the ID in the profile folder under the common application data
        /// folder; it does not touch rmList or the .list file.
        /// </summary>
        private void Delete(string _ID)
        {
            if (_ID == "")
            {
                return;
            }
            string fp = "";
            try
            {
                fp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
            }
            catch (ArgumentException ex)
            {
                throw new Selsarix.TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "Asset delete error", ex.Message);
            }
            // The pattern is a prefix match: for ID "A1" it removes A1.item and also A10.item or
            // A1-old.item.
            string[] fileArray = System.IO.Directory.GetFiles(fp + @"\" + _ProfileID + @"\", _ID + "*.item", System.IO.SearchOption.TopDirectoryOnly);

            foreach (string fileName in fileArray)
            {
                System.IO.File.Delete(fileName);
            }

        }
        /// <summary>
        /// ID is the primary key, which makes it unique and non-null for every row added to the
        /// table.
        /// </summary>
        public static DataTable GetEmptyAssetTable()
        {

            DataTable dt = new DataTable("Asset");

            DataColumn colID = new DataColumn("ID", System.Type.GetType("System.String"));
            dt.Columns.Add(colID);
            colID = new DataColumn("DisplayName", System.Type.GetType("System.String"));
            dt.Columns.Add(colID);

            DataColumn[] columns = new DataColumn[1];
            columns[0] = dt.Columns["ID"];
            dt.PrimaryKey = columns;

            return dt;
        }
    }
}
