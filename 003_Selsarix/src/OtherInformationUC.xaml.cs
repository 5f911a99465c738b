/*
 * Hosts a tab control of profile sections and decides which section tabs to show for one profile.
 * WPActivate does its setup once: it reads the profile ID from the parent element's Tag, loads the
 * profile, license and personalisation, stamps each tab with the ID, and shows or collapses tabs
 * by personalisation flags and tax jurisdiction. The GotFocus handlers enable and activate a
 * section's child control when its tab gets focus. SaveData saves every child section and gathers
 * any failures into one exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    public partial class OtherInformationUC : UserControl
    {
        /// <summary>
        /// Read-only to callers; it stays empty until the second constructor or WPActivate sets it.
        /// </summary>
        public string ProfileID
        { get { return _ProfileID; } }
        private string _ProfileID = "";

        private Profile _Profile;
        private ProfilePersonalisation pers;
        private TaxstarLicense lic;

        /// <summary>
        /// Guards WPActivate so that the profile is loaded and the tabs are laid out only on the
        /// first call.
        /// </summary>
        private bool hasInitialised = false;

        public OtherInformationUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ID passed here is replaced in WPActivate by the parent's Tag, so the parent must
        /// carry the same ID.
        /// </summary>
        public OtherInformationUC(string strProfileID)
        {
            InitializeComponent();
            this._ProfileID = strProfileID;
        }


        /// <summary>
        /// Call this once the control sits inside its parent element; before that, Parent is null
        /// and the cast below fails.
        /// </summary>
        public void WPActivate()
        {
            if (hasInitialised == false)
            {
                try
                {
                    // Requires a FrameworkElement parent with a non-null Tag. A failure throws,
                    // which the outer handler reports as a read error.
                    this._ProfileID = ((FrameworkElement)(this.Parent)).Tag.ToString();
                    _Profile = new Profile(_ProfileID);

                    lic = new TaxstarLicense();
                    lic.ReadLicense();

                    tabControlOther.Tag = _ProfileID;
                    // A TXDataException here gets its own message about personalisation data; any
                    // other exception goes to the outer handler.
                    try
                    {
                        pers = new ProfilePersonalisation(_ProfileID);
                    }
                    catch (TXDataException e)
                    {
                        MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + e.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    tabOtherIncome.Tag = _ProfileID;
                    // Check profile personalisations: only show "other income" tab if the Profile holds other income data
                    if (pers.hasOtherIncome == true)
                    {
                        tabOtherIncome.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabOtherIncome.Visibility = Visibility.Collapsed;
                    }

                    // Both operands of & are evaluated. The jurisdiction test is exact,
                    // case-sensitive string equality, so a value of "australia" keeps the tab
                    // collapsed.
                    tabStudentLoan.Tag = _ProfileID;
                    // Check profile personalisations: only show "Student Loan" tab if the Profile holds student loan data and is Australian
                    if (pers.hasStudentLoan & _Profile.TaxJurisdiction == "Australia")
                    {
                        tabStudentLoan.Visibility = Visibility.Visible;                        
                    }
                    else
                    {
                        tabStudentLoan.Visibility = Visibility.Collapsed;
                    }

                    tabMedical.Tag = _ProfileID;
                    // Check profile personalisations: only show "medical" tab if the Profile holds medical data
                    if (pers.hasMedical == true)
                    {
                        tabMedical.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabMedical.Visibility = Visibility.Collapsed;
                    }

                    tabChildCare.Tag = _ProfileID;
                    // Check profile personalisations: only show "child care" tab if the Profile holds child care data
                    if (pers.hasChildCare == true)
                    {
                        tabChildCare.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabChildCare.Visibility = Visibility.Collapsed;
                    }

                    // This tab shares the child care flag but also needs "USA". For example, an
                    // Australian profile with child care data shows the Child Care tab but not
                    // this one.
                    tabChildCareProviders.Tag = _ProfileID;
                    // Check profile personalisations: only show "child care Providers" tab if the Profile holds child care data and is American
                    if (pers.hasChildCare & _Profile.TaxJurisdiction == "USA")
                    {
                        tabChildCareProviders.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabChildCareProviders.Visibility = Visibility.Collapsed;
                    }

                    // Only the jurisdiction decides this tab; no personalisation flag is
                    // consulted.
                    tabOtherCredits.Tag = _ProfileID;
                    // Only show "Other Credits" tab if the Profile is American
                    if (_Profile.TaxJurisdiction == "USA")
                    {
                        tabOtherCredits.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabOtherCredits.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Set whether or not the block above succeeded, so later calls do nothing even
                // after a failed first attempt.
                hasInitialised = true;
            }
        }

        #region Other panel GotFocus event handling

        /// <summary>
        /// GotFocus is a routed event and also arrives from elements inside the tab, so WPActivate
        /// on the child can run many times; enabling happens only on the first focus.
        /// </summary>
        private void TabOtherIncome_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profOtherIncome.IsEnabled == false)
            {
                profOtherIncome.IsEnabled = true;
            }
            profOtherIncome.WPActivate();
        }

        private void TabMedical_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profMedicalExpenses.IsEnabled == false)
            {
                profMedicalExpenses.IsEnabled = true;
            }
            profMedicalExpenses.WPActivate();
        }

        private void TabChildCare_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profChildCare.IsEnabled == false)
            {
                profChildCare.IsEnabled = true;
            }
            profChildCare.WPActivate();
        }

        private void TabStudentLoan_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profStudentLoan.IsEnabled == false)
            {
                profStudentLoan.IsEnabled = true;
            }
            profStudentLoan.WPActivate();
        }
        #endregion

        /// <summary>
        /// Saves the data by calling the user controls' save data functions
        /// </summary>
        public void SaveData()
        {
            // Sections are saved in this fixed order. A section that throws does not stop the
            // later ones; the messages of all that threw are passed on to the caller together.
            string errors = "";
            // Covers all six sections, whether or not their tabs are visible or were ever
            // activated.
            foreach (Action save in new Action[] { profChildCare.SaveData, profChildCareProviders.SaveData,
                profMedicalExpenses.SaveData, profOtherIncome.SaveData, profStudentLoan.SaveData, profOtherCredits.SaveData })
            {
                try
                {
                    save();
                }
                catch (Exception ex)
                {
                    // Each failure adds one line to the combined message.
                    errors += ex.Message + Environment.NewLine;
                }
            }
            // For example, two failing sections produce "A" + NewLine + "B" + NewLine, and TrimEnd
            // removes the final NewLine before the exception is thrown.
            if (errors != "")
                throw new Exception(errors.TrimEnd());
        }

        /// <summary>
        /// Same enable-then-activate pattern as the other tab handlers, for the child care
        /// providers section.
        /// </summary>
        private void tabChildCareProviders_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profChildCareProviders.IsEnabled == false)
            {
                profChildCareProviders.IsEnabled = true;
            }
            profChildCareProviders.WPActivate();
        }

        /// <summary>
        /// Same pattern for the other credits section, whose tab only US profiles show.
        /// </summary>
        private void tabOtherCredits_GotFocus(object sender, RoutedEventArgs e)
        {
            if (profOtherCredits.IsEnabled == false)
            {
                profOtherCredits.IsEnabled = true;
            }
            profOtherCredits.WPActivate();
        }
    }
}
