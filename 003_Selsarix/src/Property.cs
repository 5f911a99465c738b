/*
 * Holds one property asset record (address, owner and share, purpose, rental counts, agent, title,
 * purchase and sale) and moves it between stored XML, an import feed and a PDF section. The
 * address parts live twice: in flat fields and in the shared _StreetAddress object. The loaders
 * fill both copies, but the three XML writers read the address parts only from _StreetAddress.
 * GetData replaces that address object before the base loader runs and compiles it afterwards,
 * then clears the dirty flag; public setters and TX15Import set the flag again. PrintToPdf renders
 * the current values, choosing rows by sale status, purpose and the profile's tax jurisdiction.
 */
using System;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Property asset built on ItemBase. Each constructor sets the workpaper type to "Property
    /// Details" only after the base constructor has returned, so the base constructor itself still
    /// sees the earlier value.
    /// </summary>
    internal class Property : ItemBase
    {
        # region constructors

        /// <summary>
        /// Parameterless form. Before this body runs, the field initialisers below have already set
        /// Ownership to 100, PropertyPurpose to "Investment", and FirstRented, Purchased and
        /// SaleDate to today's date with no time part.
        /// </summary>
        public Property()
            : base()
        {
            _WorkpaperType = "Property Details";
        }

        /// <summary>
        /// Hands the profile string to the base constructor unchanged and then sets the workpaper
        /// type. How the profile string is used is left to ItemBase.
        /// </summary>
        public Property(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Property Details";
        }


        /// <summary>
        /// Also hands a display name to the base. SetDisplayKey rebuilds _DisplayName from _Address
        /// and _Suburb, so this name is replaced whenever that method is called.
        /// </summary>
        public Property(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Property Details";
        }

        #endregion

        #region member variables

        /// <summary>
        /// The getter returns the same _StreetAddress field that the XML writers and PrintToPdf
        /// read from.
        /// </summary>
        public AddressBase PropertyAddress
        {
            get { return this._StreetAddress; }
            // This setter does not compare the old and new values, so assigning the same address
            // object again still marks the record dirty, unlike every other setter in this class.
            set
            {
                this._StreetAddress = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Flat copy of the unit part of the address. SetNodeValues fills it together with
        /// _StreetAddress.AddressUnitApt, but the writers emit only the address object's value, so
        /// setting this property alone does not change the XML output.
        /// </summary>
        private string _Unit = "";
        public string Unit
        {
            get { return this._Unit; }
            set
            {
                // The comparison keeps a repeated assignment from marking the record dirty. String
                // inequality compares content, so an equal string built elsewhere also counts as
                // no change. The same pattern guards each setter below.
                if (value != this._Unit)
                {
                    this._Unit = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Flat street line. Together with _Suburb it forms the display name built in
        /// SetDisplayKey, and TX15Import fills it from the property_address element.
        /// </summary>
        private string _Address = "";
        public string Address
        {
            get { return this._Address; }
            set
            {
                if (value != this._Address)
                {
                    this._Address = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Second address line. TX15Import has no element for this line, for the unit or for the
        /// country, so an import leaves those three values as they were.
        /// </summary>
        private string _Address2 = "";
        public string Address2
        {
            get { return this._Address2; }
            set
            {
                if (value != this._Address2)
                {
                    this._Address2 = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Flat suburb, used in the display name; it mirrors _StreetAddress.AddressSuburb after
        /// loading or import.
        /// </summary>
        private string _Suburb = "";
        public string Suburb
        {
            get { return this._Suburb; }
            set
            {
                if (value != this._Suburb)
                {
                    this._Suburb = value;
                    this._isDirty = true;
                }
            }
        }

        private string _State = "";
        public string State
        {
            get { return this._State; }
            set
            {
                if (value != this._State)
                {
                    this._State = value;
                    this._isDirty = true;
                }
            }
        }

        private string _Postcode = "";
        public string Postcode
        {
            get { return this._Postcode; }
            set
            {
                if (value != this._Postcode)
                {
                    this._Postcode = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Flat country. Like the other flat address parts it is decoded on load, but it is never
        /// written directly; the writers take the country from _StreetAddress.
        /// </summary>
        private string _Country = "";
        public string Country
        {
            get { return this._Country; }
            set
            {
                if (value != this._Country)
                {
                    this._Country = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Owner names as free text. SetNodeValues passes them through DecodeString, while
        /// TX15Import stores the owners_names text as read.
        /// </summary>
        private string _Owner = "";
        public string Owner
        {
            get { return this._Owner; }
            set
            {
                if (value != this._Owner)
                {
                    this._Owner = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Ownership share as a percentage, starting at 100. Every loader resets it to 100 when the
        /// text cannot be parsed, and PrintToPdf prints it with four decimals, so 50 appears as
        /// 50.0000%.
        /// </summary>
        private decimal _Ownership = 100;
        public decimal Ownership
        {
            get { return this._Ownership; }
            set
            {
                if (value != this._Ownership)
                {
                    this._Ownership = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Separate from _StreetAddress.AddressString. No loader or writer in this class reads or
        /// sets this property, and PrintToPdf prints the address object's string instead.
        /// </summary>
        private string _AddressString = "";
        public string AddressString
        {
            get { return this._AddressString; }
            set
            {
                if (value != this._AddressString)
                {
                    this._AddressString = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Structured street address shared by the loaders, writers and PrintToPdf. GetData assigns
        /// it a new instance, so a reference taken through PropertyAddress before GetData no longer
        /// points at the object that gets filled.
        /// </summary>
        private AddressBase _StreetAddress = new AddressBase();

        /// <summary>
        /// Purpose text, stored and written raw. Only the exact, case-sensitive value "Investment"
        /// turns on the rental and agent rows in PrintToPdf; the default already has that value.
        /// </summary>
        private string _PropertyPurpose = "Investment";
        public string PropertyPurpose
        {
            get { return this._PropertyPurpose; }
            set
            {
                if (value != this._PropertyPurpose)
                {
                    this._PropertyPurpose = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Date first rented. SetNodeValues and TX15Import fall back to today's date when the text
        /// cannot be parsed, the same rule used for Purchased and SaleDate.
        /// </summary>
        private DateTime _FirstRented = DateTime.Today.Date;
        public DateTime FirstRented
        {
            get { return this._FirstRented; }
            set
            {
                if (value != this._FirstRented)
                {
                    this._FirstRented = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Rental counts are kept as text, so no number format or range is checked anywhere in this
        /// class. PrintToPdf shows weeks only for Australia and days only for the USA.
        /// </summary>
        private string _WeeksRented = "";
        public string WeeksRented
        {
            get { return this._WeeksRented; }
            set
            {
                if (value != this._WeeksRented)
                {
                    this._WeeksRented = value;
                    this._isDirty = true;
                }
            }
        }

        private string _DaysRented = "";
        public string DaysRented
        {
            get { return this._DaysRented; }
            set
            {
                if (value != this._DaysRented)
                {
                    this._DaysRented = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Printed for every investment property whatever the jurisdiction; stored and written as
        /// raw text.
        /// </summary>
        private string _PersonalUseDays = "";
        public string PersonalUseDays
        {
            get { return this._PersonalUseDays; }
            set
            {
                if (value != this._PersonalUseDays)
                {
                    this._PersonalUseDays = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// The agent name and contact pass through DecodeString on load and EncodeString on write,
        /// while the phone, email and fax below are stored and written raw.
        /// </summary>
        private string _PropertyAgentName = "";
        public string PropertyAgentName
        {
            get { return this._PropertyAgentName; }
            set
            {
                if (value != this._PropertyAgentName)
                {
                    this._PropertyAgentName = value;
                    this._isDirty = true;
                }
            }
        }

        private string _PropertyAgentContact = "";
        public string PropertyAgentContact
        {
            get { return this._PropertyAgentContact; }
            set
            {
                if (value != this._PropertyAgentContact)
                {
                    this._PropertyAgentContact = value;
                    this._isDirty = true;
                }
            }
        }

        private string _PropertyAgentPhone = "";
        public string PropertyAgentPhone
        {
            get { return this._PropertyAgentPhone; }
            set
            {
                if (value != this._PropertyAgentPhone)
                {
                    this._PropertyAgentPhone = value;
                    this._isDirty = true;
                }
            }
        }

        private string _PropertyAgentEmail = "";
        public string PropertyAgentEmail
        {
            get { return this._PropertyAgentEmail; }
            set
            {
                if (value != this._PropertyAgentEmail)
                {
                    this._PropertyAgentEmail = value;
                    this._isDirty = true;
                }
            }
        }

        private string _PropertyAgentFax = "";
        public string PropertyAgentFax
        {
            get { return this._PropertyAgentFax; }
            set
            {
                if (value != this._PropertyAgentFax)
                {
                    this._PropertyAgentFax = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Property type and title type are stored and written raw; title detail and notes go
        /// through the encode and decode helpers.
        /// </summary>
        private string _PropertyType = "";
        public string PropertyType
        {
            get { return this._PropertyType; }
            set
            {
                if (value != this._PropertyType)
                {
                    this._PropertyType = value;
                    this._isDirty = true;
                }
            }
        }

        private string _TitleType = "";
        public string TitleType
        {
            get { return this._TitleType; }
            set
            {
                if (value != this._TitleType)
                {
                    this._TitleType = value;
                    this._isDirty = true;
                }
            }
        }

        private string _TitleDetail = "";
        public string TitleDetail
        {
            get { return this._TitleDetail; }
            set
            {
                if (value != this._TitleDetail)
                {
                    this._TitleDetail = value;
                    this._isDirty = true;
                }
            }
        }

        private string _TitleNotes = "";
        public string TitleNotes
        {
            get { return this._TitleNotes; }
            set
            {
                if (value != this._TitleNotes)
                {
                    this._TitleNotes = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Purchase date. The writers emit it as a current-culture short date, so any time of day
        /// is lost on a round trip.
        /// </summary>
        private DateTime _Purchased = DateTime.Today.Date;
        public DateTime Purchased
        {
            get { return this._Purchased; }
            set
            {
                if (value != this._Purchased)
                {
                    this._Purchased = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// The field starts at 0, but SetNodeValues sets 100 when the stored text does not parse.
        /// </summary>
        private decimal _PurchasePrice = 0;
        public decimal PurchasePrice
        {
            get { return this._PurchasePrice; }
            set
            {
                if (value != this._PurchasePrice)
                {
                    this._PurchasePrice = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// While this is true, all three writers replace the sale price, sale date and change
        /// amount with "0", an empty string and "0". PrintToPdf then shows "Still owned" in place
        /// of those values.
        /// </summary>
        private bool _StillOwned = true;
        public bool StillOwned
        {
            get { return this._StillOwned; }
            set
            {
                if (value != this._StillOwned)
                {
                    this._StillOwned = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// An owned property is written with an empty SaleDate, so reading that record back fails
        /// the date parse and sets this field to today.
        /// </summary>
        private DateTime _SaleDate = DateTime.Today.Date;
        public DateTime SaleDate
        {
            get { return this._SaleDate; }
            set
            {
                if (value != this._SaleDate)
                {
                    this._SaleDate = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Sale price. It is written and printed only when StillOwned is false.
        /// </summary>
        private decimal _SalePrice = 0;
        public decimal SalePrice
        {
            get { return this._SalePrice; }
            set
            {
                if (value != this._SalePrice)
                {
                    this._SalePrice = value;
                    this._isDirty = true;
                }
            }
        }

        private decimal _ChangeAmount = 0;

        /// <summary>
        /// Stored exactly as given; nothing in this class derives it from SalePrice and
        /// PurchasePrice.
        /// </summary>
        public decimal ChangeAmount
        {
            get { return this._ChangeAmount; }
            set
            {
                if (value != this._ChangeAmount)
                {
                    this._ChangeAmount = value;
                    this._isDirty = true;
                }
            }
        }

        #endregion

        #region member functions

        /// <summary>
        /// The order matters here. The address object is replaced and typed "Street" before
        /// base.GetData runs, so address values set during loading land in the fresh object.
        /// CompileAddress then runs over the finished parts. The dirty flag is cleared last,
        /// because SetNodeValues writes the fields directly and never touches it.
        /// </summary>
        public override void GetData()
        {
            try
            {
                // The profile ID present at this moment is given to the new address object; a
                // ProfileID node read later during loading does not reach it.
                this._StreetAddress = new AddressBase(base._ProfileID);
                this._StreetAddress.AddressType = "Street";
                base.GetData();
                this._StreetAddress.CompileAddress();
                this._isDirty = false;
            }
            catch (Exception e)
            {
                // Any failure, including one raised inside the base loader, is rethrown as a
                // severe TXDataException. Callers receive the source and message text but not the
                // original exception object.
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Property getdata error", e.Message);
            }
        }

        /// <summary>
        /// Sets the data values for the object.
        /// </summary>
        /// <param name="strNodeName">A string that represents the data element being set.</param>
        /// <param name="strNodeValue">The value that the defined element is being set to.</param>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // Node names are matched exactly and case-sensitively, and an unknown name is ignored.
            // No case marks the record dirty, which lets GetData clear the flag after loading.
            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                case "Unit":
                    // The decoded value goes to both the flat field and the address object so the
                    // two copies agree after loading; each of the seven address cases follows this
                    // pattern.
                    this._Unit = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Address":
                    this._Address = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressStreet = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Address2":
                    this._Address2 = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Suburb":
                    this._Suburb = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressSuburb = DataHelper.DecodeString(strNodeValue);
                    break;
                case "State":
                    this._State = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressState = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Postcode":
                    this._Postcode = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressPostcode = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Country":
                    this._Country = DataHelper.DecodeString(strNodeValue);
                    // populate the address object
                    this._StreetAddress.AddressCountry = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Owner":
                    this._Owner = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Ownership":
                    // Text that fails to parse, including an empty string, resets the share to 100
                    // instead of keeping the previous value. For example, "abc" gives 100 and
                    // "33.3333" gives 33.3333. Parsing uses the current culture.
                    string s1 = strNodeValue;
                    decimal j;
                    if (!Decimal.TryParse(s1, out j))
                        this._Ownership = 100;
                    else
                        this._Ownership = j;
                    break;
                case "PropertyPurpose":
                    // Taken raw with no decoding, matching the unencoded write of this element.
                    this._PropertyPurpose = strNodeValue;
                    break;
                case "FirstRented":
                    // Dates are parsed with the current culture, matching the ToShortDateString
                    // output on the write side. Unreadable or empty text becomes today's date.
                    string s2 = strNodeValue;
                    DateTime dt;
                    if (!DateTime.TryParse(s2, out dt))
                        this._FirstRented = DateTime.Today.Date;
                    else
                        this._FirstRented = dt;
                    break;
                case "WeeksRented":
                    // The rental counts and the phone, email, fax, property type and title type
                    // cases below keep the text as given, with no decoding and no validation.
                    this._WeeksRented = strNodeValue;
                    break;
                case "DaysRented":
                    this._DaysRented = strNodeValue;
                    break;
                case "PersonalUseDays":
                    this._PersonalUseDays = strNodeValue;
                    break;
                case "PropertyAgentName":
                    this._PropertyAgentName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PropertyAgentContact":
                    this._PropertyAgentContact = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PropertyAgentPhone":
                    this._PropertyAgentPhone = strNodeValue;
                    break;
                case "PropertyAgentEmail":
                    this._PropertyAgentEmail = strNodeValue;
                    break;
                case "PropertyAgentFax":
                    this._PropertyAgentFax = strNodeValue;
                    break;
                case "PropertyType":
                    this._PropertyType = strNodeValue;
                    break;
                case "TitleType":
                    this._TitleType = strNodeValue;
                    break;
                case "TitleDetail":
                    this._TitleDetail = DataHelper.DecodeString(strNodeValue);
                    break;
                case "TitleNotes":
                    this._TitleNotes = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Purchased":
                    string s3 = strNodeValue;
                    DateTime dt2;
                    if (!DateTime.TryParse(s3, out dt2))
                        this._Purchased = DateTime.Today.Date;
                    else
                        this._Purchased = dt2;
                    break;
                case "PurchasePrice":
                    string s4 = strNodeValue;
                    decimal dc;
                    // The writers emit "N2" text such as "450,000.00". decimal.TryParse accepts
                    // group separators, so that text reads back as 450000 under the same culture.
                    // Text that fails to parse becomes 100, unlike the field default of 0.
                    if (!decimal.TryParse(s4, out dc))
                        this._PurchasePrice = 100;
                    else
                        this._PurchasePrice = dc;
                    break;
                case "StillOwned":
                    // Only the exact text "Yes" counts as still owned. "yes", "No", an empty
                    // string or anything else sets StillOwned to false.
                    this._StillOwned = (strNodeValue=="Yes") ? true : false;
                    break;
                case "SaleDate":
                    string s6 = strNodeValue;
                    DateTime dt3;
                    // For a still-owned record the stored SaleDate is empty, so this parse fails
                    // and the field becomes today's date.
                    if (!DateTime.TryParse(s6, out dt3))
                        this._SaleDate = DateTime.Today.Date;
                    else
                        this._SaleDate = dt3;
                    break;
                case "SalePrice":
                    string s7 = strNodeValue;
                    decimal dc2;
                    // The "0" placeholder written for owned properties reads back as 0; only text
                    // that fails to parse gives 100.
                    if (!decimal.TryParse(s7, out dc2))
                        this._SalePrice = 100;
                    else
                        this._SalePrice = dc2;
                    break;
                case "ChangeAmount":
                    string s8 = strNodeValue;
                    // The same rule applies to the change amount: "0" gives 0, and text that fails
                    // to parse gives 100.
                    decimal dc3;
                    if (!decimal.TryParse(s8, out dc3))
                        this._ChangeAmount = 100;
                    else
                        this._ChangeAmount = dc3;
                    break;
                case "Created":
                    // Created and Updated are kept as decoded text and printed as they are by
                    // PrintToPdf. None of the writers in this class emits them.
                    this._Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    this._Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Package the object up into XML.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            // Writes bare child elements into whatever element the caller has open. Each element
            // name matches a SetNodeValues case, so the output can be loaded back through that
            // method.
            try
            {
                // The address parts come from _StreetAddress, not from the flat Unit to Country
                // fields.
                xwriter.WriteElementString("Unit", DataHelper.EncodeString(this._StreetAddress.AddressUnitApt));
                xwriter.WriteElementString("Address", DataHelper.EncodeString(this._StreetAddress.AddressStreet));
                xwriter.WriteElementString("Address2", DataHelper.EncodeString(this._StreetAddress.AddressStreet2));
                xwriter.WriteElementString("Suburb", DataHelper.EncodeString(this._StreetAddress.AddressSuburb));
                xwriter.WriteElementString("State", DataHelper.EncodeString(this._StreetAddress.AddressState));
                xwriter.WriteElementString("Postcode", DataHelper.EncodeString(this._StreetAddress.AddressPostcode));
                xwriter.WriteElementString("Country", DataHelper.EncodeString(this._StreetAddress.AddressCountry));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                // Ownership uses plain ToString, so 12.5 is written as "12.5", while the prices
                // use "N2" with group separators and exactly two decimals, e.g. "450,000.00".
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                xwriter.WriteElementString("PropertyPurpose", this._PropertyPurpose);
                // The short date follows the current culture and drops the time of day, so text
                // written under one culture can parse differently, or fall back to today, under
                // another.
                xwriter.WriteElementString("FirstRented", this._FirstRented.ToShortDateString());
                xwriter.WriteElementString("WeeksRented", this._WeeksRented);
                xwriter.WriteElementString("DaysRented", this._DaysRented);
                xwriter.WriteElementString("PersonalUseDays", this._PersonalUseDays);
                xwriter.WriteElementString("PropertyAgentName", DataHelper.EncodeString(this._PropertyAgentName));
                xwriter.WriteElementString("PropertyAgentContact", DataHelper.EncodeString(this._PropertyAgentContact));
                xwriter.WriteElementString("PropertyAgentPhone", this._PropertyAgentPhone);
                xwriter.WriteElementString("PropertyAgentEmail", this._PropertyAgentEmail);
                xwriter.WriteElementString("PropertyAgentFax", this._PropertyAgentFax);
                xwriter.WriteElementString("PropertyType", this._PropertyType);
                xwriter.WriteElementString("TitleType", this._TitleType);
                xwriter.WriteElementString("TitleDetail", DataHelper.EncodeString(this._TitleDetail));
                xwriter.WriteElementString("TitleNotes", DataHelper.EncodeString(this._TitleNotes));
                xwriter.WriteElementString("Purchased", this._Purchased.ToShortDateString());
                xwriter.WriteElementString("PurchasePrice", this._PurchasePrice.ToString("N2"));

                // Sale elements are written in both branches, so the element set is the same
                // either way. For an owned property the stored sale values are replaced by
                // placeholders and are not saved.
                if (this._StillOwned)
                {
                    xwriter.WriteElementString("StillOwned", "Yes");
                    xwriter.WriteElementString("SalePrice", "0");
                    xwriter.WriteElementString("SaleDate", "");
                    xwriter.WriteElementString("ChangeAmount", "0");
                }
                else
                {
                    xwriter.WriteElementString("StillOwned", "No");
                    xwriter.WriteElementString("SalePrice", this._SalePrice.ToString("N2"));
                    xwriter.WriteElementString("SaleDate", this._SaleDate.ToShortDateString());
                    xwriter.WriteElementString("ChangeAmount", this._ChangeAmount.ToString("N2"));
                }
            }
            catch (Exception e)
            {
                // Any writer failure is rethrown as a severe TXDataException with the message
                // "Property XML compile error".
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Property XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Emits the same elements in the same order as WriteXML, but accepts any XmlWriter and
        /// returns the same writer so the caller can keep writing. A change to the element list has
        /// to be repeated in WriteXML and ExportLocalXML to keep the three in step.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Unit", DataHelper.EncodeString(this._StreetAddress.AddressUnitApt));
                xwriter.WriteElementString("Address", DataHelper.EncodeString(this._StreetAddress.AddressStreet));
                xwriter.WriteElementString("Address2", DataHelper.EncodeString(this._StreetAddress.AddressStreet2));
                xwriter.WriteElementString("Suburb", DataHelper.EncodeString(this._StreetAddress.AddressSuburb));
                xwriter.WriteElementString("State", DataHelper.EncodeString(this._StreetAddress.AddressState));
                xwriter.WriteElementString("Postcode", DataHelper.EncodeString(this._StreetAddress.AddressPostcode));
                xwriter.WriteElementString("Country", DataHelper.EncodeString(this._StreetAddress.AddressCountry));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                xwriter.WriteElementString("PropertyPurpose", this._PropertyPurpose);
                xwriter.WriteElementString("FirstRented", this._FirstRented.ToShortDateString());
                xwriter.WriteElementString("WeeksRented", this._WeeksRented);
                xwriter.WriteElementString("DaysRented", this._DaysRented);
                xwriter.WriteElementString("PersonalUseDays", this._PersonalUseDays);
                xwriter.WriteElementString("PropertyAgentName", DataHelper.EncodeString(this._PropertyAgentName));
                xwriter.WriteElementString("PropertyAgentContact", DataHelper.EncodeString(this._PropertyAgentContact));
                xwriter.WriteElementString("PropertyAgentPhone", this._PropertyAgentPhone);
                xwriter.WriteElementString("PropertyAgentEmail", this._PropertyAgentEmail);
                xwriter.WriteElementString("PropertyAgentFax", this._PropertyAgentFax);
                xwriter.WriteElementString("PropertyType", this._PropertyType);
                xwriter.WriteElementString("TitleType", this._TitleType);
                xwriter.WriteElementString("TitleDetail", DataHelper.EncodeString(this._TitleDetail));
                xwriter.WriteElementString("TitleNotes", DataHelper.EncodeString(this._TitleNotes));
                xwriter.WriteElementString("Purchased", this._Purchased.ToShortDateString());
                xwriter.WriteElementString("PurchasePrice", this._PurchasePrice.ToString("N2"));

                // The same owned and sold split as in WriteXML: placeholders while owned, real
                // sale values otherwise.
                if (this._StillOwned)
                {
                    xwriter.WriteElementString("StillOwned", "Yes");
                    xwriter.WriteElementString("SalePrice", "0");
                    xwriter.WriteElementString("SaleDate", "");
                    xwriter.WriteElementString("ChangeAmount", "0");
                }
                else
                {
                    xwriter.WriteElementString("StillOwned", "No");
                    xwriter.WriteElementString("SalePrice", this._SalePrice.ToString("N2"));
                    xwriter.WriteElementString("SaleDate", this._SaleDate.ToShortDateString());
                    xwriter.WriteElementString("ChangeAmount", this._ChangeAmount.ToString("N2"));
                }

                // The writer is returned only on success; any failure leaves through the catch
                // below.
                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Property XML compile error", e.Message);
            }
        }

        /// <summary>
        /// The same element list a third time, but wrapped in a Property_Details element that this
        /// method opens and closes itself, so the caller must not open that element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // Every field element below becomes a child of Property_Details.
                xwriter.WriteStartElement("Property_Details");
                xwriter.WriteElementString("Unit", DataHelper.EncodeString(this._StreetAddress.AddressUnitApt));
                xwriter.WriteElementString("Address", DataHelper.EncodeString(this._StreetAddress.AddressStreet));
                xwriter.WriteElementString("Address2", DataHelper.EncodeString(this._StreetAddress.AddressStreet2));
                xwriter.WriteElementString("Suburb", DataHelper.EncodeString(this._StreetAddress.AddressSuburb));
                xwriter.WriteElementString("State", DataHelper.EncodeString(this._StreetAddress.AddressState));
                xwriter.WriteElementString("Postcode", DataHelper.EncodeString(this._StreetAddress.AddressPostcode));
                xwriter.WriteElementString("Country", DataHelper.EncodeString(this._StreetAddress.AddressCountry));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                xwriter.WriteElementString("PropertyPurpose", this._PropertyPurpose);
                xwriter.WriteElementString("FirstRented", this._FirstRented.ToShortDateString());
                xwriter.WriteElementString("WeeksRented", this._WeeksRented);
                xwriter.WriteElementString("DaysRented", this._DaysRented);
                xwriter.WriteElementString("PersonalUseDays", this._PersonalUseDays);
                xwriter.WriteElementString("PropertyAgentName", DataHelper.EncodeString(this._PropertyAgentName));
                xwriter.WriteElementString("PropertyAgentContact", DataHelper.EncodeString(this._PropertyAgentContact));
                xwriter.WriteElementString("PropertyAgentPhone", this._PropertyAgentPhone);
                xwriter.WriteElementString("PropertyAgentEmail", this._PropertyAgentEmail);
                xwriter.WriteElementString("PropertyAgentFax", this._PropertyAgentFax);
                xwriter.WriteElementString("PropertyType", this._PropertyType);
                xwriter.WriteElementString("TitleType", this._TitleType);
                xwriter.WriteElementString("TitleDetail", DataHelper.EncodeString(this._TitleDetail));
                xwriter.WriteElementString("TitleNotes", DataHelper.EncodeString(this._TitleNotes));
                xwriter.WriteElementString("Purchased", this._Purchased.ToShortDateString());
                xwriter.WriteElementString("PurchasePrice", this._PurchasePrice.ToString("N2"));

                if (this._StillOwned)
                {
                    xwriter.WriteElementString("StillOwned", "Yes");
                    xwriter.WriteElementString("SalePrice", "0");
                    xwriter.WriteElementString("SaleDate", "");
                    xwriter.WriteElementString("ChangeAmount", "0");
                }
                else
                {
                    xwriter.WriteElementString("StillOwned", "No");
                    xwriter.WriteElementString("SalePrice", this._SalePrice.ToString("N2"));
                    xwriter.WriteElementString("SaleDate", this._SaleDate.ToShortDateString());
                    xwriter.WriteElementString("ChangeAmount", this._ChangeAmount.ToString("N2"));
                }

                // Closes Property_Details; this is reached only when every element before it has
                // been written.
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Property XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Builds the display name from the flat street and suburb joined by one space. For
        /// example, "12 High St" and "Springfield" give "12 High St Springfield"; when both are
        /// empty the name is a single space. Because it reads the flat fields, an edit made only on
        /// _StreetAddress does not change the name.
        /// </summary>
        protected override void SetDisplayKey()
        {
            _DisplayName = _Address + " " + _Suburb;
        }

        /// <summary>
        /// Walks the reader from its current position to the end of the input and copies the
        /// recognised elements into this record, stepping over everything else. A null reader
        /// leaves the record unchanged. Each recognised element sets _isDirty. The address parts go
        /// to both the flat fields and _StreetAddress, but CompileAddress is not called here.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // Every branch moves the reader forward, either by reading an element's
                    // content or by Read, so the loop cannot stall on one node.
                    while (!xr.EOF)
                    {
                        // Names are matched case-sensitively against the lower-case import element
                        // names.
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            string strNodeName = xr.Name;
                            switch (strNodeName)
                            {case "owners_names":
                                    {
                                        // ReadElementContentAsString moves the reader past the
                                        // element's end tag, so the loop does not read again.
                                        this._Owner = xr.ReadElementContentAsString();
                                        _isDirty = true;
                                        break;
                                    }
                                // Import text is stored as read, without DecodeString, unlike
                                // values loaded through SetNodeValues.
                                case "property_address":
                                    {
                                        // ReadElementContentAsString throws if the element holds
                                        // child elements; the catch below turns that into a
                                        // TXDataException.
                                        string strValue = xr.ReadElementContentAsString();
                                        this._Address = strValue;
                                        this._StreetAddress.AddressStreet = strValue;
                                        _isDirty = true;
                                        break;
                                    }
                                case "suburb":
                                    {
                                        string strValue = xr.ReadElementContentAsString();
                                        this._Suburb = strValue;
                                        this._StreetAddress.AddressSuburb = strValue;
                                        _isDirty = true;
                                        break;
                                    }
                                case "state":
                                    {
                                        string strValue = xr.ReadElementContentAsString();
                                        this._State = strValue;
                                        this._StreetAddress.AddressState = strValue;
                                        _isDirty = true;
                                        break;
                                    }
                                case "post_code":
                                    {
                                        string strValue = xr.ReadElementContentAsString();
                                        this._Postcode = strValue;
                                        this._StreetAddress.AddressPostcode = strValue;
                                        _isDirty = true;
                                        break;
                                    }
                                // Only the weeks count has an import element; days rented and
                                // personal use days are left unchanged by an import.
                                case "weeks_rented_this_year":
                                    {
                                        this._WeeksRented = xr.ReadElementContentAsString();
                                        _isDirty = true;
                                        break;
                                    }
                                // An unparsable purchase date falls back to today and still marks
                                // the record dirty.
                                case "date_property_purchased":
                                    {
                                        DateTime dt;
                                        if (!DateTime.TryParse(xr.ReadElementContentAsString(), out dt))
                                        { this._Purchased = DateTime.Today.Date; _isDirty = true; }
                                        else
                                        { this._Purchased = dt; _isDirty = true; }
                                        break;
                                    }
                                // The first rent date follows the same fallback to today's date.
                                case "date_property_first_earned_rent":
                                    {
                                        DateTime dt;
                                        if (!DateTime.TryParse(xr.ReadElementContentAsString(), out dt))
                                        { this._FirstRented = DateTime.Today.Date; _isDirty = true; }
                                        else
                                        { this._FirstRented = dt; _isDirty = true; }
                                        break;
                                    }
                                // A missing or unparsable percentage resets the share to 100, just
                                // as SetNodeValues does.
                                case "property_ownership_percentage":
                                    {
                                        decimal dc;
                                        if (!decimal.TryParse(xr.ReadElementContentAsString(), out dc))
                                        { this._Ownership = 100; _isDirty = true; }
                                        else
                                        { this._Ownership = dc; _isDirty = true; }
                                        break;
                                    }
                                // Both valuation elements are skipped like unknown ones. Read on
                                // an element start moves to its content, and the text node and end
                                // tag are then passed by the else branch on later passes, so a
                                // simple element takes three steps to skip.
                                case "date_property_valuation":
                                    xr.Read();
                                    break;
                                case "date_property_value":
                                    xr.Read();
                                    break;
                                // Unknown elements are stepped into rather than skipped whole, so
                                // recognised names nested inside them are still found and read.
                                default:
                                     xr.Read();
                                     break;
                            }
                        }
                        else
                            xr.Read();
                    }
                }
            }
            catch (Exception e)
            {
                // Any reader or conversion failure is rethrown as a severe TXDataException with
                // the message "Property import XML error".
                throw new TXDataException(ErrorSeverity.Severe, e.Source, "Property import XML error", e.Message);
            }
        }

        /// <summary>
        /// Adds one paragraph to the given section with a bold 12-point heading followed by
        /// 10-point label and value rows, each row ended by a line break. The number of tabs after
        /// each label differs from row to row. Sale rows depend on StillOwned, rental and agent
        /// rows appear only for the purpose "Investment", and an empty paragraph is added at the
        /// end.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            // property asset header paragraph
            Paragraph theParagraph = sectEmp.AddParagraph();
            theParagraph.AddFormattedText("Property Asset", TextFormat.Bold).Font.Size = 12;

            theParagraph.AddLineBreak();

            // street address
            theParagraph.AddFormattedText("Street Address: ", TextFormat.NotBold).Font.Size = 10;
            //  now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            // Prints the address object's AddressString, not this class's AddressString property.
            theParagraph.AddFormattedText(this._StreetAddress.AddressString, TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // owner
            theParagraph.AddFormattedText("Owner/s: ", TextFormat.NotBold).Font.Size = 10;
            // now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            theParagraph.AddTab();
            // Owner names are printed as stored, including any line breaks or separators they
            // contain.
            theParagraph.AddFormattedText(this._Owner, TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // ownership
            theParagraph.AddFormattedText("Ownership: ", TextFormat.NotBold).Font.Size = 10;
            //  now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            theParagraph.AddTab();
            // Four decimals followed by a percent sign: 50 prints as "50.0000%" and 33.3333 as
            // "33.3333%".
            theParagraph.AddFormattedText(this._Ownership.ToString("N4"), TextFormat.NotBold).Font.Size = 10;
            theParagraph.AddFormattedText("%", TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // purchased date
            theParagraph.AddFormattedText("Date Purchased: ", TextFormat.NotBold).Font.Size = 10;
            //  now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            theParagraph.AddFormattedText(this._Purchased.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // purchased price
            theParagraph.AddFormattedText("Purchase Price: ", TextFormat.NotBold).Font.Size = 10;
            //  now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            // "F2" gives two decimals with no group separators, so 450000 prints as "450000.00",
            // unlike the "N2" text written to XML.
            theParagraph.AddFormattedText(this._PurchasePrice.ToString("F2"), TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // An owned property shows a single Sale Date row reading "Still owned" and no sale
            // price or change amount rows.
            if (this._StillOwned)
            {
                // sale date
                theParagraph.AddFormattedText("Sale Date: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddFormattedText("Still owned", TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();
            }
            else
            {
                // sale date
                theParagraph.AddFormattedText("Sale Date: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                // A sold property shows the sale date, sale price and change amount, each with one
                // tab after its label.
                theParagraph.AddFormattedText(this._SaleDate.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // Sale price
                theParagraph.AddFormattedText("Sale Price: ", TextFormat.NotBold).Font.Size = 10;
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._SalePrice.ToString("F2"), TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // change amount
                theParagraph.AddFormattedText("Change Amount: ", TextFormat.NotBold).Font.Size = 10;
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._ChangeAmount.ToString("F2"), TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();
            }


            // property purpose
            theParagraph.AddFormattedText("Property Purpose: ", TextFormat.NotBold).Font.Size = 10;
            //  now format the output
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            theParagraph.AddFormattedText(this._PropertyPurpose, TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // Exact, case-sensitive comparison: "investment" or any other purpose skips every row
            // up to Asset created.
            if (this._PropertyPurpose == "Investment")
            {
                // first rented
                theParagraph.AddFormattedText("Date First Earned Rent: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._FirstRented.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // Weeks are printed only for "Australia" and days only for "USA". Any other
                // jurisdiction gets neither row, while personal use days and the agent rows still
                // print.
                if (_Profile.TaxJurisdiction == "Australia")
                {
                    // weeks rented
                    theParagraph.AddFormattedText("Weeks Rented: ", TextFormat.NotBold).Font.Size = 10;
                    //  now format the output
                    // left justify the data
                    theParagraph.AddTab();
                    theParagraph.AddTab();
                    theParagraph.AddFormattedText(this._WeeksRented, TextFormat.NotBold).Font.Size = 10;

                    theParagraph.AddLineBreak();
                }
                if (_Profile.TaxJurisdiction == "USA")
                {
                    // days rented
                    theParagraph.AddFormattedText("Days Rented: ", TextFormat.NotBold).Font.Size = 10;
                    //  now format the output
                    // left justify the data
                    theParagraph.AddTab();
                    theParagraph.AddTab();
                    theParagraph.AddTab();
                    theParagraph.AddFormattedText(this._DaysRented, TextFormat.NotBold).Font.Size = 10;

                    theParagraph.AddLineBreak();
                }

                // personal use
                theParagraph.AddFormattedText("Personal Use Days: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                // Personal use days print for every investment property, as the raw stored text.
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._PersonalUseDays, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // property agent name
                theParagraph.AddFormattedText("Agent Name: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddTab();
                // Agent rows print even when empty, so a blank value leaves the label with nothing
                // after it.
                theParagraph.AddFormattedText(this._PropertyAgentName, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // property agent contact
                theParagraph.AddFormattedText("Agent Contact: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._PropertyAgentContact, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // property agent phone
                theParagraph.AddFormattedText("Agent Phone: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._PropertyAgentPhone, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // property agent email
                theParagraph.AddFormattedText("Agent Email: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._PropertyAgentEmail, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();

                // property agent fax
                theParagraph.AddFormattedText("Agent Fax: ", TextFormat.NotBold).Font.Size = 10;
                //  now format the output
                // left justify the data
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddTab();
                theParagraph.AddFormattedText(this._PropertyAgentFax, TextFormat.NotBold).Font.Size = 10;

                theParagraph.AddLineBreak();
            }

            // created
            theParagraph.AddFormattedText("Asset created: ", TextFormat.NotBold).Font.Size = 10;
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            // Created and Updated print for every property, as the raw text last loaded by
            // SetNodeValues.
            theParagraph.AddFormattedText(this._Created, TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // updated
            theParagraph.AddFormattedText("Asset updated: ", TextFormat.NotBold).Font.Size = 10;
            // left justify the data
            theParagraph.AddTab();
            theParagraph.AddTab();
            theParagraph.AddFormattedText(this._Updated, TextFormat.NotBold).Font.Size = 10;

            theParagraph.AddLineBreak();

            // The empty paragraph separates this asset's block from whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
