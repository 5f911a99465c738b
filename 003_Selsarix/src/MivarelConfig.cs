using System;
using GalvaRo.Framework.Library;
using System.Xml;

namespace Selsarix
{
	/// <summary>
	/// Holds the application settings and keeps them in Mivarel.conf in the data folder. Building
	/// one loads the file, or writes it with the defaults when it does not exist yet.
	/// </summary>
	public class MivarelConfig
	{
		/// <summary>
		/// These starting values are the defaults written when no config file exists, and each one
		/// stays in force whenever ReadPrefs finds no matching element for it.
		/// </summary>
		private string _dbType = "SQLCE";
		private bool _UseSecurity = true;
        private bool _StoreTFN = false;
        private bool _StoreAccountNumber = false;
        private bool _hasKey = false;
        /// <summary>
        /// Holds base64 text and stays empty until WriteKey generates a value or ReadPrefs loads a
        /// non-empty Validator element.
        /// </summary>
        private string _validator = "";
		
		public bool UseSecurity
		{
			get { return _UseSecurity;}
			set { _UseSecurity = value;}
		}
 
		public bool StoreTFN
		{
			get { return _StoreTFN;}
			set { _StoreTFN = value;}
		}
        
        public bool StoreAccountNumber
        {
			get { return _StoreAccountNumber;}
			set { _StoreAccountNumber = value;}
        }
		
		public bool HasKey
		{
			get { return _hasKey;}
			set { _hasKey = value;}
		}
        
        public string Validator
        {
            get {return _validator;}
            set {_validator = value;}
        }
        
		/// <summary>
		/// Database mode:   XML or SQLCE or Lite
		/// </summary>
		public string DBType
		{
			get { return _dbType;}
			set { _dbType = value;}
		}
        
        /// <summary>
        /// The returned text is fixed in code and is not read from or written to the config file.
        /// </summary>
        public string GetVersion()
        {
            return "2.1.2.1";
        }
                    
        public string GetCopyright()
        {
            return "© 2013 Mivarel Pty Limited";
        }
        
		/// <summary>
		/// The config constructor
		/// </summary>
		public MivarelConfig()
		{
            // Check for Mivarel.conf file:
			string folder = ""; 
            // A failure to locate the data folder is rethrown as a fatal TXDataException, so the
            // caller never gets a half-built config.
            try {
                folder = DataHelper.GetDataFolder();
            }
            catch (System.Exception e) {
                throw new TXDataException(ErrorSeverity.FatalError, e.Source, "Config load error", e.Message);
            }
            
			// On a first run the file is missing, so the default field values are written out at
			// once, which creates the file for later runs.
			if (System.IO.File.Exists(System.IO.Path.Combine(folder, "Mivarel.conf"))) {
                // Read Preferences
                ReadPrefs();
			} else {
				_SavePrefs();
			}
		}

