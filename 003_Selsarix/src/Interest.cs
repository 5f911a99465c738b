/*
 * Interest keeps one deposit account's details (description, institution, account name, number,
 * type, BSB, routing number and share of income) for a profile and moves them between memory,
 * profile XML, export XML, an imported XML format and a PDF report. Property setters mark the item
 * dirty only when a value really changes, while the loaders assign the backing fields directly and
 * so leave the dirty flag alone. SetNodeValues is the reader for single nodes: it restores what
 * WriteXML and CompileLocalXML write, where the account number is encrypted from txc.Validator,
 * and it also reads the AccountNumber_e node that ExportLocalXML writes. TX15Import fills the same
 * fields from a reader positioned on the other format, and PrintToPdf lays the fields out as one
 * formatted paragraph.
 */
using System;
using System.Windows;
using System.Xml;

using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;


namespace Selsarix
{
    /// <summary>
    /// The interest object holds interest earned from deposit accounts at institutions
    /// </summary>
    class Interest : ItemBase
    {
        /// <summary>
        /// Holds the text that SetDisplayKey copies into the display name, so navigators list the
        /// account under its description.
        /// </summary>
        private string _Description = "";
        /// <summary>
        /// Gets or sets the description of the interest account
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                // An assignment equal to the current value changes nothing, so _isDirty is not
                // raised. A new description first refreshes the display name and then marks the
                // item dirty.
                if (value != _Description)
                {
                    _Description = value;
                    SetDisplayKey();
                    _isDirty = true;
                }
            }
        }

        private string _Institution = "";
        /// <summary>
        /// Gets or sets the name of institution where interest was earned
        /// </summary>
        public string Institution
        {
            get
            {
                return _Institution;
            }
            set
            {
                if (value != _Institution)
                {
                    _Institution = value;
                    _isDirty = true;
                }
            }
        }

        private string _AccountName = "";
        /// <summary>
        /// Gets or sets the name of account
        /// </summary>
        public string AccountName
        {
            get
            {
                return _AccountName;
            }
            set
            {
                if (value != _AccountName)
                {
                    _AccountName = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Held in clear text in memory. The persistence methods decide whether it is stored
        /// encrypted, stored blank or exported as it is.
        /// </summary>
        private string _AccountNumber = "";
        /// <summary>
        /// Gets or sets the account number of account
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return _AccountNumber;
            }
            set
            {
                if (value != _AccountNumber)
                {
                    _AccountNumber = value;
                    _isDirty = true;
                }
            }
        }

        private string _AccountType = "";
        /// <summary>
        /// Gets or sets the account type of account
        /// </summary>
        public string AccountType
        {
            get
            {
                return _AccountType;
            }
            set
            {
                if (value != _AccountType)
                {
                    _AccountType = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// BSB is the only text field written and read without EncodeString and DecodeString.
        /// PrintToPdf shows it only when the profile's jurisdiction is exactly "Australia".
        /// </summary>
        private string _BSB = "";
        /// <summary>
        /// Gets or sets the BSB of account
        /// </summary>
        public string BSB
        {
            get
            {
                return _BSB;
            }
            set
            {
                if (value != _BSB)
                {
                    _BSB = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// PrintToPdf shows this only when the profile's jurisdiction is exactly "USA".
        /// </summary>
        private string _RoutingNumber = "";
        /// <summary>
        /// Gets or sets the routing number of account
        /// </summary>
        public string RoutingNumber
        {
            get
            {
                return _RoutingNumber;
            }
            set
            {
                if (value != _RoutingNumber)
                {
                    _RoutingNumber = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Starts at 100, so a new item carries the full share. PrintToPdf formats it with four
        /// decimals and appends "%", which gives "100.0000%" under a culture that uses a dot as the
        /// decimal mark.
        /// </summary>
        private decimal _ShareOfIncome = 100;
        /// <summary>
        /// Gets or sets the percentage of taxation liability
        /// </summary>
        public decimal ShareOfIncome
        {
            get
            {
                return _ShareOfIncome;
            }
            set
            {
                if (value != _ShareOfIncome)
                {
                    _ShareOfIncome = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// The Interest constructor
        /// </summary>
        public Interest()
        {
            // Each of the three constructors sets the same workpaper type, so the type does not
            // depend on which constructor made the item.
            _WorkpaperType = "Interest Details";
        }
        /// <summary>
        /// The Interest constructor instantiates a new interest instance
        /// </summary>
        /// <param name="strProfile">Identity of profile as a string</param>
        public Interest(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Interest Details";
        }
        /// <summary>
        /// The Interest constructor instantiates a new interest instance
        /// </summary>
        /// <param name="strProfile">Identity of profile as a string</param>
        /// <param name="_DisplayName">Initial display name</param>
        public Interest(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Interest Details";
        }
        /// <summary>
        /// Save extra account information
        /// </summary>
        public virtual void SetOtherAttributes()
        {
        }
        /// <summary>
        /// Set node the values requested by profile
        /// </summary>
        /// <param name="strNodeName">The name of the node</param>
        /// <param name="strNodeValue">The value of the node</param>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // Node names not listed here fall into default and are ignored. Values go straight
            // into the backing fields, so loading never sets _isDirty and never calls
            // SetDisplayKey. Apart from Version, ProfileID, BSB and ShareOfIncome, text values
            // pass through DecodeString, which undoes the EncodeString used on the write side.
            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                case "Description":
                    _Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Institution":
                    _Institution = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AccountName":
                    _AccountName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AccountNumber":
                    // An empty node leaves any account number already held unchanged. This is the
                    // case WriteXML produces when StoreAccountNumber is false.
                    if (strNodeValue != "")
                    {
                        // The value is decrypted only when both HasKey and StoreAccountNumber are
                        // true. Otherwise the number is blanked rather than keeping ciphertext as
                        // if it were the account number.
                        if (txc.HasKey && txc.StoreAccountNumber)
                        {
                            // decrypted using validator
                            try
                            {
                                // Uses the same arguments as the Encrypt calls in WriteXML and
                                // CompileLocalXML, and both sides must stay in step for a round
                                // trip to work. Both substrings need txc.Validator to be at least
                                // 16 characters. A shorter validator makes Substring throw, and
                                // the catch below turns that into a blank number, just as it does
                                // for any decryption failure.
                                _AccountNumber = TaxstarCrypto.Decrypt(strNodeValue,
                                    txc.Validator,
                                    txc.Validator.Substring(5, 10),
                                    "SHA1",
                                    2,
                                    txc.Validator.Substring(0, 16),
                                    256);
                            }
                            catch (Exception)
                            {
                                _AccountNumber = "";
                            }
                        }
                        else
                        {
                            _AccountNumber = "";
                        }
                    }
                    break;
                // ExportLocalXML writes this node. It is read through DecodeString with no
                // decryption and no StoreAccountNumber check. If a document has both account
                // number nodes, the one processed later decides the value.
                case "AccountNumber_e":
                    if (strNodeValue != "")
                    {
                        _AccountNumber = DataHelper.DecodeString(strNodeValue);
                    }
                    break;
                case "AccountType":
                    _AccountType = DataHelper.DecodeString(strNodeValue);
                    break;
                case "BSB":
                    _BSB = strNodeValue;
                    break;
                case "RoutingNumber":
                    _RoutingNumber = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareOfIncome":
                    // TryParse uses the current culture. For example, "50.5" gives 50.5, while
                    // text that cannot be parsed gives 0 and not the default of 100.
                    decimal _tryShareOfIncome = 0;
                    bool isInt = decimal.TryParse(strNodeValue, out _tryShareOfIncome);
                    if (isInt)
                    {
                        _ShareOfIncome = _tryShareOfIncome;
                    }
                    else
                    {
                        _ShareOfIncome = 0;
                    }
                    break;
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Protocol XML to write into interest nodes of profile XML 
        /// </summary>
        /// <param name="xwriter">The XML writer instance</param>
        protected override void WriteXML(System.Xml.XmlTextWriter xwriter)
        {
            // Writes only the account fields as child elements into a writer the caller has
            // already positioned. Any failure, including one from encryption, is rethrown as a
            // Major TXDataException that carries the original source and message.
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Institution", DataHelper.EncodeString(_Institution));
                xwriter.WriteElementString("AccountName", DataHelper.EncodeString(_AccountName));
                // Encryption depends only on StoreAccountNumber, while decryption in SetNodeValues
                // also needs HasKey. When the flag is off, an empty element is written, and
                // SetNodeValues skips it when reading back.
                if (txc.StoreAccountNumber)
                {
                    xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(_AccountNumber,
                                txc.Validator,
                                txc.Validator.Substring(5, 10),
                                "SHA1",
                                2,
                                txc.Validator.Substring(0, 16),
                                256));
                }
                else
                {
                    xwriter.WriteElementString("AccountNumber", "");
                }
                xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
                xwriter.WriteElementString("BSB", _BSB);
                xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
                xwriter.WriteElementString("ShareOfIncome", _ShareOfIncome.ToString());
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "Interest XML write error", ex.Message);
            }
        }
        /// <summary>
        /// Protocol XML to write into stand-alone company XML file
        /// </summary>
        /// <param name="xwriter">The XML writer instance</param>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            // Writes the same elements as WriteXML but returns the writer so the caller can keep
            // writing. Only the error text of the wrapped exception differs.
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Institution", DataHelper.EncodeString(_Institution));
                xwriter.WriteElementString("AccountName", DataHelper.EncodeString(_AccountName));
                if (txc.StoreAccountNumber)
                {
                    xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(_AccountNumber,
                                txc.Validator,
                                txc.Validator.Substring(5, 10),
                                "SHA1",
                                2,
                                txc.Validator.Substring(0, 16),
                                256));
                }
                else
                {
                    xwriter.WriteElementString("AccountNumber", "");
                }
                xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
                xwriter.WriteElementString("BSB", _BSB);
                xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
                xwriter.WriteElementString("ShareOfIncome", _ShareOfIncome.ToString());
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "Interest XML compile error", ex.Message);
            }
        }
        /// <summary>
        /// Protocol XML to write into stand-alone company XML file
        /// </summary>
        /// <param name="xwriter">The XML writer instance</param>
        /// <param name="_exportSensitive">Protects sensitive data from export</param>
        public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
        {
            try
            {
                // Wraps the fields in their own Interest_Details element and, unlike WriteXML,
                // includes Created and Updated. The account number goes under AccountNumber_e as
                // held in memory, without encoding or encryption, or as the literal "[Not
                // exported]" when _exportSensitive is false.
                xwriter.WriteStartElement("Interest_Details");
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Institution", DataHelper.EncodeString(_Institution));
                xwriter.WriteElementString("AccountName", DataHelper.EncodeString(_AccountName));
                if (_exportSensitive)
                {
                    xwriter.WriteElementString("AccountNumber_e", _AccountNumber);
                }
                else
                {
                    xwriter.WriteElementString("AccountNumber_e", "[Not exported]");
                }
                xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
                xwriter.WriteElementString("BSB", _BSB);
                xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
                xwriter.WriteElementString("ShareOfIncome", _ShareOfIncome.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "Interest XML compile error", ex.Message);
            }
        }
        /// <summary>
        /// Set display key for navigators
        /// </summary>
        protected override void SetDisplayKey()
        {
            // Called from the Description setter. SetNodeValues and TX15Import assign _Description
            // directly and do not call this.
            this._DisplayName = _Description;
        }
        /// <summary>
        /// Specialist import of TX15 XML
        /// </summary>
        /// <param name="xr">The XML reader instance</param>
        public void TX15Import(XmlReader xr)
        {
            // A null reader leaves every field as it is. Otherwise the reader is read to its end,
            // so the caller should pass a reader scoped to this account's data.
            try
            {
                if (xr != null)
                {
                    bool consumed = false;
                    // When the previous pass already consumed an element, the condition
                    // short-circuits and Read is skipped. The current node, which is the one after
                    // that element's end tag, is then examined as it stands instead of being
                    // stepped over.
                    while (consumed || xr.Read())
                    {
                        consumed = false;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "financial_institution":
                                        // ReadElementContentAsString advances past the end tag, so
                                        // the next Read is not called and the node it lands on is
                                        // handled in the next pass.
                                        _Institution = xr.ReadElementContentAsString();
                                        consumed = true;
                                        _isDirty = true;
                                        break;
                                    case "account_type":
                                        _AccountType = xr.ReadElementContentAsString();
                                        consumed = true;
                                        _isDirty = true;
                                        break;
                                    case "account_name":
                                        _AccountName = xr.ReadElementContentAsString();
                                        consumed = true;
                                        _isDirty = true;
                                        break;
                                    case "bsb":
                                        _BSB = xr.ReadElementContentAsString();
                                        consumed = true;
                                        _isDirty = true;
                                        break;
                                    // When StoreAccountNumber is false, the element is not
                                    // consumed. The next Read then moves onto its text node, which
                                    // no case matches, so the number stays blank while the item is
                                    // still marked dirty.
                                    case "account_number":
                                        if (txc.StoreAccountNumber)
                                        {
                                            // imported clear
                                            _AccountNumber = xr.ReadElementContentAsString();
                                            consumed = true;
                                        }
                                        else
                                        {
                                            _AccountNumber = "";
                                        }
                                        _isDirty = true;
                                        break;
                                    // Parsing works as in SetNodeValues: unparsable text gives 0.
                                    // The element is always consumed here, whether or not the
                                    // parse succeeds.
                                    case "share_income":
                                        decimal _tryShareOfIncome = 0;
                                        bool isInt = decimal.TryParse(xr.ReadElementContentAsString(), out _tryShareOfIncome);
                                        consumed = true;
                                        if (isInt)
                                        {
                                            _ShareOfIncome = _tryShareOfIncome;
                                        }
                                        else
                                        {
                                            _ShareOfIncome = 0;
                                        }
                                        _isDirty = true;
                                        break;
                                }
                                // Text, whitespace, end tags and unrecognised element names all
                                // fall through, and the loop simply reads on.
                                break;
                        }
                    }
                    // The description is built after the whole loop, for example "Savings" and
                    // "Bank A" give "Savings - Bank A". Assigning the field directly does not
                    // refresh the display name or set _isDirty.
                    _Description = _AccountType + " - " + _Institution;
                    if ( _Description == "")
                    {
                        _Description = "Interest Account";
                    }
                }
            }
            catch (Exception ex)
            {
                // Reader errors such as malformed XML, and failed content reads, are all rethrown
                // as a Major TXDataException.
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "Interest import XML error", ex.Message);
            }
        }
        /// <summary>
        /// Writes the item to a pdf
        /// </summary>
        /// <param name="sectEmp">The parent section within the report</param>
        /// <param name="_exportSensitive">Protects sensitive data from export</param>
        public void PrintToPdf(Section sectEmp, bool _exportSensitive)
        {
            // All lines go into this one paragraph, separated by line breaks. Labels get one or
            // two tabs to push their values toward a common column: the shorter labels
            // "Institution: ", "Account BSB: " and "Routing Number: " get two.
            Paragraph sParagraph = sectEmp.AddParagraph();

            // Print title
            sParagraph.AddFormattedText("Interest Asset", TextFormat.Bold).Font.Size = 12;
            sParagraph.AddLineBreak();

            // Institution
            sParagraph.AddFormattedText("Institution: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            sParagraph.AddTab();
            sParagraph.AddFormattedText(_Institution, TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            // Account name
            sParagraph.AddFormattedText("Account name: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            sParagraph.AddFormattedText(_AccountName, TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            // BSB Australia
            if (_Profile.TaxJurisdiction == "Australia")
            {
                sParagraph.AddFormattedText("Account BSB: ", TextFormat.Italic).Font.Size = 10;
                sParagraph.AddTab();
                sParagraph.AddTab();
                sParagraph.AddFormattedText(_BSB, TextFormat.Italic).Font.Size = 10;
                sParagraph.AddLineBreak();
            }

            // Routing Number
            if (_Profile.TaxJurisdiction == "USA")
            {
                sParagraph.AddFormattedText("Routing Number: ", TextFormat.Italic).Font.Size = 10;
                sParagraph.AddTab();
                sParagraph.AddTab();
                sParagraph.AddFormattedText(_RoutingNumber, TextFormat.Italic).Font.Size = 10;
                sParagraph.AddLineBreak();
            }

            // Account number  
            sParagraph.AddFormattedText("Account Number: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            // When _exportSensitive is false, a placeholder appears instead of the number,
            // matching the way ExportLocalXML withholds it.
            if (_exportSensitive)
            {
                sParagraph.AddFormattedText(_AccountNumber, TextFormat.Italic).Font.Size = 10;
            }
            else
            {
                sParagraph.AddFormattedText("[Not printed]", TextFormat.Italic).Font.Size = 10;
            }
            sParagraph.AddLineBreak();

            // Account Type
            sParagraph.AddFormattedText("Account Type: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            sParagraph.AddFormattedText(_AccountType, TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            // share of income
            sParagraph.AddFormattedText("Share of income: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            // "N4" uses the current culture and adds group separators. For example, 33.5 prints as
            // "33.5000" followed by "%".
            sParagraph.AddFormattedText(_ShareOfIncome.ToString("N4"), TextFormat.Italic).Font.Size = 10;
            sParagraph.AddFormattedText("%", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            // Print creation
            sParagraph.AddFormattedText("Asset created: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            sParagraph.AddFormattedText(_Created, TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            sParagraph.AddFormattedText("Asset updated: ", TextFormat.Italic).Font.Size = 10;
            sParagraph.AddTab();
            sParagraph.AddFormattedText(_Updated, TextFormat.Italic).Font.Size = 10;
            sParagraph.AddLineBreak();

            // Add an empty paragraph
            sectEmp.AddParagraph("");

        }
    }
}
