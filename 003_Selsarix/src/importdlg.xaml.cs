/*
 * This window offers two ways to bring profile data into the application. The first scans the
 * shared application-data folder for one level of year folders and the Personal subfolders beneath
 * them. It lists each match and imports the ones the user selects through TX15ImportHelper and
 * TX15Importer. The second runs on a ProgressDialog worker: the user picks an interchange file,
 * which is read node by node, and each recognised element is handed to the data class or helper
 * for that section. Search must run before the first import, because ImportV1_Click matches the
 * chosen text against the rows SearchV1_Click put in lstProfiles. In the file, a SelsarixExport
 * element must come before Profile, and Profile must come before the section elements, or those
 * sections are skipped.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DataClasses = Selsarix;
using TheData = Selsarix;

namespace Selsarix
{
	/// <summary>
	/// Interaction logic for ImportDlg.xaml
	/// </summary>
	public partial class ImportDlg : Window
	{
        /// <summary>
        /// Rows with DisplayName, Path and Year columns, one per Personal subfolder found by
        /// SearchV1_Click; ImportV1_Click looks rows up by DisplayName to get the folder path.
        /// </summary>
        DataTable lstProfiles = new DataTable();
        /// <summary>
        /// Display strings in the form "year - folder", added in the same order as the lstProfiles
        /// rows; both the combo box and the list box are bound to this one list.
        /// </summary>
        List<string> lstP2 = new List<string>();

        /// <summary>
        /// InitializeComponent has to run before GetData, because GetData writes to btnImportV1 and
        /// txtCopyright, which only exist once the XAML is loaded.
        /// </summary>
        public ImportDlg()
		{
			this.InitializeComponent();
            GetData();
		}
        #region Import Taxstar1 Functionality

        /// <summary>
        /// Prepares the starting state: an empty profile table with the columns the search fills,
        /// and no import possible until gridList_SelectionChanged sees a selection.
        /// </summary>
        public void GetData()
        {
            // Replaces the field's initial empty DataTable with one from the helper, so the
            // DisplayName, Path and Year columns exist before any row is added.
            lstProfiles = TheData.TX15ImportHelper.GetEmptyV15ProfileTable();

            // Stays disabled until something is selected in lstboxSelect;
            // gridList_SelectionChanged turns it back on.
            btnImportV1.IsEnabled = false;

            TaxstarConfig tc = new TaxstarConfig();
            txtCopyright.Text = tc.GetCopyright();
        }
                
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Gives the code that opened this window a false result, so nothing is imported when
            // Cancel is used.
            DialogResult = false;
            this.Close();
        }

        private void comboTV1Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void SearchV1_Click(object sender, RoutedEventArgs e)
        {
            // If lstProfiles is null, a new empty table is built. Otherwise Clear removes the rows
            // but keeps the columns, so each search refills the table from scratch.
            if (lstProfiles == null)
            {
                lstProfiles = TheData.TX15ImportHelper.GetEmptyV15ProfileTable();
            }
            else
            {
                lstProfiles.Clear();
            }


            // yr and lst hold the last path segment of the current year folder and the current
            // Personal subfolder.
            string yr = "";
            string lst = "";

            try
            {
                // If the Taxstar\Data folder does not exist, no rows are added, but the list
                // controls are still bound at the end.
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                        + "\\Taxstar\\Data"))
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                            + "\\Taxstar\\Data";

                    // Only the direct subfolders of Data are read; each one is taken as a year
                    // folder.
                    string[] directories = Directory.GetDirectories(path, "*.", SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < directories.Length; i++)
                    {
                        // Takes the text after the last backslash. For example,
                        // "...\Taxstar\Data\2015" gives "2015".
                        yr = directories[i].Substring(directories[i].LastIndexOf("\\") + 1);

                        // Builds the Personal folder path under the current year folder; a year
                        // folder with no Personal folder adds nothing.
                        string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString()
                            + "\\Taxstar\\Data\\" + yr + "\\Personal";

                        if (Directory.Exists(dataPath))
                        {
                            string[] directoriesPersonal = Directory.GetDirectories(dataPath + "", "*.", SearchOption.TopDirectoryOnly);
                            for (int j = 0; j < directoriesPersonal.Length; j++)
                            {
                                // Each subfolder of Personal is one profile. A folder "Alpha"
                                // under year "2015" gives the display text "2015 - Alpha".
                                lst = directoriesPersonal[j].Substring(directoriesPersonal[j].LastIndexOf("\\") + 1);

                                // The same display text goes into lstP2 and into the row's
                                // DisplayName, which is what lets ImportV1_Click match a list
                                // entry back to its row.
                                lstP2.Add(yr + " - " + lst);
                                DataRow dr = lstProfiles.NewRow();
                                dr["DisplayName"] = yr + " - " + lst;
                                // The full folder path is kept so the import can read from it
                                // later.
                                dr["Path"] = directoriesPersonal[j];
                                // The Year column is given the year folder name.
                                dr["Year"] = yr;
                                lstProfiles.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the scan. Rows and list entries added before the failure stay
                // in place, and the controls are still bound below.
                MessageBox.Show("An error occurred getting Taxstar 1 data files. Message: " + ex.Message + ".", "File Select Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Both controls show the same list object. The import reads its selection from
            // lstboxSelect.
            comboTV1Profiles.ItemsSource = lstP2;
            lstboxSelect.ItemsSource = lstP2;
        }

        /// <summary>
        /// For each selected entry, the matching row is found and the profile is checked against
        /// existing profile names. It is then imported only if the helper reports data in its
        /// folder. One summary line is built per handled entry.
        /// </summary>
        private void ImportV1_Click(object sender, RoutedEventArgs e)
        {
            int indx = -1;
            string sel = "";

            // rmList is queried as a DataTable of existing profiles, so a ProfileName match there
            // means the profile is already present.
            ProfileList pList = new ProfileList();

            DataRow[] r;

            string new_id = "";

            // Each entry adds a line starting with "\n- "; the finished text is shown once after
            // the loop.
            string results = "Import results:";

            // With nothing selected, the method does nothing and shows no message.
            if (lstboxSelect.SelectedItem != null)
            {
                System.Collections.IList selectedItemsColl = lstboxSelect.SelectedItems;

                foreach (object selectedColumn in selectedItemsColl)
                {
                    // indx is reset for each selected entry, so a failed lookup cannot reuse the
                    // previous entry's row.
                    indx = -1;
                    sel = selectedColumn.ToString();
                    // Linear search for the first row whose DisplayName equals the selected text;
                    // if several rows match, the first one wins.
                    for (int i = 0; i < lstProfiles.Rows.Count; i++)
                    {
                        if (sel == lstProfiles.Rows[i]["DisplayName"].ToString())
                        {
                            indx = i;
                            break;
                        }
                    }

                    // An entry with no matching row is skipped and adds no line to the summary.
                    if (indx != -1)
                    {
                        try
                        {
                            DataRow dr = lstProfiles.Rows[indx];

                            // Single quotes are doubled for the DataTable filter syntax. For
                            // example, a name O'Brien becomes the filter ProfileName='O''Brien'.
                            r = pList.rmList.Select("ProfileName='" + dr["DisplayName"].ToString().Replace("'", "''") + "'");
                            // GetLength(0) is the number of rows the filter matched; any match
                            // means a profile with that name exists.
                            if (r.GetLength(0) > 0)
                            {
                                // The user gets an immediate popup for each duplicate, as well as
                                // a line in the summary.
                                System.Windows.MessageBox.Show("Profile " + dr["DisplayName"].ToString() + " exists already.");
                                results = results + "\n- " + dr["DisplayName"].ToString() + " already exists, not imported";
                            }
                            else if (TheData.TX15ImportHelper.ProfileHasData(sel, dr["Path"].ToString()))
                            {
                                // The new profile is created from the row first, and its returned
                                // id is then used as the target for the workpaper import.
                                new_id = TheData.TX15ImportHelper.CreateV15Profile(dr);

                                TheData.TX15Importer TX15Import = new TheData.TX15Importer();
                                // Path and ProfileID are set on the importer, and the same path
                                // and id are also passed to ImportWorkpapers.
                                TX15Import.Path = lstProfiles.Rows[indx]["Path"].ToString();
                                TX15Import.ProfileID = new_id;
                                TX15Import.ImportWorkpapers(new_id, lstProfiles.Rows[indx]["Path"].ToString());

                                results = results + "\n- " + dr["DisplayName"].ToString() + " success";
                            }
                            else
                            {
                                // Reached when the folder exists but the helper finds nothing to
                                // import; no profile is created.
                                results = results + "\n- " + dr["DisplayName"].ToString() + " no data to import";
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure for one entry shows its own error and adds no line to the
                            // summary; the loop goes on to the next selected entry.
                            MessageBox.Show("An error occurred importing the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // Shown once for the whole batch, listing the duplicate, success and no-data
                // results in selection order.
                MessageBox.Show(results, "Import Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void gridList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The import button is enabled exactly when at least one entry in lstboxSelect is
            // selected.
            btnImportV1.IsEnabled = lstboxSelect.SelectedItems.Count > 0;
        }
        #endregion

#region Import Selsarix Interchange File

        /// <summary>
        /// Sets up a modal progress window owned by this one and runs ImportDocument as its
        /// background work. Errors raised while the worker is being started are caught here; errors
        /// inside the import are handled in ImportDocument.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            ProgressDialog pd = new ProgressDialog();

            pd.Owner = this;
            pd.DialogText = "Import Taxstar Profile";
            pd.txtDialogMessage.Text = "Please wait ... Importing profile.";
            pd.lblStatus.Content = "Preparing to import profile...";
            // The user may request cancellation. ImportDocument polls CancellationPending after
            // each node it processes.
            pd.IsCancellingEnabled = true;
            // No progress bar; the status text set through ReportProgress is the only progress
            // shown.
            pd.ShowProgressBar = false;

            int arg = 1;
            try
            {
                // ImportDocument is the DoWork handler, and it relies on the sender being a
                // BackgroundWorker for progress reports and cancellation checks.
                pd.RunWorkerThread(arg, new System.ComponentModel.DoWorkEventHandler(ImportDocument));
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected exception occurred. Taxstar is unable to import the Profile. Message: " + ex.Message, "Error in Import", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Asks for an interchange file and walks it with a forward-only XmlTextReader.
        /// SelsarixExport marks the file as valid, and Profile creates, overwrites or renames the
        /// target profile and then opens the gate for section elements. Each known section element
        /// is read whole and merged into that profile's data.
        /// </summary>
        private void ImportDocument(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            Profile prof = new Profile();

            // Default file name
            openFile.FileName = "TaxstarInterchange";
            // Default file extension
            openFile.DefaultExt = ".ta2";
            // Filter files by extension
            openFile.Filter = "Taxstar Interchange Files (.ta2)|*.ta2";
            // Title of dialog window
            openFile.Title = "Import Selsarix Interchange File";

            // Show file open dialog box
            Nullable<bool> result = openFile.ShowDialog();

            // ShowDialog returns true only when the user confirmed a file. Cancelling or closing
            // the dialog ends the method without a message.
            if (result == true)
            {
                // Process result
                //import profile data
                string importFile = openFile.FileName;
                // A missing file ends the method silently; no message is shown for this case.
                if (File.Exists(importFile))
                {
                    try
                    {
                        //Create an XmlReader
                        XmlTextReader reader = new XmlTextReader(importFile);
                        // With no resolver, the reader does not fetch external resources such as
                        // DTDs named in the file.
                        reader.XmlResolver = null;

                        string profileXml = "";
                        // Set by SelsarixExport; checked when Profile arrives.
                        bool validProfile = false;
                        // Becomes true only after the Profile element has been saved; every
                        // section case checks it, so sections met before Profile are ignored.
                        bool appCont = false;

                        // Set when the user cancels the overwrite prompt or the file proves
                        // invalid; the loop condition then stops reading.
                        bool cancel = false;
                        // True when the previous pass already moved the reader onto an unprocessed
                        // node, so Read must not be called again or that node would be skipped.
                        bool pending = false;

                        // Starts true and stays true for a profile that does not yet exist. It
                        // becomes false only when the user chooses to overwrite. Every section's
                        // ImportItem receives it.
                        bool newProfileName = true;
                        //Parse the file.
                        int recordid = 0;

                        // The cast fails if the handler is raised by something other than a
                        // BackgroundWorker.
                        System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)sender;
                               
                        // Read is called only when no node is pending. The loop ends at end of
                        // file or once cancel is set.
                        while ((pending || reader.Read()) && cancel == false)
                        {
                            pending = false;
                            // Counts loop passes, which means nodes visited, not records, and is
                            // reported as the progress value.
                            recordid++;
                            string msg = "Importing Profile " + prof.ProfileName + ". Processed {0} ...";
                            // For a profile named Alpha on the third pass, the status reads
                            // "Importing Profile Alpha. Processed 3 ...".
                            msg = string.Format(msg, recordid);
                            worker.ReportProgress(recordid, msg);

                            // The position is recorded before handling so that the check after the
                            // switch can tell whether ReadOuterXml moved the reader.
                            int nodeLine = reader.LineNumber;
                            int nodePos = reader.LinePosition;
                            // Only element nodes are acted on; text, whitespace, comments and end
                            // tags pass through with no effect.
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element: // The node is an element.
                                    
                                    // Element names are compared exactly and are case-sensitive.
                                    // Unknown names fall to default and are not consumed, so the
                                    // reader goes on into their children.
                                    switch (reader.Name)
                                    {
                                        #region File Type
                                        case "SelsarixExport":
                                            // Only a SelsarixExport element seen before Profile
                                            // marks the file as valid; a Profile with no such
                                            // element before it ends the import.
                                            validProfile = true;
                                            break;
                                        #endregion
                                        #region Profile Import
                                        case "Profile":
                                            if (validProfile)
                                            {
                                                // ReadOuterXml consumes the whole Profile element
                                                // and leaves the reader on the node after it, which
                                                // is handled on the next pass without another Read.
                                                profileXml = reader.ReadOuterXml();
                                                // Fills prof from the Profile element's XML; the id
                                                // and name it sets decide whether the import can go
                                                // on.
                                                prof.ImportProfile(profileXml);
                                                // Both the id and the name must be non-empty;
                                                // otherwise the file is treated as invalid and
                                                // reading stops.
                                                if (prof.ProfileID != "" && prof.ProfileName != "")
                                                {
                                                    // The existence check uses the profile id. A name
                                                    // clash under a different id is not prompted for
                                                    // here.
                                                    if (ProfileHelper.ExistsProfile(prof.ProfileID))
                                                    {
                                                        //Prompt for overwrite or new name
                                                        MessageBoxResult overwrite = MessageBox.Show("The profile already exists. Do you wish to replace the current profile data with the imported data?", "Profile Exists", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                                                        // Yes keeps the imported id and name, so the
                                                        // existing profile is overwritten and later sections
                                                        // are merged with newProfileName false.
                                                        if (overwrite == MessageBoxResult.Yes)
                                                        {
                                                            appCont = true;
                                                            newProfileName = false;
                                                        }
                                                        else if (overwrite == MessageBoxResult.No)
                                                        {
                                                            // No keeps the existing profile and imports a
                                                            // renamed copy under a fresh id.
                                                            newProfileName = true;

                                                            bool unique = false;
                                                            // Suffixes are tried from 1 upward until a name is
                                                            // free. If Alpha(1) is taken but Alpha(2) is not, cn
                                                            // reaches 2 and the profile becomes Alpha(2).
                                                            int cn  = 1;
                                                            while (!unique)
                                                            {
                                                                if (!ProfileHelper.ExistsProfileName(prof.ProfileName + "("+cn.ToString()+")"))
                                                                {
                                                                    prof.ProfileName = prof.ProfileName + "(" + cn.ToString() + ")";
                                                                    // A new GUID gives the copy its own id, so saving it
                                                                    // does not touch the existing profile's data.
                                                                    prof.ProfileID = Guid.NewGuid().ToString();
                                                                   

                                                                    unique = true;
                                                                }
                                                                else
                                                                {
                                                                    cn++;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // cancel
                                                            appCont = false;
                                                            // This break leaves the element-name switch before
                                                            // Save, so nothing is stored. The loop then stops
                                                            // because cancel is set.
                                                            cancel = true;
                                                            break;
                                                        }
                                                    }
                                                    // Reached for a new profile and after Yes or No; the
                                                    // profile must be saved before any section is
                                                    // imported for its id.
                                                    prof.Save();
                                                    appCont = true;
                                                   
                                                }
                                                else
                                                {
                                                    MessageBox.Show("The Profile data imported is invalid", "Invalid data", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    // Stops the whole import; no section elements are
                                                    // processed after an invalid Profile.
                                                    cancel = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show("The file is not a Selsarix interchange file", "Invalid file", MessageBoxButton.OK, MessageBoxImage.Error);
                                                cancel = true;
                                                break;
                                            }
                                            break;
                                        #endregion
                                        #region Personal Information
                                        case "Personal_Information":
                                            // Each section below follows the same order. A data
                                            // object is built for the profile id and its current
                                            // data is loaded with GetData. The element is then
                                            // read whole and passed to ImportItem, and the object
                                            // is saved.
                                            if (appCont)
                                            {
                                                DataClasses.PDPersonalDetails pd = new DataClasses.PDPersonalDetails(prof.ProfileID);
                                                pd.GetData();
                                                // ReadOuterXml is called only inside the gate. When
                                                // appCont is false, the element is not consumed and
                                                // its children are visited as ordinary nodes.
                                                profileXml = reader.ReadOuterXml();
                                                // newProfileName tells ImportItem whether the target
                                                // is a new or renamed profile (true) or an
                                                // overwritten one (false).
                                                pd.ImportItem(profileXml, newProfileName);
                                                // Save runs for each section element, so a file with
                                                // several elements of the same name loads, merges
                                                // and saves once per element.
                                                pd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Address
                                        case "Personal_Address":
                                            if (appCont)
                                            {
                                                DataClasses.PDAddress pd = new DataClasses.PDAddress(prof.ProfileID);
                                                pd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                pd.ImportItem(profileXml, newProfileName);
                                                pd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region PAYG
                                        case "Personal_PAYG":
                                            if (appCont)
                                            {
                                                DataClasses.PDPAYG pd = new DataClasses.PDPAYG(prof.ProfileID);
                                                pd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                pd.ImportItem(profileXml, newProfileName);
                                                pd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Personal Tax Details
                                        case "Personal_TaxDetails":
                                            if (appCont)
                                            {
                                                DataClasses.PDTaxDetails pd = new DataClasses.PDTaxDetails(prof.ProfileID);
                                                pd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                pd.ImportItem(profileXml, newProfileName);
                                                pd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Dependants
                                        case "Personal_DependantDetails":
                                            if (appCont)
                                            {
                                                // Dependant details use the same load, merge and
                                                // save order as the personal sections.
                                                DataClasses.Dependant dd = new DataClasses.Dependant(prof.ProfileID);
                                                dd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                dd.ImportItem(profileXml, newProfileName);
                                                dd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Payment Summary
                                        case "Payment_Summary":
                                            if (appCont)
                                            {
                                                // Payment summaries are loaded first so that
                                                // ImportItem works against what the profile already
                                                // holds.
                                                DataClasses.PaymentSummary ps = new DataClasses.PaymentSummary(prof.ProfileID);
                                                ps.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                ps.ImportItem(profileXml, newProfileName);
                                                ps.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Allowances
                                        case "Allowances":
                                            if (appCont)
                                            {
                                                DataClasses.Allowances al = new DataClasses.Allowances(prof.ProfileID);
                                                al.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                al.ImportItem(profileXml, newProfileName);
                                                al.Save();
                                            }

                                            break;
                                        #endregion
                                        #region AUGov Pensions
                                        case "AUGov_Pensions":
                                            if (appCont)
                                            {
                                                // Government and other pensions are handled by
                                                // separate classes, each with its own load and save.
                                                DataClasses.AUGovPensions ps = new DataClasses.AUGovPensions(prof.ProfileID);
                                                ps.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                ps.ImportItem(profileXml, newProfileName);
                                                ps.Save();
                                            }

                                            break;
                                        #endregion
                                        #region AUOther Pensions
                                        case "AUOther_Pensions":
                                            if (appCont)
                                            {
                                                DataClasses.AUOtherPensions pa = new DataClasses.AUOtherPensions(prof.ProfileID);
                                                pa.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                pa.ImportItem(profileXml, newProfileName);
                                                pa.Save();
                                            }

                                            break;
                                        #endregion
                                        #region ETP
                                        case "ETP":
                                            if (appCont)
                                            {
                                                // Same order as the sections above; ImportItem
                                                // receives only this element's XML.
                                                DataClasses.ETP et = new DataClasses.ETP(prof.ProfileID);
                                                et.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                et.ImportItem(profileXml, newProfileName);
                                                et.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Personal Services Income
                                        case "Personal_Services":
                                            if (appCont)
                                            {
                                                DataClasses.PersonalServices ps = new DataClasses.PersonalServices(prof.ProfileID);
                                                ps.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                ps.ImportItem(profileXml, newProfileName);
                                                ps.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Union Fees
                                        case "Union_Fees":
                                            if (appCont)
                                            {
                                                DataClasses.UnionFees uf = new DataClasses.UnionFees(prof.ProfileID);
                                                uf.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                uf.ImportItem(profileXml, newProfileName);
                                                uf.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Employment Related Expenses
                                        case "Employment_Related_Expenses":
                                            if (appCont)
                                            {
                                                // Employment-related expenses follow the same order;
                                                // nothing else in this method reads the object
                                                // afterwards.
                                                DataClasses.EmploymentRelatedExpenses ere = new DataClasses.EmploymentRelatedExpenses(prof.ProfileID);
                                                ere.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                ere.ImportItem(profileXml, newProfileName);
                                                ere.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Capital Deprecible Expenses
                                        case "Capital_Depreciable":
                                            if (appCont)
                                            {
                                                // Capital depreciable items use the same pattern,
                                                // keyed on the possibly new profile id.
                                                DataClasses.CapitalDepreciable cd = new DataClasses.CapitalDepreciable(prof.ProfileID);
                                                cd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                cd.ImportItem(profileXml, newProfileName);
                                                cd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Gifts and Donations
                                        case "Gifts_Donations":
                                            if (appCont)
                                            {
                                                DataClasses.GiftsDonations gd = new DataClasses.GiftsDonations(prof.ProfileID);
                                                gd.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                gd.ImportItem(profileXml, newProfileName);
                                                gd.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Tax Affecting Expenses
                                        case "Tax_Related_Expenses":
                                            if (appCont)
                                            {
                                                // Tax-related expenses follow the same load, merge
                                                // and save order.
                                                DataClasses.TaxRelatedExpenses te = new DataClasses.TaxRelatedExpenses(prof.ProfileID);
                                                te.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                te.ImportItem(profileXml, newProfileName);
                                                te.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Education Expenses
                                        case "Education_Expenses":
                                            if (appCont)
                                            {
                                                DataClasses.EducationExpenses ee = new DataClasses.EducationExpenses(prof.ProfileID);
                                                ee.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                ee.ImportItem(profileXml, newProfileName);
                                                ee.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Other Expenses
                                        case "Other_Expenses":
                                            if (appCont)
                                            {
                                                DataClasses.OtherExpenses oe = new DataClasses.OtherExpenses(prof.ProfileID);
                                                oe.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                oe.ImportItem(profileXml, newProfileName);
                                                oe.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Foreign Income
                                        case "Foreign_Income":
                                            if (appCont)
                                            {
                                                // The variable name oe is reused in separate case
                                                // blocks; each block declares its own instance, so
                                                // no data crosses between sections.
                                                DataClasses.ForeignIncome oe = new DataClasses.ForeignIncome(prof.ProfileID);
                                                oe.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                oe.ImportItem(profileXml, newProfileName);
                                                oe.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Other Income
                                        case "Other_Income":
                                            if (appCont)
                                            {
                                                DataClasses.OtherIncome oe = new DataClasses.OtherIncome(prof.ProfileID);
                                                oe.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                oe.ImportItem(profileXml, newProfileName);
                                                oe.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Net Medical Expenses Tax Offset
                                        case "Net_Medical_Expenses":
                                            if (appCont)
                                            {
                                                // Net medical expenses use the same pattern as the
                                                // other sections.
                                                DataClasses.NetMedicalExpenses me = new DataClasses.NetMedicalExpenses(prof.ProfileID);
                                                me.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                me.ImportItem(profileXml, newProfileName);
                                                me.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Child Care Rebate (AU)
                                        case "Child_Care":
                                            if (appCont)
                                            {
                                                // Child care data follows the same order.
                                                DataClasses.ChildCare cc = new DataClasses.ChildCare(prof.ProfileID);
                                                cc.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                cc.ImportItem(profileXml, newProfileName);
                                                cc.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Notes
                                        case "Notes":
                                            if (appCont)
                                            {
                                                // Unlike the other sections, Notes is not loaded
                                                // with GetData before the import; the object goes
                                                // straight from construction to ImportItem and Save.
                                                DataClasses.Notes nn = new DataClasses.Notes(prof.ProfileID);
                                                profileXml = reader.ReadOuterXml();
                                                nn.ImportItem(profileXml, newProfileName);
                                                nn.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Files
                                        case "Files":
                                            if (appCont)
                                            {
                                                // Attachments are also imported without a GetData
                                                // call before ImportItem.
                                                DataClasses.FileAttachments file = new DataClasses.FileAttachments(prof.ProfileID);
                                                profileXml = reader.ReadOuterXml();
                                                file.ImportItem(profileXml, newProfileName);
                                                file.Save();
                                            }

                                            break;
                                        #endregion
                                        #region Student Loan
                                        case "Student":
                                            if (appCont)
                                            {
                                                // Student loan data returns to the load, merge and
                                                // save order.
                                                DataClasses.StudentLoan sl = new DataClasses.StudentLoan(prof.ProfileID);
                                                sl.GetData();
                                                profileXml = reader.ReadOuterXml();
                                                sl.ImportItem(profileXml, newProfileName);
                                                sl.Save();
                                            }

                                            break;
                                        #endregion
                                        #region WPInterest
                                        case "Interest":
                                            if (appCont)
                                            {
                                                // Workpaper sections such as this one are passed to
                                                // static ProfileImportHelper methods, which take the
                                                // XML, the profile id and the newProfileName flag;
                                                // no object is saved here.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportInterest(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPShare
                                        case "Share":
                                            if (appCont)
                                            {
                                                // Share workpapers are passed to the helper in the
                                                // same way as Interest.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportShare(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPProperty
                                        case "Property":
                                            if (appCont)
                                            {
                                                // Property workpapers go through the helper with the
                                                // same three arguments.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportProperty(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPBusiness
                                        case "Business":
                                            if (appCont)
                                            {
                                                // Business workpapers go through the helper in the
                                                // same way.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportBusiness(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPPartnership
                                        case "Partnership":
                                            if (appCont)
                                            {
                                                // Partnership workpapers go through the helper in
                                                // the same way.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportPartnership(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPOther
                                        case "OtherAssets":
                                            if (appCont)
                                            {
                                                // The OtherAssets element goes to ImportOtherAsset.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportOtherAsset(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region WPVehicle
                                        case "Vehicle":
                                            if (appCont)
                                            {
                                                // Vehicle workpapers go through the helper in the
                                                // same way.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportVehicle(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region Managed Fund
                                        case "Managed_Fund":                   
                                            if (appCont)
                                            {
                                                // Managed fund workpapers are the last section with
                                                // an import; the cases after this one take no
                                                // action.
                                                profileXml = reader.ReadOuterXml();
                                                ProfileImportHelper.ImportManagedFund(profileXml, prof.ProfileID, newProfileName);
                                            }

                                            break;
                                        #endregion
                                        #region Spouse
                                        // Spouses has no import. The element is not consumed, so
                                        // the reader goes on into its children, and any of them
                                        // with a known name is handled like a top-level section.
                                        case "Spouses":
                                            break;
                                        #endregion
                                        // Unrecognised elements are passed over without reading
                                        // their content, so their child elements are still
                                        // examined one by one.
                                        default:
                                            break;
                                    }
                                    break;
                                // Non-element nodes need no handling; the position check below
                                // still runs for them.
                                default:
                                    break;
                            }

                            
                            pending = !reader.EOF && (reader.LineNumber != nodeLine || reader.LinePosition != nodePos);

                            // A cancel request from the progress window is checked after each node
                            // and ends the loop at once.
                            if (worker.CancellationPending)
                            {
                                break;
                            }
                        }
                        
                        // Shown whenever the loop ends, whether at end of file, through the cancel
                        // flag or through a worker cancellation request.
                        MessageBox.Show("Profile " + prof.ProfileName + " import complete.", "Import Selsarix Interchange File");
                    }
                    catch (FileNotFoundException fileEx)
                    {
                        // The catch clauses run from the most specific type to the most general,
                        // since C# does not allow a general exception type to be caught ahead of
                        // one derived from it.
                        MessageBox.Show("The file nominated does not exist. Please select a different file to import. Message: " + fileEx.Message, "Error - file does not exist", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    catch (DirectoryNotFoundException dirEx)
                    {
                        // Shown when a folder in the chosen path cannot be found while the file is
                        // opened or read.
                        MessageBox.Show("The folder nominated does not exist. Please select a different file to import. Message: " + dirEx.Message, "Error - folder does not exist", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    catch (InvalidOperationException eo)
                    {
                        // InvalidOperationException raised during reading or importing lands here
                        // with its own message.
                        MessageBox.Show("An unexpected error occurred whilst preparing to import the Profile. Message: " + eo.Message, "Error in Import", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (TXDataException txe)
                    {
                        // TXDataException is caught apart from other errors, although the message
                        // shown has the same wording apart from its detail text.
                        MessageBox.Show("An unexpected error occurred whilst preparing to import the Profile. Message: " + txe.Message, "Error in Import", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (Exception ex2)
                    {
                        // Any remaining exception, including XML parse errors from the reader,
                        // ends the import with this message; sections saved before the error stay
                        // saved.
                        MessageBox.Show("An unexpected error occurred whilst preparing to import the Profile. Message: " + ex2.Message, "Error in Import", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                //end import profile data
            }
        }

#endregion


    }



    /// <summary>
    /// An exception type that adds nothing to GalvaRo.Framework.Library.ProgramException; it exists
    /// so ImportDocument can catch it under its own clause.
    /// </summary>
    public class TXDataException : GalvaRo.Framework.Library.ProgramException
    {
        /// <summary>
        /// Passes the severity, source, cause and message straight to the base constructor without
        /// changing them.
        /// </summary>
        public TXDataException(GalvaRo.Framework.Library.ErrorSeverity ErrorSeverityToInitialiseWith, string ErrorSourceToInitialiseWith, string ErrorCauseToInitialiseWith, string ErrorMessageToInitialiseWith) :
            base(ErrorSeverityToInitialiseWith, ErrorSourceToInitialiseWith, ErrorCauseToInitialiseWith, ErrorMessageToInitialiseWith)
        {
        }
    }

    
}
