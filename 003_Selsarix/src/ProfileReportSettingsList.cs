using System;
using System.Data;

namespace Selsarix
{
    /// <summary>
    /// The saved report settings (ID and SettingsName), listed for the print dialog's combo.
    /// </summary>
    internal class ProfileReportSettingsList
    {
        /// <summary>
        /// Replaced on every GetList, so a view bound to an earlier table must be rebound.
        /// </summary>
        public DataTable rmList = ProfileReportSettingsHelper.GetEmptyReportSettingsListTable();

        public void GetList()
        {
            rmList = new ProfileReportSettingsHelper().GetList();
        }

        public void RefreshList()
        {
            rmList.Clear();
            GetList();
        }
    }
}
