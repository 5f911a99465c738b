/*
 * A WPF control that lets the user view, edit, create and delete a profile's budget rows in a
 * grid. WPActivate runs once: it reads the profile ID from the parent's Tag, loads the profile and
 * the licence, then fills the grid through GetData. Grid edits raise BudgetRowChanged, which marks
 * the form dirty and enables Save and Cancel. Save and Create Budget both write through SaveData,
 * which saves and then reloads the rows; Cancel reloads and drops the edits. Every write path
 * first checks that the licence's Expires date is not before today.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for BudgetUC.xaml
    /// The budget of the profile: the BudgetTrans rows whose ProfileDataID is the profile's own ID.
    /// Create Budget schedules new rows through BudgetSetter; rows ticked Del are removed on save.
    /// </summary>
    public partial class BudgetUC : UserControl
    {
        /// <summary>
        /// Stays "" until WPActivate reads the parent's Tag; WPActivate refuses to load anything
        /// while it is still empty.
        /// </summary>
        private string _ProfileID = "";
        public string ProfileID
        {
            get { return _ProfileID; }
        }
        /// <summary>
        /// Passed to BudgetSetter as the workpaper type and used in the load-failure message.
        /// </summary>
        private string _WorkpaperType = "Budget";
        /// <summary>
        /// Makes WPActivate a one-time load, so later activations keep the grid and any unsaved
        /// edits.
        /// </summary>
        private bool hasInitialised = false;
        /// <summary>
        /// False while the rows are loaded, so the row changes this causes do not mark the form dirty.
        /// </summary>
        private bool _isSet = true;
        private Profile _Profile;
        /// <summary>
        /// Set by BudgetRowChanged and cleared by a save or a cancel; SaveData writes nothing while
        /// it is false.
        /// </summary>
        private bool _IsDirty = false;

        /// <summary>
        /// Created in WPActivate only when a profile ID was read; its Expires date gates creating,
        /// saving and marking the form dirty.
        /// </summary>
        private TaxstarLicense lic = null;

        /// <summary>
        /// Replaced on every GetData and bound to the grid through its DefaultView.
        /// </summary>
        private DataTable dtBudget;

        public BudgetUC()
        {
            InitializeComponent();
        }

        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                // A missing parent or Tag throws here; _ProfileID then stays "" and the else
                // branch below shows a second message.
                try
                { _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString(); }
                catch (Exception ex)
                {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
                _isSet = true;

                if (_ProfileID != "")
                {
                    try
                    {
                        _Profile = new Profile(_ProfileID);
                        // Gives the date picker the profile's start date as the default start for
                        // Create Budget.
                        dpStartDate.SelectedDate = _Profile.StartDate;

                        lic = new TaxstarLicense();
                        lic.ReadLicense();

                        GetData();
                    }
                    catch (Exception ex)
                    {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }

                    // The buttons start disabled whether or not the load succeeded.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else
                {   MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);  }

                // Set even after a failed load, so no later activation retries it.
                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the budget rows with their text decoded, as unchanged rows, since the save helper
        /// encodes the text again.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            try
            {
                dtBudget = BudgetDataHelper.GetBudgetTransactionList(_ProfileID);
                foreach (DataRow dr in dtBudget.Rows)
                {
                    dr["Text1"] = DataHelper.DecodeString(dr["Text1"].ToString());
                    dr["Text2"] = DataHelper.DecodeString(dr["Text2"].ToString());
                    dr["Text3"] = DataHelper.DecodeString(dr["Text3"].ToString());
                    dr["Text4"] = DataHelper.DecodeString(dr["Text4"].ToString());
                    dr["Text5"] = DataHelper.DecodeString(dr["Text5"].ToString());
                }
                dtBudget.AcceptChanges();
                dtBudget.DefaultView.Sort = "Date";

                // The handler is attached after decoding, so the decode writes never reach it.
                dtBudget.RowChanged += new DataRowChangeEventHandler(BudgetRowChanged);
                gridBudget.ItemsSource = dtBudget.DefaultView;
            }
            catch (Exception ex)
            { throw new TXDataException(ErrorSeverity.Major, ex.Source, "Budget getdata error", ex.Message); }
            _isSet = true;
        }

        /// <summary>
        /// Schedules the item over the profile's year. Unsaved Del ticks are saved first, as the
        /// grid is reloaded afterwards.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // With an expired licence the click does nothing and shows no message.
            if (lic.Expires >= DateTime.Today.Date)
            {
                decimal decAmount;
                decimal decShare;
                // Amount and share must both parse as decimals. For example, "12.5" passes, but
                // "abc" or an empty box shows the warning and stops.
                if (txtDetail.Text.Trim() == "" || !decimal.TryParse(txtAmount.Text, out decAmount) || !decimal.TryParse(txtShare.Text, out decShare) || dpStartDate.SelectedDate == null)
                {
                    MessageBox.Show("Enter a detail, an amount, a share and a start date for the budget item.", "Create Budget", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                try
                {
                    SaveData();

                    BudgetSetter budget = new BudgetSetter(_ProfileID, _ProfileID, _WorkpaperType);
                    budget.BudgetDetail = txtDetail.Text;
                    // Type and frequency are taken from the selected ComboBoxItem's text; if
                    // nothing is selected this throws and the catch below reports it.
                    budget.BudgetType = ((ComboBoxItem)comboType.SelectedItem).Content.ToString();
                    budget.BudgetCategory = txtCategory.Text;
                    budget.BudgetAmount = decAmount;
                    budget.BudgetShare = decShare;
                    budget.BudgetStartDate = dpStartDate.SelectedDate.Value.Date;
                    budget.BudgetFrequency = ((ComboBoxItem)comboFrequency.SelectedItem).Content.ToString();
                    // A false result still reloads the grid, so any entries that were written
                    // appear.
                    if (!budget.CreateBudgetEntries())
                    {
                        MessageBox.Show("Taxstar was unable to save every budget entry.", "Create Budget", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    GetData();
                }
                catch (Exception ex)
                {   MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            { GetData(); }
            catch (Exception ex)
            {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }

            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            _IsDirty = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                { SaveData(); }
                catch (Exception ex)
                {   MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
            }
        }

        /// <summary>
        /// Fires for every row change, including changes made while loading; _isSet filters those
        /// out. With an expired licence, edits never enable Save.
        /// </summary>
        private void BudgetRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                _IsDirty = true;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Does nothing unless there are unsaved edits, so a control that was never activated
        /// can be saved by its container. The helper deletes the rows ticked Del and encodes the
        /// text in place, so the rows are reloaded after the save.
        /// </summary>
        public void SaveData()
        {
            if (_IsDirty && lic.Expires >= DateTime.Today.Date)
            {
                bool blnSaved;
                _isSet = false;
                try
                {
                    // The reload runs even when the helper reports failure. The failure is raised
                    // only after the finally block has restored _isSet.
                    blnSaved = BudgetDataHelper.SaveProfileDataBudgetTransaction(dtBudget);
                    GetData();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Major, ex.Source, "Budget savedata error", ex.Message);
                }
                finally
                {
                    _isSet = true;
                }
                // On failure the dirty flag and the buttons are left as they were.
                if (!blnSaved)
                {
                    throw new TXDataException(ErrorSeverity.Major, "BudgetUC", "Budget savedata error", "The budget could not be saved.");
                }

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
            }
        }
    }
}
