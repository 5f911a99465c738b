/*
 * Supports importing profiles from an earlier format: it builds a selection table of candidate
 * profiles, checks whether a profile folder holds personal details, and creates a new profile from
 * a chosen row. The table's DisplayName and Year columns are the ones CreateV15Profile reads.
 * Errors from saving or from reading the XML are rethrown as critical TXDataException values that
 * carry the original source and message.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using GalvaRo.Framework;

namespace Selsarix
{
    public class TX15ImportHelper
    {

        /// <summary>
        /// Sel defaults to false, so every candidate row starts unselected. The other three columns
        /// are strings, which keeps Year as text rather than a number.
        /// </summary>
        public static DataTable GetEmptyV15ProfileTable()
        {
            DataTable dt = new DataTable("Data");    
            DataColumn column = new DataColumn("Sel", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            dt.Columns.Add(column);
            column = new DataColumn("DisplayName", System.Type.GetType("System.String"));
            dt.Columns.Add(column);
            column = new DataColumn("Path", System.Type.GetType("System.String"));
            dt.Columns.Add(column);
            column = new DataColumn("Year", System.Type.GetType("System.String"));
            dt.Columns.Add(column);
            return dt;
        }

        public static string CreateV15Profile(DataRow dr)
        {
            Profile tempProf = new Profile();
            tempProf.ProfileName = dr["DisplayName"].ToString();
            tempProf.ProfileYear = dr["Year"].ToString();
            // Only the name and the year come from the row. The new profile's year always runs
            // from 1 July to 30 June.
            tempProf.YearStartDay = "01";
            tempProf.YearStartMonth = "07";
            tempProf.YearEndDay = "30";
            tempProf.YearEndMonth = "06";
            try { tempProf.Save(); }
            catch (Exception ex) { throw new TXDataException(ErrorSeverity.Critical,ex.Source,"Importer create profile error",ex.Message ); }
            // ProfileID is read only after Save succeeds; a failed Save is rethrown before this
            // line.
            return tempProf.ProfileID;

        }

        /// <summary>
        /// Returns true only when the folder exists, contains Workpapers\PersonalDetails.dex, and
        /// that file has non-empty first_name and surname elements. A missing folder or file gives
        /// false rather than an error.
        /// </summary>
        public static bool ProfileHasData(string strDisplayName, string strPath)
        {
            string strValue = "";
            bool bFName = false;
            bool bSName = false;
            bool bMoved = false;
            try
            {
                if (Directory.Exists(strPath))
                {
                    strPath += "\\Workpapers\\PersonalDetails.dex";
                    if (File.Exists(strPath))
                    {
                        XmlTextReader xr = new XmlTextReader(strPath);
                        // With no resolver set, external entities and DTD references in the file
                        // are not fetched.
                        xr.XmlResolver = null;
                        while (bMoved || xr.Read())
                        {
                            bMoved = false;
                            if (xr.NodeType == XmlNodeType.Element)
                            {
                                switch (xr.Name)
                                {
                                    case "personal_details":
                                        break;
                                    case "first_name":
                                        // ReadElementContentAsString moves the reader past the
                                        // element. The loop then checks that node without
                                        // another Read.
                                        strValue = xr.ReadElementContentAsString();
                                        bMoved = true;
                                        if (strValue != "") { bFName = true; }
                                        break;
                                    case "surname":
                                        strValue = xr.ReadElementContentAsString();
                                        bMoved = true;
                                        if (strValue != "") { bSName = true; }
                                        break;
                                }
                            }
                        }
                        xr.Close();
                        // Both names must have been found; a file with only a first name, or with
                        // empty name elements, gives false.
                        if (bFName && bSName == true) { return true; } 
                    }
                }
            }
            catch (Exception ex) { throw new TXDataException(ErrorSeverity.Critical, ex.Source, "ProfileHasDataImporter XML error", ex.Message); }
            return false;
        }
    }

}
