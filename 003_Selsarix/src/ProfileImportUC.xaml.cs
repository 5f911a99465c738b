/*
 * Imports profiles into the application in two ways: by scanning Taxstar 1 data folders and
 * importing chosen entries, or by reading a Selsarix interchange file. The folder scan fills a
 * DataTable and a parallel list of display strings, and both list controls bind to that list. The
 * folder import maps each selected string back to its table row by DisplayName. The interchange
 * import runs as a progress-dialog worker routine: it creates or overwrites a profile from the
 * Profile element, then saves each recognised detail element under that profile's ID. Cancel and
 * the interchange button both hide this control and restore the main window's profile area.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for ProfileImportUC.xaml
    /// </summary>
    public partial class ProfileImportUC : UserControl
    {
        /// <summary>
        /// Holds one row per Taxstar 1 person folder found by SearchV1_Click, with DisplayName
        /// ("year - folder"), Path (the full folder path) and Year columns. ImportV1_Click finds
        /// rows by DisplayName, and when two rows share the same text the first row is used.
        /// </summary>
        private DataTable lstProfiles = new DataTable();
        /// <summary>
        /// Holds the display strings in the same order as the lstProfiles rows. The search binds
        /// this list, not the table, to both list controls, so a selected item's ToString is the
        /// text that ImportV1_Click matches against DisplayName.
        /// </summary>
        private List<string> lstP2 = new List<string>();

        public ProfileImportUC()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Resets the control before a search. The table is replaced with the empty schema from
        /// TX15ImportHelper, the string list is emptied, and the list box is bound to the empty
        /// table's view. The import button stays disabled until gridList_SelectionChanged sees a
        /// selection.
        /// </summary>
        public void GetData()
        {
            //Clear the list of existing tax year profiles
            lstProfiles = TX15ImportHelper.GetEmptyV15ProfileTable();
            lstP2.Clear();

            lstboxSelect.ItemsSource = lstProfiles.DefaultView;

            btnImportV1.IsEnabled = false;
        }

        /// <summary>
        /// Assumes this control sits inside a DockPanel, inside a Grid, inside a DockPanel whose
        /// parent is TaxstarMain. Any change to that layout makes one of these casts throw. The
        /// handler then hides this control, re-enables and shows the main profile area, and calls
        /// GetProfiles on the main window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
            DockPanel dp = (DockPanel)this.Parent;
            Grid gd = (Grid)dp.Parent;
            DockPanel dp2 = (DockPanel)gd.Parent;
            TaxstarMain tm = (TaxstarMain)dp2.Parent;

            // Both collections are emptied before the controls are rebound, so the controls end up
            // bound to an empty list instead of keeping the entries from the last search.
            lstProfiles.Clear();
            lstP2.Clear();

            comboTV1Profiles.ItemsSource = lstP2;
            lstboxSelect.ItemsSource = lstP2;

            tm.gridProfile.IsEnabled = true;
            this.Visibility = System.Windows.Visibility.Collapsed;
            tm.labelProfiles.Visibility = System.Windows.Visibility.Visible;
            tm.gridProfile.Visibility = System.Windows.Visibility.Visible;
            tm.comboProfileName.IsEnabled = true;
            tm.GetProfiles();
		}

        private void comboTV1Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Scans CommonApplicationData\Taxstar\Data for year folders, then the Personal folder
        /// inside each year for one folder per person, adding one row and one display string per
        /// person folder. For example, ...\Taxstar\Data\FY1\Personal\ClientA gives the display text
        /// "FY1 - ClientA", with Path set to that full folder. A missing Data folder or Personal
        /// folder is skipped without any message.
        /// </summary>
        private void SearchV1_Click(object sender, RoutedEventArgs e)
        {
            // Only the rows are removed here, so the columns created by GetEmptyV15ProfileTable
            // stay available for the NewRow calls below.
            if (lstProfiles == null)
            {
                lstProfiles = TX15ImportHelper.GetEmptyV15ProfileTable();
            }
            else
            {
                lstProfiles.Clear();
            }

            string financialYear = "";
            string profileName = "";

            try
            {
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + @"\Taxstar\Data") == true)
                {
                    string v1Root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + @"\Taxstar\Data";
                    // Only the top level is listed, and each subfolder name is treated as a
                    // financial year. On Windows, the "*." pattern matches names without an
                    // extension.
                    string[] v1Clients = Directory.GetDirectories(v1Root, @"*.", SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < v1Clients.Length; i++)
                    {
                        // Keeps the text after the last backslash, which is the folder's own name.
                        // For example, "...\Data\FY1" gives "FY1". If there is no backslash,
                        // LastIndexOf returns -1, the start index becomes 0 and the whole string
                        // is kept.
                        financialYear = v1Clients[i].Substring(v1Clients[i].LastIndexOf(@"\") + 1);

                        // Rebuilds the path from the year name. It points to the same year folder
                        // as v1Clients[i], with \Personal appended.
                        string v1People = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + @"\Taxstar\Data\" + financialYear + @"\Personal";
                        if (Directory.Exists(v1People) == true)
                        {
                            string[] v1PeopleArray = Directory.GetDirectories(v1People, @"*.", SearchOption.TopDirectoryOnly);
                            for (int j = 0; j < v1PeopleArray.Length; j++)
                            {
                                profileName = v1PeopleArray[j].Substring(v1PeopleArray[j].LastIndexOf(@"\") + 1);
                                // The display string and the table row get identical text in the
                                // same pass. ImportV1_Click relies on this when it matches a
                                // selected string to a row.
                                lstP2.Add(financialYear + " - " + profileName);

                                DataRow dr = lstProfiles.NewRow();
                                dr["DisplayName"] = financialYear + " - " + profileName;
                                dr["Path"] = v1PeopleArray[j];
                                dr["Year"] = profileName;
                                lstProfiles.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException aore)
            {
                // Both handlers only report the error and stop the scan at that point. Rows and
                // strings added before the failure are kept and are still bound by the finally
                // block.
                MessageBox.Show("An error occurred getting Taxstar 1 data files. Message: " + aore.Message + ".", "File Select Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred getting Taxstar 1 data files. Message:\n\n" + ex.Message + ".", "File Select Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success and on failure, so the controls always show whatever was
                // collected. Binding the string list is what lets ImportV1_Click treat each
                // selected item's text as a DisplayName.
                comboTV1Profiles.ItemsSource = lstP2;
                lstboxSelect.ItemsSource = lstP2;
            }
        }

        /// <summary>
        /// For each selected entry, the handler finds its row, then skips it if a profile with that
        /// display name exists or if the folder has no data. Otherwise it creates a new profile and
        /// imports the folder's workpapers into it. One summary of all outcomes is shown at the
        /// end. When nothing is selected, the handler does nothing at all.
        /// </summary>
        private void ImportV1_Click(object sender, RoutedEventArgs e)
        {
            int iProfileSelect = -1;
            string sProfileSelect = "";
            // The existing-profile list is built once, before the loop, and its rmList is queried
            // once for each selected item.
            ProfileList prl = new ProfileList();
            DataRow[] dataRows;
            string id = "";
            string msg = "Import results:";

            if (lstboxSelect.SelectedItem != null)
            {
                // Multiple selection lets one click import several folders; each item is handled
                // on its own.
                System.Collections.IList items = (System.Collections.IList)lstboxSelect.SelectedItems;
                foreach(object item in items)
                {
                    // Reset for each item, so an item with no matching row cannot reuse the
                    // previous item's row index.
                    iProfileSelect = -1;
                    sProfileSelect = item.ToString();

                    // Linear search in which the first match wins. An item that matches no row is
                    // skipped and gets no line in the summary.
                    for (int i = 0; i < lstProfiles.Rows.Count; i++)
                    {
                        if (sProfileSelect == lstProfiles.Rows[i]["DisplayName"].ToString())
                        {
                            iProfileSelect = i;
                            break;
                        }
                    }

                    if (iProfileSelect != -1)
                    {
                        try
                        {
                            DataRow d = lstProfiles.Rows[iProfileSelect];

                            // DataTable.Select filter strings are quoted with single quotes, so
                            // each quote inside the name is doubled. For example, "FY1 - A'B"
                            // becomes ProfileName='FY1 - A''B'.
                            dataRows = prl.rmList.Select("ProfileName='" + d["DisplayName"].ToString().Replace("'", "''") + "'");
                            // Any returned row means a profile with this exact display name
                            // already exists. The folder is then not imported, and both a message
                            // box and a summary line report it.
                            if (dataRows.GetLength(0) > 0)
                            {
                                MessageBox.Show("Profile " + d["DisplayName"].ToString() + " exists already.");
                                msg = msg + "\n" + "- " + d["DisplayName"].ToString() + " already exists, not imported";
                            }
                            else
                            {
								// A folder with no importable data gets only a summary line, and
								// no profile is created for it.
								if (TX15ImportHelper.ProfileHasData(sProfileSelect, d["Path"].ToString()) == false)
								{
									msg = msg + "\n" + "- " + d["DisplayName"].ToString() + " no data to import";
								}
								else
								{
		                            // The ID returned for the newly created profile is both set on
		                            // the importer and passed to ImportWorkpapers, so the imported
		                            // workpapers belong to that new profile.
		                            id = TX15ImportHelper.CreateV15Profile(d);
		                            TX15Importer tif = new TX15Importer();
		                            tif.Path = lstProfiles.Rows[iProfileSelect]["Path"].ToString();
		                            tif.ProfileID = id;
		                            tif.ImportWorkpapers(id, lstProfiles.Rows[iProfileSelect]["Path"].ToString());
		                            msg = msg + "\n" + "- " + d["DisplayName"].ToString() + " success";
								}
                            }
                        }
                        catch (Exception excp)
                        {
                            // A failure is reported for this item alone, and the loop continues
                            // with the next selection. The failed item gets no line in the
                            // summary.
                            MessageBox.Show("An error occurred whilst importing data. Message:\n\n" + excp.Message + ".", "File Select Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // Shown once, after every selected item has been tried.
                MessageBox.Show(msg, "Import Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
		}

        /// <summary>
        /// Import is enabled only while at least one list entry is selected, and disabled again
        /// when the selection becomes empty.
        /// </summary>
        private void gridList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstboxSelect.SelectedItems.Count > 0)
            {
                btnImportV1.IsEnabled = true;
            }
            else
            {
                btnImportV1.IsEnabled = false;
            }
        }

		/// <summary>
		/// Sets up a progress dialog with cancelling allowed and no progress bar, then hands
		/// ImportDocument to it as the worker routine. The code after RunWorkerThread hides this
		/// control and restores the main profile area the same way btnCancel_Click does, so it
		/// needs the same parent layout.
		/// </summary>
		private void btnImport_Click(object sender, RoutedEventArgs e)
		{
			ProgressDialog myDialog = new ProgressDialog();

			myDialog.DialogText = "Import Taxstar Profile";
			myDialog.txtDialogMessage.Text = "Please wait ... Importing profile.";
			myDialog.lblStatus.Content = "Preparing to import profile...";
			myDialog.IsCancellingEnabled = true;
			myDialog.ShowProgressBar = false;

			int input = 1;
			myDialog.RunWorkerThread(input, ImportDocument);

            DockPanel dp = (DockPanel)this.Parent;
            Grid gd = (Grid)dp.Parent;
            DockPanel dp2 = (DockPanel)gd.Parent;
            TaxstarMain tm = (TaxstarMain)dp2.Parent;

            tm.gridProfile.IsEnabled = true;
            this.Visibility = System.Windows.Visibility.Collapsed;
            tm.labelProfiles.Visibility = System.Windows.Visibility.Visible;
            tm.gridProfile.Visibility = System.Windows.Visibility.Visible;
            tm.comboProfileName.IsEnabled = true;
            tm.GetProfiles();
		}
        #endregion

        #region Code to Import Taxstar Profile
		/// <summary>
		/// Reads an interchange file one node at a time. The "Profile" element must come after
		/// "SelsarixExport" and before any detail elements, because every detail element is saved
		/// against the ID of the profile it sets up.
		/// </summary>
		private void ImportDocument(object sender, DoWorkEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            // p starts as a new Profile. It is replaced when the user chooses to overwrite an
            // existing profile. Its ProfileID is the key that every detail element below is saved
            // under.
            Profile p = new Profile();

			// Set filter options and filter index
			openFileDlg.FileName = "TaxstarInterchange";
			// The dialog offers only .ta2 files and suggests "TaxstarInterchange" as the file
			// name. If the user closes it without choosing a file, the method ends without reading
			// anything.
			openFileDlg.DefaultExt = ".ta2";
			openFileDlg.Filter = "Taxstar Interchange Files (.ta2)|*.ta2";
			openFileDlg.Title = "Import Selsarix Interchange File";

			// Show open file dialog box
			bool? result = openFileDlg.ShowDialog();

			//Load in the file
			if (result == true)
			{
				// Declared outside the try block so that finally can close the reader on every
				// exit path, including the returns inside the loop and any exception.
				XmlTextReader reader = null;
				try
				{
					// Open document
					string fileName = openFileDlg.FileName;
                    // If the chosen file no longer exists, there is no message and no import.
                    if (File.Exists(fileName) == true)
                    {
                        //Load taxstar interchange file
                        reader = new XmlTextReader(fileName);
                        // With the resolver set to null, the reader does not resolve external DTDs
                        // or entities that the file refers to.
                        reader.XmlResolver = null;
                        string xmlString = "";
                        // taxstarFile must be set by a SelsarixExport element before a Profile
                        // element is accepted. isValid opens the gate for all detail elements once
                        // the profile has been saved. newItem is passed to every ImportItem call
                        // and is false only after the user chooses to overwrite. cancelled ends
                        // the loop.
                        bool taxstarFile = false;
                        bool isValid = false;
                        bool newItem = true;
                        bool cancelled = false;

                        // The cast requires this method to run as a BackgroundWorker DoWork
                        // handler. The worker is used below for progress reports and for the
                        // cancellation check.
                        BackgroundWorker worker = (BackgroundWorker)sender;

                        int count = 0;
                        // True when the previous pass consumed an element with ReadOuterXml, which
                        // has already moved the reader forward.
                        bool advanced = false;
                        // Read is skipped only when the previous pass already advanced the reader
                        // and it is not at end of file. Otherwise Read moves on, and it returns
                        // false at the end of the file. The cancelled test runs after that step,
                        // so setting cancelled ends the loop at the next test.
                        while (((advanced && !reader.EOF) || reader.Read()) && cancelled == false)
                        {
                            // Counts every node the loop visits, including whitespace and end
                            // tags, so the progress number is a count of nodes, not of imported
                            // items.
                            count++;
                            xmlString = "";
                            // Uses the name p holds at this moment, so the text changes once the
                            // Profile element has been imported or renamed.
                            string message = "Importing Profile " + p.ProfileName + ". Processed {0} ...";
                            message = string.Format(message, count);

                            // The running count is passed as the progress value, and the formatted
                            // text is passed as the user state.
                            worker.ReportProgress(count, message);

                            // Only Element nodes do any work. An element whose name is not listed
                            // is not consumed, so the next Read steps into its children. This is
                            // how detail elements nested inside other elements are still reached.
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    switch (reader.Name)
                                    {
                                    // Marks the document as an interchange file. The element is
                                    // not consumed, so reading continues into its children, where
                                    // Profile and the detail elements are expected.
                                    case "SelsarixExport":
                                        taxstarFile = true;
                                        break;
                                    case "Profile":
                                        if (taxstarFile == true)
                                        {
                                            // Returns the whole Profile element, children
                                            // included, and moves past it. A non-empty xmlString
                                            // then stops the loop from reading again.
                                            xmlString = reader.ReadOuterXml();

                                            //Load the xml into the profile object
                                            p.ImportProfile(xmlString);

                                            //Save it here, for specific profile ID
                                            if (p.ProfileID != "" & p.ProfileName != "")
                                            {
                                                //Check to see if profile by ID exists already.
                                                if (ProfileHelper.ExistsProfile(p.ProfileID) == true)
                                                {
                                                    MessageBoxResult result2 = MessageBox.Show("The profile already exists. Do you wish to replace the current profile data with the imported data or create a new Profile?\n\nClick Yes to overwrite the current Profile. NOTE existing value entries (income and expenses, for example) will be deleted first.\n\nClick No to create a new Profile with a similar name. Existing Profile data remains intact.\n\nClick Cancel to exit.", "Profile Exists", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                                                    // Yes: p is rebuilt from the stored profile with
                                                    // this ID and the imported XML is applied to it. The
                                                    // profile's existing transactions are then deleted.
                                                    // newItem false is passed to every ImportItem call
                                                    // that follows.
                                                    if (result2 == MessageBoxResult.Yes)
                                                    {
                                                        //If yes, overwrite existing profile, load the existing profile then set the profile object data, ignoring the ProfileName.
                                                        //To overwrite, need to delete existing value hash tables, as the version might be different, and the amount fields might be different.

                                                        isValid = true;
                                                        newItem = false;

                                                        // The stored profile is loaded by ID first, and then
                                                        // the same XML is imported a second time into this
                                                        // new object.
                                                        p = new Profile(p.ProfileID);
                                                        p.ImportProfile(xmlString);

                                                        if (TransactionDataHelper.DeleteTransactions(p.ProfileID) == false)
                                                        {
                                                            MessageBox.Show("Unable to delete existing transactions.", "Error importing", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            // Returns before anything more is saved. The
                                                            // completion message is skipped, and finally still
                                                            // closes the reader.
                                                            return;
                                                        }
                                                    }
                                                    else if (result2 == MessageBoxResult.No)
                                                    {
                                                        //If no, create a new profile with different name, profile ID set on new profile.  Or go to the next profile stub.
                                                        newItem = true;

                                                        // No: tries the suffixes (1), (2) and so on until
                                                        // ExistsProfileName reports the name free, then
                                                        // gives the profile a new GUID so it does not reuse
                                                        // the original ID. For example, if "Home(1)" is
                                                        // taken and "Home(2)" is free, the profile becomes
                                                        // "Home(2)". Each suffix is added to the unchanged
                                                        // original name, because ProfileName is changed only
                                                        // once a free name is found.
                                                        bool unique = false;
                                                        int i = 1;

                                                        while (unique == false)
                                                        {
                                                            if (ProfileHelper.ExistsProfileName(p.ProfileName + "(" + i.ToString() + ")") == false)
                                                            {
                                                                p.ProfileName = p.ProfileName + "(" + i.ToString() + ")";
                                                                p.ProfileID = Guid.NewGuid().ToString();
                                                                unique = true;
                                                            }
                                                            else
                                                            {
                                                                i++;
                                                            }
                                                        }
                                                    }
                                                    else if (result2 == MessageBoxResult.Cancel)
                                                    {
                                                        // Cancel returns before the profile is saved, so
                                                        // nothing from this file has been written.
                                                        isValid = false;

                                                        cancelled = true;
                                                        return;
                                                    }
                                                }

                                                // Reached for a profile that did not exist yet,
                                                // after an overwrite has been set up, and after a
                                                // rename. From here on, detail elements are saved
                                                // under p.ProfileID.
                                                p.Save();
                                                isValid = true;
                                            }
                                            else
                                            {
                                                //Is not valid, skip
                                                MessageBox.Show("The Profile data imported is invalid", "Invalid data", MessageBoxButton.OK, MessageBoxImage.Error);

                                                // Stops the loop at the next test. Because cancelled
                                                // stays true, no completion message is shown.
                                                cancelled = true;
                                            }
                                        }
                                        else
                                        {
                                            // A Profile element before any SelsarixExport element
                                            // marks the file as foreign and stops the import.
                                            MessageBox.Show("The file is not a Selsarix interchange file", "Invalid file", MessageBoxButton.OK, MessageBoxImage.Error);
                                            cancelled = true;
                                        }
                                        break;
                                    // Each detail case from here follows one sequence: build the
                                    // object for p.ProfileID, load its stored state with GetData,
                                    // read the element's full XML, apply it with ImportItem and
                                    // newItem, then Save. While isValid is false, these elements
                                    // are passed over without being consumed.
                                    case "Personal_Information":
                                        if (isValid == true)
                                        {
                                            PDPersonalDetails pd = new PDPersonalDetails(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Personal_Address":
                                        if (isValid == true)
                                        {
                                            PDAddress pd = new PDAddress(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Personal_PAYG":
                                        if (isValid == true)
                                        {
                                            PDPAYG pd = new PDPAYG(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Personal_TaxDetails":
                                        if (isValid == true)
                                        {
                                            PDTaxDetails pd = new PDTaxDetails(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);
                                            

                                            pd.Save();
                                        }
                                        break;
                                    case "Personal_DependantDetails":
                                        if (isValid == true)
                                        {
                                            Dependant pd = new Dependant(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Payment_Summary":
                                        if (isValid == true)
                                        {
                                            PaymentSummary pd = new PaymentSummary(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Allowances":
                                        if (isValid == true)
                                        {
                                            Allowances pd = new Allowances(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // Same sequence as above. The pension, ETP, service, fee,
                                    // expense and capital cases that follow also differ only in
                                    // the class they build.
                                    case "AUGov_Pensions":
                                        if (isValid == true)
                                        {
                                            AUGovPensions pd = new AUGovPensions(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "AUOther_Pensions":
                                        if (isValid == true)
                                        {
                                            AUOtherPensions pd = new AUOtherPensions(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "ETP":
                                        if (isValid == true)
                                        {
                                            ETP pd = new ETP(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "Personal_Services":
                                        if (isValid == true)
                                        {
                                            PersonalServices pd = new PersonalServices(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "Union_Fees":
                                        if (isValid == true)
                                        {
                                            UnionFees pd = new UnionFees(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "Employment_Related_Expenses":
                                        if (isValid == true)
                                        {
                                            EmploymentRelatedExpenses pd = new EmploymentRelatedExpenses(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    // The OS element names map to their own classes, separate from
                                    // the non-OS element names and classes.
                                    case "EmploymentRelatedExpensesOS":
                                        if (isValid == true)
                                        {
                                            EmploymentRelatedExpensesOS pd = new EmploymentRelatedExpensesOS(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "Capital_Depreciable":
                                        if (isValid == true)
                                        {
                                            CapitalDepreciable pd = new CapitalDepreciable(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                            break;
                                    case "Gifts_Donations":
                                        if (isValid == true)
                                        {
                                            GiftsDonations pd = new GiftsDonations(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Tax_Related_Expenses":
                                        if (isValid == true)
                                        {
                                            TaxRelatedExpenses pd = new TaxRelatedExpenses(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Education_Expenses":
                                        if (isValid == true)
                                        {
                                            EducationExpenses pd = new EducationExpenses(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Other_Expenses":
                                        if (isValid == true)
                                        {
                                            OtherExpenses pd = new OtherExpenses(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // Income, medical and child care elements use the same load,
                                    // import and save sequence, each keyed by the current profile
                                    // ID.
                                    case "Foreign_Income":
                                        if (isValid == true)
                                        {
                                            ForeignIncome pd = new ForeignIncome(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Other_Income":
                                        if (isValid == true)
                                        {
                                            OtherIncome pd = new OtherIncome(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Net_Medical_Expenses":
                                        if (isValid == true)
                                        {
                                            NetMedicalExpenses pd = new NetMedicalExpenses(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Child_Care":
                                        if (isValid == true)
                                        {
                                            ChildCare pd = new ChildCare(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "AllowancesOS":
                                        if (isValid == true)
                                        {
                                            AllowancesOS pd = new AllowancesOS(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "ChildCareProviders":
                                        if (isValid == true)
                                        {
                                            ChildCareProviders pd = new ChildCareProviders(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // The US-specific element names map to their own classes but
                                    // use the same load, import and save sequence.
                                    case "DistributionsPensionsUS":
                                        if (isValid == true)
                                        {
                                            DistributionsPensionsUS pd = new DistributionsPensionsUS(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "EducationCredits":
                                        if (isValid == true)
                                        {
                                            EducationCredits pd = new EducationCredits(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // This case adds two calls: SetTotals runs between ImportItem
                                    // and Save, and SaveTransactions runs after Save.
                                    case "FormW2":
                                        if (isValid == true)
                                        {
                                            FormW2USA pd = new FormW2USA(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);
                                            pd.SetTotals();

                                            pd.Save();
                                            pd.SaveTransactions();
                                        }
                                        break;
                                    case "MiscIncomeUS":
                                        if (isValid == true)
                                        {
                                            MiscIncomeUSA pd = new MiscIncomeUSA(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "OtherCredits":
                                        if (isValid == true)
                                        {
                                            OtherCredits pd = new OtherCredits(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // Notes and Files skip GetData, so ImportItem is applied to a
                                    // freshly constructed object before it is saved.
                                    case "Notes":
                                        if (isValid == true)
                                        {
                                            Notes pd = new Notes(p.ProfileID);

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    case "Files":
                                        if (isValid == true)
                                        {
                                            FileAttachments pd = new FileAttachments(p.ProfileID);

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // Student loan data follows the usual load, import and save
                                    // sequence.
                                    case "Student":
                                        if (isValid == true)
                                        {
                                            StudentLoan pd = new StudentLoan(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    // These element types go to static ProfileImportHelper
                                    // methods, which receive the element XML, the profile ID and
                                    // newItem directly.
                                    case "Interest":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportInterest(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Share":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportShare(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Property":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportProperty(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Business":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportBusiness(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Partnership":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportPartnership(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "OtherAssets":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportOtherAsset(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Vehicle":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportVehicle(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    case "Managed_Fund":
                                        if (isValid == true)
                                        {
                                            xmlString = reader.ReadOuterXml();
                                            ProfileImportHelper.ImportManagedFund(xmlString, p.ProfileID, newItem);
                                        }
                                        break;
                                    // Overseas employment income follows the same load, import and
                                    // save sequence as the other detail classes.
                                    case "EmploymentIncomeOS":
                                        if (isValid == true)
                                        {
                                            EmploymentIncomeOS pd = new EmploymentIncomeOS(p.ProfileID);
                                            pd.GetData();

                                            xmlString = reader.ReadOuterXml();
                                            pd.ImportItem(xmlString, newItem);

                                            pd.Save();
                                        }
                                        break;
                                    }
                                    // Ends the Element case. Whether the loop reads again depends
                                    // on whether xmlString was filled by one of the cases above.
                                    break;
                                // Read never stops on attribute nodes, and the other listed node
                                // types carry nothing to import, so these cases take no action.
                                case XmlNodeType.Attribute:
                                    break;
                                case XmlNodeType.Text:
                                    break;
                                case XmlNodeType.Comment:
                                    break;
                                case XmlNodeType.Whitespace:
                                    break;
                                case XmlNodeType.SignificantWhitespace:
                                    break;
                                case XmlNodeType.EndElement:
                                    break;
                                case XmlNodeType.EndEntity:
                                    break;
                                case XmlNodeType.XmlDeclaration:
                                    break;
                            }

                            // ReadOuterXml leaves the reader on the node after the element, so
                            // that node is handled next without another Read.
                            advanced = xmlString != "";

                            // Checked once for each node, after that node is processed. Breaking
                            // here leaves the rest of the file unread.
                            if (worker.CancellationPending == true)
                            {
                                break;
                            }
                        }

                        // Skipped when the cancelled flag was set. The early returns never reach
                        // this point.
                        if (cancelled == false)
                        {
                            MessageBox.Show("Profile " + p.ProfileName + " import complete.", "Import Selsarix Interchange File");
                            
                            // Settings are reloaded from persisted storage for the current schema
                            // version before the transfer flags are read. Any single flag being
                            // false is enough to show the warning; for example,
                            // TransferInsertRental alone.
                            GlobalSettings g = GlobalSettings.Settings;
                            g.LoadPersisted(GlobalSettings.CurrentSchemaVersion);

                            if (g.TransferInsert == false || g.TransferInsertPersonal == false || g.TransferInsertRental == false || g.TransferInsertSelfEmployment == false || g.TransferInsertDividends == false)
                            {
                                MessageBox.Show("The transfer settings on Options:Settings tab is set to not import from other areas into Tax Returns.\n\nYou might wish to check the Options:Settings tab to enable importing of Personal Services, Rental Property and Self Employment transactions into the Tax Returns area.\n\nAlso check the Options:Settings tab to enable posting Personal Services, Rental Property, Self Employment and Dividend amounts into the Tax Returns area.", "Check Settings", MessageBoxButton.OK);
                            }
                        }
                    }
                }
				catch (Exception excp)
				{
					// Every failure inside the try block, whether from the XML reader or from any
					// save, is rethrown as a fatal TXDataException carrying the original source
					// and message.
					throw new TXDataException(ErrorSeverity.Fatal, excp.Source, "ProfileImport error", excp.Message);
				}
				finally
				{
					if (reader != null)
					{
						// Close runs on every exit from the try block, including the returns
						// inside the loop and the rethrown exception.
						reader.Close();
					}
				}
			}
		}
        #endregion

        /// <summary>
        /// The two expanders act as a pair: opening one collapses the other. The null check covers
        /// an Expanded event raised before the other expander's field has been assigned.
        /// </summary>
        private void expTV15_Expanded(object sender, RoutedEventArgs e)
        {
            if (expTIF != null)
            {
                expTIF.IsExpanded = false;
            }
        }

        /// <summary>
        /// Mirror of expTV15_Expanded, with the roles of the two expanders swapped.
        /// </summary>
        private void expTIF_Expanded(object sender, RoutedEventArgs e)
        {
            if (expTV15 != null)
            {
                expTV15.IsExpanded = false;
            }
        }
    }
}
