using System;
using System.Collections.Generic;

namespace Selsarix
{
    /// <summary>
    /// The addresses of a profile: its street address first and its postal address second, as
    /// the profile's Address workpaper holds them.
    /// </summary>
    public class AddressList
    {
        private string _ProfileID = "";
        private List<AddressBase> _Addresses = new List<AddressBase>();

        public List<AddressBase> Addresses
        {
            get { return _Addresses; }
        }

        public AddressList(string strProfileID)
        {
            _ProfileID = strProfileID;
        }

        /// <summary>
        /// Reloads the list from the stored Address workpaper. Each address carries the ID of that
        /// workpaper's item.
        /// </summary>
        public void GetData()
        {
            PDAddress pdAddress = new PDAddress(_ProfileID);
            pdAddress.GetData();

            pdAddress.StreetAddress.ItemID = pdAddress.ItemID;
            pdAddress.PostalAddress.ItemID = pdAddress.ItemID;

            _Addresses.Clear();
            _Addresses.Add(pdAddress.StreetAddress);
            _Addresses.Add(pdAddress.PostalAddress);
        }
    }
}
