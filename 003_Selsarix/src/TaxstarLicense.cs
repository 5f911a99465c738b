/*
 * Keeps a per-machine product license: four module level strings, customer details and three
 * dates, held in fields that default to a 60-day trial and persisted as an XML file under the
 * common application data folder. ReadLicense loads that file if it exists, decrypting each
 * element's text with TaxstarCrypto keyed from a fresh TaxstarConfig's Validator; if the file is
 * absent it writes one from the defaults. It then recomputes DaysLeft from the expiry date. Each
 * property setter marks the object dirty, and Save writes through _SaveLicense only after such a
 * change. HasLicense and LicenseLevel answer per-module queries from the in-memory level fields,
 * so they reflect the file only after ReadLicense has run.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using GalvaRo.Framework.Library;


namespace Selsarix
{
    /// <summary>
    /// Callers construct it, call ReadLicense before relying on any value, change properties, then
    /// call Save; the property accessors themselves never touch the file.
    /// </summary>
    public class TaxstarLicense
    {
        /// <summary>
        /// Set true by every setter and read only by Save; nothing here sets it back to false, so
        /// once any property changes, each later Save rewrites the whole file. ReadLicense assigns
        /// fields directly, bypassing the setters, so loading a file does not make the object
        /// dirty.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Personal starts at "Trial" while the other three levels start at "No license", the exact
        /// string that HasLicense and LicenseLevel treat as unlicensed, so a fresh object reports
        /// Personal as licensed and the rest as not.
        /// </summary>
        private string _PersonalLevel = "Trial";
        private string _PropertyLevel = "No license";
        private string _InvestmentLevel = "No license";
        private string _VehicleLevel = "No license";
        /// <summary>
        /// Date-only defaults (midnight today); the constructor then replaces the expiry with today
        /// plus _DaysLeft.
        /// </summary>
        private DateTime _LicenseExpires = DateTime.Today.Date;
        private string _CustomerRef = "[Unlicensed]";
        private string _LicensedTo = "[Unlicensed]";
        private DateTime _CustomerSince = DateTime.Today.Date;
        private DateTime _LicenseFrom = DateTime.Today.Date;
        private string _LicenseModule = "";
        private string _FileName = "";
        /// <summary>
        /// Starts as the trial length of 60 and is used that way by the constructor and by
        /// ReadLicense when no file exists; at the end of ReadLicense it is overwritten with the
        /// days remaining to expiry, which is negative once the expiry date has passed.
        /// </summary>
        private int _DaysLeft = 60;
        /// <summary>
        /// Replaced with a new TaxstarConfig on every read and save; only its Validator string is
        /// used, as the key material for all Encrypt and Decrypt calls.
        /// </summary>
        private TaxstarConfig txc;

        /// <summary>
        /// Basic constructor - assign the trial expiration date
        /// </summary>
        public TaxstarLicense()
        {
            // For an object built on any day D, Expires is D plus 60 days and DaysLeft reads 60
            // until ReadLicense recomputes it.
            this._LicenseExpires = System.DateTime.Today.AddDays(_DaysLeft);
        }

        /// <summary>
        /// Set or get the value of the 'PersonalLevel' property
        /// </summary>
        public String PersonalLevel
        {
            get { return this._PersonalLevel;}
            set 
            { 
                this._PersonalLevel = value;
                // Setters only store the value and raise the dirty flag; nothing is validated or
                // written to disk until Save is called.
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'PropertyLevel' property
        /// </summary>
        public String PropertyLevel
        {
            get { return this._PropertyLevel; }
            set
            {
                this._PropertyLevel = value;
                this._isDirty = true;
            }
        }
        /// <summary>
        /// Set or get the value of the 'InvestmentLevel' property
        /// </summary>
        public String InvestmentLevel
        {
            get { return this._InvestmentLevel; }
            set
            {
                this._InvestmentLevel = value;
                this._isDirty = true;
            }
        }
        /// <summary>
        /// Set or get the value of the 'VehicleLevel' property
        /// </summary>
        public String VehicleLevel
        {
            get { return this._VehicleLevel; }
            set
            {
                this._VehicleLevel = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'Expires' property
        /// </summary>
        public DateTime Expires
        {
            get { return this._LicenseExpires; }
            set
            {
                this._LicenseExpires = value;
                // Changing Expires does not update DaysLeft; that is recomputed only at the end of
                // ReadLicense.
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'LicenseFrom' property
        /// </summary>
        public DateTime LicenseFrom
        {
            get { return this._LicenseFrom; }
            set
            {
                this._LicenseFrom = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'CustomerSince' property
        /// </summary>
        public DateTime CustomerSince
        {
            get { return this._CustomerSince; }
            set
            {
                this._CustomerSince = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'CustomerRef' property
        /// </summary>
        public string CustomerRef
        {
            get { return this._CustomerRef; }
            set
            {
                this._CustomerRef = value;
                this._isDirty = true;
            }
        }
        /// <summary>
        /// Set or get the value of the 'LicensedTo' property
        /// </summary>
        public string LicensedTo
        {
            get { return this._LicensedTo; }
            set
            {
                this._LicensedTo = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Set or get the value of the 'FileName' property
        /// </summary>
        public string FileName
        {
            get { return this._FileName; }
            set
            {
                // Stored encrypted in the license file like every other field; this class does not
                // open or check the file it names.
                this._FileName = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Get the value of the 'DaysLeft' property
        /// </summary>
        public int DaysLeft
        {
            // Read-only and not derived on access: it holds 60 until ReadLicense runs, then the
            // value computed there.
            get { return this._DaysLeft; }
        }

        /// <summary>
        /// Set or get the value of the 'LicenseModule' property
        /// </summary>
        public string LicenseModule
        {
            get { return this._LicenseModule; }
            set
            {
                this._LicenseModule = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Read the license file
        /// </summary>
        public void ReadLicense()
        {
            //*****************************
            // Taxstar licenses (encrypted)
            //*****************************

            txc = new TaxstarConfig();

            // Test for existence of Taxstar.lix - create it if not found
            string strComAppData = "";
            try
            {
                // The folder is the machine-wide common application data folder, not a per-user
                // one; a failure resolving it is rethrown as a fatal TXDataException that carries
                // only the source and message.
                strComAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Fatal, e.Source, "License read error", e.Message);
            }
            // A present file is parsed and decrypted; an absent one is created from the current
            // defaults.
            if (File.Exists(Path.Combine(strComAppData, "Taxstar", "Taxstar.lix")))
            {
                try
                {
                    // create a reader and open the file
                    XmlTextReader xtr = new XmlTextReader(Path.Combine(strComAppData, "Taxstar", "Taxstar.lix"));
                    // With DTD processing prohibited, a file containing a DTD makes Read throw,
                    // and the catch below turns that into a fatal "License XML error".
                    xtr.DtdProcessing = DtdProcessing.Prohibit;
                    // Parse the file and read each of the nodes.
                    while (xtr.Read())
                    {
                        // Elements are matched by name, not position, so the order in which
                        // _SaveLicense writes them does not matter. Unknown element names are
                        // ignored, and any expected element that is missing leaves its field at
                        // the default.
                        switch (xtr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xtr.Name)
                                {
                                    case "CustomerRef":
                                        // Decrypt here
                                        string strCustomerRef = xtr.ReadElementContentAsString();
                                        // Every Decrypt call here passes the same
                                        // Validator-derived arguments as the matching Encrypt call
                                        // in _SaveLicense, so a change to one set must be mirrored
                                        // in the other. Substring(0, 16) needs a Validator of at
                                        // least 16 characters; a shorter one throws, and the catch
                                        // reports a fatal error.
                                        _CustomerRef = TaxstarCrypto.Decrypt(
                                            strCustomerRef,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
        
                                        break;
                                    case "LicensedTo":
                                        // Decrypt here
                                        string strLicensedTo = xtr.ReadElementContentAsString();
                                        _LicensedTo = TaxstarCrypto.Decrypt(
                                            strLicensedTo,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;

                                    case "PersonalLevel":
                                        // Decrypt here
                                        string strPersonalLevel = xtr.ReadElementContentAsString();
                                        _PersonalLevel = TaxstarCrypto.Decrypt(
                                            strPersonalLevel,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                    case "PropertyLevel":
                                        // Decrypt here
                                        string strPropertyLevel = xtr.ReadElementContentAsString();
                                        _PropertyLevel = TaxstarCrypto.Decrypt(
                                            strPropertyLevel,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                    case "InvestmentLevel":
                                        // Decrypt here
                                        string strInvestmentLevel = xtr.ReadElementContentAsString();
                                        _InvestmentLevel = TaxstarCrypto.Decrypt(
                                            strInvestmentLevel,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                    case "VehicleLevel":
                                        // Decrypt here
                                        string strVehicleLevel = xtr.ReadElementContentAsString();
                                        _VehicleLevel = TaxstarCrypto.Decrypt(
                                            strVehicleLevel,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                    case "LicenseExpires":
                                        // Decrypt here
                                        string strLicenseExpires = xtr.ReadElementContentAsString();
                                        string strDate = TaxstarCrypto.Decrypt(
                                            strLicenseExpires,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        // Dates were written with ToShortDateString. If the
                                        // decrypted text does not parse, the expiry falls back to
                                        // today plus a fixed 60 days rather than _DaysLeft, so an
                                        // unreadable date yields a new 60-day window counted from
                                        // today.
                                        if (!DateTime.TryParse(strDate, out _LicenseExpires))
                                        {
                                            //License read but date is invalid - assign 60 days
                                            _LicenseExpires = System.DateTime.Today.AddDays(60);
                                        }

                                        break;
                                    case "LicenseFrom":
                                        // Decrypt here
                                        string strLicenseFrom = xtr.ReadElementContentAsString();
                                        string strLicFromDate = TaxstarCrypto.Decrypt(
                                            strLicenseFrom,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        // An unparseable start date falls back to today, with no
                                        // days added, unlike the expiry.
                                        if (!DateTime.TryParse(strLicFromDate, out _LicenseFrom))
                                        {
                                            _LicenseFrom = System.DateTime.Today.Date;
                                        }
                                        break;
                                    case "CustomerSince":
                                        // Decrypt here
                                        string strCust = xtr.ReadElementContentAsString();
                                        string strCustomerSince = TaxstarCrypto.Decrypt(
                                            strCust,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        // Same fallback as LicenseFrom: text that does not parse
                                        // sets the customer date to today.
                                        if (!DateTime.TryParse(strCustomerSince, out _CustomerSince))
                                        {
                                            _CustomerSince = System.DateTime.Today.Date;
                                        }
                                        break;
                                    case "LicenseModule":
                                        // Decrypt here
                                        string strLicenseModule = xtr.ReadElementContentAsString();
                                        _LicenseModule = TaxstarCrypto.Decrypt(
                                            strLicenseModule,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                    case "FileName":
                                        // Decrypt here
                                        string strFn = xtr.ReadElementContentAsString();
                                        _FileName = TaxstarCrypto.Decrypt(
                                            strFn,
                                            txc.Validator,
                                            txc.Validator.Substring(5, 10),
                                            "SHA1",
                                            2,
                                            txc.Validator.Substring(0, 16),
                                            256);
                                        break;
                                }
                                break;
                            // Attribute, Text and EndElement nodes need no handling, because
                            // element text is consumed by ReadElementContentAsString in the
                            // Element branch; any other node type falls through the switch
                            // unhandled.
                            case XmlNodeType.Attribute:
                                break;
                            case XmlNodeType.Text:
                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                    // Closes the reader so this method no longer holds the license file open.
                    xtr.Close(); //Close the XmlTextReader!!!
                }
                catch (Exception e)
                {
                    // Any parsing or decryption failure, including a Substring or Decrypt
                    // exception, surfaces as one fatal TXDataException. Fields decrypted before
                    // the failure keep their new values, and later ones keep their defaults.
                    throw new TXDataException(ErrorSeverity.Fatal, e.Source, "License XML error", e.Message);
                }
            }
            else //File does not exist - create with 60 day init
            {
                // Uses the current _DaysLeft, which is 60 on the first call. If ReadLicense
                // already ran, it holds the days computed then; for example, 12 days left last
                // time gives a new file that expires in 12 days.
                _LicenseExpires = System.DateTime.Today.AddDays(_DaysLeft);
                // Writes every field, defaults included, so the next ReadLicense finds a file. If
                // the Validator is empty, this path shows an error and requests application
                // shutdown instead of writing.
                _SaveLicense();
            }
            //Reset days left after expiration check
            _DaysLeft = (_LicenseExpires - System.DateTime.Today.Date).Days;
        }

        /// <summary>
        /// Save the file to disk if dirty
        /// </summary>
        public void Save()
        {
            // On a freshly read object with no property changes, Save leaves the file untouched.
            if (_isDirty)
            {
                _SaveLicense();
            }
        }

        /// <summary>
        /// Save the file to disk - Private method - Called internally (or by Save() - only if data has changed)
        /// </summary>
        private void _SaveLicense()
        {
            // A fresh config supplies the Validator. With an empty one nothing can be encrypted,
            // so the else branch ends the application instead of writing.
            txc = new TaxstarConfig();
            if (txc.Validator != "")
            {
                try
                {
                    // The folder lookup sits inside the try here, so a failure becomes a fatal
                    // "License XML compile operation error" rather than the read path's message.
                    string strComAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
                    // Made when missing, as GetDataFolder makes the data folder.
                    Directory.CreateDirectory(Path.Combine(strComAppData, "Taxstar"));
                    // Opening the writer on this path replaces any existing license file; with a
                    // null encoding the writer emits UTF-8.
                    XmlTextWriter stwr = new XmlTextWriter(Path.Combine(strComAppData, "Taxstar", "Taxstar.lix"), null);
                    // Indented output puts whitespace nodes between elements; they fall through
                    // the reader's switch unhandled.
                    stwr.Formatting = System.Xml.Formatting.Indented;
                    // Writes the XML declaration with standalone set to no.
                    stwr.WriteStartDocument(false);
                    stwr.WriteComment("Taxstar license file");
                    // ReadLicense does not check this root name and reacts only to the child
                    // element names. Dates below are stored as ToShortDateString text, which drops
                    // the time of day, and ReadLicense parses them back with DateTime.TryParse.
                    stwr.WriteStartElement("License");
                    // Encrypt here
                    stwr.WriteElementString(
                        "CustomerRef",
                        TaxstarCrypto.Encrypt(
                        _CustomerRef,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "LicensedTo",
                        TaxstarCrypto.Encrypt(
                        _LicensedTo,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "CustomerSince",
                        TaxstarCrypto.Encrypt(
                        _CustomerSince.ToShortDateString(),
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "PersonalLevel",
                        TaxstarCrypto.Encrypt(
                        _PersonalLevel,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "PropertyLevel",
                        TaxstarCrypto.Encrypt(
                        _PropertyLevel,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "InvestmentLevel",
                        TaxstarCrypto.Encrypt(
                        _InvestmentLevel,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "VehicleLevel",
                        TaxstarCrypto.Encrypt(
                        _VehicleLevel,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "LicenseExpires",
                        TaxstarCrypto.Encrypt(
                        _LicenseExpires.ToShortDateString(),
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "LicenseFrom",
                        TaxstarCrypto.Encrypt(
                        _LicenseFrom.ToShortDateString(),
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "LicenseModule",
                        TaxstarCrypto.Encrypt(
                        _LicenseModule,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );
                    // Encrypt here
                    stwr.WriteElementString(
                        "FileName",
                        TaxstarCrypto.Encrypt(
                        _FileName,
                        txc.Validator,
                        txc.Validator.Substring(5, 10),
                        "SHA1",
                        2,
                        txc.Validator.Substring(0, 16),
                        256)
                        );

                    // Closes the License root; Flush and Close then push the buffered XML out to
                    // the file before the method returns.
                    stwr.WriteEndElement();
                    stwr.Flush();
                    stwr.Close();
                }
                catch (Exception e)
                {
                    // Any failure while writing, such as a non-empty Validator shorter than 16
                    // characters, is rethrown as fatal, keeping only the source and message.
                    throw new TXDataException(ErrorSeverity.Fatal, e.Source, "License XML compile operation error", e.Message);
                }
            }
            else
            {
                // Control returns here after the shutdown request, so a caller such as ReadLicense
                // carries on and still computes DaysLeft.
                _CloseOnWriteError();
            }
        }

        /// <summary>
        /// Without a validator no licence can be written, and Taxstar closes. Kept apart so that
        /// _SaveLicense names no WPF type and also runs where WPF does not.
        /// </summary>
        private void _CloseOnWriteError()
        {
            // The message box blocks until the user dismisses it; only then is shutdown requested.
            MessageBox.Show("Taxstar encountered an error writing the license file and will close.", "License Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Application.Current is the running WPF application, and Shutdown asks it to exit
            // rather than ending the process on the spot.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Test for license type
        /// </summary>
        /// <param name="strType">Personal - Property - Investment - Vehicle</param>
        /// <returns>Boolean - true = 'is licensed'</returns>
        public bool HasLicense(string strType)
        {
            // Starts false, so a type name that is unrecognised or cased differently from the four
            // cases counts as unlicensed.
            bool boolHL = false;
            // Any level text other than the exact string "No license" counts as licensed, "Trial"
            // included, as does any unexpected value decrypted from the file. For example, a fresh
            // object gives true for "Personal" and false for "Property".
            switch (strType)
            {
                case "Personal":
                    boolHL = this._PersonalLevel != "No license";
                    break;
                case "Property":
                    boolHL = this._PropertyLevel != "No license";
                    break;
                case "Investment":
                    boolHL = this._InvestmentLevel != "No license";
                    break;
                case "Vehicle":
                    boolHL = this._VehicleLevel != "No license";
                    break;
            }
            return boolHL;
        }

        /// <summary>
        /// Test for license type
        /// </summary>
        /// <param name="strType">Personal - Property - Investment - Vehicle</param>
        /// <returns>String - license level</returns>
        public string LicenseLevel(string strType)
        {
            //Return license level
            string strLevel = "No license";

            // Mirrors HasLicense but returns the raw level text. An unknown type yields "No
            // license", so for every input HasLicense(t) equals LicenseLevel(t) != "No license".
            switch (strType)
            {
                case "Personal":
                    strLevel = this._PersonalLevel;
                    break;
                case "Property":
                    strLevel = this._PropertyLevel;
                    break;
                case "Investment":
                    strLevel = this._InvestmentLevel;
                    break;
                case "Vehicle":
                    strLevel = this._VehicleLevel;
                    break;
            }
            return strLevel;
        }
    }
}
