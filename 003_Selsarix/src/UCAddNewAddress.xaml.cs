/*
 * Hosts the UCAddress2 address control in a dialog for creating or editing an AddressBase. Each
 * edit constructor hands the address to the control, puts it in edit mode, passes the delete and
 * type-change flags, and then calls ResetFields. When the dialog closes, the control's Address is
 * copied back into this window's Address, so callers read the result from Address afterwards.
 */
using System.Windows;
using System.Windows.Controls;


namespace Selsarix
{
    public partial class AddressAddNewWindow : Window
    {
        private AddressBase _Address;
        private string _OwnerID = "";
        private string _SubOwnerID = "";
        private bool _isUpdated;
        private bool _showDelete = true;
        private bool _showTypeChange = true;
        private string _AddressType = "";

        public string OwnerID
        {
            get { return _OwnerID; }
            set { _OwnerID = value; }
        }
        public string SubOwnerID
        {
            get { return _SubOwnerID; }
            set { _SubOwnerID = value; }
        }
        /// <summary>
        /// The setter writes through _Address, so Address must be assigned first; the parameterless
        /// constructor leaves it null. The new type goes to both the address and the control before
        /// ResetFields is called.
        /// </summary>
        public string AddressType
        {
            set
            {
                _AddressType = value;
                _Address.AddressType = _AddressType;
                UCAddress2.AddressType = _AddressType;
                UCAddress2.ResetFields();
            }
            get { return _AddressType; }
        }

        /// <summary>
        /// Only stores the flag. The control receives it only in the constructors, so setting it
        /// after construction does not reach UCAddress2.
        /// </summary>
        public bool ShowDelete
        {
            get { return _showDelete; }
            set { _showDelete = value; }
        }

        public bool IsUpdated
        {
            get { return _isUpdated; }
            set { _isUpdated = value; }
        }

        /// <summary>
        /// As with ShowDelete, a later set is not forwarded to UCAddress2.
        /// </summary>
        public bool AllowTypeChange
        {
            get { return _showTypeChange; }
            set { _showTypeChange = value; }
        }

        public AddressBase Address
        {
            get { return _Address; }
            set { _Address = value; }
        }


        public AddressAddNewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the field default of true for ShowDelete and does not touch the control's
        /// type-change setting.
        /// </summary>
        public AddressAddNewWindow(AddressBase _thisAddress)
        {
            InitializeComponent();
            lblHeading.Content = "Edit Address";
            // The owner is taken from the address's ProfileID.
            _OwnerID = _thisAddress.ProfileID;
            _Address = _thisAddress;
            UCAddress2.Address = _Address;
            UCAddress2.IsEdit = true;
            UCAddress2.ShowDelete = _showDelete;
            UCAddress2.ResetFields();
        }

        public AddressAddNewWindow(AddressBase _thisAddress, bool _allowDelete)
        {
            InitializeComponent();
            lblHeading.Content = "Edit Address";
            _OwnerID = _thisAddress.ProfileID;
            _Address = _thisAddress;
            UCAddress2.Address = _Address;
            UCAddress2.IsEdit = true;
            _showDelete = _allowDelete;
            UCAddress2.ShowDelete = _showDelete;
            UCAddress2.ResetFields();
        }

        public AddressAddNewWindow(AddressBase _thisAddress, bool _allowDelete, bool _allowTypeChange)
        {
            InitializeComponent();
            lblHeading.Content = "Edit Address";
            _OwnerID = _thisAddress.ProfileID;
            _Address = _thisAddress;
            UCAddress2.Address = _Address;
            UCAddress2.IsEdit = true;
            _showDelete = _allowDelete;
            UCAddress2.ShowDelete = _showDelete;
            _showTypeChange = _allowTypeChange;
            UCAddress2.AllowTypeChange = _showTypeChange;
            UCAddress2.ResetFields();
        }

        #region MY BUTTON CLICK EVENTS

        #region Managing Public Events

        /// <summary>
        /// Reads back the control's Address before closing so the edited address is available
        /// through Address.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            _Address = UCAddress2.Address;
            this.Close();

        }

        #endregion
        #endregion

    }
}
