using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace Selsarix {
   /// <summary>
   /// This class manages the ProfileWorkpaperList class and methods for its use.
   /// </summary>
   public class ProfileWorkpaperList_OLD {

      private string _ProfileID = "";
      private string _wpType = "";
      private string _DisplayName = "";
      public DataTable rmList;
      private TaxstarConfig txc;

      /// <summary>
      /// Gets/sets the current profile by TaxstarID --NOT THE INTERNAL SQLITE ID--
      /// for a workpaper set of the current workpaper type.
      /// </summary>
      public string ProfileID {
         get { return _ProfileID; }
         set { _ProfileID = value; }
      }
      /// <summary>
      /// Gets/sets the current workpaper type.
      /// </summary>
      public string WorkpaperType {
         get { return _wpType; }
         set { _wpType = value; }
      }
      /// <summary>
      /// Gets/sets the name of the item to display as a user-understandable identifier whereever
      /// assets are displayed in the app.
      /// </summary>
      public string DisplayName {
         get { return _DisplayName; }
         set { _DisplayName = value; }
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      public ProfileWorkpaperList_OLD()
      {
         txc = new TaxstarConfig();
      }

      #region Methods

      /// <summary>
      /// If no profile or type of workpaper is specified, returns an empty workpaper list table.
      /// Otherwise loads an empty profile table into the current list, scans the profile's
      /// data folder and returns a new, empty table.
      /// </summary>
      /// <returns>DataTable</returns>
      /// 
      public DataTable GetList() {

         // An empty profile or type skips the folder scan and returns the keyed three-column table
         // without touching rmList.
         if (_ProfileID == "" || _wpType == "")
            return GetEmptyTable();

         string strC = "";
         // rmList is replaced here before the folder is read, so any earlier contents are dropped
         // even if the scan then fails.
         rmList = ProfileHelper.GetEmptyProfileTable();
         
         try {
            strC = DataHelper.GetDataFolder();
            strC += "\\" + _ProfileID;
         }
         catch (Exception e) {
            throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Plain,
            e.Source, "Profile List load error", e.Message);
         }

         // This sits outside the try, so a missing profile folder raises the file system exception
         // itself, not a TXDataException.
         string[] strL = Directory.GetFiles(strC);
         if (strL.Length > 0) {
            for (int i = 0; i < strL.Length; i++) {
               // Removing the folder prefix leaves each name with its leading backslash, for
               // example "\Payroll.list". The trimmed names are not used, and a new empty table
               // with no columns is returned.
               strL[i] = strL[i].Replace(strC, "");
            }
         }
        
         return new DataTable();
      }

      /// <summary>
      /// Returns an empty datatable with the fields returned as a workpaper list and
      /// that can be used both as the return for nothing found and for initialization.
      /// </summary>
      /// <returns>DataTable</returns>
      private DataTable GetEmptyTable() {
         DataTable dtReturn = new DataTable("WorkpaperList");
         DataColumn dc = new DataColumn("ID", Type.GetType("System.String"));
         dtReturn.Columns.Add(dc);
         dc = new DataColumn("AssetName", Type.GetType("System.String"));
         dtReturn.Columns.Add(dc);
         dc = new DataColumn("DisplayName", Type.GetType("System.String"));
         dtReturn.Columns.Add(dc);
         //ID is a unique key.
         DataColumn[] dm = new DataColumn[1];
         dm[0] = dtReturn.Columns["ID"];
         dtReturn.PrimaryKey = dm;
         return dtReturn;
      }

      /// <summary>
      /// Reads the list XML for the current profile and workpaper type and loads it into
      /// the current list. Any error while reading is rethrown as a data exception.
      /// </summary>
      public void ReadList() {

         try {
            //fetch the current list data folder
            string strC = DataHelper.GetDataFolder();
            strC += "\\" + _ProfileID;

            // The list file is "<data folder>\<ProfileID>\<WorkpaperType>.list"; with an empty
            // profile or type the path still builds and the open or read fails, which the catch
            // rethrows as a data exception.
            XmlTextReader xt = new XmlTextReader(strC + "\\" + _wpType + ".list");
            // A null resolver stops the reader from fetching DTDs or external entities named in
            // the file.
            xt.XmlResolver = null;
            while (xt.Read()) {
               switch (xt.NodeType) {
                  case XmlNodeType.Element:
                     switch (xt.Name) {
                        case "List":
                           //open a subtree to read the entries
                           XmlReader xr;
                           // ReadSubtree reads only the List element and its children; when it
                           // ends, the outer reader sits on the List end tag and the loop carries
                           // on after it.
                           xr = xt.ReadSubtree();
                           ReadEntries(xr);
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
            xt.Close();
         }
         catch (Exception e) {
            throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Plain,
            e.Source, "Workpaper List XML error", e.Message);
         }
      }

      /// <summary>
      /// Reads the list entries from the sdubtree and puts it into the
      /// current entry list. This method is a submethod of the main
      /// list file read.
      /// </summary>
      private void ReadEntries(XmlReader xr) {
         try {
            // Only one row is made per List subtree, so repeated ID, AssetName or DisplayName
            // elements overwrite earlier values and the last one wins.
            DataRow dr = rmList.NewRow();
            string strL = "";

            if (xr != null) {
               xr.Read();
               while (!xr.EOF) {
                  if (xr.NodeType == XmlNodeType.Element) {
                     switch (xr.Name) {
                        case "ID": //ID for the row
                           strL = xr.ReadElementContentAsString();
                           dr.SetField<string>("ID", strL);
                           continue;
                        case "AssetName": //the GUID of the expected name for the workpaper
                           strL = xr.ReadElementContentAsString();
                           dr.SetField<string>("AssetName", strL);
                           continue;
                        case "DisplayName": //the display name of the workpaer (for serialized)
                           strL = xr.ReadElementContentAsString();
                           dr.SetField<string>("DisplayName", strL);
                           continue;
                     }
                  }
                  xr.Read();
               }
               // The row is added even when no fields were found. If rmList holds an ID key, a
               // missing or repeated ID makes Add throw, and the catch below rethrows it.
               rmList.Rows.Add(dr);
            }
         }
         catch (Exception e) {
            throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Plain,
            e.Source, "Workpaper list read XML error", e.Message);
         }
      }

      /// <summary>
      /// Saves the list for the current type of workpaper for the current
      /// profile. Currently does nothing.
      /// </summary>
      public void Save() {
         
      }

      /// <summary>
      /// An empty type throws. Any other type returns false, because nothing is checked yet.
      /// </summary>
      public bool ExistsWorkpaperType() {
         if (_wpType == "") throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error,
            "ExistsWorkpaperType", "Missing parameter", "One or more parameters are missing data.");

         return false;
      }

      /// <summary>
      /// A null name gets past the empty-string test and returns false. Only "" throws.
      /// </summary>
      public bool ExistsWorkpaperDisplayName(string strDisplayName) {
         if (strDisplayName == "") throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error,
            "ExistsWorkpaperDisplayName", "Missing parameter", "One or more parameters are missing data.");

         return false;
      }
      #endregion

   }
}
