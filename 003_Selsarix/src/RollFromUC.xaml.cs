/*
 * Copies a chosen source profile's data into the current profile, one section at a time, from a
 * user control placed inside the main window. GetData must run first with ProfileID set; it loads
 * the current profile and binds the combo box to the list of profiles that can be rolled from.
 * Picking an entry in the combo stores the source ID and enables the Roll button. The Roll handler
 * runs DoRoll on a worker thread through a progress dialog, and DoRoll calls one Roll method for
 * each section the source holds. Each Roll method loads matching target and source objects, copies
 * or resets fields on the target and saves it; both buttons end by re-enabling the main window's
 * profile grid and hiding the control.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for RollFromUC.xaml
    /// </summary>
    public partial class RollFromUC : System.Windows.Controls.UserControl
    {
        #region Properties

        /// <summary>
        /// Identifies the current, or target, profile. It must be set before GetData is called, and
        /// an empty string makes both GetData and DoRoll do nothing.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Recreated on every GetData call. Its rmList table supplies the rows shown in the combo
        /// box.
        /// </summary>
        ProfileList pList;
        /// <summary>
        /// Starts as an empty table and is replaced by the profile list's table in GetData. The
        /// combo box binds to its DefaultView, and GetSourceID reads the first column of the
        /// selected row as a profile ID.
        /// </summary>
        System.Data.DataTable lstProfiles = new System.Data.DataTable();

        /// <summary>
        /// Both IDs default to the empty string, which the guards in GetData, DoRoll, RollInsurance
        /// and RollLiability treat as not set.
        /// </summary>
        private string _ProfileID = "";
        /// <summary>
        /// Written only by GetSourceID. When nothing is selected it keeps the value it already had.
        /// </summary>
        private string _SourceID = "";

        /// <summary>
        /// Loaded in GetData and read by the spouse, vehicle and business rolls for the target
        /// period's StartDate and EndDate, so GetData has to succeed before a roll.
        /// </summary>
        private Profile thisProfile;
        /// <summary>
        /// Assigned inside DoRoll on the worker thread. btnRoll_Click reads it afterwards for the
        /// completion message, and the spouse and vehicle rolls compare its EndDate with each
        /// record's end date.
        /// </summary>
        private Profile sourceProfile;

        #endregion

        #region constructor

        /// <summary>
        /// Only builds the XAML content. No profile data is loaded until GetData is called.
        /// </summary>
        public RollFromUC()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the current profile loads with a non-empty name and at least one
        /// rollable profile exists. It returns false for an empty ProfileID, an empty profile name,
        /// an empty list or any exception; an exception is also shown in a message box.
        /// </summary>
        public bool GetData()
        {
            if (_ProfileID == "") return false;

            try
            {
                // init the profilelist object
                pList = new ProfileList();

                // init the current profile
                thisProfile = new Profile(_ProfileID);
                // An empty ProfileName is taken to mean the profile did not load, so the list is
                // never fetched.
                if (thisProfile.ProfileName == "") return false;

                // init the list of rollable profiles
                lstProfiles = pList.rmList;

                // The combo box is bound before the row count is checked, so it is bound even when
                // the method goes on to return false for an empty list.
                comboSourceProfiles.ItemsSource = lstProfiles.DefaultView;

                if (lstProfiles.Rows.Count > 0)
                    return true;
            }

            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller only sees the false result.
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return false;

        }

        /// <summary>
        /// Refreshes _SourceID before the button is toggled, so the ID that DoRoll reads matches
        /// the entry now selected.
        /// </summary>
        private void comboSourceProfiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            GetSourceID();

            // enable the Roll button if a profile is selected
            if (comboSourceProfiles.SelectedIndex == -1)
                btnRoll.IsEnabled = false;
            else
                btnRoll.IsEnabled = true;

        }

        /// <summary>
        /// Reads the first column of the selected row as the source profile ID. If the combo is
        /// empty or nothing is selected, _SourceID is left unchanged.
        /// </summary>
        private void GetSourceID()
        {
            try
            {
                // The single & evaluates both conditions. Both are plain property reads, so the
                // result is the same as with &&.
                if (comboSourceProfiles.Items.Count != 0 & comboSourceProfiles.SelectedIndex != -1)
                {
                    // The cast holds because ItemsSource is the DataView set in GetData, and the
                    // items of a DataView are DataRowView objects.
                    System.Data.DataRowView DRV = (System.Data.DataRowView)comboSourceProfiles.SelectedItem;
                    _SourceID = DRV.Row.ItemArray[0].ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs DoRoll inside the progress dialog and shows a completion message only when the
        /// dialog reports success. It then hides the control whatever the outcome.
        /// </summary>
        private void btnRoll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // setup and show the progress dialog
            ProgressDialog ProgressDialog1 = new ProgressDialog();
            ProgressDialog1.DialogText = "Roll From Taxstar Profile";
            ProgressDialog1.txtDialogMessage.Text = "Please wait ... Rolling profile data.";
            ProgressDialog1.lblStatus.Content = "Preparing to Roll Profile data ...";
            ProgressDialog1.IsCancellingEnabled = true;
            ProgressDialog1.ProgressBarIncrement = 20;
            ProgressDialog1.ShowProgressBar = false;
            // RunWorkerThread receives DoRoll as the worker's handler. The integer is passed along
            // as the worker argument, and DoRoll never reads it.
            int myVar = 1;
            ProgressDialog1.RunWorkerThread(myVar, DoRoll);

            // DoRoll sets e.Cancel when a section fails or an exception occurs. This message is
            // shown only when DialogResult is true, and it names the source profile that DoRoll
            // loaded.
            if (ProgressDialog1.DialogResult == true)
            {
                MessageBox.Show("Roll from Profile " + sourceProfile.ProfileName + " is complete.", "Roll From Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // deselect the UC control to close it
            System.Windows.Controls.DockPanel Row1P = (System.Windows.Controls.DockPanel)this.Parent;
            // Walks up a fixed layout. This control's parent is a DockPanel inside a Grid inside a
            // DockPanel, and that panel's parent is the main window. If the control is hosted
            // anywhere else, one of these casts throws.
            System.Windows.Controls.Grid LayoutRoot1 = (System.Windows.Controls.Grid)Row1P.Parent;
            System.Windows.Controls.DockPanel ProfileDockPanel = (DockPanel)LayoutRoot1.Parent;
            TaxstarMain ParentWindow = (TaxstarMain)ProfileDockPanel.Parent;

            // Gives input back to the main window's profile grid before this control is hidden.
            ParentWindow.gridProfile.IsEnabled = true;

            this.Visibility = Visibility.Hidden;

        }


        /// <summary>
        /// Runs on the background worker. It returns at once when either ID is empty or the source
        /// profile has no name. Otherwise it works through fifteen sections in a fixed order,
        /// reporting progress before each one and rolling it only if the source holds that data
        /// item.
        /// </summary>
        private void DoRoll(object sender, DoWorkEventArgs e)
        {
            // This return, and the one after the empty-name check, leave e.Cancel false and roll
            // nothing.
            if (_ProfileID == "" | _SourceID == "")
                return;

            try
            {
                // init profile
                sourceProfile = new Profile(_SourceID);
                // The source profile is loaded here, on the worker, into the sourceProfile field
                // that the spouse and vehicle rolls and the Roll handler read later.
                if (sourceProfile.ProfileName == "") return;

                // The sender is the BackgroundWorker running this handler, and ReportProgress on
                // it carries each step number together with the status text.
                System.ComponentModel.BackgroundWorker sndr = (System.ComponentModel.BackgroundWorker)sender;

                bool blnRolled = true;          // false once any section fails
                Int32 intStatus = 0;            // status actions change as we add more here
                intStatus++;
                // The placeholder takes the step number. For example, the third report sends 3
                // with the text "Rolling 3 of 15 ..." after the source profile name.
                string Actmsg = "Rolling from Profile " + sourceProfile.ProfileName + ". Rolling {0} of 15 ...";
                string status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                // Each section is rolled only if the source holds that data item. A failed section
                // does not stop later ones, but the roll is not reported complete.
                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Personal Details"))
                {
                    // Once a section returns false, blnRolled stays false for the rest of the run,
                    // because true is never assigned back to it.
                    blnRolled &= RollPersonalDetails();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Tax Details"))
                {
                    blnRolled &= RollTaxDetails();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Address"))
                {
                    blnRolled &= RollAddress();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Spouse"))
                {
                    blnRolled &= RollSpouse();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first
                // BAS and PAYG are TaxAgent only

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Payment Summary Details"))
                {
                    // Payment summaries keep employer details only. RollPaymentSummary resets
                    // every amount on the target to zero.
                    blnRolled &= RollPaymentSummary();
                }
                
                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Interest Details"))
                {
                   blnRolled &= RollInterest();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Share Details"))
                {
                   blnRolled &= RollShare();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Property Details"))
                {
                    // Besides each property, this roll also copies the insurance and liability
                    // records attached to it. An exception in that copying fails the whole
                    // property section.
                    blnRolled &= RollProperty();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Fund Details"))
                {
                    blnRolled &= RollFund();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Partnership Details"))
                {
                    blnRolled &= RollPartnership();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Business Details"))
                {
                    blnRolled &= RollBusiness();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "OtherAssets Details"))
                {
                    // Other assets are copied by name, description and ownership only.
                    blnRolled &= RollOtherAssets();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Vehicle Details"))
                {
                    // Vehicle periods are rebuilt from the target profile's dates according to how
                    // the source vehicle's period ended.
                    blnRolled &= RollVehicle();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "Form W2 Details"))
                {
                    blnRolled &= RollFormW2();
                }

                intStatus++;
                status = string.Format(Actmsg, intStatus);
                sndr.ReportProgress(intStatus, status); // send progress in terms of a completed step, so send it first

                if (ProfileDataHelper.ExistsProfileDataItem(_SourceID, "EmploymentIncomeOS"))
                {
                    // The same section name, EmploymentIncomeOS, is used for the existence check
                    // here and for the list lookup inside RollForeignIncome.
                    blnRolled &= RollForeignIncome();
                }

                // If any section failed, the user is warned from the worker thread. e.Cancel is
                // how this handler tells the progress dialog that the roll did not complete.
                if (!blnRolled)
                {
                    MessageBox.Show("One or more sections could not be rolled from Profile " + sourceProfile.ProfileName + ".", "Roll From", MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                }
               
            }
            catch (System.Exception ex)
            {
                // Catches any exception raised outside the Roll methods' own handlers, such as one
                // from ExistsProfileDataItem or from loading the source Profile. Sections that
                // have not yet run are skipped, and those already saved stay saved.
                MessageBox.Show("An error occurred rolling data forward. Message:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Closes the control without rolling. It uses the same parent walk as the Roll handler to
        /// re-enable the profile grid and then hides this control, so the same fixed layout is
        /// required.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // enable the interface
            System.Windows.Controls.DockPanel Row1P = (System.Windows.Controls.DockPanel)this.Parent;
            System.Windows.Controls.Grid LayoutRoot1 = (System.Windows.Controls.Grid)Row1P.Parent;
            System.Windows.Controls.DockPanel ProfileDockPanel = (DockPanel)LayoutRoot1.Parent;
            TaxstarMain ParentWindow = (TaxstarMain)ProfileDockPanel.Parent;
            ParentWindow.gridProfile.IsEnabled = true;
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rolls Personal Details
        /// </summary>
        private bool RollPersonalDetails()
        {
            try
            {
                // Target and source are both loaded by profile ID. Only the fields assigned below
                // are overwritten on the target before it is saved.
                PDPersonalDetails tPerDeet =  new PDPersonalDetails(_ProfileID);
                tPerDeet.GetData();

                PDPersonalDetails sPerDeet = new PDPersonalDetails(_SourceID);
                sPerDeet.GetData();

                tPerDeet.DisplayName = sPerDeet.DisplayName;
                tPerDeet.DOB = sPerDeet.DOB;
                tPerDeet.Email = sPerDeet.Email;
                tPerDeet.Fax = sPerDeet.Fax;
                tPerDeet.FirstName = sPerDeet.FirstName;
                tPerDeet.Gender = sPerDeet.Gender;
                tPerDeet.LastName = sPerDeet.LastName;
                tPerDeet.Mobile = sPerDeet.Mobile;
                tPerDeet.OtherNames = sPerDeet.OtherNames;
                tPerDeet.Phone = sPerDeet.Phone;
                tPerDeet.Title = sPerDeet.Title;

                // Each Roll method returns false on any exception and true otherwise. DoRoll
                // then does not report the roll complete.
                tPerDeet.Save();
                // Setting the locals to null only drops the references; both objects go out of
                // scope when the method returns anyway.
                tPerDeet = null;
                sPerDeet = null;
            }
            catch
            {
                // The bare catch discards the exception detail, so DoRoll only learns that this
                // section failed.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls Tax Details
        /// </summary>
        private bool RollTaxDetails()
        {
            try
            {
                // Copies identity, bank account, agent, health cover and Medicare fields onto the
                // target, including ABN and TFN.
                PDTaxDetails tTaxDeets = new PDTaxDetails(_ProfileID);
                tTaxDeets.GetData();

                PDTaxDetails sTaxDeets = new PDTaxDetails(_SourceID);
                sTaxDeets.GetData();

                tTaxDeets.DisplayName = sTaxDeets.DisplayName;
                tTaxDeets.ABN = sTaxDeets.ABN;
                tTaxDeets.AccountBSB = sTaxDeets.AccountBSB;
                tTaxDeets.AccountName = sTaxDeets.AccountName;
                tTaxDeets.AccountNumber = sTaxDeets.AccountNumber;
                tTaxDeets.AgentContact = sTaxDeets.AgentContact;
                tTaxDeets.AgentName = sTaxDeets.AgentName;
                tTaxDeets.AgentQuery = sTaxDeets.AgentQuery;
                tTaxDeets.EFTQuery = sTaxDeets.EFTQuery;
                tTaxDeets.HealthInsurance = sTaxDeets.HealthInsurance;
                tTaxDeets.MedicareExemption = sTaxDeets.MedicareExemption;
                tTaxDeets.Reference = sTaxDeets.Reference;
                tTaxDeets.TFN = sTaxDeets.TFN;
            
                // This second group adds account type, filing status, routing number and social
                // security number to the first group of fields.
                tTaxDeets.AccountType = sTaxDeets.AccountType;
                tTaxDeets.FilingStatus = sTaxDeets.FilingStatus;
                tTaxDeets.RoutingNumber = sTaxDeets.RoutingNumber;
                tTaxDeets.SocialSecurityNumber = sTaxDeets.SocialSecurityNumber;

                // As with every section, a single Save writes all copied fields. An exception from
                // GetData or Save makes this method return false.
                tTaxDeets.Save();

                tTaxDeets = null;
                sTaxDeets = null;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls PAYG - withheld amounts
        /// </summary>
        private bool RollPAYG()
        {
            try
            {

                // Copies the annual amount, the four quarterly amounts, their stored total and the
                // query value unchanged. The total is copied as it is, not recomputed from the
                // quarters.
                PDPAYG tPAYG = new PDPAYG(_ProfileID);
                tPAYG.GetData();

                PDPAYG sPAYG = new PDPAYG(_SourceID);
                sPAYG.GetData();
                 
                tPAYG.DisplayName = sPAYG.DisplayName;
                tPAYG.PAYGAnnual = sPAYG.PAYGAnnual;
                tPAYG.PAYGQuarter1 = sPAYG.PAYGQuarter1;
                tPAYG.PAYGQuarter2 = sPAYG.PAYGQuarter2;
                tPAYG.PAYGQuarter3 = sPAYG.PAYGQuarter3;
                tPAYG.PAYGQuarter4 = sPAYG.PAYGQuarter4;
                tPAYG.PAYGQuarterTotal = sPAYG.PAYGQuarterTotal;
                tPAYG.PAYGQuery = sPAYG.PAYGQuery;

                tPAYG.Save();

                tPAYG = null;
                sPAYG = null;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls Address Details
        /// </summary>
        private bool RollAddress()
        {
            try
            {

                // Only the street and postal addresses are copied. All other address data on the
                // target stays as it was loaded.
                PDAddress tAddress = new PDAddress(_ProfileID);
                tAddress.GetData();

                PDAddress sAddress = new PDAddress(_SourceID);
                sAddress.GetData();

                tAddress.StreetAddress = sAddress.StreetAddress;
                tAddress.PostalAddress = sAddress.PostalAddress;

                tAddress.Save();

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each record listed under Spouse in the source profile and sets SpouseIncome to
        /// "0" instead of carrying over the source figure.
        /// </summary>
        private bool RollSpouse()
        {
            try
            {
                // The list is read from the source profile only, so target records whose names are
                // not in it are left untouched.
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Spouse");

                if (DT.Rows.Count > 0)
                {
                    Dependant tSpouse, sSpouse;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // Target and source objects are both built from the same row's
                        // DisplayName, so records are paired across the two profiles only by that
                        // name. If two rows share a name, the later row's copy is the one saved
                        // last.
                        tSpouse = new Dependant(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tSpouse.GetData();

                        sSpouse = new Dependant(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sSpouse.GetData();


                        #region properties
                        tSpouse.DisplayName = sSpouse.DisplayName;
                        tSpouse.FullYear = sSpouse.FullYear;

                        tSpouse.Relationship = sSpouse.Relationship;
                        tSpouse.SpouseDateFrom = sSpouse.SpouseDateFrom;
                        tSpouse.SpouseDateTo = sSpouse.SpouseDateTo;
                        tSpouse.SpouseDOB = sSpouse.SpouseDOB;
                        tSpouse.SpouseFirstName = sSpouse.SpouseFirstName;
                        // Income is reset rather than copied, so the target starts the new period
                        // with no spouse income.
                        tSpouse.SpouseIncome = "0";
                        tSpouse.SpouseLastName = sSpouse.SpouseLastName;
                        tSpouse.SpouseOtherNames = sSpouse.SpouseOtherNames;
                        tSpouse.SpouseTitle = sSpouse.SpouseTitle;
                        tSpouse.DependantBlind = sSpouse.DependantBlind;
                        tSpouse.DependantLivingArrangements = sSpouse.DependantLivingArrangements;
                        tSpouse.DependantSSN = sSpouse.DependantSSN;
                        tSpouse.IsUnder17 = sSpouse.IsUnder17;

                        #endregion

                        // A spouse whose period ends on the source profile's EndDate is treated as
                        // still current and stretched over the whole target period. For example, a
                        // source record ending exactly on that date gets FullYear true and the
                        // target's StartDate and EndDate, while one ending earlier keeps the dates
                        // copied above.
                        if (sSpouse.SpouseDateTo == sourceProfile.EndDate)
                        {
                            tSpouse.FullYear = true;
                            tSpouse.SpouseDateFrom = thisProfile.StartDate;
                            tSpouse.SpouseDateTo = thisProfile.EndDate;
                        }

                        tSpouse.Save();
                    }

                    tSpouse = null;
                    sSpouse = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Carries over the employer, employer ABN and occupation for each payment summary but sets
        /// every amount to 0 and LumpSumAType to an empty string. The target therefore gets a
        /// summary for the same employer with no figures.
        /// </summary>
        private bool RollPaymentSummary()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Payment Summary Details");

                if (DT.Rows.Count > 0)
                {
                    PaymentSummary tPS, sPS;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // Records are paired by DisplayName, in the same way as in the other
                        // list-based rolls.
                        tPS = new PaymentSummary(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tPS.GetData();

                        sPS = new PaymentSummary(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sPS.GetData();


                        #region properties
                        tPS.DisplayName = sPS.DisplayName;
                        tPS.CDEP = 0;
                        tPS.Employer = sPS.Employer;
                        tPS.EmployerABN = sPS.EmployerABN;
                        tPS.FBT = 0;
                        tPS.GrossPayments = 0;
                        tPS.LumpSumA = 0;
                        tPS.LumpSumATax = 0;
                        tPS.LumpSumAType = "";
                        tPS.LumpSumB = 0;
                        tPS.LumpSumBTax = 0;
                        tPS.LumpSumD = 0;
                        tPS.LumpSumE = 0;
                        tPS.Occupation = sPS.Occupation;
                        tPS.OtherExempt = 0;
                        tPS.TaxWithheld = 0;
                        #endregion

                        tPS.Save();
                    }

                    tPS = null;
                    sPS = null;

                }

            }
            catch
            {
                // A failure partway through the loop leaves the summaries saved before it in
                // place, and DoRoll only sees false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// For each W-2 record, copies the control number, description and employer identity
        /// fields. No other fields are assigned here.
        /// </summary>
        private bool RollFormW2()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Form W2 Details");

                if (DT.Rows.Count > 0)
                {
                    FormW2USA tW2, sW2;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // The target record is chosen by the source row's DisplayName under the
                        // target profile ID.
                        tW2 = new FormW2USA(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tW2.GetData();

                        sW2 = new FormW2USA(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sW2.GetData();


                        #region properties
                        tW2.DisplayName = sW2.DisplayName;
                        tW2.ControlNumber = sW2.ControlNumber;
                        tW2.Description = sW2.Description;
                        tW2.EmployerAddress = sW2.EmployerAddress;
                        tW2.EmployerEIN = sW2.EmployerEIN;
                        tW2.EmployerName = sW2.EmployerName;

                        #endregion

                        tW2.Save();
                    }

                    tW2 = null;
                    sW2 = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each interest account's bank and institution details and its ShareOfIncome. Both
        /// the BSB and the RoutingNumber are copied.
        /// </summary>
        private bool RollInterest()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Interest Details");

                if (DT.Rows.Count > 0)
                {
                    Interest tIntst, sIntst;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // As elsewhere, the pairing between profiles rests only on DisplayName.
                        tIntst = new Interest(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tIntst.GetData();

                        sIntst = new Interest(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sIntst.GetData();


                        #region properties
                        tIntst.DisplayName = sIntst.DisplayName;
                        tIntst.Description = sIntst.Description;
                        tIntst.AccountName = sIntst.AccountName;
                        tIntst.AccountNumber = sIntst.AccountNumber;
                        tIntst.AccountType = sIntst.AccountType;
                        tIntst.BSB = sIntst.BSB;
                        tIntst.Institution = sIntst.Institution;
                        tIntst.ShareOfIncome = sIntst.ShareOfIncome;
                        tIntst.RoutingNumber = sIntst.RoutingNumber;
                        #endregion

                        tIntst.Save();
                    }

                    tIntst = null;
                    sIntst = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each share holding's code, name, owner, ownership and SRN. No other fields are
        /// assigned here.
        /// </summary>
        private bool RollShare()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Share Details");

                if (DT.Rows.Count > 0)
                {
                    Share tShr, sShr;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tShr = new Share(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tShr.GetData();

                        sShr = new Share(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sShr.GetData();


                        #region properties
                        tShr.DisplayName = sShr.DisplayName;
                        tShr.Code = sShr.Code;
                        tShr.Name = sShr.Name;
                        tShr.Owner = sShr.Owner;
                        tShr.Ownership = sShr.Ownership;
                        tShr.SRN = sShr.SRN;
                        #endregion

                        tShr.Save();
                    }

                    tShr = null;
                    sShr = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each property's location, ownership, rental, agent, purchase, sale and title
        /// fields, saves it, and then copies the insurance and liability records attached to it.
        /// </summary>
        private bool RollProperty()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Property Details");

                if (DT.Rows.Count > 0)
                {
                    Property tProperty, sProperty;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // The target property is paired with the source by DisplayName. Its ItemID
                        // is later used as the owner of the copied insurance and liability
                        // records.
                        tProperty = new Property(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tProperty.GetData();

                        sProperty = new Property(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sProperty.GetData();


                        #region properties
                        tProperty.DisplayName = sProperty.DisplayName;
                        tProperty.Address = sProperty.Address;
                        tProperty.Country = sProperty.Country;
                        tProperty.FirstRented = sProperty.FirstRented;
                        tProperty.Owner = sProperty.Owner;
                        tProperty.Ownership = sProperty.Ownership;
                        tProperty.Postcode = sProperty.Postcode;
                        tProperty.Purchased = sProperty.Purchased;
                        tProperty.State = sProperty.State;
                        tProperty.Suburb = sProperty.Suburb;
                        tProperty.WeeksRented = sProperty.WeeksRented;
                        tProperty.ChangeAmount = sProperty.ChangeAmount;
                        tProperty.PropertyAgentContact = sProperty.PropertyAgentContact;
                        tProperty.PropertyAgentEmail = sProperty.PropertyAgentEmail;
                        tProperty.PropertyAgentFax = sProperty.PropertyAgentFax;
                        tProperty.PropertyAgentName = sProperty.PropertyAgentName;
                        tProperty.PropertyAgentPhone = sProperty.PropertyAgentPhone;
                        tProperty.PropertyPurpose = sProperty.PropertyPurpose;
                        tProperty.PropertyType = sProperty.PropertyType;
                        tProperty.PurchasePrice = sProperty.PurchasePrice;
                        tProperty.SaleDate = sProperty.SaleDate;
                        tProperty.SalePrice = sProperty.SalePrice;
                        tProperty.StillOwned = sProperty.StillOwned;
                        tProperty.TitleDetail = sProperty.TitleDetail;
                        tProperty.TitleNotes = sProperty.TitleNotes;
                        tProperty.TitleType = sProperty.TitleType;
                        #endregion

                        tProperty.Save();

                        // These calls run after tProperty.Save() and pass the source and target
                        // property ItemIDs as owners. An empty ID on either side makes each helper
                        // return without copying anything, and an exception from either helper
                        // reaches the catch below and fails the section.
                        RollInsurance(_SourceID, _ProfileID, sProperty.ItemID, tProperty.ItemID);
                        RollLiability(_SourceID, _ProfileID, sProperty.ItemID, tProperty.ItemID);
                    }

                    tProperty = null;
                    sProperty = null;

                }

            }
            catch
            {
                // Properties saved earlier in the loop, and their insurance and liabilities, are
                // not undone when a later one fails.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each managed fund's code, name, number, owner, ownership and trust type, pairing
        /// records by DisplayName.
        /// </summary>
        private bool RollFund()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Fund Details");

                if (DT.Rows.Count > 0)
                {
                    ManagedFund tFund, sFund;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tFund = new ManagedFund(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tFund.GetData();

                        sFund = new ManagedFund(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sFund.GetData();


                        #region properties
                        tFund.DisplayName = sFund.DisplayName;
                        tFund.Code = sFund.Code;
                        tFund.Name = sFund.Name;
                        tFund.Number = sFund.Number;
                        tFund.Owner = sFund.Owner;
                        tFund.Ownership = sFund.Ownership;
                        tFund.TrustType = sFund.TrustType;
                        #endregion

                        tFund.Save();
                    }

                    tFund = null;
                    sFund = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each partnership's identity, tax numbers, ownership and partner classification
        /// flags, pairing records by DisplayName.
        /// </summary>
        private bool RollPartnership()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Partnership Details");

                if (DT.Rows.Count > 0)
                {
                    Partnership tPartner, sPartner;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // Both the TFN and the EIN are copied, as well as the IRSCentre and the
                        // domicile and identifier fields.
                        tPartner = new Partnership(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tPartner.GetData();

                        sPartner = new Partnership(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sPartner.GetData();


                        #region properties
                        tPartner.DisplayName = sPartner.DisplayName;
                        tPartner.Description = sPartner.Description;
                        tPartner.Name = sPartner.Name;
                        tPartner.TFN = sPartner.TFN;
                        tPartner.Owner = sPartner.Owner;
                        tPartner.Ownership = sPartner.Ownership;
                        tPartner.EIN = sPartner.EIN;
                        tPartner.IRSCentre = sPartner.IRSCentre;
                        tPartner.IsForeignPartnership = sPartner.IsForeignPartnership;
                        tPartner.IsPTP = sPartner.IsPTP;
                        tPartner.IsSCorp = sPartner.IsSCorp;
                        tPartner.PartnerDomicile = sPartner.PartnerDomicile;
                        tPartner.PartnerIdentifier = sPartner.PartnerIdentifier;
                        tPartner.PartnerType = sPartner.PartnerType;
                        #endregion

                        tPartner.Save();
                    }

                    tPartner = null;
                    sPartner = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each other asset's name, description, owner and ownership. Nothing else on the
        /// target is assigned.
        /// </summary>
        private bool RollOtherAssets()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "OtherAssets Details");

                if (DT.Rows.Count > 0)
                {
                    OtherAsset tOA, sOA;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tOA = new OtherAsset(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tOA.GetData();

                        sOA = new OtherAsset(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sOA.GetData();


                        #region properties
                        tOA.DisplayName = sOA.DisplayName;
                        tOA.Description = sOA.Description;
                        tOA.Name = sOA.Name;
                        tOA.Owner = sOA.Owner;
                        tOA.Ownership = sOA.Ownership;
                        #endregion

                        tOA.Save();
                    }

                    tOA = null;
                    sOA = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each vehicle's details, resets the distance figures and rebuilds its period from
        /// the target profile's dates.
        /// </summary>
        private bool RollVehicle()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Vehicle Details");

                if (DT.Rows.Count > 0)
                {
                    Vehicle tV, sV;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tV = new Vehicle(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tV.GetData();

                        sV = new Vehicle(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sV.GetData();


                        #region properties
                        tV.DisplayName = sV.DisplayName;
                        // BusinessDistance and Distance are set to zero on the target, while the
                        // odometer readings and purchase details are copied as they were.
                        tV.BusinessDistance = 0;
                        tV.Capacity = sV.Capacity;
                        tV.ClosingOdo = sV.ClosingOdo;
                        tV.OpeningOdo = sV.OpeningOdo;
                        tV.Name = sV.Name;
                        tV.Ownership = sV.Ownership;
                        tV.DateDisposal = sV.DateDisposal;
                        tV.DatePurchased = sV.DatePurchased;
                        tV.Distance = 0;
                        tV.Model = sV.Model;
                        tV.Notes = sV.Notes;
                        tV.PurchaseAmount = sV.PurchaseAmount;
                        tV.Registration = sV.Registration;
                        // The StartDate copied here is replaced in every branch below, so the
                        // target's start date always comes from thisProfile.
                        tV.StartDate = sV.StartDate;
                        #endregion

                        // There are three cases. A full-year source vehicle, or one whose EndDate
                        // equals the source profile's EndDate, spans the whole target period. Any
                        // other vehicle gets FullYear false, with both StartDate and EndDate set
                        // to the target StartDate. For example, a vehicle disposed of partway
                        // through the source period ends up with a zero-length period at the start
                        // of the target.
                        if (sV.FullYear)
                        {
                            tV.FullYear = true;
                            tV.StartDate = thisProfile.StartDate;
                            tV.EndDate = thisProfile.EndDate;
                        }
                        else if (sV.EndDate == sourceProfile.EndDate)
                        {
                            tV.FullYear = true;
                            tV.StartDate = thisProfile.StartDate;
                            tV.EndDate = thisProfile.EndDate;
                        }
                        else
                        {
                            tV.FullYear = false;
                            tV.StartDate = thisProfile.StartDate;
                            tV.EndDate = thisProfile.StartDate;
                        }
                        tV.Save();
                    }

                    tV = null;
                    sV = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each business's name, ownership, ABN, description, GST, period setting and type,
        /// pairing records by DisplayName.
        /// </summary>
        private bool RollBusiness()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "Business Details");

                if (DT.Rows.Count > 0)
                {
                    Business tBus, sBus;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tBus = new Business(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tBus.GetData();

                        sBus = new Business(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sBus.GetData();


                        #region properties
                        tBus.DisplayName = sBus.DisplayName;
                        tBus.Name = sBus.Name;
                        tBus.Ownership = sBus.Ownership;
                        tBus.ABN = sBus.ABN;
                        tBus.Description = sBus.Description;
                        // The business period is taken from the current profile's start and end
                        // dates, not from the source business record.
                        tBus.From = thisProfile.StartDate;
                        tBus.GST = sBus.GST;
                        // Period is copied from the source, unlike the From and To dates.
                        tBus.Period = sBus.Period;
                        tBus.To = thisProfile.EndDate;
                        tBus.Type = sBus.Type;
                        #endregion

                        tBus.Save();
                    }

                    tBus = null;
                    sBus = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each EmploymentIncomeOS record's description, currency, employer name, type and
        /// addresses, the user's own overseas addresses and occupation, pairing records by
        /// DisplayName.
        /// </summary>
        private bool RollForeignIncome()
        {
            try
            {
                System.Data.DataTable DT = ProfileDataItemListHelper.GetProfileDataList(_SourceID, "EmploymentIncomeOS");

                if (DT.Rows.Count > 0)
                {
                    EmploymentIncomeOS tOS, sOS;

                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        tOS = new EmploymentIncomeOS(_ProfileID, DT.Rows[i]["DisplayName"].ToString());
                        tOS.GetData();

                        sOS = new EmploymentIncomeOS(_SourceID, DT.Rows[i]["DisplayName"].ToString());
                        sOS.GetData();


                        #region properties
                        tOS.DisplayName = sOS.DisplayName;
                        tOS.Description = sOS.Description;
                        tOS.Currency = sOS.Currency;
                        tOS.EmployerAddressDom = sOS.EmployerAddressDom;
                        tOS.EmployerAddressOS = sOS.EmployerAddressOS;
                        tOS.EmployerName = sOS.EmployerName;
                        tOS.EmployerType = sOS.EmployerType;
                        tOS.EmployerTypeOther = sOS.EmployerTypeOther;
                        tOS.MyAddressOS = sOS.MyAddressOS;
                        tOS.MyPostalAddressOS = sOS.MyPostalAddressOS;
                        tOS.Occupation = sOS.Occupation;
                        #endregion

                        tOS.Save();
                    }

                    tOS = null;
                    sOS = null;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls Insurance data for a property to new profile
        /// </summary>
        private void RollInsurance(string _SourceProfileID, string _TargetProfileID, string _SourceOwnerID, string _TargetOwnerID)
        {
            // If any of the four IDs is empty, the method returns without copying. The single |
            // evaluates all four comparisons.
            if (_SourceProfileID == "" | _TargetProfileID == "" | _SourceOwnerID == "" | _TargetOwnerID == "")
                return;

            // get our params
            Profile sourceP = new Profile(_SourceProfileID);
            System.Data.DataTable DT;
            // targetP supplies the profile name that goes into each copied record's ItemType.
            // sourceP is loaded but not read below.
            Profile targetP = new Profile(_TargetProfileID);
            try
            {
                // Only insurance records owned by the given source item are listed.
                DT = ProfileDataItemListHelper.GetProfileDataList(_SourceProfileID, _SourceOwnerID, "Insurance");
            }
            catch (Exception ex)
            {
                // A lookup failure is rethrown as a critical TXDataException carrying the original
                // exception's source and message. In a property roll this reaches RollProperty's
                // catch and fails the section.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source,
                    "Property SetInsurance error", ex.Message);
            }

            if (DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    // The source record is identified by the ID and ParentItemID from its own row.
                    PropertyInsurance sInsurance = new PropertyInsurance(_SourceProfileID,
                                                DT.Rows[i]["DisplayName"].ToString(),
                                                DT.Rows[i]["ID"].ToString(),
                                                DT.Rows[i]["ParentItemID"].ToString());

                    sInsurance.GetData();

                    // The target record is built with an empty ID and the target owner, so it is
                    // identified only by DisplayName under the new owner.
                    PropertyInsurance tInsurance = new PropertyInsurance(_TargetProfileID,
                                                DT.Rows[i]["DisplayName"].ToString(),
                                                "",
                                                _TargetOwnerID);

                    tInsurance.GetData();

                    tInsurance.DisplayName = sInsurance.DisplayName;
                    // ParentItemID is assigned again after GetData so that the saved record is
                    // attached to the target item, whatever GetData loaded.
                    tInsurance.ParentItemID = _TargetOwnerID;
                    // The label is built from the target profile's name. For example, a target
                    // profile named X gives the ItemType "Insurance for X".
                    tInsurance.ItemType = "Insurance for " + targetP.ProfileName;
                    tInsurance.BrokerCompany = sInsurance.BrokerCompany;
                    tInsurance.BrokerContact = sInsurance.BrokerContact;
                    tInsurance.BrokerEmail = sInsurance.BrokerEmail;
                    tInsurance.BrokerFax = sInsurance.BrokerFax;
                    tInsurance.BrokerPhone = sInsurance.BrokerPhone;
                    tInsurance.Description = sInsurance.Description;
                    tInsurance.ExcessAmount = sInsurance.ExcessAmount;
                    tInsurance.Insurer = sInsurance.Insurer;
                    tInsurance.PaymentFrequency = sInsurance.PaymentFrequency;
                    tInsurance.PolicyNote = sInsurance.PolicyNote;
                    tInsurance.PolicyNumber = sInsurance.PolicyNumber;
                    tInsurance.PolicyRenewalDate = sInsurance.PolicyRenewalDate;
                    tInsurance.PolicyStartDate = sInsurance.PolicyStartDate;
                    tInsurance.PolicyType = sInsurance.PolicyType;
                    tInsurance.PremiumAmount = sInsurance.PremiumAmount;
                    tInsurance.WorkpaperType = sInsurance.WorkpaperType;
                    // Created and Updated are copied from the source record rather than kept as
                    // loaded for the target.
                    tInsurance.Created = sInsurance.Created;
                    tInsurance.Updated = sInsurance.Updated;

                    // Exceptions from GetData or Save are not caught here. They pass to the
                    // caller, which for a property roll turns them into a failed section.
                    tInsurance.Save();
                }
            }
        }
        /// <summary>
        /// Adds a liability to a recently rolled profile item
        /// </summary>
        /// <param name="_SourceProfileID">The source profile</param>
        /// <param name="_TargetProfileID">The target profile</param>
        /// <param name="_SourceOwnerID">The ID of the item in the source profile</param>
        /// <param name="_TargetOwnerID">The corresponding ID in the target profile</param>
        private void RollLiability(string _SourceProfileID, string _TargetProfileID, string _SourceOwnerID, string _TargetOwnerID)
        {
            // If any of the four IDs is empty, the method returns silently, as in RollInsurance.
            if (_SourceProfileID == "" | _TargetProfileID == "" | _SourceOwnerID == "" | _TargetOwnerID == "")
                return;

            // get our params
            Profile sourceP = new Profile(_SourceProfileID);
            System.Data.DataTable DT;
            Profile targetP = new Profile(_TargetProfileID);
            try
            {
                // Lists only the liabilities whose owner is the given source item.
                DT = ProfileDataItemListHelper.GetProfileDataList(_SourceProfileID, _SourceOwnerID, "Liability");
            }
            catch (Exception ex)
            {
                // Wrapped in the same way as in RollInsurance, with a liability-specific message
                // and critical severity.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source,
                    "Property SetLiability error", ex.Message);
            }

            if (DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    // The source liability is addressed by the ID and parent ID from its row, and
                    // the target by DisplayName and the target owner with an empty ID.
                    Liability sLiability = new Liability(_SourceProfileID,
                                                DT.Rows[i]["DisplayName"].ToString(),
                                                DT.Rows[i]["ID"].ToString(),
                                                DT.Rows[i]["ParentItemID"].ToString());

                    sLiability.GetData();

                    Liability tLiability = new Liability(_TargetProfileID,
                                                DT.Rows[i]["DisplayName"].ToString(),
                                                "",
                                                _TargetOwnerID);

                    tLiability.GetData();

                    tLiability.DisplayName = sLiability.DisplayName;
                    // Re-links the copied liability to the target item after GetData, then labels
                    // it with the target profile's name in the same pattern as insurance.
                    tLiability.ParentItemID = _TargetOwnerID;
                    tLiability.ItemType = "Liability for " + targetP.ProfileName;

                    tLiability.AccountNumber = sLiability.AccountNumber;
                    tLiability.Description = sLiability.Description;
                    tLiability.EndDate = sLiability.EndDate;
                    tLiability.InterestRate = sLiability.InterestRate;
                    tLiability.Lender = sLiability.Lender;
                    tLiability.LenderContactEmail = sLiability.LenderContactEmail;
                    tLiability.LenderContactFax = sLiability.LenderContactFax;
                    tLiability.LenderContactName = sLiability.LenderContactName;
                    tLiability.LenderContactPhone = sLiability.LenderContactPhone;
                    // The amount, rate, payment and term figures are copied unchanged. Unlike
                    // payment summaries, nothing here is reset for the new profile.
                    tLiability.LiabilityAmount = sLiability.LiabilityAmount;
                    tLiability.LiabilityType = sLiability.LiabilityType;
                    tLiability.Note = sLiability.Note;
                    tLiability.PaymentAmount = sLiability.PaymentAmount;
                    tLiability.PaymentFrequency = sLiability.PaymentFrequency;
                    tLiability.Portion = sLiability.Portion;
                    tLiability.Source = sLiability.Source;
                    tLiability.StartDate = sLiability.StartDate;
                    tLiability.Term = sLiability.Term;

                    // Each liability is saved as soon as it is copied. An exception here stops the
                    // remaining liabilities for this owner and escapes to the caller.
                    tLiability.Save();
                }
            }
        }

        #endregion

    }
}
