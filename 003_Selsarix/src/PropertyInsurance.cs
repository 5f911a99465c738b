/*
 * Holds one insurance policy record as an item in a profile and moves it between memory, XML and a
 * PDF page. The public properties edit the private fields and set the inherited _isDirty flag.
 * SetNodeValues loads the fields one XML element at a time, and the three writers produce the same
 * elements in the same order. ExportLocalXML also wraps them in a PropertyInsurance element.
 * PrintToPdf renders the same fields as labelled lines in a MigraDoc section. The element names
 * written and the case labels read must stay identical, or a saved value is silently dropped on
 * reload.
 */
using System;
using System.Xml;
using System.Windows.Controls;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class PropertyInsurance : ItemBase
    {
        #region Variables

        /// <summary>
        /// Text fields start as empty strings rather than null, so the writers and the PDF code can
        /// use them without null checks. On load, an element that is absent leaves these defaults
        /// in place.
        /// </summary>
        private string _Description = "";
        private string _PolicyType = "";
        private string _Insurer = "";
        private string _PolicyNumber = "";
        /// <summary>
        /// Both policy dates default to the day the object is built. Today already carries a
        /// midnight time, so the extra .Date changes nothing.
        /// </summary>
        private DateTime _PolicyStartDate = DateTime.Today.Date;
        private DateTime _PolicyRenewalDate = DateTime.Today.Date;
        private string _PaymentFrequency = "";
        /// <summary>
        /// The amounts default to 0. They are rounded to two decimals only when written or printed,
        /// never when stored.
        /// </summary>
        private decimal _PremiumAmount;
        private decimal _ExcessAmount;
        private string _BrokerCompany = "";
        private string _BrokerContact = "";
        private string _BrokerPhone = "";
        private string _BrokerFax = "";
        private string _BrokerEmail = "";
        private string _PolicyNote = "";
        
        #endregion Variables

        #region Properties

        /// <summary>
        /// Every string and decimal setter marks the item dirty even when the new value equals the
        /// old one. So merely re-assigning a field from a form counts as an edit.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                _isDirty = true;
            }
        }        
        public string PolicyType
        {
            get { return _PolicyType; }
            set
            {
                _PolicyType = value;
                _isDirty = true;
            }
        }        
        public string Insurer
        {
            get { return _Insurer; }
            set
            {
                _Insurer = value; 
                _isDirty = true;
            }
        }
        public string PolicyNumber
        {
            get { return _PolicyNumber; }
            set
            {
                _PolicyNumber = value;
                _isDirty = true;
            }
        }
        public DateTime PolicyStartDate
        {
            get { return _PolicyStartDate; }
            set
            {
                // Unlike the other setters, the date setters compare first. Assigning the same
                // date again leaves _isDirty unchanged, so a date picker re-posting its value does
                // not flag the item.
                if (value != _PolicyStartDate)
                {
                    _PolicyStartDate = value;
                     _isDirty = true;
                }
            }
        }
        public DateTime PolicyRenewalDate
        {
            get { return _PolicyRenewalDate; }
            set
            {
                // The same compare-before-set rule as the start date. Only a real change to the
                // renewal date marks the item dirty.
                if (value != _PolicyRenewalDate)
                {
                    _PolicyRenewalDate = value;
                    _isDirty = true;
                }
            }
        }        
        public string PaymentFrequency
        {
            get { return _PaymentFrequency; }
            set
            {
                _PaymentFrequency = value;
                _isDirty = true;
            }
        }
        public decimal PremiumAmount
        {
            get { return _PremiumAmount; }
            set
            {
                _PremiumAmount = value;
                _isDirty = true;
            }
        }
        public decimal ExcessAmount
        {
            get { return _ExcessAmount; }
            set
            {
                _ExcessAmount = value;
                _isDirty = true;
            }
        }        
        public string BrokerCompany
        {
            get { return _BrokerCompany; }
            set
            {
                _BrokerCompany = value;
                _isDirty = true;
            }
        }        
        public string BrokerContact
        {
            get { return _BrokerContact; }
            set
            {
                _BrokerContact = value;
                _isDirty = true;
            }
        }              
        public string BrokerPhone
        {
            get { return _BrokerPhone; }
            set
            {
                _BrokerPhone = value;
                _isDirty = true;
            }
        }
        public string BrokerFax
        {
            get { return _BrokerFax; }
            set
            {
                _BrokerFax = value;
                _isDirty = true;
            }
        }           
        public string BrokerEmail
        {
            get { return _BrokerEmail; }
            set
            {
                _BrokerEmail = value;
                _isDirty = true;
            }
        }        
        public string PolicyNote
        {
            get { return _PolicyNote; }
            set
            {
                _PolicyNote = value;
                _isDirty = true;
            }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Every constructor sets the workpaper type to "Insurance" after the base constructor has
        /// run. A new constructor must do the same, or the item keeps whatever type the base
        /// leaves.
        /// </summary>
        public PropertyInsurance()
        {
            this._WorkpaperType = "Insurance";
        }
        public PropertyInsurance(string strProfile, string strDisplayName, string strItemID)
            : base(strProfile, strDisplayName, strItemID)
        {
            this._WorkpaperType = "Insurance";
        }
        public PropertyInsurance(string strProfile, string strDisplayName, string strItemID, string strParentID)
            : base(strProfile, strDisplayName, strItemID, strParentID)
        {
            this._WorkpaperType = "Insurance";
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Receives one element name and its text at a time and stores it straight into the backing
        /// field. It bypasses the properties, so loading never sets _isDirty. Names with no case,
        /// including ones from other item types, are ignored without error.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            DateTime dtDate;

            switch (strNodeName)
            {
                // Version, ProfileID, Created and Updated fill inherited fields. This class reads
                // them here but never writes them.
                case "Version":
                    this._VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    this._ProfileID = strNodeValue;
                    break;
                // Description, PolicyType, Insurer, PolicyNumber, the broker company and contact,
                // and the note are stored through DataHelper.EncodeString. They are decoded here
                // to match. PaymentFrequency, phone, fax and email are written raw, so they are
                // read raw.
                case "Description":
                    this._Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PolicyType":
                    this._PolicyType = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Insurer":
                    this._Insurer = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PolicyNumber":
                    this._PolicyNumber = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PolicyStartDate":
                    // Dates are written with ToShortDateString and parsed with DateTime.TryParse,
                    // both using the current culture. A file saved under one date order and read
                    // under another may parse to a different day or fail. An empty or unparseable
                    // value falls back to the profile's start date, not to today.
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                        this._PolicyStartDate = dtDate;
                    else
                        this._PolicyStartDate = this._Profile.StartDate;
                    break;
                case "PolicyRenewalDate":
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                        this._PolicyRenewalDate = dtDate;
                    else
                        this._PolicyRenewalDate = this._Profile.StartDate;
                    break;
                case "PaymentFrequency":
                    this._PaymentFrequency = strNodeValue;
                    break;
                case "PremiumAmount":
                    // A value that fails decimal.TryParse, such as an empty element, becomes 0 and
                    // raises no error. Parsing uses the current culture, matching how the "F2"
                    // writer formats it.
                    decimal decPremiumValue = 0;
                    if (decimal.TryParse(strNodeValue, out decPremiumValue))
                        this._PremiumAmount = decPremiumValue;
                    else
                        this._PremiumAmount = 0;
                    break;
                case "ExcessAmount":
                    decimal decExcessValue = 0;
                    if (decimal.TryParse(strNodeValue, out decExcessValue))
                        this._ExcessAmount = decExcessValue;
                    else
                        this._ExcessAmount = 0;
                    break;
                case "BrokerCompany":
                    this._BrokerCompany = DataHelper.DecodeString(strNodeValue);
                    break;
                case "BrokerContact":
                    this._BrokerContact = DataHelper.DecodeString(strNodeValue);
                    break;
                case "BrokerPhone":
                    this._BrokerPhone = strNodeValue;
                    break;
                case "BrokerFax":
                    this._BrokerFax = strNodeValue;
                    break;
                case "BrokerEmail":
                    this._BrokerEmail = strNodeValue;
                    break;
                case "PolicyNote":
                    this._PolicyNote = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Created":
                    this._Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    this._Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Writes the policy fields as sibling elements under whatever element the caller has open.
        /// The order matches SetNodeValues, though reading does not depend on order. Any writer
        /// failure is rethrown as a critical TXDataException carrying the original source and
        /// message.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                xwriter.WriteElementString("PolicyType", DataHelper.EncodeString(this._PolicyType));
                xwriter.WriteElementString("Insurer", DataHelper.EncodeString(this._Insurer));
                xwriter.WriteElementString("PolicyNumber", DataHelper.EncodeString(this._PolicyNumber));
                // ToShortDateString drops the time of day. A policy date loaded with a time part
                // comes back at midnight after a save and reload.
                xwriter.WriteElementString("PolicyStartDate", this._PolicyStartDate.ToShortDateString());
                xwriter.WriteElementString("PolicyRenewalDate", this._PolicyRenewalDate.ToShortDateString());
                xwriter.WriteElementString("PaymentFrequency", this._PaymentFrequency);
                // The "F2" format rounds to two decimal places. For example, 123.456 is written as
                // "123.46" and reloads as 123.46, so extra precision is lost on the first save.
                xwriter.WriteElementString("PremiumAmount", this._PremiumAmount.ToString("F2"));
                xwriter.WriteElementString("ExcessAmount", this._ExcessAmount.ToString("F2"));
                xwriter.WriteElementString("BrokerCompany", DataHelper.EncodeString(this._BrokerCompany));
                xwriter.WriteElementString("BrokerContact", DataHelper.EncodeString(this._BrokerContact));
                xwriter.WriteElementString("BrokerPhone", this._BrokerPhone);
                xwriter.WriteElementString("BrokerFax", this._BrokerFax);
                xwriter.WriteElementString("BrokerEmail", this._BrokerEmail);
                xwriter.WriteElementString("PolicyNote", DataHelper.EncodeString(this._PolicyNote));
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Critical, error.Source, "PropertyInsurance XML compile error",
                    error.Message);
            }
        }
        /// <summary>
        /// Produces the same elements as WriteXML but on a plain XmlWriter, and returns that same
        /// writer so the caller can keep writing. Its error text differs from WriteXML, which helps
        /// tell the two paths apart in a log. A field added to one writer must be added to all
        /// three.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                xwriter.WriteElementString("PolicyType", DataHelper.EncodeString(this._PolicyType));
                xwriter.WriteElementString("Insurer", DataHelper.EncodeString(this._Insurer));
                xwriter.WriteElementString("PolicyNumber", DataHelper.EncodeString(this._PolicyNumber));
                xwriter.WriteElementString("PolicyStartDate", this._PolicyStartDate.ToShortDateString());
                xwriter.WriteElementString("PolicyRenewalDate", this._PolicyRenewalDate.ToShortDateString());
                xwriter.WriteElementString("PaymentFrequency", this._PaymentFrequency);
                xwriter.WriteElementString("PremiumAmount", this._PremiumAmount.ToString("F2"));
                xwriter.WriteElementString("ExcessAmount", this._ExcessAmount.ToString("F2"));
                xwriter.WriteElementString("BrokerCompany", DataHelper.EncodeString(this._BrokerCompany));
                xwriter.WriteElementString("BrokerContact", DataHelper.EncodeString(this._BrokerContact));
                xwriter.WriteElementString("BrokerPhone", this._BrokerPhone);
                xwriter.WriteElementString("BrokerFax", this._BrokerFax);
                xwriter.WriteElementString("BrokerEmail", this._BrokerEmail);
                xwriter.WriteElementString("PolicyNote", DataHelper.EncodeString(this._PolicyNote));
                return xwriter;
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Critical, error.Source, "Insurance XML compile error",
                    error.Message);
            }
        }
        
        /// <summary>
        /// Unlike the two overrides, this method opens and closes its own PropertyInsurance
        /// element. Each call emits one self-contained record, so several policies can be exported
        /// one after another under a parent element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("PropertyInsurance");
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                xwriter.WriteElementString("PolicyType", DataHelper.EncodeString(this._PolicyType));
                xwriter.WriteElementString("Insurer", DataHelper.EncodeString(this._Insurer));
                xwriter.WriteElementString("PolicyNumber", DataHelper.EncodeString(this._PolicyNumber));
                xwriter.WriteElementString("PolicyStartDate", this._PolicyStartDate.ToShortDateString());
                xwriter.WriteElementString("PolicyRenewalDate", this._PolicyRenewalDate.ToShortDateString());
                xwriter.WriteElementString("PaymentFrequency", this._PaymentFrequency);
                xwriter.WriteElementString("PremiumAmount", this._PremiumAmount.ToString("F2"));
                xwriter.WriteElementString("ExcessAmount", this._ExcessAmount.ToString("F2"));
                xwriter.WriteElementString("BrokerCompany", DataHelper.EncodeString(this._BrokerCompany));
                xwriter.WriteElementString("BrokerContact", DataHelper.EncodeString(this._BrokerContact));
                xwriter.WriteElementString("BrokerPhone", this._BrokerPhone);
                xwriter.WriteElementString("BrokerFax", this._BrokerFax);
                xwriter.WriteElementString("BrokerEmail", this._BrokerEmail);
                xwriter.WriteElementString("PolicyNote", DataHelper.EncodeString(this._PolicyNote));
                // This closes the PropertyInsurance element opened above. An exception thrown
                // between the two leaves that element open on the writer before it is rethrown.
                xwriter.WriteEndElement();
            }
            catch (Exception error)
            {
                throw new TXDataException(ErrorSeverity.Critical, error.Source, "Insurance XML compile error",
                    error.Message);
            }
        }
        
        /// <summary>
        /// The display name simply mirrors the description. An empty description therefore gives an
        /// empty display name.
        /// </summary>
        protected override void SetDisplayKey()
        {
             this._DisplayName = this._Description;
        }
        
        public void TX15Import(XmlReader xr)
        {
            
        }
        
        /// <summary>
        /// Appends one paragraph to the given section and builds every field as a label, two tabs
        /// and a value, ending with a line break. All text is 10 point and not bold, except the
        /// broker heading.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sect)
        {            
            MigraDoc.DocumentObjectModel.Paragraph para = sect.AddParagraph();

            para.AddFormattedText("Description: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_Description, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();            
            para.AddFormattedText("Policy type: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PolicyType, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Insurer: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_Insurer, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("PolicyNumber: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PolicyNumber, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Policy start date: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PolicyStartDate.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Policy renewal date: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PolicyRenewalDate.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Payment frequency: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PaymentFrequency, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Premium amount: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            // Amounts print with the same "F2" rounding as the XML. For example, a premium of 1200
            // prints as "1200.00".
            para.AddFormattedText(_PremiumAmount.ToString("F2"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            para.AddFormattedText("Excess amount: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_ExcessAmount.ToString("F2"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();
            // The broker heading always prints, even when no broker detail follows it. Its
            // trailing tabs add nothing visible before the line break.
            para.AddFormattedText("Insurance Broker ", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddLineBreak();
            // All five broker lines depend on the company field alone. A contact, phone, fax or
            // email entered without a company name is left out of the PDF entirely.
            if (_BrokerCompany != "")
            {
                para.AddFormattedText("Broker company: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_BrokerCompany, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Broker contact: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_BrokerContact, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Broker phone: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_BrokerPhone, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Broker fax: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_BrokerFax, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Broker email: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_BrokerEmail, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak(); 
            }
            // The note is printed after the broker block whether or not it is empty. An empty note
            // leaves just the label on its line.
            para.AddFormattedText("Policy note: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddTab();
            para.AddFormattedText(_PolicyNote, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddLineBreak();   
        }

        #endregion Methods   
    }
}
