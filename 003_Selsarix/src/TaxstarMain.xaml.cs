/*
 * Runs the Taxstar main window: it checks the licence at start-up, lists saved profiles, and lets
 * the user create, clone, delete, open, roll over, export, import, back up and restore them. The
 * constructor sets up the configuration, licence, preferences, year list and profile list in
 * order, and GetProfiles then SetProfileData fill the form from the selected row. The flags isNew
 * and isClone record which edit mode is active; SaveData reads them to decide between a new
 * profile and a clone, and most command CanExecute handlers use them to block other actions.
 * Backup and restore zip or unzip the data folder through the Ionic zip library.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Input;
using mySys = System.Environment;
using System.Diagnostics;
using GalvaRo.Framework.Library;
using Microsoft.Win32;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Selsarix;
using Ionic.Zip;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for TaxstarMain.xaml
    /// </summary>
    public partial class TaxstarMain : RibbonWindow
    {
		#region declarations

		/// <summary>
		/// Profile loaded by SetProfileData for the selected row; DoNewProfile replaces it with an
		/// empty Profile. SaveData declares its own local of the same name, so saving never touches
		/// this field.
		/// </summary>
		private Profile _Profile;
        /// <summary>
        /// ID of the profile the form is showing, or the one just saved. Export, roll-from and the
        /// open window all read it, so they act on whatever SetProfileData or SaveData last stored.
        /// </summary>
        private String _ProfileID = "";
        private String _ProfileName = "";

        /// <summary>
        /// Year strings from PersonalYears, bound to comboYears. Because the combo and this list
        /// share indexes, SaveData and SetProfileData can move between them by index.
        /// </summary>
        private List<string> lstYear;
        /// <summary>
        /// Table behind comboProfileName. SetProfileData and SaveData look up row positions here
        /// and apply them as combo indexes, so the two must stay in the same order.
        /// </summary>
        private DataTable dtProfiles = new DataTable();

		/// <summary>
		/// True while a new profile is being entered. It gates SetSaveActive and makes most
		/// CanExecute handlers return false.
		/// </summary>
		bool isNew;
		/// <summary>
		/// True while a clone name is being entered. SaveData then copies the selected profile's
		/// data under the new name.
		/// </summary>
		bool isClone;
        /// <summary>
        /// Combo index saved at the end of each SetProfileData call; btnCancel_Click reselects it
        /// to undo an unfinished edit.
        /// </summary>
        private Int32 _selectedIndex;
        
        /// <summary>
        /// Source of both the combo binding and dtProfiles. It is rebuilt after every save or
        /// reload, so an old reference would show stale rows.
        /// </summary>
        ProfileList lstProfiles;

		/// <summary>
		/// Current licence. Its Expires date is compared with today in the constructor and in
		/// almost every CanExecute handler, so it must be assigned before any command is evaluated.
		/// </summary>
		TaxstarLicense lic;
		/// <summary>
		/// Configuration holding the install key (Validator, HasKey). Its state decides whether a
		/// licence is read or first written.
		/// </summary>
		TaxstarConfig txc;
        TaxstarPreferences txp;

        /// <summary>
        /// Set by GetLicense to whether a validator existed at start-up, and set to true by
        /// WriteLicense once a licence is saved.
        /// </summary>
        bool _hasSavedLicense;

        #endregion

        /// <summary>
        /// Start-up order matters: config first, then the licence (which needs txc.Validator), then
        /// preferences, key and licence creation, then years and profiles. GetProfiles needs
        /// lstYear because SetProfileData looks up the year index in it. Any exception here shows a
        /// message and closes the window.
        /// </summary>
        public TaxstarMain()
        {
            InitializeComponent();
            try
			{
				txc = new TaxstarConfig();
				// Reads the licence only if a validator already exists and shows its details on
				// the form.
				_hasSavedLicense = GetLicense();
				//check if we need to show the wizard/quick start
				txp = new TaxstarPreferences();
				if (txp.ShowWizard)
				{
					ShowWizard();
				}
				// The first start, with no key of any kind yet, writes the install's key and saves the
				// trial licence with it, so later starts read the trial's dates from the licence file.
				if (txc.Validator == "" & !txc.HasKey)
				{
					txc.WriteKey();
					WriteLicense();
				}
				// If there is still no validator after writing the key, the licence cannot be tied
				// to this install, so the window closes.
				if (txc.Validator == "" & txc.HasKey)
				{
					MessageBox.Show("Taxstar has experienced an error writing your unique key and is unable to continue. Taxstar will exit.", "Licence Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    this.Close();
				}
				// Reloads preferences after a possible WriteKey, so later code sees the written
				// values.
				txc.ReadPrefs();
				GetYears();

				GetProfiles();

                
			}
			catch (Exception ex)
			{
				MessageBox.Show("An unexpected error occurred that could not be handled within the program. Taxstar will close. Message:\n\n" + ex.Message, "Unexplained Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
			}

            // Both modes start off, so commands that check isNew and isClone can run at first.
            isNew = false;
            isClone = false;

            txtCopyright.Text = txc.GetCopyright();

            // An expired licence leaves the window read-only: the editing buttons are turned off
            // and the method returns before the expiry warning. The CanExecute handlers repeat
            // this Expires check for the ribbon commands.
            if (lic.Expires < DateTime.Today.Date)
            {
                btnNew.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnClone.IsEnabled = false;
                btnCancel.IsEnabled = false;
                btnSave.IsEnabled = false;
                btnRollFrom.IsEnabled = false;
               
                lblLicense.Content = "Expired";
               
                return;
            }
            // Warns at ten or fewer days left, the same threshold at which DisplayLicenseDetails
            // shows the expiry in bold red.
            if (lic.DaysLeft <= 10)
            {
                MessageBox.Show("Your current license has " + lic.DaysLeft.ToString() + " days left to run. Taxstar will not allow changes after the license expires.", "License expiry Close", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

		private void PostLicenseWarning()
		{
			int expiring = lic.DaysLeft;
		}

		/// <summary>
		/// Returns true when a validator is present, which means a licence file was read, and false
		/// on a first run. Any failure is rethrown as a critical TXDataException labelled "License
		/// retrieval", so the constructor's catch shows its message.
		/// </summary>
		private bool GetLicense()
		{
			try
			{
				lic = new TaxstarLicense();
				if (txc.Validator != "")
				{
					lic.ReadLicense();
				}

				DisplayLicenseDetails();
				

				if (txc.Validator == "")
				{
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Critical, ex.Source, "License retrieval", ex.Message);
			}

		}

        /// <summary>
        /// Binds the year list to comboYears. DoNewProfile, SetProfileData and SaveData depend on
        /// that list's order.
        /// </summary>
        private void GetYears()
        {
            lstYear = PersonalYears.GetList();
            comboYears.ItemsSource = lstYear;
        }

        /// <summary>
        /// Sets the buttons for the idle state once a profile list exists. Delete, Clone and Open
        /// are enabled only when a profile is selected, Roll From only when there are at least two
        /// profiles, and every save and cancel button is turned off.
        /// </summary>
        private void EnableButtons()
        {
            if (comboProfileName.SelectedIndex != -1)
            {
                btnDelete.IsEnabled = true;
                btnClone.IsEnabled = true;
                btnAlt.IsEnabled = true;
            }
            btnCancel.IsEnabled = false;
            btnNew.IsEnabled = true;
            btnSave.IsEnabled = false;
            // Rolling from needs a second profile as the source, so one row is not enough.
            if (dtProfiles.Rows.Count > 1)
            {
                btnRollFrom.IsEnabled = true;
            }
            btnCancelClone.IsEnabled = false;
            btnSaveClone.IsEnabled = false;
        }

        /// <summary>
        /// State used when there are no profiles at all: only New stays enabled.
        /// </summary>
        private void DisableButtons()
        {
            btnDelete.IsEnabled = false;
            btnClone.IsEnabled = false;
            btnAlt.IsEnabled = false;
            btnCancel.IsEnabled = false;
            btnNew.IsEnabled = true;
            btnSave.IsEnabled = false;
            btnRollFrom.IsEnabled = false;
        }

		private void btnOpen_Click(object sender, RoutedEventArgs e)
		{
			DoOpenProfile();
		}

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            DoNewProfile();
        }

        /// <summary>
        /// Switches the form to new-profile entry. The name combo becomes a text box, jurisdiction
        /// becomes a combo set to index 0 (Australia), and the year combo takes its last entry.
        /// Save stays off until SetSaveActive sees a name and a year.
        /// </summary>
        private void DoNewProfile()
        {
            comboProfileName.Visibility = Visibility.Hidden; 
            txtProfileName.Visibility = Visibility.Visible;
            txtProfileName.Text = "";
            txtProfileName.IsEnabled = true;
            btnCancelNew.IsEnabled = true;
            txtTaxJurisdiction.Visibility = Visibility.Hidden;
            comboTaxJurisdiction.Visibility = Visibility.Visible;
            comboTaxJurisdiction.SelectedIndex = 0;
            gridNewProfile.Visibility = Visibility.Visible;
            lblYearStart.Visibility = Visibility.Hidden;
            txtYearStart.Visibility = Visibility.Hidden;
            lblYearEnd.Visibility = Visibility.Hidden;
            txtYearEnd.Visibility = Visibility.Hidden;
            lblYear.Visibility = Visibility.Visible;
            comboYears.Visibility = Visibility.Visible;
            comboYears.IsEnabled = true;
            // Picks the last year in the list, the same year SaveData falls back to when no year
            // is selected.
            comboYears.SelectedIndex = comboYears.Items.Count - 1;
            btnNew.IsEnabled = false;
            btnCancel.IsEnabled = true;

            btnClone.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnRollFrom.IsEnabled = false;
            btnAlt.IsEnabled = false;

            btnSave.IsEnabled = false;
            // Starts from an empty Profile; SaveData builds the profile that is actually saved.
            _Profile = new Profile();
            isNew = true;
            Keyboard.Focus(txtProfileName);
        }

        /// <summary>
        /// A double-click on the profile list opens the profile, just like the Open button.
        /// </summary>
        private void comboProfileName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnAlt_Click(sender, e);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DoDeleteProfile();
        }

        /// <summary>
        /// Deletes the selected profile after the user confirms. The ID and name come from columns
        /// 0 and 1 of the selected row, and Cancel is the default answer. After a successful delete
        /// GetProfiles reloads the list; after Cancel the idle button state comes back.
        /// </summary>
        private void DoDeleteProfile()
        {
            if (comboProfileName.Items.Count > 0 & !(comboProfileName.SelectedIndex == -1))
            {
                try
                {
                    DataRowView dr = comboProfileName.SelectedItem as DataRowView;
                    _ProfileID = dr.Row.ItemArray[0].ToString();
                    _ProfileName = dr.Row.ItemArray[1].ToString();
                    // Passing MessageBoxResult.Cancel as the default means pressing Enter does not
                    // delete.
                    if (MessageBox.Show("This action will delete Profile " + _ProfileName + "\n and all data for the Profile. Do you wish to continue?", "Delete Profile", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                    {
                        // The ProfileHelper result decides the message; a false return leaves the
                        // list as it was.
                        bool myStatus = ProfileHelper.DeleteProfile(_ProfileID);
                        if (myStatus)
                        {
                            MessageBox.Show("Profile " + _ProfileName + " deleted.", "Profile Deleted", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                            GetProfiles(); 
                        }
                        else
                        {
                            MessageBox.Show("Profile " + _ProfileName + " was not deleted.", "Profile not Deleted", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                        }

                    }
                    else
                    {
                        EnableButtons();
                        comboProfileName.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Taxstar is unable to delete this Profile. Message:\n\n" + ex.Message, "Error deleting Profile", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

        }

        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            DoClone();
        }

        /// <summary>
        /// Fills the form from the selected row. It builds a Profile from the row's ID (column 0),
        /// finds the year in column 7, reads the jurisdiction from column 11 and shows the dates
        /// and timestamps. With no selection it clears the date and timestamp fields. Either way it
        /// saves the selected index for btnCancel_Click.
        /// </summary>
        private void SetProfileData()
        {
            if (!(comboProfileName.Items.Count == 0) & !(comboProfileName.SelectedIndex == -1))
            {
                // The combo is bound to a DataTable's DefaultView, so its items are DataRowView
                // objects.
                DataRowView dbRoute = (System.Data.DataRowView)comboProfileName.SelectedItem;

                _ProfileID = dbRoute.Row.ItemArray[0].ToString();
                _Profile = new Profile(this._ProfileID);

                txtProfileName.Text = _Profile.ProfileName;

                // Finds the row whose ID matches the loaded profile and reselects it by index.
                // This relies on dtProfiles and the combo having the same row order.
                for (int i = 0; i < dtProfiles.Rows.Count; i++)
                {
                    if (dtProfiles.Rows[i].ItemArray[0].ToString() == _ProfileID)
                    {
                        comboProfileName.SelectedIndex = i;
                        break;
                    }
                }

                // Matches column 7 to lstYear by text. If no year matches, comboYears keeps its
                // previous selection.
                string testYear = dbRoute.Row.ItemArray[7].ToString();
                for (int i = 0; i < lstYear.Count; i++)
                {
                    if (lstYear[i] == testYear)
                    {
                        comboYears.SelectedIndex = i;
                        break;
                    }
                }
                
                Int32 myYearNo = Convert.ToInt32(dbRoute.Row.ItemArray[7].ToString());

                txtYearStart.Text = _Profile.StartDate.ToShortDateString();
                txtYearEnd.Text = _Profile.EndDate.ToShortDateString();

                // Column 11 holds '|'-separated values; ParseCargo puts the first one into
                // txtTaxJurisdiction.
                ParseCargo(dbRoute.Row.ItemArray[11].ToString(), 0);

                if (txtTaxJurisdiction.Text == "")
                {
                    txtTaxJurisdiction.Text = "Australia"; //default
                }
                // These indexes must match the ones comboTaxJurisdiction_SelectionChanged uses.
                // For example, "UK" maps to 2 and "NZ" to 3 in both places. Any other text leaves
                // the combo as it was.
                switch (txtTaxJurisdiction.Text)
                {
                    case "Australia":
                        comboTaxJurisdiction.SelectedIndex = 0;
                        break;
                    case "USA":
                        comboTaxJurisdiction.SelectedIndex = 1;
                        break;
                    case "NZ":
                        comboTaxJurisdiction.SelectedIndex = 3;
                        break;
                    case "UK":
                        comboTaxJurisdiction.SelectedIndex = 2;
                        break;
                    case "Other":
                        comboTaxJurisdiction.SelectedIndex = 4;
                        break;
                }


                lblCreated.Content = _Profile.Created;
                lblUpdated.Content = _Profile.Updated;
                btnClone.IsEnabled = true;
                btnNew.IsEnabled = true;
                
            }
            else
            {
                txtYearStart.Text = "";
                txtYearEnd.Text = "";
                lblCreated.Content = "";
                lblUpdated.Content = "";
            }
            _selectedIndex = comboProfileName.SelectedIndex;
        }

        /// <summary>
        /// Splits the text on '|' and keeps the first part; for example, "UK|a|b" gives "UK". Empty
        /// text clears the jurisdiction, and SetProfileData then replaces that with "Australia".
        /// </summary>
        private void ParseCargo(string _sCargo, Int32 _ElementNo)
        {
            if (_sCargo == "")
            {
                txtTaxJurisdiction.Text = "";
                return;
            }
            string[] strArray = _sCargo.Split('|');
            if (strArray.Length > 0)
            {
                txtTaxJurisdiction.Text = strArray[0].ToString().Replace("|", "");
                return;
            }
            txtTaxJurisdiction.Text = "Australia"; //default
        }
        /// <summary>
        /// Leaves new, clone, backup and restore modes and shows the normal view again. Delete,
        /// Open and Clone are enabled only when the list has rows, and Roll From only when there
        /// are at least two. The saved selection is then put back and the form refilled from it.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isNew = false;
            isClone = false;
            comboProfileName.Visibility = Visibility.Visible;
            comboProfileName.IsEnabled = true;
            lblYearStart.Visibility = Visibility.Visible;
            txtYearStart.Visibility = Visibility.Visible;
            lblYearEnd.Visibility = Visibility.Visible;
            txtYearEnd.Visibility = Visibility.Visible;
            lblYear.Visibility = Visibility.Hidden;
            txtTaxJurisdiction.Visibility = Visibility.Visible;
            comboTaxJurisdiction.Visibility = Visibility.Hidden;
            gridClone.Visibility = Visibility.Hidden;
            btnSaveClone.IsEnabled = false;
            btnCancelClone.IsEnabled = false;
            txtCloneName.Text = "";
            gridBackup.Visibility = Visibility.Hidden;
            btnCancelBackup.IsEnabled = false;
            btnDoBackup.IsEnabled = false;
            btnChangeBackup.IsEnabled = false;
            gridRestore.Visibility = Visibility.Hidden;
            btnCancelRestore.IsEnabled = false;
            btnDoRestore.IsEnabled = false;
            btnChangeRestore.IsEnabled = false;
            gridNewProfile.Visibility = Visibility.Hidden;
            btnSaveNew.IsEnabled = false;
            btnCancelNew.IsEnabled = false;
            btnNew.IsEnabled = true;
            btnCancel.IsEnabled = false;
            if (lstProfiles.rmList.Rows.Count > 0)
            {
                btnDelete.IsEnabled = true;
                btnAlt.IsEnabled = true;
                btnClone.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnAlt.IsEnabled = false;
                btnClone.IsEnabled = false;
            }
            if (dtProfiles.Rows.Count > 1)
            {
                btnRollFrom.IsEnabled = true;
            }
            else
            {
                btnRollFrom.IsEnabled = false;
            }
            comboProfileName.SelectedIndex = this._selectedIndex;
            SetProfileData();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Saves a new profile or a clone. The name comes from txtCloneName when cloning and from
        /// txtProfileName otherwise. The year is the selected one, or failing that the last in
        /// lstYear, or the current year if the list is empty. After saving, the list is reloaded,
        /// the new row is found by ID and selected, and for a clone the old profile's data is
        /// copied to the new ID.
        /// </summary>
        private void SaveData()
        {
            int lastItem = -1;

            string oldID = "";

            // Clone saving needs its own name check because txtProfileName still holds the source
            // profile's name.
            if (isClone & txtCloneName.Text == "")
            {
                MessageBox.Show("Taxstar cannot save a clone without a Profile name", "Error saving clone", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            // With no profile name nothing is saved and the form stays in its current mode.
            if (txtProfileName.Text != "")
            {
                string myYear = "";

                Profile _Profile = new Profile();
                // Only clones are checked for a name that already exists; new profiles go straight
                // to saving.
                if (isClone && ProfileHelper.ExistsProfileName(txtCloneName.Text)) //check for name exists
                {
                    MessageBox.Show("The Profile name " + txtCloneName.Text + " already exists. Please select a new name.", "Profile name exists", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                try
                {
                    // ElementAt throws when lstYear is empty; the catch then uses the current
                    // calendar year.
                    myYear = lstYear.ElementAt(lstYear.Count - 1);
                }
                catch
                {
                    myYear = DateTime.Today.Date.Year.ToString();
                }

                if (comboYears.SelectedIndex != -1)
                {
                    myYear = lstYear[comboYears.SelectedIndex];
                }

                // Keeps the source profile's ID before _ProfileID is changed, because
                // CloneProfileData needs both the old and new IDs.
                oldID = this._ProfileID;

                // The new ID is read before Save and is later used to find the saved row in the
                // reloaded list.
                _ProfileID = _Profile.ProfileID;
                if (isClone)
                {
                    _Profile.ProfileName = txtCloneName.Text;
                }
                else
                {
                    _Profile.ProfileName = txtProfileName.Text;
                }
                // The jurisdiction comes from txtNewTaxJurisdiction, which
                // comboTaxJurisdiction_SelectionChanged fills. For a clone it is whatever that
                // text box last held.
                _Profile.TaxJurisdiction = txtNewTaxJurisdiction.Text;
                _Profile.ProfileYear = myYear;
                _Profile.SetStartAndEnd();

                try
                {
                    // If saving fails, the method returns while still in new or clone mode, so the
                    // user can correct the input and try again.
                    _Profile.Save();
                }
                catch(Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Profile. Message:\n\n" + ex.Message, "Error saving Proile", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                //refresh list
                lstProfiles = new ProfileList();
                // The list is rebuilt after the save so the new row is there to select below.
                comboProfileName.ItemsSource = lstProfiles.rmList.DefaultView;
                dtProfiles = lstProfiles.rmList;
                //update the list to reflect changes
                for (int i = 0; i < dtProfiles.Rows.Count; i++)
                {
                    if (dtProfiles.Rows[i].ItemArray[0].ToString() == _ProfileID)
                    {
                        // lastItem stays at -1 if the ID is not found. Setting the combo to -1
                        // clears the selection, and SetProfileData then blanks the fields.
                        lastItem = i;
                        break;
                    }
                }
                //do the clone
                if (isClone)
                {
                    // The data is copied only after the new profile row exists. A failure is
                    // reported, but the new profile is kept.
                    if (!ProfileDataHelper.CloneProfileData(oldID,this._ProfileID,_Profile.ProfileName))
                    {
                        MessageBox.Show("Profile data did not get cloned.", "Error cloning Profile", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    }
                }
                comboProfileName.Visibility = Visibility.Visible;
                comboProfileName.IsEnabled = true;
                lblProfileName.IsEnabled = true;
                lblYearStart.Visibility = Visibility.Visible;
                txtYearStart.Visibility = Visibility.Visible;
                lblYearEnd.Visibility = Visibility.Visible;
                txtYearEnd.Visibility = Visibility.Visible;
                txtTaxJurisdiction.Visibility = Visibility.Visible;
                comboTaxJurisdiction.Visibility = Visibility.Hidden;
                // Selecting the new row runs the selection-changed handler, and SetProfileData is
                // also called directly afterwards.
                comboProfileName.SelectedIndex = lastItem;

                SetProfileData();

                EnableButtons();
                btnCancelClone.IsEnabled = false;
                btnSaveClone.IsEnabled = false;

                gridClone.Visibility = Visibility.Hidden;
                txtCloneName.Text = "";
                btnCancelNew.IsEnabled = false;
                btnSaveNew.IsEnabled = false;
                gridNewProfile.Visibility = Visibility.Hidden;
                isNew = false;
                isClone = false;
            }

        }

        /// <summary>
        /// Every selection change, including ones the code makes itself, refills the form.
        /// </summary>
        private void comboProfileName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            SetProfileData();

        }

        private void comboOwnerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isNew)
            {
                SetSaveActive();
            }
        }
        private void comboOwnerList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (isNew)
            {
                SetSaveActive();
            }
        }

        

        private void comboYears_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isNew)
            {
                SetSaveActive();
            }
        }
        private void comboYears_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (isNew)
            {
                SetSaveActive();
            }
        }


        /// <summary>
        /// Enables saving only during new-profile entry with a name entered. It also turns off the
        /// commands that would leave the mode.
        /// </summary>
        private void SetSaveActive()
        {
           
            if (isNew && txtProfileName.Text != "")
            {
                    
                btnSaveNew.IsEnabled = true;
                btnCancelNew.IsEnabled = true;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
                btnClone.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnNew.IsEnabled = false;
                btnAlt.IsEnabled = false;
                btnRollFrom.IsEnabled = false;
            }
        }

        /// <summary>
        /// Save becomes available only once a year is also selected. The year-combo handlers cover
        /// the case where the year is chosen after the name.
        /// </summary>
        private void txtProfileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataHelper.ValidateString(sender);
            if (isNew && comboYears.SelectedIndex != -1)
            {
                SetSaveActive();
            }
        }

        /// <summary>
        /// Reloads the profile table and binds it to the combo. If there are rows, the first one is
        /// selected when nothing is, the form is filled, and the buttons go to the idle state. An
        /// empty list disables the combo and all buttons except New.
        /// </summary>
        public void GetProfiles()
        {
			lstProfiles = new ProfileList();
            comboProfileName.ItemsSource = lstProfiles.rmList.DefaultView;
			dtProfiles = lstProfiles.rmList;
			if (dtProfiles == null)
			{
				dtProfiles = ProfileHelper.GetEmptyProfileTable();
			}
			
			if (comboProfileName.Items.Count != 0)
			{	
				//This List Contains Results
				//SelectList Item	
				Keyboard.Focus(comboProfileName);
				// After the ItemsSource is rebound there may be no selection, so index 0 is
				// selected to have a profile on show.
				if (comboProfileName.SelectedIndex == -1)
				{
					comboProfileName.SelectedIndex = 0;
				}
				SetProfileData();
				
				EnableButtons();
			}
			else
			{
				comboProfileName.IsEnabled = false;
				DisableButtons();
			}
        }

        /// <summary>
        /// Enables saving the clone only while in clone mode with a name typed and a source profile
        /// selected.
        /// </summary>
        private void txtCloneName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isClone && txtCloneName.Text != "" & !(comboProfileName.SelectedIndex == -1))
            {
                btnSaveClone.IsEnabled = true;
                btnCancelClone.IsEnabled = true;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
                btnClone.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnNew.IsEnabled = false;
                btnAlt.IsEnabled = false;
                btnRollFrom.IsEnabled = false;
            }
        }

        void winClose()
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }


        #region Command Event Methods

        private void OnCloseApplication(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the backup panel with a suggested path in the user's Documents folder. The file
        /// name joins today's year, month and day without padding. The backup itself runs in
        /// btnDoBackup_Click.
        /// </summary>
        private void OnBackup(object sender, ExecutedRoutedEventArgs e)
        {
            string backupFile = "";
            backupFile = "TaxstarBackup" + DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString() + DateTime.Today.Day.ToString() + ".tbk2";
            if (backupFile == "")
            {
                MessageBox.Show("An error occurred gettng the list of backups. Parameter error.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            string mySource = DataHelper.GetDataFileLocation(); 
            string myDest = mySys.GetFolderPath(mySys.SpecialFolder.Personal);
            string backupPath = "";
            try
            {
                backupPath = Path.Combine(myDest, backupFile);
            }
            catch(Exception ex)
            {
                MessageBox.Show("An error occurred preparing to backup the database. Taxstar is unable to complete the request. Message:\n\n" + ex.Message, "Error with Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            txtBackupName.Text = backupPath;

            comboBackupOptions.SelectedIndex = 0;
            gridBackup.Visibility = Visibility.Visible;
            btnChangeBackup.IsEnabled = true;
            btnCancelBackup.IsEnabled = true;
            btnDoBackup.IsEnabled = true;
        }

        /// <summary>
        /// Backup, like most commands here, needs no edit mode active, an unexpired licence, and
        /// gridProfile enabled. Import and Roll From turn gridProfile off.
        /// </summary>
        private void OnBackup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }

        /// <summary>
        /// Opens the restore panel. The restore file name starts empty, so Restore stays disabled
        /// until btnChangeRestore_Click supplies a path.
        /// </summary>
        private void OnRestore(object sender, ExecutedRoutedEventArgs er)
        {
            string strFileName = "";
            string restoreFile = "";
            string mySource;
            try
            {
                mySys.GetFolderPath(mySys.SpecialFolder.Personal);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An argument error occurred while preparing to restore the database. Taxstar is unable to complete the request. Message:\n\n" + ex.Message, "Error in Restore", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            restoreFile = strFileName;
            mySource = DataHelper.GetDataFileLocation();
            txtRestoreName.Text = restoreFile;

            comboRestoreOptions.SelectedIndex = 0;
            gridRestore.Visibility = Visibility.Visible;
            btnChangeRestore.IsEnabled = true;
            btnCancelRestore.IsEnabled = true;
            if (txtRestoreName.Text != "")
            {
                btnDoRestore.IsEnabled = true;
            }
            else
            {
                btnDoRestore.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same conditions as backup, so a restore cannot start during an edit or while an import
        /// or roll-over panel is open.
        /// </summary>
        private void OnRestore_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }

        private void OnShowCalculator(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
            Process.Start("calc.exe");
            }
            catch(Exception ex)
            {
                MessageBox.Show("Taxstar experienced an error starting Calculator. Message:\n\n" + ex.Message, "Error starting application", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// The preferences dialog is modal; this handler does not reload the preferences
        /// afterwards.
        /// </summary>
        private void OnShowPreferences(object sender, ExecutedRoutedEventArgs e)
        {
            MyPrefs showPref = new MyPrefs();

            try
            {
                showPref.ShowDialog();
            }
            catch(Exception ex)
            {
                MessageBox.Show("An error occurred preparing for Preferences. Message:\n\n" + ex.Message, "Error in Preferences", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OnShowPreferences_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }


        private void OnShowExport(object sender, ExecutedRoutedEventArgs e)
        {
            ExportDocument();
        }

        /// <summary>
        /// Export also needs a selected profile, because ExportDocument works on _ProfileID.
        /// </summary>
        private void OnShowExport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(comboProfileName.SelectedIndex == -1) & !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }

		/// <summary>
		/// Turns off and hides gridProfile and the profile combo, then shows the import control.
		/// While gridProfile is disabled, every command that checks it in CanExecute stays off. If
		/// GetData throws, the view is not changed.
		/// </summary>
		private void OnShowImport(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
                ucProfileImport.GetData();
			}
			catch(Exception ex)
			{
				MessageBox.Show("An error occurred setting up for Import. Message:\n\n" + ex.Message, "Error importing Profile", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			gridProfile.IsEnabled = false;
            comboProfileName.IsEnabled = false;
			labelProfiles.Visibility = Visibility.Hidden;
			gridProfile.Visibility = Visibility.Hidden;
            ucProfileImport.Visibility = Visibility.Visible;
			isNew = false; isClone = false;
		}

		private void OnShowImport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
            e.CanExecute = !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }


        private void OnHelpAbout(object sender, ExecutedRoutedEventArgs e)
        {
            HelpAbout about = new HelpAbout();
                                  
            try
            {
            about.GetData();
            about.ShowDialog();
            }
            catch(Exception ex)
            {
                MessageBox.Show("An error occurred in gathering information for Taxstar. Help About cannot be displayed. Message:\n\n" + ex.Message, "Error displaying information", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void OnHelpAbout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Looks for a running process whose main window title is the help window's. If the loop
        /// ends without a match, checkIt equals the process count and the help file is opened;
        /// otherwise the user is told help is already open.
        /// </summary>
        private void OnHelp(object sender, ExecutedRoutedEventArgs e)
        {
            try
			{
				int checkIt;
				Process[] appList = Process.GetProcesses();

				for (checkIt = 0; checkIt < appList.Length; checkIt++)
				{
					if (appList[checkIt].MainWindowTitle == "taxstar Help")
					{
						Process buyApp = appList[checkIt];
						break;
					}
				}
				if (checkIt == appList.Length)
				{
					try
					{
						// Process.Start on a .chm path lets the shell open it with the program set
						// up for that file type.
						Process.Start(DataHelper.GetAppFolder() + "\\Help\\selsarix.chm");
					}
					catch (Exception ex)
					{
						MessageBox.Show("Taxstar is unable to display the Help file. Message:\n\n" + ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Hand);
						return;
					}
				}
				else
				{
					MessageBox.Show("Taxstar Help is already open.", "Taxstar Help", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
            catch
            {
                MessageBox.Show("Unable to display Taxstar Help.", "Help not found", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void OnHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnClone(object sender, ExecutedRoutedEventArgs e)
        {
            DoClone();
        }

        /// <summary>
        /// Enters clone mode. The profile combo is disabled so the source profile cannot change
        /// while the clone name is typed, and SaveData later reads it through _ProfileID.
        /// </summary>
        private void DoClone()
        {
			lblProfileName.IsEnabled = false;
			comboProfileName.IsEnabled = false;
            gridClone.Visibility = Visibility.Visible;
            btnCancelClone.IsEnabled = true;
            btnNew.IsEnabled = false;
            btnCancel.IsEnabled = true;
            btnClone.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnAlt.IsEnabled = false;
            btnSave.IsEnabled = false;
            btnRollFrom.IsEnabled = false;
            Keyboard.Focus(txtCloneName);
            isClone = true;
        }

        private void OnClone_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(comboProfileName.SelectedIndex == -1) & !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            ExportDocument();
        }

        /// <summary>
        /// Exports the profile in _ProfileID. The success message appears only when ExportProfile
        /// returns true; a false return shows nothing.
        /// </summary>
        private void ExportDocument()
        {

            // The single | evaluates both checks, and either one is enough to stop: no selection,
            // or no loaded ID.
            if (comboProfileName.SelectedIndex == -1 | _ProfileID == "")
            {
                    MessageBox.Show("Please select a Profile to export.", "No profile selected", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
            }


            ProfileExporter docExport = new ProfileExporter();
            docExport.ProfileID = _ProfileID;
			try
			{
				if (docExport.ExportProfile())
				{
					MessageBox.Show("Profile " + docExport.ProfileName + " has been exported to " + docExport.FileName + ".", "Export complete", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			catch(Exception ex)
			{
					MessageBox.Show("An error occurred preparing to export the Profile. Taxstar is unable to complete the request. Message:\n\n" + ex.Message, "Error in Export", MessageBoxButton.OK, MessageBoxImage.Hand);
			}

        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void fileExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the licence manager, then reads the licence again and refreshes its display.
        /// Errors are rethrown as a critical TXDataException.
        /// </summary>
        private void OnShowLicense(object sender, ExecutedRoutedEventArgs e)
        {
            
			try
			{

				LicenseManagerDlg lm = new LicenseManagerDlg();
				lm.GetData();
				lm.ShowDialog();
				// The licence is read again after the dialog closes.
				lic = new TaxstarLicense();
				lic.ReadLicense();

                DisplayLicenseDetails();

            }
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Show License error", ex.Message);
			}

        }

        /// <summary>
        /// The expiry check is left out here, so the licence manager can still be opened after the
        /// licence has expired.
        /// </summary>
        private void OnShowLicense_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !isClone & gridProfile.IsEnabled;
        }

        /// <summary>
        /// Shows the licence level and expiry. For example, with 7 days left the label reads
        /// "&lt;date&gt; (7 days left)" in bold red; with 11 days left it is normal black.
        /// </summary>
        private void DisplayLicenseDetails()
        {
            lblLicense.Content = lic.PersonalLevel;
            lblExpires.Content = lic.Expires.ToShortDateString() + " (" + lic.DaysLeft.ToString() + " days left)";
            if (lic.DaysLeft <= 10)
            {
                lblExpires.FontWeight = FontWeights.Bold;
                lblExpires.Foreground = Brushes.Red;
            }
            else
            {
                lblExpires.FontWeight = FontWeights.Normal;
                lblExpires.Foreground = Brushes.Black;
            }
        }

        private void comboProfileYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OnRollFrom(object sender, ExecutedRoutedEventArgs e)
        {
            DoRollFrom();
        }

        /// <summary>
        /// Hands the selected profile to the roll-from control and disables gridProfile while that
        /// control is showing.
        /// </summary>
        private void DoRollFrom()
        {
            if (!(comboProfileName.SelectedIndex == -1) & this._ProfileID != "")
            {
                gridProfile.IsEnabled = false;
                ucRollFrom.ProfileID = _ProfileID;
                ucRollFrom.GetData();
                ucRollFrom.Visibility = Visibility.Visible;
            }    
        }

        /// <summary>
        /// Queries the other profiles every time WPF re-evaluates the command. Roll From is allowed
        /// only if at least one profile other than the current one exists; with no current ID the
        /// table stays empty and the command is off.
        /// </summary>
        private void OnRollFrom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DataTable possTable = new DataTable();
            if (this._ProfileID != "")
            {
                possTable = ProfileHelper.ProfileListExCurrent(this._ProfileID);
            }
            e.CanExecute = !(comboProfileName.SelectedIndex == -1) & !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled & possTable.Rows.Count > 0;
        }

        /// <summary>
        /// Ribbon version of starting a new profile. Unlike DoNewProfile it does not change which
        /// name, year or jurisdiction controls are visible, and it does not create a new _Profile.
        /// </summary>
        private void OnNewProfile(object sender, ExecutedRoutedEventArgs e)
        {

            gridNewProfile.Visibility = Visibility.Visible;
            txtProfileName.Text = "";
            btnCancelNew.IsEnabled = true;
            comboProfileName.IsEnabled = false;
            comboTaxJurisdiction.SelectedIndex = 0;

            btnNew.IsEnabled = false;
            btnCancel.IsEnabled = true;
            btnClone.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnAlt.IsEnabled = false;
            btnSave.IsEnabled = false;

            btnRollFrom.IsEnabled = false;
            isNew = true;
            Keyboard.Focus(txtProfileName);
        }

        private void OnNewProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !isClone & lic.Expires >= DateTime.Today.Date & gridProfile.IsEnabled;
        }

        private void OnDeleteProfile(object sender, ExecutedRoutedEventArgs e)
        {
            DoDeleteProfile();
        }

        private void OnDeleteProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isNew & !(comboProfileName.SelectedIndex == -1) & lic.Expires >= DateTime.Today.Date & !isClone & gridProfile.IsEnabled;

        }

        private void OnShowCalculators(object sender, ExecutedRoutedEventArgs e)
        {
        }
        private void OnShowCalculators_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnShowConverters(object sender, ExecutedRoutedEventArgs e)
        {

        }
        private void OnShowConverters_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        /// <summary>
        /// Re-enables the backup buttons when a path is present and a profile is selected; clearing
        /// the path does not disable them.
        /// </summary>
        private void txtBackupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtBackupName.Text != "" & !(comboProfileName.SelectedIndex == -1))
            {
                btnCancelBackup.IsEnabled = true;
                btnDoBackup.IsEnabled = true;
                btnChangeBackup.IsEnabled = true;
            }
        }

        /// <summary>
        /// Zips the whole data folder, leaving out the codes database, into the chosen file. An
        /// existing file is replaced only after the user confirms. The panel is hidden whether the
        /// backup succeeds or fails.
        /// </summary>
        private void btnDoBackup_Click(object sender, RoutedEventArgs e)
        {
            string sourceFile = DataHelper.GetDataFileLocation("TaxstarData");
            try
            {
                if (File.Exists(txtBackupName.Text))
                {
                    if (MessageBox.Show(txtBackupName.Text + " already exists. This file will be replaced by the new backup.", "Backup file exists", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

				using (ZipFile bkup = new ZipFile())
				{

					// Zip64 is used only when the archive's size or entry count needs it.
					bkup.UseZip64WhenSaving = Zip64Option.AsNecessary;
					bkup.AddDirectory(DataHelper.GetDataFolder());
					// TaxstarCodes.sdf is left out of the archive, so a restore never overwrites
					// the codes database in the data folder. That file is made on first use, so it
					// may not be there yet, and RemoveEntry throws for an entry the archive lacks.
					if (bkup.ContainsEntry("TaxstarCodes.sdf"))
						bkup.RemoveEntry("TaxstarCodes.sdf");
					bkup.Comment = "Taxstar v2 database backup";
					bkup.Save(txtBackupName.Text);
				}

                MessageBox.Show("Taxstar data has been backed up to your Documents folder. File name: " + txtBackupName.Text, "Backup complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to copy backup file. Message:\n\n" + ex.Message, "Backup failed", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                gridBackup.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// An open dialog with CheckFileExists off lets the user type the name of a backup file
        /// that does not exist yet.
        /// </summary>
        private void btnChangeBackup_Click(object sender, RoutedEventArgs e)
        {
            string FileFilter = "Taxstar 2 backup (*.tbk2)|*.tbk2";
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = false;
            dlg.FileName = txtBackupName.Text;
            dlg.Filter = FileFilter;
            dlg.InitialDirectory = mySys.SpecialFolder.Personal.ToString();
            dlg.Title = "Select a backup location";
            dlg.ValidateNames = true;
            if (dlg.ShowDialog() == true)
            {
                txtBackupName.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// After the dialog, Restore is enabled only when a path is present; cancelling the dialog
        /// leaves the earlier path.
        /// </summary>
        private void btnChangeRestore_Click(object sender, RoutedEventArgs e)
        {
            string FileFilter = "Taxstar 2 backup (*.tbk2)|*.tbk2";
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = false;
            dlg.FileName = txtRestoreName.Text;
            dlg.Filter = FileFilter;
            dlg.InitialDirectory = mySys.SpecialFolder.Personal.ToString();
            dlg.Title = "Select a Taxstar backup file to restore";
            dlg.ValidateNames = true;
            if (dlg.ShowDialog() == true)
            {
                txtRestoreName.Text = dlg.FileName;
            }
            if (txtRestoreName.Text != "")
            {
                btnDoRestore.IsEnabled = true;
            }
            else
            {
                btnDoRestore.IsEnabled = false;
            }
        }

        /// <summary>
        /// Unzips the chosen backup into the data folder and overwrites files with the same names.
        /// Files that are not in the archive remain. GetProfiles then reloads the list from the
        /// restored data. The panel is hidden whether the restore succeeds or fails.
        /// </summary>
        private void btnDoRestore_Click(object sender, RoutedEventArgs e)
        {
            string strSourceFile = txtRestoreName.Text;
            
            
            try
            {
                // The confirmation appears only when the file exists. A missing file goes straight
                // to ZipFile.Read, whose exception is reported by the catch below.
                if (File.Exists(strSourceFile) && MessageBox.Show("Ready to restore. Please confirm restore from " + strSourceFile + ".\n\nWarning: this will replace the existing data files of the same names. You may wish to perform a safety backup.", "Confirm Restore", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.Cancel)
                {
                    return;
                }
                //  We do the restore here
                DataHelper.GetDataFileLocation();
				using (ZipFile bkup = ZipFile.Read(strSourceFile))
				{
					// Keeps the archive's folder structure on extraction, so files return to their
					// subfolders within the data folder.
					bkup.FlattenFoldersOnExtract = false;
					bkup.ExtractAll(DataHelper.GetDataFolder(), ExtractExistingFileAction.OverwriteSilently);
				}
                MessageBox.Show("All data files have been restored to the Taxtar data folder.", "Restore complete", MessageBoxButton.OK, MessageBoxImage.Information);

                GetProfiles();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to restore backup file. An unexpected error occurred. Message: \n\n" + ex.Message, "Restore failed", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                gridRestore.Visibility = Visibility.Hidden;
            }
        }

        private void ShowWizard()
        {
			ucWizard.GetData();
        }

        /// <summary>
        /// Saves a licence starting today, but only once a validator exists. Preferences are read
        /// again first so that a key just written by WriteKey is seen.
        /// </summary>
        public void WriteLicense()
        {
			txc.ReadPrefs();
			if (txc.Validator != "")
			{
				lic.LicenseFrom = DateTime.Today.Date;
				lic.Save();
                _hasSavedLicense = true;
			}
        }

        private void btnAlt_Click(object sender, RoutedEventArgs e)
        {
            DoOpenProfile();
        }

		/// <summary>
		/// Opens the profile in _ProfileID in a separate window that is not modal. Each call opens
		/// a new window, even for the same profile.
		/// </summary>
		private void DoOpenProfile()
		{
            try
            {
                ProfileMainTiled taxApp = new ProfileMainTiled(_ProfileID);
                taxApp.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar is unable to open this Profile. Message:\n\n" + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
		}



		private void imgMainPeople_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainAccounts_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		/// <summary>
		/// Each click adds a new shares control docked at the top of panelMain and hides gridMain.
		/// </summary>
		private void imgMainShares_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ManageSharesUC manShares = new ManageSharesUC();
			DockPanel.SetDock(manShares, Dock.Top);
			gridMain.Visibility = Visibility.Hidden;
            panelMain.Children.Add(manShares);
            manShares.Visibility = Visibility.Visible;

		}

		private void imgMainProperties_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainPartnerships_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainFunds_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainBusiness_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainOtherAssets_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainVehicles_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void imgMainProfiles_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void gridBudget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void gridInsurance_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void gridLiabilities_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			
		}

		private void comboTaxJurisdiction_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each index, including 4 (Other), sets txtNewTaxJurisdiction to its jurisdiction text.
			// SaveData stores this text as the jurisdiction.
			switch (comboTaxJurisdiction.SelectedIndex)
			{
				case 0:
					txtNewTaxJurisdiction.Text = "Australia";
					break;
				case 1:
					txtNewTaxJurisdiction.Text = "USA";
					break;
				case 2:
					txtNewTaxJurisdiction.Text = "UK";
					break;
				case 3:
					txtNewTaxJurisdiction.Text = "NZ";
					break;
				case 4:
					txtNewTaxJurisdiction.Text = "Other";
					break;
			}
		}

        private void btnRollFrom_Click(object sender, RoutedEventArgs e)
        {
            DoRollFrom();
        }

        private void btnNew_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            DoNewProfile();
        }

        private void btnDelete_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            DoDeleteProfile();
        }

        private void btnAlt_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            DoOpenProfile();
        }

        private void btnRollFrom_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            DoRollFrom();
        }

        private void btnClone_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            DoClone();
        }
    }
}
