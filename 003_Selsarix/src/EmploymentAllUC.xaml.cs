/*
 * Hosts the employment tabs for one profile, each tab holding its own child control. WPActivate
 * runs once per instance: it reads the profile ID from the parent's Tag, loads the profile and
 * licence, tags each tab with that ID and shows or collapses each tab from the profile's
 * personalisation flags. Focusing a tab enables its child control and asks it to activate, so a
 * section's data is only requested once its tab is reached. SaveData asks every child to save,
 * visible or not, and collects failures so that one failing section does not stop the rest.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for EmploymentAllUC.xaml
    /// </summary>
    public partial class EmploymentAllUC : UserControl
    {
        /// <summary>
        /// Read-only view of the ID this control currently works with; it is empty until a
        /// constructor sets it or WPActivate reads it from the parent.
        /// </summary>
        public string ProfileID
        {
            get
            {
                return _ProfileID;
            }
        }
        private string _ProfileID = "";
        private Profile _Profile;
        private ProfilePersonalisation pers;
        private TaxstarLicense lic;
        private bool hasInitialised = false; // hasInitialised controls whether repeated clicks on the tab will re-initialise the data.


        //****************************************************
        //****************** Constructors ********************
        //****************************************************

        public EmploymentAllUC()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Stores the given ID, but a later WPActivate replaces it with the value taken from the
        /// parent's Tag.
        /// </summary>
        public EmploymentAllUC(string strProfileID)
        {
            InitializeComponent();
            _ProfileID = strProfileID;
        }

        //****************************************************
        //****************** Public Functions ****************
        //****************************************************

        /// <summary>
        /// WPActivate can be triggered from the calling Edit/View screens, to force the data to initialise,
        /// when they have newly loaded the control, to catch the state when the parent record has changed
        /// and it has not been initially loaded from readSubTables
        /// </summary>
        public void WPActivate()
        {
            // The guard makes every call after the first do nothing, even when the first attempt
            // ended in an error.
            if (!hasInitialised)
            {
                try
                {
                    // The ID comes from the Tag of the element hosting this control, so the parent
                    // must have its Tag set before WPActivate is called; if Parent or its Tag is
                    // absent, the exception goes to the outer handler below.
                    _ProfileID = Parent.GetValue(FrameworkElement.TagProperty).ToString();
                    _Profile = new Profile(_ProfileID);
                    lic = new TaxstarLicense();
                    lic.ReadLicense();

                    // Tagging the tab control and each tab with the ID passes it down to the child
                    // sections, which are placed inside these tabs.
                    tabControlEmployment.SetValue(FrameworkElement.TagProperty, _ProfileID);

                    // Attempt to retrieve personalisation data
                    try
                    {
                        pers = new ProfilePersonalisation(_ProfileID);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred while retrieving the profile personalisation data. Taxstar is unable to open the Profile. Message: " + ex.Message, "Error opening Profile", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Each tab is Visible when its personalisation flag is true and Collapsed
                    // otherwise, so a profile without, for example, union data never shows the
                    // Union tab.
                    tabPaymentSummaries.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasPaymentSummary) { tabPaymentSummaries.Visibility = Visibility.Visible; } else { tabPaymentSummaries.Visibility = Visibility.Collapsed; }
                    tabAllowances.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasAllowances) { tabAllowances.Visibility = Visibility.Visible; } else { tabAllowances.Visibility = Visibility.Collapsed; }
                    tabUnion.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasUnion) { tabUnion.Visibility = Visibility.Visible; } else { tabUnion.Visibility = Visibility.Collapsed; }
                    tabETP.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasETP) { tabETP.Visibility = Visibility.Visible; } else { tabETP.Visibility = Visibility.Collapsed; }
                    tabAUGovPensions.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasAUGovPension) { tabAUGovPensions.Visibility = Visibility.Visible; } else { tabAUGovPensions.Visibility = Visibility.Collapsed; }
                    tabAUOtherPensions.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasAUOtherPension) { tabAUOtherPensions.Visibility = Visibility.Visible; } else { tabAUOtherPensions.Visibility = Visibility.Collapsed; }
                    tabPersonalServices.SetValue(FrameworkElement.TagProperty, _ProfileID);
                    if (pers.hasPersServ) { tabPersonalServices.Visibility = Visibility.Visible; } else { tabPersonalServices.Visibility = Visibility.Collapsed; }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Set after the try block, so the flag becomes true whether loading succeeded or
                // failed.
                hasInitialised = true;
            }
        }


        //****************************************************
        //****************** Tab Functions *****************
        //****************************************************

        private void TabPaymentSummary_GotFocus(object sender, RoutedEventArgs e)
        {
            // Runs on every focus of the tab, not only the first; enabling comes before WPActivate
            // so the child is usable when it loads.
            if (!profPaymentSummary.IsEnabled)
            {
                profPaymentSummary.IsEnabled = true;
            }
            profPaymentSummary.WPActivate();
        }

        private void TabAllowances_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profAllowances.IsEnabled)
            {
                profAllowances.IsEnabled = true;
            }
            profAllowances.WPActivate();
        }

        private void TabUnion_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profUnion.IsEnabled)
            {
                profUnion.IsEnabled = true;
            }
            profUnion.WPActivate();
        }

        private void TabETP_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profETP.IsEnabled)
            {
                profETP.IsEnabled = true;
            }
            profETP.WPActivate();
        }

        private void TabAUGovPensions_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profAUGovPensions.IsEnabled)
            {
                profAUGovPensions.IsEnabled = true;
            }
            profAUGovPensions.WPActivate();
        }

        private void TabAUOtherPensions_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profAUOtherPensions.IsEnabled)
            {
                profAUOtherPensions.IsEnabled = true;
            }
            profAUOtherPensions.WPActivate();
        }

        private void TabPersonalServices_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!profPersonalServices.IsEnabled)
            {
                profPersonalServices.IsEnabled = true;
            }
            profPersonalServices.WPActivate();
        }

        /// <summary>
        /// Saves every section, including ones whose tab was never opened or is hidden. If one save
        /// throws, the remaining sections are still saved, and the first error is then rethrown
        /// to the caller.
        /// </summary>
        public void SaveData()
        {
            // Holds the first exception thrown by any section; later ones are dropped.
            Exception firstError = null;
            // Sections save one after another in this fixed order. For example, if ETP throws A
            // and Union throws B, all seven saves are still attempted and only A reaches the
            // caller.
            SaveSection(() => profAllowances.SaveData(), ref firstError);
            SaveSection(() => profAUGovPensions.SaveData(), ref firstError);
            SaveSection(() => profAUOtherPensions.SaveData(), ref firstError);
            SaveSection(() => profETP.SaveData(), ref firstError);
            SaveSection(() => profPaymentSummary.SaveData(), ref firstError);
            SaveSection(() => profPersonalServices.SaveData(), ref firstError);
            SaveSection(() => profUnion.SaveData(), ref firstError);
            if (firstError != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the stack trace from where the
                // section originally failed, rather than starting it here.
                ExceptionDispatchInfo.Capture(firstError).Throw();
            }
        }

        /// <summary>
        /// Runs one save and catches anything it throws, so the caller can go on to the next
        /// section; the ref parameter carries the recorded error between calls.
        /// </summary>
        private static void SaveSection(Action save, ref Exception firstError)
        {
            try
            {
                save();
            }
            catch (Exception ex)
            {
                // Only the first failure is kept, so the error the caller sees comes from the
                // earliest section in SaveData's order that threw.
                if (firstError == null)
                {
                    firstError = ex;
                }
            }
        }


    }
}
