using System;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// Every stored profile, as rows of the Profiles table in ProfileHelper's column order (ID
    /// first, ProfileName second, ProfileYear eighth, Cargo last), which is how the main window
    /// and the roll and import dialogs read them.
    /// </summary>
    public class ProfileList
    {
        private DataTable _rmList;

        /// <summary>
        /// The profiles ordered by name. With none stored it is an empty table of the same shape,
        /// never null.
        /// </summary>
        public DataTable rmList
        {
            get { return _rmList; }
        }

        public ProfileList()
        {
            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");
            _rmList = DB.GetDataTable(ProfileHelper.ProfileSelectBase() + " ORDER BY ProfileName");
            if (_rmList == null)
            {
                _rmList = ProfileHelper.GetEmptyProfileTable();
            }
        }
    }
}
