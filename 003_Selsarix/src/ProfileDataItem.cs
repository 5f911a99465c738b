using System;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// One row of the ProfileData table: a workpaper item of a profile, its keys and its XMLData.
    /// A new item gets a fresh GUID as its ID; Save inserts it or updates the stored row.
    /// </summary>
    public class ProfileDataItem
    {
        #region Fields
        private string _ID = Guid.NewGuid().ToString();
        private string _ProfileID = "";
        private string _ParentItemID = "";
        private string _RelatedItemID = "";
        private string _Workpaper = "";
        private string _DisplayName = "";
        private string _Type = "";
        private string _XMLData = "";
        #endregion

        #region Properties
        public string ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
            }
        }

        public string ProfileID
        {
            get { return _ProfileID; }
            set
            {
                _ProfileID = value;
            }
        }

        public string ParentItemID
        {
            get { return _ParentItemID; }
            set
            {
                _ParentItemID = value;
            }
        }

        public string RelatedItemID
        {
            get { return _RelatedItemID; }
            set
            {
                _RelatedItemID = value;
            }
        }

        public string Workpaper
        {
            get { return _Workpaper; }
            set
            {
                _Workpaper = value;
            }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
            }
        }

        public string Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
            }
        }

        public string XMLData
        {
            get { return _XMLData; }
            set
            {
                _XMLData = value;
            }
        }
        #endregion

        #region Construction
        public ProfileDataItem()
        {
        }

        /// <summary>
        /// Loads the item with this ID. When no row has it, the item keeps the ID and its other
        /// fields stay empty, so its ProfileID matches no profile.
        /// </summary>
        public ProfileDataItem(string strID)
        {
            _ID = strID;
            DataTable dtItem = ProfileDataHelper.GetProfileDataItem(strID);
            if (dtItem != null && dtItem.Rows.Count > 0)
            {
                SetFromRow(dtItem.Rows[0]);
            }
        }

        /// <summary>
        /// Loads the item of the profile with this workpaper and display name. When none is stored
        /// yet, a new item with a fresh ID and these three keys is set up.
        /// </summary>
        public ProfileDataItem(string strProfileID, string strWorkpaper, string strDisplayName)
        {
            _ProfileID = strProfileID;
            _Workpaper = strWorkpaper;
            _DisplayName = strDisplayName;
            DataTable dtItem = ProfileDataHelper.GetProfileData(strProfileID, strWorkpaper, strDisplayName);
            if (dtItem.Rows.Count > 0)
            {
                SetFromRow(dtItem.Rows[0]);
            }
        }
        #endregion

        #region Methods
        private void SetFromRow(DataRow drItem)
        {
            _ID = drItem["ID"].ToString();
            _ProfileID = drItem["ProfileID"].ToString();
            _ParentItemID = drItem["ParentItemID"].ToString();
            _RelatedItemID = drItem["RelatedItemID"].ToString();
            _Workpaper = drItem["Workpaper"].ToString();
            _DisplayName = drItem["DisplayName"].ToString();
            _Type = drItem["Type"].ToString();
            _XMLData = drItem["XMLData"].ToString();
        }

        /// <summary>
        /// Writes the item under its ID: an update when the row exists, an insert otherwise.
        /// </summary>
        public bool Save()
        {
            DataTable dtItem = ProfileDataHelper.GetEmptyProfileDataTable();
            DataRow drItem = dtItem.NewRow();
            drItem["ID"] = _ID;
            drItem["ProfileID"] = _ProfileID;
            drItem["ParentItemID"] = _ParentItemID;
            drItem["RelatedItemID"] = _RelatedItemID;
            drItem["Workpaper"] = _Workpaper;
            drItem["DisplayName"] = _DisplayName;
            drItem["Type"] = _Type;
            drItem["XMLData"] = _XMLData;
            dtItem.Rows.Add(drItem);

            return ProfileDataHelper.SaveProfileData(dtItem, _ProfileID, _ID);
        }
        #endregion
    }
}
