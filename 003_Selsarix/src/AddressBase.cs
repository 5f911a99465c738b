using System;
using System.Collections.Generic;

namespace Selsarix
{
    /// <summary>
    /// One address of a profile, in parts, with the one-line AddressString that CompileAddress
    /// builds from them. The workpapers that hold an address store its parts themselves.
    /// </summary>
    public class AddressBase
    {
        #region Member Variables

        private string _ItemID = "";
        private string _ProfileID = "";
        private string _AddressType = "";
        private string _AddressUnitApt = "";
        private string _AddressStreet = "";
        private string _AddressStreet2 = "";
        private string _AddressSuburb = "";
        private string _AddressState = "";
        private string _AddressPostcode = "";
        private string _AddressCountry = "";
        private string _AddressString = "";

        #endregion

        #region Constructors

        public AddressBase()
        {
        }
        public AddressBase(string strProfileID)
        {
            _ProfileID = strProfileID;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The ID of the stored item that holds this address.
        /// </summary>
        public string ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; }
        }
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }
        /// <summary>
        /// Street, Postal or another code of the Address list.
        /// </summary>
        public string AddressType
        {
            get { return _AddressType; }
            set { _AddressType = value; }
        }
        public string AddressUnitApt
        {
            get { return _AddressUnitApt; }
            set { _AddressUnitApt = value; }
        }
        public string AddressStreet
        {
            get { return _AddressStreet; }
            set { _AddressStreet = value; }
        }
        public string AddressStreet2
        {
            get { return _AddressStreet2; }
            set { _AddressStreet2 = value; }
        }
        public string AddressSuburb
        {
            get { return _AddressSuburb; }
            set { _AddressSuburb = value; }
        }
        public string AddressState
        {
            get { return _AddressState; }
            set { _AddressState = value; }
        }
        public string AddressPostcode
        {
            get { return _AddressPostcode; }
            set { _AddressPostcode = value; }
        }
        public string AddressCountry
        {
            get { return _AddressCountry; }
            set { _AddressCountry = value; }
        }
        /// <summary>
        /// As CompileAddress last built it; changing a part does not change it until the next
        /// CompileAddress.
        /// </summary>
        public string AddressString
        {
            get { return _AddressString; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds AddressString from the parts that are not empty, for example
        /// "Unit 2, 10 High St, Carlton VIC 3053, Australia".
        /// </summary>
        public void CompileAddress()
        {
            List<string> lstLines = new List<string>();
            List<string> lstLocality = new List<string>();

            foreach (string strPart in new string[] { _AddressUnitApt, _AddressStreet, _AddressStreet2 })
            {
                if (!string.IsNullOrEmpty(strPart)) lstLines.Add(strPart);
            }
            foreach (string strPart in new string[] { _AddressSuburb, _AddressState, _AddressPostcode })
            {
                if (!string.IsNullOrEmpty(strPart)) lstLocality.Add(strPart);
            }
            if (lstLocality.Count > 0) lstLines.Add(string.Join(" ", lstLocality.ToArray()));
            if (!string.IsNullOrEmpty(_AddressCountry)) lstLines.Add(_AddressCountry);

            _AddressString = string.Join(", ", lstLines.ToArray());
        }

        #endregion
    }
}
