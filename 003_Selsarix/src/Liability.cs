/*
 * Holds one liability's text, amount, rate, term and date fields and moves them between the object
 * and XML. Each property setter writes its field and raises the inherited dirty flag only on a
 * real change, while SetNodeValues fills the fields directly from stored element values.
 * CompileLocalXML and ExportLocalXML both call WriteFields for the shared elements, then differ
 * only in how the account number goes out: encrypted as AccountNumber for the saved file, or under
 * AccountNumber_e, plain or as a placeholder, for export. SetDisplayKey copies Description into
 * the display name.
 */
using System;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// One loan or other liability held against a property, linked to it through ParentItemID.
    /// Loading goes through SetNodeValues and saving through CompileLocalXML or ExportLocalXML, so
    /// a new field needs a matching entry in each of these. The account number is stored encrypted,
    /// and only when the settings allow account numbers to be stored.
    /// </summary>
    class Liability : ItemBase
    {
        #region Variables

        /// <summary>
        /// Text fields start as empty strings rather than null; the AccountNumber checks in
        /// SetNodeValues compare against "" and leave the field at this value when the element is
        /// empty.
        /// </summary>
        private string _Description = "";
        private string _Source = "";
        private string _Lender = "";
        private string _LenderContactName = "";
        private string _LenderContactPhone = "";
        private string _LenderContactFax = "";
        private string _LenderContactEmail = "";
        private string _LiabilityType = "";
        private string _AccountNumber = "";
        private string _PaymentFrequency = "";
        private string _Note = "";
        /// <summary>
        /// The numeric fields start at 0 from the language default, and SetNodeValues also puts 0
        /// back when a stored value fails to parse, so on a new item a damaged element and a
        /// missing one load alike.
        /// </summary>
        private decimal _LiabilityAmount;
        private decimal _Portion;
        private decimal _InterestRate;
        private decimal _PaymentAmount;
        /// <summary>
        /// Term is the only whole-number field and is parsed with int.TryParse, so a stored value
        /// with a decimal point, such as 2.5, loads as 0.
        /// </summary>
        private int _Term;
        /// <summary>
        /// Both dates start as today with no time part, so a new liability compares equal to a
        /// freshly picked calendar date.
        /// </summary>
        private DateTime _StartDate = DateTime.Today.Date;
        private DateTime _EndDate = DateTime.Today.Date;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Every setter below follows one pattern: assign and set _isDirty only when the new value
        /// differs. String != is ordinal and case-sensitive, so changing "Bank" to "bank" marks the
        /// item dirty, while assigning the same text again does not.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                if (value != _Description)
                {
                    _Description = value;
                    _isDirty = true;
                }
            }
        }
        public string Source
        {
            get { return _Source; }
            set
            {
                if (value != _Source)
                {
                    _Source = value;
                    _isDirty = true;
                }
            }
        }
        public string Lender
        {
            get { return _Lender; }
            set
            {
                if (value != _Lender)
                {
                    _Lender = value;
                    _isDirty = true;
                }
            }
        }
        public string LenderContactName
        {
            get { return _LenderContactName; }
            set
            {
                if (value != _LenderContactName)
                {
                    _LenderContactName = value;
                    _isDirty = true;
                }
            }
        }
        public string LenderContactPhone
        {
            get { return _LenderContactPhone; }
            set
            {
                if (value != _LenderContactPhone)
                {
                    _LenderContactPhone = value;
                    _isDirty = true;
                }
            }
        }
        public string LenderContactFax
        {
            get { return _LenderContactFax; }
            set
            {
                if (value != _LenderContactFax)
                {
                    _LenderContactFax = value;
                    _isDirty = true;
                }
            }
        }
        public string LenderContactEmail
        {
            get { return _LenderContactEmail; }
            set
            {
                if (value != _LenderContactEmail)
                {
                    _LenderContactEmail = value;
                    _isDirty = true;
                }
            }
        }
        public string LiabilityType
        {
            get { return _LiabilityType; }
            set
            {
                if (value != _LiabilityType)
                {
                    _LiabilityType = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// The number is held in plain form in memory; encryption happens only when CompileLocalXML
        /// writes it out.
        /// </summary>
        public string AccountNumber
        {
            get { return _AccountNumber; }
            set
            {
                if (value != _AccountNumber)
                {
                    _AccountNumber = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Decimal equality ignores trailing zeros, so setting 1500.00 when the field holds 1500
        /// counts as no change: the field keeps its old scale and the item stays clean.
        /// </summary>
        public decimal LiabilityAmount
        {
            get { return _LiabilityAmount; }
            set
            {
                if (value != _LiabilityAmount)
                {
                    _LiabilityAmount = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// The part of the liability that belongs to this property, as a percentage.
        /// </summary>
        public decimal Portion
        {
            get { return _Portion; }
            set
            {
                if (value != _Portion)
                {
                    _Portion = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Term of the loan in whole years.
        /// </summary>
        public int Term
        {
            get { return _Term; }
            set
            {
                if (value != _Term)
                {
                    _Term = value;
                    _isDirty = true;
                }
            }
        }
        public decimal InterestRate
        {
            get { return _InterestRate; }
            set
            {
                if (value != _InterestRate)
                {
                    _InterestRate = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// DateTime != compares ticks, so a value carrying a time of day differs from the midnight
        /// value the field starts with and marks the item dirty.
        /// </summary>
        public DateTime StartDate
        {
            get { return _StartDate; }
            set
            {
                if (value != _StartDate)
                {
                    _StartDate = value;
                    _isDirty = true;
                }
            }
        }
        public DateTime EndDate
        {
            get { return _EndDate; }
            set
            {
                if (value != _EndDate)
                {
                    _EndDate = value;
                    _isDirty = true;
                }
            }
        }
        public string PaymentFrequency
        {
            get { return _PaymentFrequency; }
            set
            {
                if (value != _PaymentFrequency)
                {
                    _PaymentFrequency = value;
                    _isDirty = true;
                }
            }
        }
        public decimal PaymentAmount
        {
            get { return _PaymentAmount; }
            set
            {
                if (value != _PaymentAmount)
                {
                    _PaymentAmount = value;
                    _isDirty = true;
                }
            }
        }
        public string Note
        {
            get { return _Note; }
            set
            {
                if (value != _Note)
                {
                    _Note = value;
                    _isDirty = true;
                }
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The four arguments go to ItemBase unchanged; only the workpaper type is set here, and
        /// every field keeps its initial value until SetNodeValues or a setter changes it.
        /// </summary>
        public Liability(string strProfile, string strDisplayName, string strItemID, string strParentID)
            : base(strProfile, strDisplayName, strItemID, strParentID)
        {
            this._WorkpaperType = "Liability";
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Loading writes the backing fields directly, so reading a file never marks the item
        /// dirty. Free text is decoded; a number or date that does not parse falls back to 0 or to
        /// the profile start date.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // One date variable serves both date cases. DateTime.TryParse uses the current
            // culture, the same one ToShortDateString in WriteFields writes with, so dates read
            // back as written while the culture stays the same.
            DateTime dtDate;

            // Names with no matching case are ignored, so an element written under a spelling that
            // differs from these labels leaves its field at its old value without any error.
            switch (strNodeName)
            {
                case "Version":
                    this._VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    this._ProfileID = strNodeValue;
                    break;
                case "Description":
                    this._Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Source":
                    this._Source = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Lender":
                    this._Lender = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LenderContactName":
                    this._LenderContactName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LenderContactPhone":
                    this._LenderContactPhone = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LenderContactFax":
                    this._LenderContactFax = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LenderContactEmail":
                    this._LenderContactEmail = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LiabilityType":
                    this._LiabilityType = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PaymentFrequency":
                    this._PaymentFrequency = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Note":
                    this._Note = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AccountNumber":
                    // The stored number is encrypted. It is read back only when a key is present
                    // and storing is switched on; otherwise, or when it fails to decrypt, it is
                    // dropped. An empty element leaves the number as it is.
                    if (strNodeValue != "")
                    {
                        // Both conditions are read from txc at load time, and decryption uses the
                        // same validator-derived arguments as the Encrypt call in CompileLocalXML.
                        if (txc.HasKey && txc.StoreAccountNumber)
                        {
                            try
                            {
                                this._AccountNumber = TaxstarCrypto.Decrypt(strNodeValue,
                                    txc.Validator,
                                    txc.Validator.Substring(5, 10),
                                    "SHA1",
                                    2,
                                    txc.Validator.Substring(0, 16),
                                    256);
                            }
                            catch (Exception)
                            {
                                // The failure is swallowed here, so one unreadable number blanks
                                // that field but does not stop the rest of the item from loading.
                                this._AccountNumber = "";
                            }
                        }
                        else
                        {
                            this._AccountNumber = "";
                        }
                    }
                    break;
                case "AccountNumber_e":
                    // The plain form written by ExportLocalXML.
                    if (strNodeValue != "")
                    {
                        this._AccountNumber = DataHelper.DecodeString(strNodeValue);
                    }
                    break;
                case "LiabilityAmount":
                    // Parsing uses the current culture with the default number style, so
                    // "1,500.00" loads as 1500 where the comma is the group separator, while text
                    // with a currency sign fails and loads as 0.
                    if (!decimal.TryParse(strNodeValue, out this._LiabilityAmount))
                        this._LiabilityAmount = 0;
                    break;
                case "Portion":
                    if (!decimal.TryParse(strNodeValue, out this._Portion))
                        this._Portion = 0;
                    break;
                case "InterestRate":
                    if (!decimal.TryParse(strNodeValue, out this._InterestRate))
                        this._InterestRate = 0;
                    break;
                case "PaymentAmount":
                    if (!decimal.TryParse(strNodeValue, out this._PaymentAmount))
                        this._PaymentAmount = 0;
                    break;
                case "Term":
                    if (!int.TryParse(strNodeValue, out this._Term))
                        this._Term = 0;
                    break;
                case "StartDate":
                    // A date that fails to parse takes the start date of _Profile; one that parses
                    // keeps any time part the stored text carried.
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                        this._StartDate = dtDate;
                    else
                        this._StartDate = this._Profile.StartDate;
                    break;
                case "EndDate":
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                        this._EndDate = dtDate;
                    else
                        this._EndDate = this._Profile.StartDate;
                    break;
                // Created and Updated are read here; of the writers in this class only
                // ExportLocalXML writes them.
                case "Created":
                    this._Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    this._Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Writes this item's own elements into the saved XML. The account number is encrypted, or
        /// left empty when account numbers are not to be stored.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                // WriteFields runs first, so the account number element follows the shared fields,
                // and both branches write an AccountNumber element, so the saved file has the same
                // shape whatever the setting.
                WriteFields(xwriter);
                if (txc.StoreAccountNumber)
                {
                    // The arguments must match those in SetNodeValues exactly, or saved numbers
                    // can no longer be read back.
                    xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(this._AccountNumber,
                                txc.Validator,
                                txc.Validator.Substring(5, 10),
                                "SHA1",
                                2,
                                txc.Validator.Substring(0, 16),
                                256));
                }
                else
                {
                    // An empty element makes the next load skip the AccountNumber case body, so an
                    // item reloaded from this file has an empty account number.
                    xwriter.WriteElementString("AccountNumber", "");
                }
                return xwriter;
            }
            catch (Exception error)
            {
                // Any writer or encryption failure is rethrown as a Critical TXDataException
                // carrying the source and message of the original error.
                throw new TXDataException(ErrorSeverity.Critical, error.Source, "Liability XML compile error",
                    error.Message);
            }
        }

        /// <summary>
        /// Writes a complete Liability element, the name the profile import looks for. The account
        /// number goes out in plain form only when sensitive data is exported; otherwise a
        /// placeholder takes its place.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
        {
            try
            {
                // The element is opened and closed here, unlike CompileLocalXML, which writes
                // loose elements at the writer's current position.
                xwriter.WriteStartElement("Liability");
                WriteFields(xwriter);
                if (_exportSensitive)
                {
                    // Export uses EncodeString rather than encryption, so the exported number can
                    // be read without the validator; SetNodeValues reads it back through the
                    // AccountNumber_e case.
                    xwriter.WriteElementString("AccountNumber_e", DataHelper.EncodeString(this._AccountNumber));
                }
                else
                {
                    xwriter.WriteElementString("AccountNumber_e", "[Not exported]");
                }
                xwriter.WriteElementString("Created", this._Created);
                xwriter.WriteElementString("Updated", this._Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Critical, error.Source, "Liability export XML error",
                    error.Message);
            }
        }

        /// <summary>
        /// Element names here must match the SetNodeValues cases. Amounts go out through
        /// decimal.ToString in the current culture, which keeps the stored scale and writes no
        /// group separators, for example 1500.50, never 1,500.50.
        /// </summary>
        private void WriteFields(XmlWriter xwriter)
        {
            xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
            xwriter.WriteElementString("Source", DataHelper.EncodeString(this._Source));
            xwriter.WriteElementString("Lender", DataHelper.EncodeString(this._Lender));
            xwriter.WriteElementString("LenderContactName", DataHelper.EncodeString(this._LenderContactName));
            xwriter.WriteElementString("LenderContactPhone", DataHelper.EncodeString(this._LenderContactPhone));
            xwriter.WriteElementString("LenderContactFax", DataHelper.EncodeString(this._LenderContactFax));
            xwriter.WriteElementString("LenderContactEmail", DataHelper.EncodeString(this._LenderContactEmail));
            xwriter.WriteElementString("LiabilityType", DataHelper.EncodeString(this._LiabilityType));
            xwriter.WriteElementString("LiabilityAmount", this._LiabilityAmount.ToString());
            xwriter.WriteElementString("Portion", this._Portion.ToString());
            xwriter.WriteElementString("Term", this._Term.ToString());
            xwriter.WriteElementString("InterestRate", this._InterestRate.ToString());
            // A short date drops the time part.
            xwriter.WriteElementString("StartDate", this._StartDate.ToShortDateString());
            xwriter.WriteElementString("EndDate", this._EndDate.ToShortDateString());
            xwriter.WriteElementString("PaymentFrequency", DataHelper.EncodeString(this._PaymentFrequency));
            xwriter.WriteElementString("PaymentAmount", this._PaymentAmount.ToString());
            xwriter.WriteElementString("Note", DataHelper.EncodeString(this._Note));
        }

        /// <summary>
        /// The display name follows the description, as the property's liability list shows it.
        /// </summary>
        protected override void SetDisplayKey()
        {
            // The copy runs every time, so an empty description gives an empty display name,
            // unlike ManagedFundIncome, which falls back to a fixed name.
            this._DisplayName = this._Description;
        }

        #endregion Methods
    }
}
