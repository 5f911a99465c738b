/*
 * Keeps one partnership's details in memory and moves them between formats: SetNodeValues loads
 * saved node values, WriteXML and CompileLocalXML write the stored element set, ExportLocalXML
 * writes a wrapped export, TX15Import reads an import document with its own element names, and
 * PrintToPdf lays the fields out in a MigraDoc section. Every property setter marks the item dirty
 * on change, while the loaders assign backing fields directly. The TFN is held as plain text in
 * memory and is encrypted with TaxstarCrypto, keyed by txc.Validator, when WriteXML or
 * CompileLocalXML write it with StoreTFN on. The profile's tax jurisdiction decides which rows are
 * printed.
 */
using System;
using System.IO;
using System.Xml;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Partnership asset workpaper built on ItemBase; members used here but not declared in this
    /// class, such as _isDirty, _WorkpaperType, _Profile, _Created, _Updated and txc, are
    /// inherited.
    /// </summary>
    class Partnership : ItemBase
    {
        private string _Name = "";
        /// <summary>
        /// Each property setter in this class follows the same rule: _isDirty is set only when the
        /// new value differs, so assigning an equal value leaves the item clean. SetNodeValues and
        /// TX15Import write the backing fields directly, so loading never sets the flag.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value != _Name)
                {
                    this._Name = value;
                    this._isDirty = true;
                }
            }
        }

        private string _Owner = "";
        public string Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                if (value != _Owner)
                {
                    this._Owner = value;
                    this._isDirty = true;
                }
            }
        }

        private string _Description = "";
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (value != _Description)
                {
                    this._Description = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// _TFN holds the plain number in memory. WriteXML and CompileLocalXML encrypt it on the
        /// way out, while ExportLocalXML and PrintToPdf can emit it unencrypted when sensitive
        /// output is requested.
        /// </summary>
        private string _TFN = "";
        public string TFN
        {
            get
            {
                return _TFN;
            }
            set
            {
                if (value != _TFN)
                {
                    this._TFN = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Ownership starts at 100, and each load path that cannot parse a value falls back to the
        /// same 100. A missing or bad value therefore prints as 100.0000%.
        /// </summary>
        private decimal _Ownership = 100;
        public decimal Ownership
        {
            get
            {
                return _Ownership;
            }
            set
            {
                if (value != _Ownership)
                {
                    this._Ownership = value;
                    this._isDirty = true;
                }
            }
        }
        /// <summary>
        /// EIN, IRSCentre and the partner fields below are plain strings. PrintToPdf prints them
        /// only in its USA block, but they are stored and exported for every jurisdiction.
        /// </summary>
        private string _EIN = "";
        public string EIN
        {
            get { return _EIN; }
            set
            {
                if (value != _EIN)
                {
                    _EIN = value;
                    _isDirty = true;
                }
            }
        }

        private string _IRSCentre = "";
        public string IRSCentre
        {
            get { return _IRSCentre; }
            set
            {
                if (value != _IRSCentre)
                {
                    _IRSCentre = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Booleans are written to XML as "Y" or "N" and read back as true only for "Y".
        /// </summary>
        private bool _IsSCorp = false;
        public bool IsSCorp
        {
            get { return _IsSCorp; }
            set
            {
                if (value != _IsSCorp)
                {
                    _IsSCorp = value;
                    _isDirty = true;
                }
            }
        }

        private bool _IsForeignPartnership = false;
        public bool IsForeignPartnership
        {
            get { return _IsForeignPartnership; }
            set
            {
                if (value != _IsForeignPartnership)
                {
                    _IsForeignPartnership = value;
                    _isDirty = true;
                }
            }
        }

        private bool _isPTP = false;
        public bool IsPTP
        {
            get { return _isPTP; }
            set
            {
                if (value != _isPTP)
                {
                    _isPTP = value;
                    _isDirty = true;
                }
            }
        }

        private string _PartnerIdentifier = "";
        public string PartnerIdentifier
        {
            get { return _PartnerIdentifier; }
            set
            {
                if (value != _PartnerIdentifier)
                {
                    _PartnerIdentifier = value;
                    _isDirty = true;
                }
            }
        }

        private string _PartnerType = "";
        public string PartnerType
        {
            get { return _PartnerType; }
            set
            {
                if (value != _PartnerType)
                {
                    _PartnerType = value;
                    _isDirty = true;
                }
            }
        }
        private string _PartnerDomicile = "";

        public string PartnerDomicile
        {
            get { return _PartnerDomicile; }
            set
            {
                if (value != _PartnerDomicile)
                {
                    _PartnerDomicile = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// All three constructors set the same workpaper type label; the two with arguments first
        /// pass the profile, and a display name, on to ItemBase.
        /// </summary>
        public Partnership()
        {
            this._WorkpaperType = "Partnership Details";
        }
        public Partnership(string strProfile): base(strProfile)
        {
            this._WorkpaperType = "Partnership Details";
        }
        public Partnership(string strProfile, string _DisplayName) : base(strProfile, _DisplayName)
        {
            this._WorkpaperType = "Partnership Details";
        }
        /// <summary>
        /// Called with one node name and value at a time. Text nodes pass through
        /// DataHelper.DecodeString, while Version, ProfileID, TFN and Ownership use the raw value.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                // C# matches cases regardless of where default is placed, so listing it first
                // still catches only unlisted names, which return without any change.
                default: return;
                case "Version":
                    // Version goes to _VersionReceived; this class never writes a Version element
                    // itself.
                    this._VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    this._ProfileID = strNodeValue;
                    break;
                case "Name":
                    this._Name = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Owner":
                    this._Owner = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Description":
                    this._Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "TFN":
                    // An empty TFN node leaves _TFN untouched, including the empty element
                    // WriteXML writes when StoreTFN is off.
                    if (strNodeValue != "")
                    {
                        // Decryption is tried only when txc reports both HasKey and StoreTFN.
                        // Otherwise the stored cipher text is discarded and _TFN becomes empty.
                        if (this.txc.HasKey && this.txc.StoreTFN)
                        {
                            try
                            {
                                // These arguments must match the Encrypt calls in WriteXML and
                                // CompileLocalXML. Validator is the pass phrase, its characters 5
                                // to 14 are the salt, and its first 16 characters are the IV,
                                // which Decrypt ASCII-encodes to 16 bytes to fit Rijndael's
                                // default 128-bit block. The key is derived with SHA1, 2
                                // iterations and 256 bits. Validator needs at least 16 characters,
                                // or Substring throws and the catch below clears the TFN.
                                this._TFN = TaxstarCrypto.Decrypt(strNodeValue, txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256);
                            }
                            catch(Exception)
                            {
                                // Any exception from decryption, such as text that is not valid
                                // Base64, is swallowed here, and the TFN loads as empty instead of
                                // stopping the load.
                                this._TFN = "";
                            }
                        }
                        else
                        {
                            this._TFN = "";
                        }
                    }
                    break;
                case "TFN_e":
                    // TFN_e is the element ExportLocalXML writes, holding the number unencrypted,
                    // so it is decoded here rather than decrypted.
                    if (strNodeValue != "") this._TFN = DataHelper.DecodeString(strNodeValue);
                    break;
                case "EIN":
                    this._EIN = DataHelper.DecodeString(strNodeValue);
                    break;
                case "IRSCentre":
                    this._IRSCentre = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PartnerIdentifier":
                    this._PartnerIdentifier = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PartnerType":
                    this._PartnerType = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PartnerDomicile":
                    this._PartnerDomicile = DataHelper.DecodeString(strNodeValue);
                    break;
                case "IsSCorp":
                    // Any decoded value other than "Y", including an empty one, gives false.
                    this._IsSCorp = (DataHelper.DecodeString(strNodeValue) == "Y");
                    break;
                case "IsForeignPartnership":
                    this._IsForeignPartnership = (DataHelper.DecodeString(strNodeValue) == "Y");
                    break;
                case "IsPTP":
                    this._isPTP = (DataHelper.DecodeString(strNodeValue) == "Y");
                    break;
                case "Ownership":
                    // Ownership is parsed from the raw value with decimal.TryParse under the
                    // current culture. Text that does not parse, such as an empty node, resets it
                    // to 100.
                    string value = strNodeValue;
                    decimal decVal;
                    if (decimal.TryParse(value, out decVal))
                    {
                        this._Ownership = decVal;
                    }
                    else
                    {
                        this._Ownership = 100m;
                    }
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
        /// Writes the persisted elements onto a writer the caller has already positioned. It adds
        /// no wrapping element, and Created and Updated are not written here.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                // With StoreTFN off, an empty TFN element is written, which SetNodeValues reads
                // back without touching _TFN.
                if (txc.StoreTFN)
                {
                    // If these parameters are changed, the Decrypt call in SetNodeValues must
                    // change with them; otherwise saved TFNs fail to decrypt and load as empty.
                    xwriter.WriteElementString("TFN", TaxstarCrypto.Encrypt(_TFN, this.txc.Validator, this.txc.Validator.Substring(5, 10), "SHA1", 2, this.txc.Validator.Substring(0, 16), 256));
                }
                else
                {
                    xwriter.WriteElementString("TFN", "");
                }
                xwriter.WriteElementString("EIN", DataHelper.EncodeString(_EIN));
                xwriter.WriteElementString("IRSCentre", DataHelper.EncodeString(_IRSCentre));
                xwriter.WriteElementString("PartnerIdentifier", DataHelper.EncodeString(_PartnerIdentifier));
                xwriter.WriteElementString("PartnerType", DataHelper.EncodeString(_PartnerType));
                xwriter.WriteElementString("PartnerDomicile", DataHelper.EncodeString(_PartnerDomicile));
                if (this._IsSCorp)
                {
                    xwriter.WriteElementString("IsSCorp", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsSCorp", "N");
                }
                if (this._IsForeignPartnership)
                {
                    xwriter.WriteElementString("IsForeignPartnership", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsForeignPartnership", "N");
                }
                if (this._isPTP)
                {
                    xwriter.WriteElementString("IsPTP", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsPTP", "N");
                }
                // Ownership is written with decimal.ToString() and read back by decimal.TryParse
                // in SetNodeValues. For example, 33.3333 is written as "33.3333" where the
                // culture's decimal separator is a point.
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
            }
            catch (Exception excep)
            {
                // Any writer or encryption failure is rethrown as a severe TXDataException
                // carrying the original source and message; the original exception object is not
                // passed on.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, excep.Source, "Partnership XML compile error", excep.Message);
            }
        }
        /// <summary>
        /// Writes the same elements as WriteXML, but to a general XmlWriter. The two bodies must
        /// stay in step with each other and with SetNodeValues for saved data to load back.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                if (txc.StoreTFN)
                {
                    xwriter.WriteElementString("TFN", TaxstarCrypto.Encrypt(_TFN, this.txc.Validator, this.txc.Validator.Substring(5, 10), "SHA1", 2, this.txc.Validator.Substring(0, 16), 256));
                }
                else
                {
                    xwriter.WriteElementString("TFN", "");
                }
                xwriter.WriteElementString("EIN", DataHelper.EncodeString(_EIN));
                xwriter.WriteElementString("IRSCentre", DataHelper.EncodeString(_IRSCentre));
                xwriter.WriteElementString("PartnerIdentifier", DataHelper.EncodeString(_PartnerIdentifier));
                xwriter.WriteElementString("PartnerType", DataHelper.EncodeString(_PartnerType));
                xwriter.WriteElementString("PartnerDomicile", DataHelper.EncodeString(_PartnerDomicile));
                if (this._IsSCorp)
                {
                    xwriter.WriteElementString("IsSCorp", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsSCorp", "N");
                }
                if (this._IsForeignPartnership)
                {
                    xwriter.WriteElementString("IsForeignPartnership", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsForeignPartnership", "N");
                }
                if (this._isPTP)
                {
                    xwriter.WriteElementString("IsPTP", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsPTP", "N");
                }
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                // Returning the same writer lets the caller keep writing after these elements; on
                // failure the exception below is thrown instead.
                return xwriter;
            }
            catch (Exception excep)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, excep.Source, "Partnership XML compile error", excep.Message);
            }
        }
        /// <summary>
        /// Writes a self-contained Partnership_Details element. Unlike WriteXML, it includes
        /// Created and Updated and writes the TFN readably under TFN_e rather than encrypted under
        /// TFN, so reading an export does not depend on the Validator key.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
        {
            try
            {
                xwriter.WriteStartElement("Partnership_Details");
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                // _exportSensitive decides whether the held number or the fixed text "[Not
                // exported]" is written; the value goes out as held, without
                // DataHelper.EncodeString.
                if (_exportSensitive)
                {
                    xwriter.WriteElementString("TFN_e", _TFN);
                }
                else
                {
                    xwriter.WriteElementString("TFN_e", "[Not exported]");
                }
                xwriter.WriteElementString("EIN", DataHelper.EncodeString(_EIN));
                xwriter.WriteElementString("IRSCentre", DataHelper.EncodeString(_IRSCentre));
                xwriter.WriteElementString("PartnerIdentifier", DataHelper.EncodeString(_PartnerIdentifier));
                xwriter.WriteElementString("PartnerType", DataHelper.EncodeString(_PartnerType));
                xwriter.WriteElementString("PartnerDomicile", DataHelper.EncodeString(_PartnerDomicile));
                if (this._IsSCorp)
                {
                    xwriter.WriteElementString("IsSCorp", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsSCorp", "N");
                }
                if (this._IsForeignPartnership)
                {
                    xwriter.WriteElementString("IsForeignPartnership", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsForeignPartnership", "N");
                }
                if (this._isPTP)
                {
                    xwriter.WriteElementString("IsPTP", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsPTP", "N");
                }
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                xwriter.WriteElementString("Created", this._Created);
                xwriter.WriteElementString("Updated", this._Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception excep)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, excep.Source, "Partnership XML compile error", excep.Message);
            }
        }
        /// <summary>
        /// The display key for this item is the partnership name as it stands when this runs.
        /// </summary>
        protected override void SetDisplayKey()
        {
            this._DisplayName = this._Name;
        }
        /// <summary>
        /// Reads an import document element by element, picking out five recognised names and
        /// ignoring the rest. Unlike SetNodeValues, strings are taken as read, without
        /// DataHelper.DecodeString, and _isDirty is not set.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                // The loop keeps calling Read until it returns false at the end of the input, so
                // the whole reader from its current position is consumed.
                while(xr.Read())
                {
                    if(xr.NodeType == XmlNodeType.Element)
                    {
                        string strElementName = xr.Name;
                        switch(strElementName)
                        {
                            // Inside this switch, continue jumps to the next xr.Read() of the
                            // enclosing while loop, which has the same effect as break here.
                            default: continue;
                            case "partnership_name":
                                // ReadString returns the element's text content and moves the
                                // reader past it, stopping at the first child element.
                                this._Name = xr.ReadString();
                                break;
                            case "owners_names":
                                this._Owner = xr.ReadString();
                                break;
                            case "desc_main_business":
                                this._Description = xr.ReadString();
                                break;
                            case "partnership_tfn":
                                // With StoreTFN off, the imported number is skipped and any
                                // existing _TFN is kept.
                                if(txc.StoreTFN)
                                {
                                    this._TFN = xr.ReadString();
                                }
                                break;
                            case "ownership_share":
                                // TryParse overwrites the 100m starting value even when it fails,
                                // setting it to 0, so the failure branch assigns 100 explicitly.
                                // For example, "12.5" gives 12.5 and "abc" gives 100.
                                decimal decOwn = 100m;
                                if (!decimal.TryParse(xr.ReadString(), out decOwn))
                                {
                                    _Ownership = 100m;
                                }
                                else
                                {
                                    _Ownership = decOwn;
                                }
                                break;
                            // These two names are listed but only move on to the next node, the
                            // same as unlisted names.
                            case "date_valuation":
                            case "partnership_value":
                                continue;
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                // Any reader or parse failure is rethrown as a severe TXDataException with an
                // import-specific message.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, excep.Source, "Partnership import XML error", excep.Message);
            }
        }
        /// <summary>
        /// Appends one paragraph describing the partnership to sectEmp, then an empty paragraph.
        /// Each row is a label, some tabs, the value at 10 point and a line break. Jurisdiction
        /// "Australia" adds the TFN row and "USA" adds the US block, so any other jurisdiction gets
        /// only the common rows.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp, bool _exportSensitive)
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = sectEmp.AddParagraph();
            // The heading is bold at 12 point; all later runs are set explicitly to NotBold at 10
            // point.
            paragraph.AddFormattedText("Partnership Asset", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();
            // Tab counts differ by label, from one to four, and no tab stops are set here, so the
            // value column depends on the section's own tab settings and each label's length.
            paragraph.AddFormattedText("Partnership name: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddFormattedText(this._Name, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            paragraph.AddFormattedText("Description: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddFormattedText(this._Description, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            // The jurisdiction test is an exact, case-sensitive string comparison on the profile.
            if(this._Profile.TaxJurisdiction == "Australia")
            {
                paragraph.AddFormattedText("Tax File Number: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddTab();
                // Without _exportSensitive the row is still printed, but it shows "[Not printed]"
                // instead of the number.
                if(_exportSensitive)
                {
                    paragraph.AddFormattedText(this._TFN, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                else
                {
                    paragraph.AddFormattedText("[Not printed]", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                paragraph.AddLineBreak();
            }
            paragraph.AddFormattedText("Other Owner/s: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddFormattedText(this._Owner, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            // The USA block prints eight rows: the S/P flag, IRS centre, foreign flag, EIN,
            // publicly traded flag, partner identifier, partner type and partner domicile.
            if(this._Profile.TaxJurisdiction == "USA")
            {
                paragraph.AddFormattedText("Partnership or S Corp: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                // IsSCorp prints "S" when true and "P" otherwise, matching the row's label.
                if(this._IsSCorp == true)
                {
                    paragraph.AddFormattedText("S", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                else
                {
                    paragraph.AddFormattedText("P", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("IRS Centre where files return: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddFormattedText(this._IRSCentre, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Foreign Partnership: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddTab();
                if (this._IsForeignPartnership == true)
                {
                    paragraph.AddFormattedText("Y", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                else
                {
                    paragraph.AddFormattedText("N", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Employer Identification Number: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddFormattedText(this._EIN, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Publicly Traded Partnership: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                if (this._isPTP == true)
                {
                    paragraph.AddFormattedText("Y", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                else
                {
                    paragraph.AddFormattedText("N", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                }
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Partner Identification Number: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddFormattedText(this._PartnerIdentifier, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Partner Type: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddFormattedText(this._PartnerType, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("Partner Domestic/Foreign: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddFormattedText(this._PartnerDomicile, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paragraph.AddLineBreak();
            }
            paragraph.AddFormattedText("My Ownership: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            // N4 gives four decimals with the current culture's group separators. For example, an
            // ownership of 50 prints as 50.0000, and 1234.5 as 1,234.5000 under comma grouping,
            // followed by a separate % run.
            paragraph.AddFormattedText(this._Ownership.ToString("N4"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddFormattedText("%", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            paragraph.AddFormattedText("Asset created: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddFormattedText(this._Created, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            paragraph.AddFormattedText("Asset updated: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddFormattedText(this._Updated, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paragraph.AddLineBreak();
            // An empty paragraph after the block separates it from whatever the caller adds next.
            sectEmp.AddParagraph("");
        }
    }
}