        public void ReadPrefs()
        {
            // This reads the config file.
            try {
                string folder = DataHelper.GetDataFolder();
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.IO.Path.Combine(folder, "Mivarel.conf"));
                // Setting XmlResolver to null stops the reader from fetching any external DTD or
                // entity that the file refers to.
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        // Only element start nodes are acted on, and element names with no case
                        // here, such as the root Config, fall through and are ignored.
                        case XmlNodeType.Element:
                            switch (reader.Name) {
                                case "UseSecurity":
                                    string us = reader.ReadElementContentAsString();
                                    // The comparison is exact. bool.ToString in _SavePrefs writes
                                    // "True" or "False", so "True" gives true while "False",
                                    // "true" or an empty element all give false.
                                    if (us == "True") {
                                        _UseSecurity = true;
                                    } else {
                                        _UseSecurity = false;
                                    }
                                    break;
                                case "StoreTFN":
                                    string st = reader.ReadElementContentAsString();
                                    if (st == "True") {
                                        _StoreTFN = true;
                                    } else {
                                        _StoreTFN = false;
                                    }
                                    break;
                                case "StoreAccountNumber":
                                    string sac = reader.ReadElementContentAsString();
                                    if (sac == "True") {
                                        _StoreAccountNumber = true;
                                    } else {
                                        _StoreAccountNumber = false;
                                    }
                                    break;
                                case "HasKey":
                                    string isKey = reader.ReadElementContentAsString();
                                    if (isKey == "True") {
                                        _hasKey = true;
                                    } else {
                                        _hasKey = false;
                                    }
                                    break;
                                case "Validator":
                                    // ReadElementContentAsBase64 decodes the base64 text into raw
                                    // bytes. The 24-byte key from WriteKey gives regLen = 24,
                                    // which re-encodes to the same 32 characters.
                                    byte[] dec = new byte[500];
                                    int regLen = reader.ReadElementContentAsBase64(dec, 0, 500);
                                    // An empty Validator element yields regLen 0 and leaves
                                    // _validator at its current value, which is empty on a new
                                    // object.
                                    if (regLen > 0) {
                                        _validator = System.Convert.ToBase64String(dec, 0, regLen);
                                    }
                                    break;
                                case "DBType":
                                    string dbt = reader.ReadElementContentAsString();
                                    // Only the three known modes are kept. Any other text,
                                    // including an empty element, resets the mode to SQLCE.
                                    if (dbt == "XML" | dbt == "Lite" | dbt == "SQLCE") {
                                        _dbType = dbt;
                                    } else {
                                        // Default database type it SQLCE:
                                        _dbType = "SQLCE";
                                    }
                                    break;
                            }
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                    }
                }
                reader.Close();
            } catch (Exception e) {
                // Any parse or file error, including a missing file when this is called directly,
                // comes out as a fatal TXDataException that carries the original message.
                throw new TXDataException(ErrorSeverity.FatalError, e.Source, "Config XML error", e.Message);
            }
        }

        /// <summary>
        /// Saves the Config
        /// </summary>
        public void Save()
        {
            // Every save rewrites the whole file from the current field values, so settings
            // changed through the properties are kept only after this call.
            _SavePrefs();
        }

        /// <summary>
        /// The first start's unique key for this install: HasKey set and a new random Validator,
        /// base64 text as ReadPrefs reads it (32 characters, enough for the 16 TaxstarCrypto
        /// takes from it), saved at once.
        /// </summary>
        public void WriteKey()
        {
            _hasKey = true;
            byte[] key = new byte[24];
            // A cryptographic random generator fills all 24 bytes, so each install gets its own
            // random Validator.
            System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(key);
            _validator = System.Convert.ToBase64String(key);
            _SavePrefs();
        }
		
		/// <summary>
		/// Compiles the configuration into XML and saves it.
		/// </summary>
		private void _SavePrefs()
		{
			try {
				// Set the DataLocation variable to the data folder:
				string folder = DataHelper.GetDataFolder();
				// Create new XmlTextWriter object:
				XmlTextWriter prefWriter = new XmlTextWriter(System.IO.Path.Combine(folder, "Mivarel.conf"), null);
				// Indented output puts whitespace between elements. The null encoding makes the
				// writer use UTF-8 and leave the encoding attribute out of the declaration.
				prefWriter.Formatting = Formatting.Indented;
				prefWriter.WriteStartDocument(false);
				prefWriter.WriteComment("Mivarel config file");
				prefWriter.WriteStartElement("Config");
					// Each setting is one child element of Config, named exactly as ReadPrefs
					// matches it, so renaming one here means renaming its case there too.
					prefWriter.WriteElementString("UseSecurity", _UseSecurity.ToString());
					prefWriter.WriteElementString("StoreTFN", _StoreTFN.ToString());
					prefWriter.WriteElementString("StoreAccountNumber", _StoreAccountNumber.ToString());
					prefWriter.WriteElementString("HasKey", _hasKey.ToString());
					// The Validator text is written as it is, so it must already be base64 for
					// ReadPrefs to decode it back.
					prefWriter.WriteElementString("Validator", _validator);
					prefWriter.WriteElementString("DBType", _dbType);
				prefWriter.WriteEndElement();
				// Flush and Close commit the document to disk, and write failures are rethrown as
				// fatal TXDataException just as read failures are.
				prefWriter.Flush();
				prefWriter.Close();
			}
			catch(Exception e) {	
                throw new TXDataException(ErrorSeverity.FatalError, e.Source, "Config XML compile operation error", e.Message);
			}
		}
	}
}
