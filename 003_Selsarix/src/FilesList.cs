using System;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// The FilesData rows of one owner, as stored. Set OwnerID, then call GetList.
    /// </summary>
    public class FilesList
    {
        private string _OwnerID = "";

        /// <summary>
        /// Replaced on every GetList. Rows carry the stored values, the description decoded, and a
        /// DelRow column (DBNull on loaded rows, false on new ones) that the attachment list uses
        /// to mark deletions.
        /// </summary>
        public DataTable rmList = FilesDataHelper.GetEmptyFilesTable();

        public string OwnerID
        {
            get { return _OwnerID; }
            set { _OwnerID = value; }
        }

        public void GetList()
        {
            SQLCEDatabase database = new SQLCEDatabase();
            rmList = database.GetDataTable(FilesDataHelper.FilesOwnerListSelect(_OwnerID));
            rmList.Columns.Add("DelRow", typeof(bool));
            rmList.Columns["DelRow"].DefaultValue = false;
            foreach (DataRow row in rmList.Rows)
            {
                row["FileDescription"] = DataHelper.DecodeString(row["FileDescription"].ToString());
            }
        }
    }
}
