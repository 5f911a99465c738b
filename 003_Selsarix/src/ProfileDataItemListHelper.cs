using System;
using System.Data;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Lists of a profile's ProfileData items, used to fill the selection combos and to walk the
    /// items of a workpaper.
    /// </summary>
    public class ProfileDataItemListHelper
    {
        /// <summary>
        /// Doubles single quotes so that a value can sit inside a quoted SQL literal. A null value
        /// becomes an empty string. The ProfileDataItemListSelect texts need it because their
        /// callers run them as plain SQL text.
        /// </summary>
        private static string SqlValue(string strValue)
        {
            return (strValue ?? "").Replace("'", "''");
        }

        /// <summary>
        /// The shared column list for item lists. It ends with a space so that a WHERE clause can be
        /// appended directly.
        /// </summary>
        private static string ProfileDataItemListSelectBase()
        {
            return "SELECT ID,ProfileID,ParentItemID,Workpaper,DisplayName,Type FROM ProfileData ";
        }

        public static string ProfileDataItemListSelect(string strProfileID, string strWorkpaperType)
        {
            return ProfileDataItemListSelectBase() + "WHERE ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' ORDER BY DisplayName;";
        }

        public static string ProfileDataItemListSelect(string strProfileID, string strWorkpaperType, string strDisplay)
        {
            return ProfileDataItemListSelectBase() + "WHERE ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplay) + "';";
        }

        public static string ProfileDataItemListSelect(string strProfileID, string strWorkpaperType, string strDisplay, string strParentItemID)
        {
            return ProfileDataItemListSelectBase() + "WHERE ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplay) + "' AND ParentItemID='" + SqlValue(strParentItemID) + "';";
        }

        /// <summary>
        /// The profile's items of one workpaper, ordered by display name.
        /// </summary>
        public static DataTable GetProfileDataList(string strProfileID, string strWorkpaperType)
        {
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                return sqlData.GetDataTable(ProfileDataItemListSelect(strProfileID, strWorkpaperType));
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Get ProfileData list exception", ex.Message);
            }
        }

        /// <summary>
        /// The items of one workpaper that belong to a parent item, such as a property's insurances,
        /// ordered by display name.
        /// </summary>
        public static DataTable GetProfileDataList(string strProfileID, string strParentItemID, string strWorkpaperType)
        {
            string strSQL = ProfileDataItemListSelectBase() + "WHERE ProfileID=@ProfileID AND ParentItemID=@ParentItemID AND Workpaper=@Workpaper ORDER BY DisplayName;";
            System.Collections.Generic.Dictionary<string, object> colValues = new System.Collections.Generic.Dictionary<string, object>();
            colValues.Add("@ProfileID", strProfileID);
            colValues.Add("@ParentItemID", strParentItemID);
            colValues.Add("@Workpaper", strWorkpaperType);
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                return sqlData.GetDataTable(strSQL, colValues);
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Get ProfileData list exception", ex.Message);
            }
        }
    }
}
