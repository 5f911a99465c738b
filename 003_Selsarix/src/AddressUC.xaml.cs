/*
 * Shows one profile address as read-only text and lets the user switch it into an edit form backed
 * by combo boxes for address type, country and state. The text boxes hold the values: the combos
 * are pickers whose selection handlers copy the chosen row's "Code" into the matching text box,
 * and Save copies every text box back into the AddressBase. SetDisplay loads the code tables and
 * picks the visible controls, ResetFields refills the fields and switches between view and edit
 * layouts, and SetFields pushes the address into the text boxes and lines up the combos. The
 * _isSet flag is cleared while fields are filled from code, so selection handlers ignore those
 * changes. The owner reads IsChanged to learn that the address was saved or deleted.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for AddressUC.xaml
    /// </summary>
    public partial class AddressUC : UserControl
    {
        /// <summary>
        /// The address being shown; Save writes into this same instance, so the caller sees edits
        /// through the Address property without a separate commit.
        /// </summary>
        private AddressBase _Address = new AddressBase();
        private string _ProfileID = "";
        /// <summary>
        /// True shows the edit layout and false the read-only one; every constructor assigns it, so
        /// the initial true is not what a new control starts with.
        /// </summary>
        private bool _isEdit = true;
        /// <summary>
        /// Set by Save and by a successful delete and cleared by Cancel; the control never acts on
        /// it itself, it is only reported to the owner.
        /// </summary>
        private bool _isChanged = false;
        private Profile _Profile = new Profile();
        private string _AddressType = "";
        /// <summary>
        /// Each code table has a "Code" column, and row indexes line up with the bound combo's
        /// SelectedIndex, which is how the lookup loops select items.
        /// </summary>
        private DataTable _dtCountry = new DataTable();
        private DataTable _dtAddressType = new DataTable();
        private DataTable _dtState = new DataTable();
        /// <summary>
        /// False while fields and combos are filled from code, so the SelectionChanged and
        /// TextChanged handlers skip those changes and Save is not enabled by programmatic filling.
        /// </summary>
        private bool _isSet = false;
        /// <summary>
        /// Only read in the view layout to decide whether the Delete button is visible.
        /// </summary>
        private bool _showDelete = true;
        /// <summary>
        /// When false, the edit layout keeps the address type as a text box instead of the combo,
        /// so the type cannot be picked anew.
        /// </summary>
        private bool _allowTypeChange = true;

        /// <summary>
        /// Replacing the address refills the text boxes and combo selections but does not reload
        /// the code tables or change the view/edit layout.
        /// </summary>
        public AddressBase Address
        {
            get
            {
                return _Address;
            }
            set
            {
                _Address = value;
                SetFields();
            }
        }
        /// <summary>
        /// The setter stores the value and refreshes the fields from the current address.
        /// </summary>
        public string AddressType
        {
            get
            {
                return _AddressType;
            }
            set
            {
                _AddressType = value;
                SetFields();
            }
        }

        /// <summary>
        /// Changing the mode goes through SetDisplay, which reloads every code table before
        /// relaying out the controls.
        /// </summary>
        public bool IsEdit
        {
            get
            {
                return _isEdit;
            }
            set
            {
                _isEdit = value;
                SetDisplay();
            }
        }
        /// <summary>
        /// Read by the owner after the user finishes; a Cancel after an earlier Save resets it to
        /// false.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                _isChanged = value;
            }
        }
        public bool ShowDelete
        {
            get
            {
                return _showDelete;
            }
            set
            {
                _showDelete = value;
            }
        }
        public bool AllowTypeChange
        {
            get
            {
                return _allowTypeChange;
            }
            set
            {
                _allowTypeChange = value;
            }
        }
        public string ProfileID
        {
            get
            {
                return _ProfileID;
            }
            set
            {
                _ProfileID = value;
            }
        }

        /// <summary>
        /// Starts in view mode with an empty address; SetDisplay fills the combos before SetFields
        /// copies the blank address into them.
        /// </summary>
        public AddressUC()
        {
            InitializeComponent();

            _isEdit = false;
            SetDisplay();
            SetFields();
        }
        /// <summary>
        /// Builds a new address tied to the given profile and shows it read-only.
        /// </summary>
        public AddressUC(string strProfileID)
        {
            InitializeComponent();

            _ProfileID = strProfileID;
            _Profile = new Profile(_ProfileID);

            _Address = new AddressBase(_ProfileID);
            if (_AddressType != "")
                _Address.AddressType = _AddressType;

            _isEdit = false;
            SetDisplay();
            SetFields();
        }
        /// <summary>
        /// Wraps an existing address, loading its profile by the address's own ProfileID, and opens
        /// in view or edit mode as requested.
        /// </summary>
        public AddressUC(AddressBase _newAddress, bool _Edit)
        {
            InitializeComponent();

            _Address = _newAddress;
            _Profile = new Profile(_Address.ProfileID);

            if (_AddressType != "")
                _Address.AddressType = _AddressType;

            _isEdit = _Edit;
            SetDisplay();
            SetFields();
        }
        /// <summary>
        /// Same as the two-argument form, but also sets whether Delete is offered and whether the
        /// address type may be changed in edit mode.
        /// </summary>
        public AddressUC(AddressBase _newAddress, bool _Edit, bool _allowDelete, bool _bAllowTypeChange)
        {
            InitializeComponent();

            _Address = _newAddress;
            _Profile = new Profile(_Address.ProfileID);

            if (_AddressType != "")
                _Address.AddressType = _AddressType;

            _isEdit = _Edit;
            _showDelete = _allowDelete;
            _allowTypeChange = _bAllowTypeChange;
            SetDisplay();
            SetFields();
        }

        /// <summary>
        /// Switches to the edit layout without reloading code tables; the fields are refilled from
        /// the address, so the form starts from the saved values.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            _isEdit = true;
            ResetFields();
        }


        /// <summary>
        /// Order matters: the text boxes are copied into the address before ResetFields, because
        /// ResetFields refills the text boxes from the address.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SetClassFields();
            _isChanged = true;
            _isEdit = false;
            ResetFields();
        }

        /// <summary>
        /// Deletes by the address's ItemID only after an OK on the confirmation box; a Cancel there
        /// does nothing.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Please confirm you wish to delete the address selected.", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Error) == MessageBoxResult.OK)
            {
                // On success the control stays on screen and only IsChanged tells the owner to
                // refresh; on failure IsChanged is left unchanged.
                if (ProfileDataHelper.DeleteItem(_Address.ItemID))
                {
                    _isChanged = true;
                    return;
                }
                else
                {
                    MessageBox.Show("An error occurred deleting the selected address. the address was not deleted.", "Error deleting address", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// Discards edits by refilling the text boxes from the unchanged address, then clears
        /// IsChanged.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _isEdit = false;
            ResetFields();
            _isChanged = false;
        }
        /// <summary>
        /// Loads the address-type, country and state tables, binds them to the combos and selects
        /// the entries matching the address, then lays out the controls via ResetFields. Selection
        /// is turned off at the start so that rebinding ItemsSource does not fire the handlers into
        /// the fields.
        /// </summary>
        private void SetDisplay()
        {
            _isSet = false;
            _dtAddressType = CodesHelper.GetCodes("Address");
            this.comboAddressType.ItemsSource = _dtAddressType.DefaultView;
            // With an empty address type the first code is used as the default; otherwise the
            // stored type is looked up by code.
            if (_dtAddressType.Rows.Count > 0)
            {
                if (_Address.AddressType == "")
                {
                    this.comboAddressType.SelectedIndex = 0;
                    txtAddressType.Text = _dtAddressType.Rows[0].Field<string>("Code");
                }
                else
                {
                    txtAddressType.Text = _Address.AddressType;
                    int i;
                    // Linear search by code; for example, with codes A, B, C and a stored type B,
                    // i stops at 1 and the combo selects the second row.
                    for (i = 0; i < _dtAddressType.Rows.Count; i++)
                    {
                        if (_dtAddressType.Rows[i].Field<string>("Code") == txtAddressType.Text)
                        {
                            this.comboAddressType.SelectedIndex = i;
                            break;
                        }
                    }
                    // The loop ran to the end without a match, so the combo is cleared while the
                    // text box keeps the stored type.
                    if (i == _dtAddressType.Rows.Count)
                        this.comboAddressType.SelectedIndex = -1;
                }
            }
            else
            {
                this.comboAddressType.SelectedIndex = -1;
                if (_Address.AddressType == "")
                    txtAddressType.Text = "";
                else
                    txtAddressType.Text = _Address.AddressType;
            }
            // The country combo starts with no selection; the matching row is selected later by
            // SetCountry, called through ResetFields and SetFields.
            _dtCountry = CodesHelper.GetCodesList("Countries");
            this.comboCountry.ItemsSource = _dtCountry.DefaultView;
            if (_dtCountry.Rows.Count > 0)
            {
                this.comboCountry.SelectedIndex = -1;
            }

            // Only these two country names get a state list; any other country uses an empty
            // table, and the state is typed as free text.
            if (_Address.AddressCountry == "Australia")
            {
                _dtState = CodesHelper.GetCodesList("StatesAU");
                this.comboState.ItemsSource = _dtState.DefaultView;
                if (_isEdit)
                {
                    this.comboState.Visibility = System.Windows.Visibility.Visible;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.comboState.Visibility = System.Windows.Visibility.Hidden;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (_Address.AddressCountry == "United States")
            {
                _dtState = CodesHelper.GetCodesList("StatesUS");
                this.comboState.ItemsSource = _dtState.DefaultView;
                if (_isEdit)
                {
                    this.comboState.Visibility = System.Windows.Visibility.Visible;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.comboState.Visibility = System.Windows.Visibility.Hidden;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // Binding an empty table keeps the state combo valid but blank for countries
                // without a state list.
                _dtState = CodesHelper.GetEmptyFilesTable();
                this.comboState.ItemsSource = _dtState.DefaultView;
                this.comboState.Visibility = System.Windows.Visibility.Hidden;
                this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
            }
            // Selects the stored state in the freshly bound state list before the layout is set.
            SetState();
            ResetFields();
            // Set again here because ResetFields runs inside this method; from now on user
            // selections reach the handlers.
            _isSet = true;
        }

        /// <summary>
        /// Refills every field from the address, then shows either the edit layout (combos, Save
        /// and Cancel) or the view layout (text boxes, Edit and optional Delete).
        /// </summary>
        public void ResetFields()
        {
            SetFields();
            if (_isEdit)
            {
                // In edit mode the type combo replaces the type text box only when type changes
                // are allowed.
                if (_allowTypeChange)
                {
                    txtAddressType.Visibility = System.Windows.Visibility.Hidden;
                    comboAddressType.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    txtAddressType.Visibility = System.Windows.Visibility.Visible;
                    comboAddressType.Visibility = System.Windows.Visibility.Hidden;
                }
                txtCountry.Visibility = System.Windows.Visibility.Hidden;
                comboCountry.Visibility = System.Windows.Visibility.Visible;
                // The state combo is offered only for the two countries with state lists, matched
                // on the country text box.
                if (txtCountry.Text == "Australia" | txtCountry.Text == "United States")
                {
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Hidden;
                    this.comboState.Visibility = System.Windows.Visibility.Visible;
                    SetState();
                }
                else
                {
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                    this.comboState.Visibility = System.Windows.Visibility.Hidden;
                }
                txtCountry.IsEnabled = true;
                txtPostcodeZIP.IsEnabled = true;
                txtStateCounty.IsEnabled = true;
                txtStreet1.IsEnabled = true;
                txtStreet2.IsEnabled = true;
                txtSuburbCity.IsEnabled = true;
                txtUnitApt.IsEnabled = true;
                comboCountry.IsEnabled = true;
                comboState.IsEnabled = true;

                btnCancel.Visibility = System.Windows.Visibility.Visible;
                btnCancel.IsEnabled = true;
                btnDelete.Visibility = System.Windows.Visibility.Hidden;
                btnEdit.Visibility = System.Windows.Visibility.Hidden;
                btnSave.Visibility = System.Windows.Visibility.Visible;
                // Save starts disabled and is turned on by DoTextChanged once street line one and
                // address type are both filled.
                btnSave.IsEnabled = false;
            }
            else
            {
                txtAddressType.Visibility = System.Windows.Visibility.Visible;
                comboAddressType.Visibility = System.Windows.Visibility.Hidden;
                txtCountry.Visibility = System.Windows.Visibility.Visible;
                comboCountry.Visibility = System.Windows.Visibility.Hidden;
                txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                comboState.Visibility = System.Windows.Visibility.Hidden;
                txtCountry.IsEnabled = false;
                txtPostcodeZIP.IsEnabled = false;
                txtStateCounty.IsEnabled = false;
                txtStreet1.IsEnabled = false;
                txtStreet2.IsEnabled = false;
                txtSuburbCity.IsEnabled = false;
                txtUnitApt.IsEnabled = false;

                btnCancel.Visibility = System.Windows.Visibility.Hidden;
                // Only visibility depends on ShowDelete; the button stays enabled either way.
                if (_showDelete)
                {
                    btnDelete.Visibility = System.Windows.Visibility.Visible;
                    btnDelete.IsEnabled = true;
                }
                else
                {
                    btnDelete.Visibility = System.Windows.Visibility.Hidden;
                    btnDelete.IsEnabled = true;
                }
                btnEdit.Visibility = System.Windows.Visibility.Visible;
                btnEdit.IsEnabled = true;
                btnSave.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Copies every address value into its text box, then selects the matching type, country
        /// and state entries in the combos. Because _isSet is false throughout, the TextChanged and
        /// SelectionChanged events raised by these assignments do not enable Save.
        /// </summary>
        private void SetFields()
        {
            _isSet = false;
            this.txtCountry.Text = _Address.AddressCountry;
            this.txtPostcodeZIP.Text = _Address.AddressPostcode;
            this.txtStateCounty.Text = _Address.AddressState;
            this.txtStreet1.Text = _Address.AddressStreet;
            this.txtStreet2.Text = _Address.AddressStreet2;
            this.txtSuburbCity.Text = _Address.AddressSuburb;
            this.txtUnitApt.Text = _Address.AddressUnitApt;
            this.txtAddressType.Text = _Address.AddressType;

            // If the type code is not in the table, the combo keeps whatever selection it already
            // had.
            for (int i = 0; i < _dtAddressType.Rows.Count; i++)
            {
                if (_dtAddressType.Rows[i]["Code"].ToString() == txtAddressType.Text)
                {
                    //Setting the ComboBox.SelectedIndex
                    this.comboAddressType.SelectedIndex = i;
                    //Exit the loop
                    break;
                }
            }
            // Country must be selected before the state lookup, which depends on the country text.
            SetCountry();
            SetState();
            _isSet = true;
        }

        /// <summary>
        /// Copies the text boxes, not the combos, into the address; combo picks count only through
        /// the codes they wrote into the text boxes.
        /// </summary>
        private void SetClassFields()
        {
            _Address.AddressCountry = this.txtCountry.Text;
            _Address.AddressPostcode = this.txtPostcodeZIP.Text;
            _Address.AddressState = this.txtStateCounty.Text;
            _Address.AddressStreet = this.txtStreet1.Text;
            _Address.AddressStreet2 = this.txtStreet2.Text;
            _Address.AddressSuburb = this.txtSuburbCity.Text;
            _Address.AddressUnitApt = this.txtUnitApt.Text;
            _Address.AddressType = this.txtAddressType.Text;

        }

        /// <summary>
        /// Writes the selected type's code into the type text box and rechecks whether Save can be
        /// enabled.
        /// </summary>
        private void comboAddressType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_isSet)
                {
                    // A cleared selection makes SelectedItem null, so Row throws and the catch
                    // reports it in a message box.
                    DataRow row = (comboAddressType.SelectedItem as DataRowView).Row;
                    txtAddressType.Text = row.Field<string>("Code");
                    DoTextChanged();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Picking a country writes its code into the country text box, then rebinds the state list
        /// for that country.
        /// </summary>
        private void comboCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_isSet)
                {
                    DataRow row = (comboCountry.SelectedItem as DataRowView).Row;
                    txtCountry.Text = row.Field<string>("Code");
                    DoTextChanged();
                    // Runs after the country text is updated, because SetCountryCombo chooses the
                    // state list from the text box.
                    SetCountryCombo();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            DoTextChanged();
        }

        /// <summary>
        /// Enables Save and Cancel once street line one and address type are non-empty; it only
        /// enables, and Save is turned off again only by ResetFields in edit mode.
        /// </summary>
        private void DoTextChanged()
        {
            try
            {
                // Ignored while fields are filled from code, so loading an address does not enable
                // Save.
                if (_isSet)
                    if (txtStreet1.Text != "" & txtAddressType.Text != "")
                    {
                        btnSave.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                    }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The null check lets the state list be rebound or cleared without an error; only a real
        /// pick copies the state code into the text box.
        /// </summary>
        private void comboState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataRowView view = comboState.SelectedItem as DataRowView;
                if (_isSet && view != null)
                {
                    DataRow row = view.Row;
                    txtStateCounty.Text = row.Field<string>("Code");
                    DoTextChanged();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebinds the state combo after a country change, with the same country rules as
        /// SetDisplay, then reselects the current state text if it exists in the new list.
        /// </summary>
        private void SetCountryCombo()
        {
            if (this.txtCountry.Text == "Australia")
            {
                _dtState = CodesHelper.GetCodesList("StatesAU");
                this.comboState.ItemsSource = _dtState.DefaultView;
                if (_isEdit)
                {
                    this.comboState.Visibility = System.Windows.Visibility.Visible;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.comboState.Visibility = System.Windows.Visibility.Hidden;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (this.txtCountry.Text == "United States")
            {
                _dtState = CodesHelper.GetCodesList("StatesUS");
                this.comboState.ItemsSource = _dtState.DefaultView;
                if (_isEdit)
                {
                    this.comboState.Visibility = System.Windows.Visibility.Visible;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.comboState.Visibility = System.Windows.Visibility.Hidden;
                    this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                _dtState = CodesHelper.GetEmptyFilesTable();
                this.comboState.ItemsSource = _dtState.DefaultView;
                this.comboState.Visibility = System.Windows.Visibility.Hidden;
                this.txtStateCounty.Visibility = System.Windows.Visibility.Visible;
            }
            SetState();
        }

        /// <summary>
        /// Selects the country row whose code equals the country text; with no match the current
        /// selection is kept.
        /// </summary>
        private void SetCountry()
        {
            for (int i = 0; i < _dtCountry.Rows.Count; i++)
            {
                if (_dtCountry.Rows[i].Field<string>("Code") == txtCountry.Text)
                {
                    // Assigning only when the index differs avoids raising SelectionChanged for
                    // the selection already shown.
                    if (comboCountry.SelectedIndex != i)
                    {
                        //Setting the ComboBox.SelectedIndex
                        this.comboCountry.SelectedIndex = i;
                    }
                    //Exit the loop
                    break;
                }
            }
        }

        /// <summary>
        /// Selects the state row matching the state text, and only for the two countries that have
        /// state lists; for others the combo is left as it is.
        /// </summary>
        private void SetState()
        {
            // Both comparisons are evaluated with the non-short-circuit operator; the outcome is
            // the same as with a logical or.
            if (txtCountry.Text == "Australia" | txtCountry.Text == "United States")
            {
                if (txtStateCounty.Text != "" )
                {
                    int i;
                    for (i = 0; i < _dtState.Rows.Count; i++)
                    {
                        if (txtStateCounty.Text == _dtState.Rows[i]["Code"].ToString())
                        {
                            //Setting the ComboBox.SelectedIndex
                            this.comboState.SelectedIndex = i;
                            //Exit the loop
                            break;
                        }
                    }
                    // For example, a typed state missing from the list leaves i equal to the row
                    // count, so the combo is cleared while the text box keeps the typed value.
                    if (i == _dtState.Rows.Count)
                        this.comboState.SelectedIndex = -1;
                }
                else
                {
                    // No state selected
                    this.comboState.SelectedIndex = -1;
                }

            }
        }
    }
}
