/*
 * Hosts one profile's tiled console. On load it reads the profile, the license and the
 * personalisation options for the id given to the constructor, then fills the header and adapts
 * the tiles to the profile's tax jurisdiction. Each tile handler hides gridTiled, shows that
 * section's user control in dockMain (building it on the first visit and reusing it afterwards)
 * and records the section key in _activeItem. btnReturnTiles_Click reads that key to hide the
 * section and bring the tiles back. SaveData saves only the sections that were ever built, and
 * DoConfigure, DoPrint and the export handler pass the profile id to dialogs for personalisation,
 * printing and export.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Media.Animation;


namespace Selsarix
{
	/// <summary>
	/// Interaction logic for ProfileMainTiled.xaml
	/// </summary>

	public partial class ProfileMainTiled : System.Windows.Window
	{
		/// <summary>
		/// Section controls, one per tile. Each stays null until its tile handler first builds it,
		/// and from then on it lives in dockMain for the life of the window. SaveData skips the
		/// null ones, so sections that were never opened are never saved.
		/// </summary>
		private PersonalDetailsUC profPersonal;
		private EmploymentAllUC profEmployment;
        /// <summary>
        /// Used instead of profEmployment when the profile's jurisdiction is USA.
        /// gridEmployment_MouseLeftButtonUp picks one of the two from the loaded profile, so at
        /// most one of them is ever built in a window.
        /// </summary>
        private IncomeUSAUC profEmploymentUSA;
		private InterestUC profInterest;
		private SharesUC profShares;
		private PropertyUC profProperties;
		private PartnershipUC profPartnerships;
		private FundUC profFunds;
		private BusinessUC profBusiness;
		private OtherAssetsUC profOtherCapital;
		private VehicleUC profVehicles;
		private OtherExpensesAllUC profOtherExpensesAll;
		private OtherInformationUC profOtherInfo;
		private NotesUC profNotes;
        private FilesUC profFiles;
        private BudgetUC profBudget;
        private IncomeOSUC profIncomeOS;
          
		/// <summary>
		/// Read-only: the id can only be supplied through the constructor, and it is the empty
		/// string when the parameterless constructor was used.
		/// </summary>
		public string ProfileID
		{
			get { return _ProfileID; }
		}

        /// <summary>
        /// The empty string means "no profile", and windowMain_Loaded then loads nothing.
        /// </summary>
        private string _ProfileID = "";
        /// <summary>
        /// Key of the section currently shown over the tiles. Each tile handler writes it and the
        /// switch in btnReturnTiles_Click matches it, so the two sets of strings must stay
        /// identical or returning to the tiles leaves that section visible.
        /// </summary>
        private string _activeItem = "";

        /// <summary>
        /// Loaded in windowMain_Loaded. The header, the jurisdiction-dependent tile labels and the
        /// employment and partnership handlers read it.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Loaded when the window loads, and loaded again by DoConfigure after the personalisation
        /// dialog reports a change.
        /// </summary>
        private ProfilePersonalisation pers;
        /// <summary>
        /// Set by GetLicense during load; DoConfigure reads its level and expiry date.
        /// </summary>
        private TaxstarLicense lic;

        
		/// <summary>
		/// Leaves _ProfileID empty, so windowMain_Loaded skips all loading and no profile data is
		/// shown.
		/// </summary>
		public ProfileMainTiled()
		{
			InitializeComponent();
		}


		/// <summary>
		/// An empty id is ignored, which gives the same state as the parameterless constructor. A
		/// non-empty id is also placed on dockMain.Tag before the window loads.
		/// </summary>
		public ProfileMainTiled(string strProfileID)
		{
			InitializeComponent();

			if (strProfileID != "")
			{
				_ProfileID = strProfileID;
				dockMain.Tag = _ProfileID;
			}

		}

		/// <summary>
		/// Loads in a fixed order: the profile, then the license, then the personalisation options,
		/// and only then the header and tile setup, because that last step reads _Profile.
		/// </summary>
		private void windowMain_Loaded(object sender, RoutedEventArgs e)
		{
			if (_ProfileID != "")
			{
				dockMain.Tag = _ProfileID;
				// If the profile cannot be read, the window is closed and the handler returns at
				// once, so none of the later steps run against a missing _Profile.
				try
				{
                    // Get Profile
                    _Profile = new Profile(_ProfileID);
				}
				catch (Exception ex)
				{
                    MessageBox.Show("An error occurred while retrieving the profile data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
					this.Close();
					return;
				}

				// Any exception from GetLicense is caught here, including the TXDataException it
				// rethrows with the context "Retrieve license", and it is shown with its message.
				try
				{
                    // Get License
                    GetLicense();
				}
				catch (Exception ex)
				{
                    MessageBox.Show("An error occurred while retrieving the license data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
					this.Close();
				}

				try
				{
                    // Get personalisation options
                    pers = new ProfilePersonalisation(_ProfileID);
				}
				catch (Exception ex)
				{
                    MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
					this.Close();
				}


                // The profile id is also placed on the window's own Tag. TaxstarConfig supplies
                // the text for txtCopyright.
                try
                {
                    this.Tag = _ProfileID;

                    TaxstarConfig config = new TaxstarConfig();
                    txtCopyright.Text = config.GetCopyright();

                    
                    // With an empty profile name the header labels keep their XAML content, so the
                    // year and jurisdiction are not shown either. Example: ProfileYear 2021 with
                    // jurisdiction "Australia" gives the year label "2021 [Australia]".
                    if (_Profile.ProfileName != "")
                    {
                        lblProfileName.Content = _Profile.ProfileName;
                        lblYearValue.Content = _Profile.ProfileYear + " [" + _Profile.TaxJurisdiction + "]";
                    }

                    // Only the two jurisdictions handled below change the tiles; any other value
                    // keeps the labels and gridFunds state from the XAML. For USA the funds tile
                    // is disabled and drawn at half opacity, and the partnership tile is
                    // relabelled to include S Corps.
                    if (_Profile.TaxJurisdiction == "Australia")
                    {
                        lblPartnerships.Text = "Partnerships";
                        lblManagedFunds.Text = "Managed Funds";
                        gridFunds.IsEnabled = true;
                        gridFunds.Opacity = 1;
                    }

                    if (_Profile.TaxJurisdiction == "USA")
                    {
                        lblPartnerships.Text = "Partnerships and S Corps";
                        lblManagedFunds.Text = "Reserved";
                        gridFunds.IsEnabled = false;
                        gridFunds.Opacity = 0.5;
                    }

                }
				catch (Exception ex)
				{
					// A failure while filling the header or tiles is not shown in a message box.
					// It is rethrown out of the Loaded handler as a critical TXDataException that
					// carries the original source and message.
					throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical,
						ex.Source, "ProfileImport Interest error", ex.Message);
				}
			}
			
		}

        // Handle UI Events
		private void fileExit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Starts the system calculator by executable name. A failure to start is reported with its
		/// message, and the window stays open.
		/// </summary>
		private void OnShowCalculator(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
                Process.Start("calc.exe");
			}
			catch (Exception ex)
			{
                MessageBox.Show("Taxstar experienced an error starting Calculator. Message: " + ex.Message, "Error starting application", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// GetData runs before ShowDialog. If it throws, ShowDialog is never reached and the error
		/// message is shown instead.
		/// </summary>
		private void OnHelpAbout(object sender, ExecutedRoutedEventArgs e)
		{
			HelpAbout dlg = new HelpAbout();

			try
			{
                dlg.GetData();
                dlg.ShowDialog();
			}
			catch (Exception ex)
			{
                MessageBox.Show("An error occurred in gathering information for Taxstar. Help About cannot be displayed. Message: " + ex.Message, "Error displaying information", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// The about command is always available, whatever state the window is in.
		/// </summary>
		private void OnHelpAbout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Opens the help file unless some process already has a main window titled exactly
		/// "taxstar Help". The comparison is case-sensitive, so other capitalisations of that title
		/// do not count as open help.
		/// </summary>
		private void OnHelp(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				int procCount = 0;
				Process[] ts = Process.GetProcesses();
				// procCount is declared outside the loop so its value survives it, and it equals
				// ts.Length only when the loop ran to the end without a match. Example: with 40
				// processes and the help window at index 12, the loop breaks at 12 and the
				// "already open" message is shown; with no match it reaches 40 and the help file
				// is started.
				for (; procCount < ts.Length; procCount++)
				{
					if (ts[procCount].MainWindowTitle == "taxstar Help")
					{
						break;
					}
				}

				if (procCount == ts.Length)
				{
					try
                    {
                        // The path is the application folder plus Help\selsarix.chm. The three
                        // exception types caught here are shown with their messages, and anything
                        // else falls through to the outer catch.
                        Process.Start(DataHelper.GetAppFolder() + "\\Help\\selsarix.chm");
					}
					catch (System.IO.FileNotFoundException fnfEx)
					{
                        MessageBox.Show("Taxstar is unable to display the Help file. Message: " + fnfEx.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
					}
					catch (ObjectDisposedException objEx)
					{
                        MessageBox.Show("Taxstar is unable to display the Help file. Message: " + objEx.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
					}
					catch (System.ComponentModel.Win32Exception win32Ex)
					{
                        MessageBox.Show("Taxstar is unable to display the Help file. Message: " + win32Ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
				else
				{
                    MessageBox.Show("Taxstar Help is already open.", "Taxstar Help", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
			catch
			{
                // Any other error, including one raised while listing processes or reading their
                // window titles, ends here with a generic message and no details.
                MessageBox.Show("Unable to display Taxstar Help.", "Help not found", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Help is always available as a command.
		/// </summary>
		private void OnHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}



        //Handle image events
        private void imgCalc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up counterpart of OnShowCalculator. Unlike that handler, it reports a failure
            // without the exception message.
            try
            {
                Process.Start("calc.exe");
            }
            catch
            {
                MessageBox.Show("Taxstar encountered an error starting Calculator", "Error in Calculator", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Starts the help file directly, without the check that OnHelp makes for an already open
        /// help window. Any exception type not named in the earlier catches is caught by the last
        /// one.
        /// </summary>
        private void imgHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(DataHelper.GetAppFolder() + "\\Help\\selsarix.chm");
            }
            catch (System.IO.FileNotFoundException ex)
            {
                MessageBox.Show("Taxstar is unable to display the Help file. Message is: " + ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (ObjectDisposedException ex)
            {
                MessageBox.Show("Taxstar encountered an error opening the Help file. Message is: " + ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                MessageBox.Show("Taxstar encountered an error opening the Help file. Message is: " + ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar is unable to display Taxstar Help. Message is: " + ex.Message, "Error displaying Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same sequence as OnHelpAbout: GetData and then ShowDialog, with any exception reported
        /// and the window left open.
        /// </summary>
        private void imgHelpAbout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HelpAbout helpAboutDlg = new HelpAbout();

            try
            {
                helpAboutDlg.GetData();
                helpAboutDlg.ShowDialog();
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show("Taxstar is unable to display Help About. Message is: " + ex.Message, "Error opening Help About", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar is unable to display Help About. Message is: " + ex.Message, "Error opening Help About", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Helper functions
        private void btnPersonalise_Click(object sender, RoutedEventArgs e)
        {
            // The personalise button and the configure tile both go through DoConfigure, so both
            // are subject to its license check.
            DoConfigure();
        }

        private void SetPersonalisation()
        {
        }

        /// <summary>
        /// Saves only the sections that have been opened. A section that throws does not stop the
        /// saves after it, and the errors are reported together at the end.
        /// </summary>
        private void SaveData()
        {
            // Collects one entry per failing section: each caught message followed by a newline.
            // Example: if the business and shares saves throw "A" and "B" and the rest succeed,
            // errors ends up as A, newline, B, newline. One message box then lists both after all
            // seventeen checks have run.
            string errors = "";
            if (profBudget != null) SaveSection(() => profBudget.SaveData(), ref errors);
            if (profBusiness != null) SaveSection(() => profBusiness.SaveData(), ref errors);
            if (profEmployment != null) SaveSection(() => profEmployment.SaveData(), ref errors);
            if (profEmploymentUSA != null) SaveSection(() => profEmploymentUSA.SaveData(), ref errors);
            if (profFiles != null) SaveSection(() => profFiles.SaveData(), ref errors);
            if (profFunds != null) SaveSection(() => profFunds.SaveData(), ref errors);
            if (profInterest != null) SaveSection(() => profInterest.SaveData(), ref errors);
            if (profNotes != null) SaveSection(() => profNotes.SaveData(), ref errors);
            if (profOtherCapital != null) SaveSection(() => profOtherCapital.SaveData(), ref errors);
            if (profOtherExpensesAll != null) SaveSection(() => profOtherExpensesAll.SaveData(), ref errors);
            if (profOtherInfo != null) SaveSection(() => profOtherInfo.SaveData(), ref errors);
            if (profPartnerships != null) SaveSection(() => profPartnerships.SaveData(), ref errors);
            if (profPersonal != null) SaveSection(() => profPersonal.SaveData(), ref errors);
            if (profProperties != null) SaveSection(() => profProperties.SaveData(), ref errors);
            if (profShares != null) SaveSection(() => profShares.SaveData(), ref errors);
            if (profVehicles != null) SaveSection(() => profVehicles.SaveData(), ref errors);
            if (profIncomeOS != null) SaveSection(() => profIncomeOS.SaveData(), ref errors);

            // An empty string means every save that was attempted returned normally.
            if (errors != "")
            {
                MessageBox.Show("Taxstar encountered an error saving the Profile. Message is: " + errors, "Error saving Profile", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs one section's save and appends any exception message to the caller's string through
        /// the ref parameter, so one failure does not stop the saves that follow. Only the message
        /// is kept; the exception type and stack trace are dropped.
        /// </summary>
        private void SaveSection(Action save, ref string errors)
        {
            try
            {
                save();
            }
            catch (Exception ex)
            {
                errors += ex.Message + Environment.NewLine;
            }
        }


        // Print the profile
        private void imgPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoPrint();
        }

        /// <summary>
        /// The dialog receives the profile id before GetData is called, and it is shown only when
        /// GetData returns true. On false nothing appears and no message is given.
        /// </summary>
        private void DoPrint()
        {
            try
            {
                PrintPDF dlg = new PrintPDF();
                dlg.ProfileID = _ProfileID;

                if (dlg.GetData())
                {
                    dlg.ShowDialog();
                }

            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show("Taxstar ecnountered an operation error in creating the print file. Message is: " + ex.Message, "Error in Print", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taxstar ecnountered an error in creating the print file. Message is: " + ex.Message, "Error in Print", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Relies on lic, which GetLicense assigns during window load.
        /// </summary>
        private void DoConfigure()
        {
            // Both operands are evaluated, because & does not short-circuit, and both must hold:
            // the level must be exactly "Standard" and the expiry date must be today or later.
            // Example: a license that expires today still passes; one that expired yesterday does
            // not.
            if (lic.PersonalLevel == "Standard" & (lic.Expires >= System.DateTime.Today.Date))
            {
                try
                {
                    // The dialog receives only the profile id. If it closes without reporting
                    // Updated, nothing is reloaded or saved. If it does report Updated, the
                    // options are reloaded first, then the opened sections are saved, and then
                    // SetPersonalisation runs.
                    ProfilePersonalisationDialog dlg = new ProfilePersonalisationDialog(_ProfileID);
                    dlg.ShowDialog();

                    if (dlg.Updated)
                    {
                        // reload the options
                        pers = new ProfilePersonalisation(_ProfileID);

                        // save the changes
                        SaveData();


                        // set the default options
                        SetPersonalisation();
                    }
                }
                catch (TXDataException tx)
                {
                    MessageBox.Show("Taxstar encountered an error in Personalisation. Message is: " + tx.Message, "Error in Personalisation", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Personalisation is not available. Your license has expired.", "License expired", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        // get license
        private void GetLicense()
        {
            // A new license object is created and assigned on every call before ReadLicense runs,
            // so lic is set even when reading fails.
            lic = new TaxstarLicense();

            try
            {
                lic.ReadLicense();
            }
            catch (TXDataException ex)
            {
                // Rethrows with the same severity and source but with the context "Retrieve
                // license". Exceptions of other types pass up unchanged to windowMain_Loaded,
                // whose catch takes every type.
                throw new TXDataException(ex.Severity, ex.Source, "Retrieve license", ex.Message);
            }
        }
         

        /// <summary>
        /// Pattern shared by the section handlers: hide the tiles, set the console title, show the
        /// return button, then either make the existing section control visible again or build it,
        /// dock it at the top of dockMain, add it and call WPActivate. WPActivate runs only when
        /// the control is first built, and reuse keeps the same control object until the window
        /// closes.
        /// </summary>
        private void GridPersonalDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;
            lblProfileConsole.Content = "My Details";


            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profPersonal))
            {
                profPersonal.Visibility = Visibility.Visible;
            }
            else
            {
                btnReturnTiles.Visibility = Visibility.Visible;

                // PersonalDetailsUC and NotesUC are the only section controls here that are built
                // with the profile id; the others take no arguments.
                profPersonal = new PersonalDetailsUC(_ProfileID);
                DockPanel.SetDock(profPersonal, Dock.Top);
                dockMain.Children.Add(profPersonal);
                profPersonal.WPActivate();
            }

            // Must match the "Personal" case in btnReturnTiles_Click.
            _activeItem = "Personal";
        }

        private void gridNotes_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;
            lblProfileConsole.Content = "Notes";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profNotes))
            {
                profNotes.Visibility = Visibility.Visible; 
            }
            else
            {
                // Built with the profile id, like the personal details control.
                profNotes = new NotesUC(_ProfileID);
                DockPanel.SetDock(profNotes, Dock.Top);
                dockMain.Children.Add(profNotes);
                profNotes.WPActivate();
            }

            _activeItem = "Notes";

        }

        /// <summary>
        /// Chooses the section by jurisdiction. Australian profiles get EmploymentAllUC under the
        /// key "Employment", and USA profiles get IncomeUSAUC under "EmploymentUSA". Each has its
        /// own field, so SaveData and the return switch treat them separately.
        /// </summary>
        private void gridEmployment_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            if (_Profile.TaxJurisdiction == "Australia")
            {
                lblProfileConsole.Content = "Employment Income";

                btnReturnTiles.Visibility = Visibility.Visible;

                // Check for existing control
                if (dockMain.Children.Contains(profEmployment))
                {
                    profEmployment.Visibility = Visibility.Visible;
                }
                else
                {
                    // Built without the profile id, unlike the personal details and notes
                    // controls.
                    profEmployment = new EmploymentAllUC();
                    DockPanel.SetDock(profEmployment, Dock.Top);
                    dockMain.Children.Add(profEmployment);
                    profEmployment.WPActivate();
                }

                _activeItem = "Employment";

            }


            if (_Profile.TaxJurisdiction == "USA")
            {
                lblProfileConsole.Content = "Employment/Other Income";

                btnReturnTiles.Visibility = Visibility.Visible;

                // Check for existing control
                if (dockMain.Children.Contains(profEmploymentUSA))
                {
                    profEmploymentUSA.Visibility = Visibility.Visible;
                }
                else
                {
                    profEmploymentUSA = new IncomeUSAUC();
                    DockPanel.SetDock(profEmploymentUSA, Dock.Top);
                    dockMain.Children.Add(profEmploymentUSA);
                    profEmploymentUSA.WPActivate();
                }

                _activeItem = "EmploymentUSA";

            }
        }

        private void gridInterest_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Interest Income";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profInterest))
            {
                profInterest.Visibility = Visibility.Visible;
            }
            else
            {
                // Built without arguments and activated once; later visits only change its
                // visibility.
                profInterest = new InterestUC();
                DockPanel.SetDock(profInterest, Dock.Top);
                dockMain.Children.Add(profInterest);
                profInterest.WPActivate();
            }

            _activeItem = "Interest";
        }

        private void gridShares_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Shares";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profShares))
            {
                profShares.Visibility = Visibility.Visible;
            }
            else
            {
                // The key "Shares" set below is the one btnReturnTiles_Click matches to hide this
                // control.
                profShares = new SharesUC();
                DockPanel.SetDock(profShares, Dock.Top);
                dockMain.Children.Add(profShares);
                profShares.WPActivate();
            }

            _activeItem = "Shares";

        }

        private void gridProperties_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Properties";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profProperties))
            {
                profProperties.Visibility = Visibility.Visible;
            }
            else
            {
                // Built once per window, like the other sections; hiding it on return leaves it in
                // dockMain.
                profProperties = new PropertyUC();
                DockPanel.SetDock(profProperties, Dock.Top);
                dockMain.Children.Add(profProperties);
                profProperties.WPActivate();
            }

            _activeItem = "Properties";

        }

        private void gridPartnerships_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            // Only the console title depends on the jurisdiction; both jurisdictions use the same
            // PartnershipUC and the same "Partnerships" key.
            if (_Profile.TaxJurisdiction == "Australia")
            {
                lblProfileConsole.Content = "Partnerships";
            }

            if (_Profile.TaxJurisdiction == "USA")
            {
                lblProfileConsole.Content = "Partnerships and S Corporations";
            }
            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profPartnerships))
            {
                profPartnerships.Visibility = Visibility.Visible;
            }
            else
            {
                profPartnerships = new PartnershipUC();
                DockPanel.SetDock(profPartnerships, Dock.Top);
                dockMain.Children.Add(profPartnerships);
                profPartnerships.WPActivate();
            }

            _activeItem = "Partnerships";
        }

        /// <summary>
        /// While gridFunds is disabled, as windowMain_Loaded leaves it for USA profiles, WPF does
        /// not raise mouse events on it, so this handler is reached only when the tile is enabled.
        /// </summary>
        private void gridFunds_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Managed Funds";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profFunds))
            {
                profFunds.Visibility = Visibility.Visible;
            }
            else
            {
                profFunds = new FundUC();
                DockPanel.SetDock(profFunds, Dock.Top);
                dockMain.Children.Add(profFunds);
                profFunds.WPActivate();
            }

            _activeItem = "Funds";

        }

        /// <summary>
        /// The business section follows the shared pattern under the key "Business".
        /// </summary>
        private void gridBusiness_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Business";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profBusiness))
            {
                profBusiness.Visibility = Visibility.Visible;
            }
            else
            {
                profBusiness = new BusinessUC();
                DockPanel.SetDock(profBusiness, Dock.Top);
                dockMain.Children.Add(profBusiness);
                profBusiness.WPActivate();
            }

            _activeItem = "Business";
        }

        /// <summary>
        /// The field and the key "OtherCapital" hold an OtherAssetsUC. SaveData and the return
        /// switch refer to the field and the key, not to the control's type name.
        /// </summary>
        private void gridOtherCapital_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Other Capital Items";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profOtherCapital))
            {
                profOtherCapital.Visibility = Visibility.Visible;
            }
            else
            {
                profOtherCapital = new OtherAssetsUC();
                DockPanel.SetDock(profOtherCapital, Dock.Top);
                dockMain.Children.Add(profOtherCapital);
                profOtherCapital.WPActivate();
            }

            _activeItem = "OtherCapital";

        }

        /// <summary>
        /// Vehicles section under the key "Vehicles", built once and then shown or hidden.
        /// </summary>
        private void gridVehicles_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Vehicles";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profVehicles))
            {
                profVehicles.Visibility = Visibility.Visible;
            }
            else
            {
                profVehicles = new VehicleUC();
                DockPanel.SetDock(profVehicles, Dock.Top);
                dockMain.Children.Add(profVehicles);
                profVehicles.WPActivate();
            }

            _activeItem = "Vehicles";

        }

        /// <summary>
        /// The key "OtherExpensesAll" set below must match the case in btnReturnTiles_Click.
        /// </summary>
        private void gridOtherExpenses_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Other Expenses";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profOtherExpensesAll))
            {
                profOtherExpensesAll.Visibility = Visibility.Visible;
            }
            else
            {
                profOtherExpensesAll = new OtherExpensesAllUC();
                DockPanel.SetDock(profOtherExpensesAll, Dock.Top);
                dockMain.Children.Add(profOtherExpensesAll);
                profOtherExpensesAll.WPActivate();
            }

            _activeItem = "OtherExpensesAll";

        }

        /// <summary>
        /// Other information section under the key "OtherInfo".
        /// </summary>
        private void gridOtherInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Other Information";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profOtherInfo))
            {
                profOtherInfo.Visibility = Visibility.Visible;
            }
            else
            {
                profOtherInfo = new OtherInformationUC();
                DockPanel.SetDock(profOtherInfo, Dock.Top);
                dockMain.Children.Add(profOtherInfo);
                profOtherInfo.WPActivate();
            }

            _activeItem = "OtherInfo";

        }

        /// <summary>
        /// The files section is also among the controls that SaveData saves once it has been built.
        /// </summary>
        private void gridFiles_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Files";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profFiles))
            {
                profFiles.Visibility = Visibility.Visible;
            }
            else
            {
                profFiles = new FilesUC();
                DockPanel.SetDock(profFiles, Dock.Top);
                dockMain.Children.Add(profFiles);
                profFiles.WPActivate();
            }

            _activeItem = "Files";
        }

        /// <summary>
        /// Budget section under the key "Budget"; SaveData saves it first when it exists.
        /// </summary>
        private void gridBudget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Budget";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profBudget))
            {
                profBudget.Visibility = Visibility.Visible;
            }
            else
            {
                profBudget = new BudgetUC();
                DockPanel.SetDock(profBudget, Dock.Top);
                dockMain.Children.Add(profBudget);
                profBudget.WPActivate();
            }

            _activeItem = "Budget";
        }

        /// <summary>
        /// Same entry point as the personalise button, so the license check applies to this tile as
        /// well.
        /// </summary>
        private void gridConfigure_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoConfigure();
        }

        /// <summary>
        /// Shares the print path used by the print image.
        /// </summary>
        private void gridPrint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoPrint();
        }

        private void gridExport_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The exporter receives the profile id before ExportProfile runs. The completion
            // message is shown only when ExportProfile returns true, and it reports the exporter's
            // ProfileName and FileName. On false nothing is shown.
            ProfileExporter dlg = new ProfileExporter();
            dlg.ProfileID = _ProfileID;

            try
            {
                if (dlg.ExportProfile())
                {
                    MessageBox.Show("Profile " + dlg.ProfileName + " has been exported to " + dlg.FileName + ".", "Export complete", MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
            catch (Exception ex)
            {
                // Any exception from the export is shown with its message, and the window stays
                // open.
                MessageBox.Show("An error occurred preparing to export the Profile. Taxstar is unable to complete the request. Message: " + ex.Message, "Error in Export", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            
        }

        /// <summary>
        /// Hides only the section named by _activeItem. The control stays in dockMain, so the next
        /// visit to its tile finds it and just makes it visible again. An empty or unknown key
        /// falls to the default case, and only the title and tiles are restored.
        /// </summary>
        private void btnReturnTiles_Click(object sender, RoutedEventArgs e)
        {
            
            btnReturnTiles.Visibility = Visibility.Hidden; 

            switch (_activeItem)
            {
                case "Personal":
                    profPersonal.Visibility = Visibility.Hidden;
                    break;
                case "Employment":
                    profEmployment.Visibility = Visibility.Hidden;
                    break;
                case "EmploymentUSA":
                    profEmploymentUSA.Visibility = Visibility.Hidden;
                    break;
                case "Interest":
                    profInterest.Visibility = Visibility.Hidden;
                    break;
                case "Shares":
                    profShares.Visibility = Visibility.Hidden;
                    break;
                case "Properties":
                    profProperties.Visibility = Visibility.Hidden;
                    break;
                case "Partnerships":
                    profPartnerships.Visibility = Visibility.Hidden;
                    break;
                case "Funds":
                    profFunds.Visibility = Visibility.Hidden;
                    break;
                case "Business":
                    profBusiness.Visibility = Visibility.Hidden;
                    break;
                case "OtherCapital":
                    profOtherCapital.Visibility = Visibility.Hidden;
                    break;
                case "Vehicles":
                    profVehicles.Visibility = Visibility.Hidden;
                    break;
                case "OtherExpensesAll":
                    profOtherExpensesAll.Visibility = Visibility.Hidden;
                    break;
                case "OtherInfo":
                    profOtherInfo.Visibility = Visibility.Hidden;
                    break;
                case "Notes":
                    profNotes.Visibility = Visibility.Hidden;
                    break;
                case "Files":
                    profFiles.Visibility = Visibility.Hidden;
                    break;
                case "Budget":
                    profBudget.Visibility = Visibility.Hidden;
                    break;
                case "IncomeOS":
                    profIncomeOS.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }


            // return to main screen
            lblProfileConsole.Content = "Profile Console";
            gridTiled.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Foreign income section under the key "IncomeOS", which btnReturnTiles_Click also
        /// handles. It is built without the profile id, and SaveData saves it last when it exists.
        /// </summary>
        private void gridIncomeOS_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTiled.Visibility = Visibility.Hidden;

            lblProfileConsole.Content = "Foreign Income";

            btnReturnTiles.Visibility = Visibility.Visible;

            // Check for existing control
            if (dockMain.Children.Contains(profIncomeOS))
            {
                profIncomeOS.Visibility = Visibility.Visible;
            }
            else
            {
                profIncomeOS = new IncomeOSUC();
                DockPanel.SetDock(profIncomeOS, Dock.Top);
                dockMain.Children.Add(profIncomeOS);
                profIncomeOS.WPActivate();
            }

            _activeItem = "IncomeOS";
        }
         
	}
}
