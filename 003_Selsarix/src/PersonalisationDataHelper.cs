using System;
using System.Linq;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    class PersonalisationDataHelper
    {
        /// <summary>
        /// SQL to obtain the data items required to populate the selected Profile list (Lists of Client Accounts)
        /// </summary>
        /// <param name="strProfileID">Profile ID</param>
        /// <returns>SQLCE statement to open selected Profile list (Lists of Client Accounts)</returns>
        public static string PersonalisationListSelect(string strProfileID)
        {
            // The profile ID is placed inside a quoted literal, so each single quote is doubled to
            // keep it one SQL string value; null becomes an empty string. Rows of the given
            // profile are excluded, so only other profiles' personalisation records are listed.
            return "SELECT ProfileData.ID,Profiles.ProfileName,Profiles.ProfileYear,ProfileData.ProfileID FROM ProfileData,Profiles WHERE ProfileData.Workpaper='Personalisation' AND ProfileData.ProfileID=Profiles.ID AND Profiles.ID <> '" + (strProfileID ?? "").Replace("'", "''") + "';";
        }
        /// <summary>
        /// Get the data item requested from the Profile Data table
        /// </summary>
        /// <param name="strProfileID">Profile ID</param>
        /// <returns>Selected Profile list (Lists of Client Accounts)</returns>
        public static System.Data.DataTable GetPersonalisationList(string strProfileID)
        {
            System.Data.DataTable dtTable1 = new System.Data.DataTable();
            string strSQL = PersonalisationListSelect(strProfileID);
            try
            {
                // An empty ID shows an error and returns null instead of a table, so callers must
                // handle null. A null ID is not caught here.
                if (strProfileID == "")
                {
                    System.Windows.MessageBox.Show("Invalid data - unable to get saved information", "Get Workpaper - Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error); return null;
                }
                dtTable1 = ProfileHelper.ProfileListExCurrent(strProfileID);
                SQLCEDatabase objDb = new SQLCEDatabase();
                // This result replaces the table from ProfileListExCurrent, so only the SQL
                // query's rows are returned. Any failure is rethrown as a severe TXDataException.
                dtTable1 = objDb.GetDataTable(strSQL);
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Get Personalisation exception", e.Message);
            }
            return dtTable1;
        }
    }
}
