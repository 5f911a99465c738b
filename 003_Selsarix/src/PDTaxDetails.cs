using System;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
	using MigraDoc = MigraDocCore;
	/// <summary>
	/// Class for tax details, including personal TFN for individual taxpayer in a profile
	/// </summary>
	class PDTaxDetails : ItemBase
	{
		#region Datafields
		//Datafields
		
		//TFN is not stored if StoreTFN is false in the configuration
		//AccountNumber is sensitive and is not stored if StoreAccountNumber is false in the configuration
		private string _TFN = "";
		private string _ABN = "";
		private bool _AgentQuery = false;
		private string _AgentName = "";
		private string _AgentContact = "";
		private string _Reference = "";
        private bool _EFTQuery = false;
		private string _AccountName = "";
		private string _AccountBSB = "";
		private string _AccountNumber = "";
		private bool _HealthInsurance = false;
		private bool _MedicareExemption = false;

        // USA specific fields
        private string _SSN = "";
        private string _FilingStatus = "";
        private string _RoutingNumber = "";
        private string _AccountType = "";
		#endregion
		#region public properties
		/// <summary>
		/// TFN for primary taxpayer
		/// </summary>
		/// <remarks>TFN should be defined as string as could have leading zero for certain TFNs. No checking of the TFN at this stage.</remarks>
		public string TFN
		{
			get
			{
				return _TFN;
			}
			set
			{
				// The item is marked dirty only on a real change, so assigning the current value
				// again does not trigger a save. Every property below follows the same rule.
				if (value != _TFN)
				{
					_TFN = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// ABN for taxpayer, if a business or trust
		/// </summary>
		/// <remarks>Note that ABN should be able to be hidden from printing if confidential</remarks>
		public string ABN
		{
			get
			{
				return _ABN;
			}
			set
			{
				if (value != _ABN)
				{
					_ABN = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Is there an Agent associated with this return?
		/// </summary>
		public bool AgentQuery
		{
			get
			{
				return _AgentQuery;
			}
			set
			{
				if (value != _AgentQuery)
				{
					_AgentQuery = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Agent Name
		/// </summary>
		public string AgentName
		{
			get
			{
				return _AgentName;
			}
			set
			{
				if (value != _AgentName)
				{
					_AgentName = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Agent Contact
		/// </summary>
		public string AgentContact
		{
			get
			{
				return _AgentContact;
			}
			set
			{
				if (value != _AgentContact)
				{
					_AgentContact = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Reference
		/// </summary>
		/// <remarks>Agent's internal reference</remarks>
		public string Reference
		{
			get
			{
				return _Reference;
			}
			set
			{
				if (value != _Reference)
				{
					_Reference = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Pay refund in to account?
		/// </summary>
		public bool EFTQuery
		{
			get
			{
				return _EFTQuery;
			}
			set
			{
				if (value != _EFTQuery)
				{
					_EFTQuery = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Account name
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
		/// Account BSB
		/// </summary>
		public string AccountBSB
		{
			get
			{
				return _AccountBSB;
			}
			set
			{
				if (value != _AccountBSB)
				{
					_AccountBSB = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Account number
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
		/// <summary>
		/// Health insurance expense?
		/// </summary>
		public bool HealthInsurance
		{
			get
			{
				return _HealthInsurance;
			}
			set
			{
				if (value != _HealthInsurance)
				{
					_HealthInsurance = value;
					_isDirty = true;
				}
			}
		}
		/// <summary>
		/// Medicare exemption for taxpayer on 30 June
		/// Lodgment of paper return important tickbox
		/// </summary>
		public bool MedicareExemption
		{
			get
			{
				return _MedicareExemption;
			}
			set
			{
				if (value != _MedicareExemption)
				{
					_MedicareExemption = value;
					_isDirty = true;
				}
			}
		}
        
        
        
        
        // USA related fields
        /// <summary>
        /// USA: SSN
        /// </summary>
        public string SocialSecurityNumber
        {
            get
            {
                return _SSN;
            }
            set
            {
                if (value != _SSN)
                {
                    _SSN = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// USA: Filing status
        /// </summary>
        public string FilingStatus
        {
            get
            {
                return _FilingStatus;
            }
            set
            {
                if (value != _FilingStatus)
                {
                    _FilingStatus = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// USA: Routing number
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
        /// USA: Account type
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
		#endregion
		/// <summary>
		/// Empty constructor
		/// </summary>
		public PDTaxDetails()
		{
			// Each constructor fixes the workpaper type, and _ItemType and the display-key
			// fallback are built from it.
			_WorkpaperType = "Tax Details";
			_DisplayName = "Tax Details";
		}
		/// <summary>
		/// Constructor when passed a full profile
		/// </summary>
		/// <param name="strProfile">Profile name</param>
		public PDTaxDetails(string strProfile) : base(strProfile)
		{
			_WorkpaperType = "Tax Details";
			_DisplayName = "Tax Details";
		}
		/// <summary>
		/// Constructor when profile and description passed
		/// </summary>
		/// <param name="strProfile">Profile Name</param>
		/// <param name="_DisplayName">Description</param>
		public PDTaxDetails(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
		{
			_WorkpaperType = "Tax Details";
			_DisplayName = "Tax Details";
		}

		/// <summary>
		/// Get data, including profile details
		/// </summary>
		public override void GetData()
		{
			// Force a call to SetNodeValues, which will set those datafields still not retrieved
			// from the file to their default or blank values, and over-write any other values so
			// that we start fresh
			//
			// There is a problem returning a useful exception from this method because GetData is called in
			// several different ways and its hard to guarantee that we've not altered an existing contract
			try
			{				
				// The configuration must exist before base.GetData, because SetNodeValues consults
				// txc.StoreTFN, txc.StoreAccountNumber and txc.Validator for each node it visits.
				txc = new TaxstarConfig();			// Our configuration settings
				base.GetData();

				// A freshly loaded item counts as unchanged, so any dirty flag raised during the
				// base load is cleared here.
				_isDirty = false;
			}
			catch (Exception e)
			{
				// Any failure during loading is rethrown as a high-severity TXDataException,
				// keeping the original source and message.
				throw new TXDataException(ErrorSeverity.High, e.Source,
					"PDTaxDetails getdata error", e.Message);
			}
			// This runs only when the load succeeded, since a failure throws out of the catch
			// first. _Profile must be set by this point.
			_ItemType = _WorkpaperType + " for " + _Profile.ProfileName;
		}
		/// <summary>
		/// Sets the data pertaining to each node with the saved data, if any
		/// </summary>
		/// <param name="strNodeName">Node name</param>
		/// <param name="strNodeValue">Saved text value in that node</param>
		protected override void SetNodeValues(string strNodeName, string strNodeValue)
		{
			// The element with name nodename is visited, so set the data to it's contents or an
			// empty character if the node value is null (because the node was empty)
			switch (strNodeName)
			{
				case "Version":
					_VersionReceived = strNodeValue;
					break;
				case "ProfileID":
					_ProfileID = strNodeValue;
					break;
				case "TFN":
					// Need to determine whether or not this field should be updated depending
					// on the configuration settings.
					if (txc.StoreTFN)
					{
						// Only a stored value of exactly 24 characters is passed to Decrypt. Any
						// other length, including the empty element that WriteXML writes when
						// StoreTFN is off, leaves the TFN blank.
						if (strNodeValue.Length == 24)
						{
							// Every decryption failure, including a Validator shorter than 16
							// characters that makes Substring throw, blanks the TFN instead of
							// aborting the whole load.
							try
							{
								// These arguments must match the Encrypt calls in WriteXML and
								// CompileLocalXML exactly: the Validator, its two substrings,
								// "SHA1", 2 and 256. If either side changes alone, stored values
								// no longer decrypt and load as blank without any error.
								_TFN = TaxstarCrypto.Decrypt(strNodeValue, txc.Validator,
									txc.Validator.Substring(5, 10), "SHA1", 2,
									txc.Validator.Substring(0, 16), 256);
							}
							catch (NotSupportedException)
							{
								// A blank TFN on load means one of three things: it was not
								// stored, it was stored in an unexpected length, or it could not
								// be decrypted.
								_TFN = "";
							}
							catch (ArgumentOutOfRangeException)
							{
								_TFN = "";
							}
							catch (ArgumentException)
							{
								_TFN = "";
							}
							catch (System.Security.Cryptography.CryptographicException)
							{
								_TFN = "";
							}
							catch (Exception)
							{
								_TFN = "";
							}
						}
						else
						{
							_TFN = "";
						}
					}
					else
					{
						_TFN = "";
					}
					break;
				// ExportLocalXML writes this tag. It takes the plain decode path with no
				// decryption and no StoreTFN check, so it replaces whatever the TFN case set.
				case "TFN_e":
					// Unencrypted, from Windows Mobile device or other trusted device
					_TFN = DataHelper.DecodeString(strNodeValue);
					break;
				case "ABN":
					_ABN = DataHelper.DecodeString(strNodeValue);
					break;
				case "AgentQuery":
					try
					{
						// Convert.ToBoolean accepts "True" and "False" in any case, which is what
						// bool.ToString writes. A null value gives false, and any other text
						// throws and falls back to false.
						_AgentQuery = Convert.ToBoolean(strNodeValue);
					}
					catch(Exception)
					{
						_AgentQuery = false;
					}
					break;
				case "AgentName":
					_AgentName = DataHelper.DecodeString(strNodeValue);
					break;
				case "AgentContact":
					_AgentContact = DataHelper.DecodeString(strNodeValue);
					break;
				case "Reference":
					_Reference = DataHelper.DecodeString(strNodeValue);
					break;
                // This is read as-is with no DecodeString, matching WriteXML and CompileLocalXML,
                // which write it without EncodeString. Keep both sides in step.
                case "AccountName":
                    _AccountName = strNodeValue;
                    break;
                case "AccountBSB":
                    _AccountBSB = strNodeValue;
                    break;
				case "AccountNumber":
					// Need to determine whether or not this field should be updated depending
					// on the configuration settings.
					if (txc.StoreAccountNumber)
					{
						// Field is encrypted
						if (strNodeValue.Length == 24)
						{
							try
							{
								_AccountNumber = TaxstarCrypto.Decrypt(strNodeValue, txc.Validator,
									txc.Validator.Substring(5, 10), "SHA1", 2,
									txc.Validator.Substring(0, 16), 256);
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
					else
					{
						// Set the data to blank since this field should not be stored
						// We need to reset this field in this case in case the user deselects this
						// option and then modifies profile data - in which the file has to be
						// completely rewritten
						_AccountNumber = "";
					}
					break;
				// This is the plain counterpart written by ExportLocalXML. Like TFN_e, it bypasses
				// both the StoreAccountNumber setting and decryption.
				case "AccountNumber_e":
					// Unencrypted, from Windows Mobile device or other trusted device
					_AccountNumber = DataHelper.DecodeString(strNodeValue);
					break;
				case "EFTQuery":
					try
					{
						_EFTQuery = Convert.ToBoolean(strNodeValue);
					}
					catch(Exception)
					{
						_EFTQuery = false;
					}
					break;
				case "HealthInsurance":
					try
					{
						_HealthInsurance = Convert.ToBoolean(strNodeValue);
					}
					catch(Exception)
					{
						_HealthInsurance = false;
					}
					break;
				case "MedicareExemption":
					try
					{
						_MedicareExemption = Convert.ToBoolean(strNodeValue);
					}
					catch(Exception)
					{
						_MedicareExemption = false;
					}
					break;
					// USA
				case "SSN":
					_SSN = DataHelper.DecodeString(strNodeValue);
					break;
				case "FilingStatus":
					_FilingStatus = DataHelper.DecodeString(strNodeValue);
					break;
				case "RoutingNumber":
					_RoutingNumber = DataHelper.DecodeString(strNodeValue);
					break;
				case "AccountType":
					_AccountType = DataHelper.DecodeString(strNodeValue);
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
		/// Contructs the XML for the specific items and sends it to the XmlTextWriter
		/// </summary>
		/// <param name="xwriter">XmlTextWriter that will be written to</param>
		protected override void WriteXML(XmlTextWriter xwriter)
		{
			// This stuff is specific to the workpaper
			try
			{
				// With StoreTFN off, an empty TFN element is still written. On the next load it
				// fails the 24-character check, so the TFN is removed from the file rather than
				// kept.
				if (txc.StoreTFN)
				{
					// Need to encrypt this field for safe storage per policy setting
					xwriter.WriteElementString("TFN", TaxstarCrypto.Encrypt(_TFN, txc.Validator,
						txc.Validator.Substring(5, 10), "SHA1", 2,
						txc.Validator.Substring(0, 16), 256));
				}
				else
				{
					// Write blank, no encryption
					xwriter.WriteElementString("TFN", "");
				}
				// The ABN is written without EncodeString, while SetNodeValues reads it through
				// DecodeString.
				xwriter.WriteElementString("ABN", _ABN);
				xwriter.WriteElementString("AgentQuery", _AgentQuery.ToString());
				xwriter.WriteElementString("AgentName", DataHelper.EncodeString(_AgentName));
				xwriter.WriteElementString("AgentContact", DataHelper.EncodeString(_AgentContact));
				xwriter.WriteElementString("Reference", DataHelper.EncodeString(_Reference));
				xwriter.WriteElementString("EFTQuery", _EFTQuery.ToString());
				xwriter.WriteElementString("AccountName", _AccountName);
				xwriter.WriteElementString("AccountBSB", _AccountBSB);
				// This mirrors the TFN handling. An empty element here means the account number
				// comes back blank on reload.
				if (txc.StoreAccountNumber)
				{
					// Need to encrypt this field for safe storage per config setting
					xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(_AccountNumber,
						txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2,
						txc.Validator.Substring(0, 16), 256));
				}
				else
				{
					// Write blank, no encryption
					xwriter.WriteElementString("AccountNumber", "");
				}
				xwriter.WriteElementString("HealthInsurance", _HealthInsurance.ToString());
				xwriter.WriteElementString("MedicareExemption", _MedicareExemption.ToString());
				xwriter.WriteElementString("SSN", DataHelper.EncodeString(_SSN));
				xwriter.WriteElementString("FilingStatus", DataHelper.EncodeString(_FilingStatus));
				xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
				xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
			}
			catch (Exception e)
			{
				// Any writer or encryption failure, including a Validator too short for the
				// substrings, surfaces as a single TXDataException.
				throw new TXDataException(ErrorSeverity.High, e.Source,
					"PDTaxDetails XML compile error", e.Message);
			}
		}
		/// <summary>
		/// Update the xml for this specific item
		/// </summary>
		/// <param name="xwriter">XmlWriter - the usual xmlwriter has been converted to a memorystream file</param>
		/// <returns>memorystream file with update code appended in xml</returns>
		/// <remarks>Note we are not writing create and update fields as there should be no need for them to exist
		/// Profiles on the Pocket PC, as new profiles shouldn't be created (deleting an existing profile will not
		/// automatically delete the load points for this profile.</remarks>
		protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
		{
			try
			{
				// This must produce the same elements and the same encryption as WriteXML, so that
				// files written by either path load through SetNodeValues.
				if (txc.StoreTFN)
				{
					// Need to encrypt this field for safe storage per policy setting
					xwriter.WriteElementString("TFN", TaxstarCrypto.Encrypt(_TFN, txc.Validator,
						txc.Validator.Substring(5, 10), "SHA1", 2,
						txc.Validator.Substring(0, 16), 256));
				}
				else
				{
					// Write blank, no encryption
					xwriter.WriteElementString("TFN", "");
				}
				xwriter.WriteElementString("ABN", _ABN);
				xwriter.WriteElementString("AgentQuery", _AgentQuery.ToString());
				xwriter.WriteElementString("AgentName", DataHelper.EncodeString(_AgentName));
				xwriter.WriteElementString("AgentContact", DataHelper.EncodeString(_AgentContact));
				xwriter.WriteElementString("Reference", DataHelper.EncodeString(_Reference));
				xwriter.WriteElementString("EFTQuery", _EFTQuery.ToString());
				xwriter.WriteElementString("AccountName", _AccountName);
				xwriter.WriteElementString("AccountBSB", _AccountBSB);
				if (txc.StoreAccountNumber)
				{
					// Need to encrypt this field for safe storage per config setting
					xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(_AccountNumber,
						txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2,
						txc.Validator.Substring(0, 16), 256));
				}
				else
				{
					// Write blank, no encryption
					xwriter.WriteElementString("AccountNumber", "");
				}
				xwriter.WriteElementString("HealthInsurance", _HealthInsurance.ToString());
				xwriter.WriteElementString("MedicareExemption", _MedicareExemption.ToString());
				xwriter.WriteElementString("SSN", DataHelper.EncodeString(_SSN));
				xwriter.WriteElementString("FilingStatus", DataHelper.EncodeString(_FilingStatus));
				xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
				xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
				// The same writer is returned so the caller can keep appending to it.
				return xwriter;
			}
			catch (Exception e)
			{
				throw new TXDataException(ErrorSeverity.High, e.Source,
					"PDTaxDetails XML compile argument error", e.Message);
			}
		}
		/// <summary>
		/// Export as a local XML file
		/// </summary>
		/// <param name="xwriter">XmlTextWriter that will be written to</param>
		/// <param name="_exportSensitive">Do we export sensitive information (TFN, account number)</param>
		public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
		{
			try
			{
				xwriter.WriteStartElement("Personal_TaxDetails");
				// The "_e" tag names make SetNodeValues take the unencrypted path on reload. The
				// placeholder keeps the element present when sensitive data is withheld.
				if (_exportSensitive)
				{
					// Export the value unencrypted
					xwriter.WriteElementString("TFN_e", _TFN);
				}
				else
				{
					// Write placeholder text instead of the value
					xwriter.WriteElementString("TFN_e", "[Not exported]");
				}
				xwriter.WriteElementString("ABN", _ABN);
				xwriter.WriteElementString("AgentQuery", _AgentQuery.ToString());
				xwriter.WriteElementString("AgentName", DataHelper.EncodeString(_AgentName));
				xwriter.WriteElementString("AgentContact", DataHelper.EncodeString(_AgentContact));
				xwriter.WriteElementString("Reference", DataHelper.EncodeString(_Reference));
				xwriter.WriteElementString("EFTQuery", _EFTQuery.ToString());
				xwriter.WriteElementString("AccountName", _AccountName);
				xwriter.WriteElementString("AccountBSB", _AccountBSB);
				if (_exportSensitive)
				{
					// Export the value unencrypted
					xwriter.WriteElementString("AccountNumber_e", _AccountNumber);
				}
				else
				{
					// Write placeholder text instead of the value
					xwriter.WriteElementString("AccountNumber_e", "[Not exported]");
				}
				xwriter.WriteElementString("HealthInsurance", _HealthInsurance.ToString());
				xwriter.WriteElementString("MedicareExemption", _MedicareExemption.ToString());
				xwriter.WriteElementString("SSN", DataHelper.EncodeString(_SSN));
				xwriter.WriteElementString("FilingStatus", DataHelper.EncodeString(_FilingStatus));
				xwriter.WriteElementString("RoutingNumber", DataHelper.EncodeString(_RoutingNumber));
				xwriter.WriteElementString("AccountType", DataHelper.EncodeString(_AccountType));
				// This closes Personal_TaxDetails, so all fields above end up nested inside that
				// one element.
				xwriter.WriteEndElement();
			}
			catch (Exception e)
			{
				throw new TXDataException(ErrorSeverity.High, e.Source,
					"PDTaxDetails XML compile argument error", e.Message);
			}
		}
		/// <summary>
		/// Method to set the display key for this workpaper, or some other text regarding the instance
		/// Included in getdata
		/// </summary>
		protected override void SetDisplayKey()
		{
			// No input to save the description, so use _WorkpaperType
			if (_DisplayName == "")
				_DisplayName = _WorkpaperType;
		}
		/// <summary>
		/// Sets the personal tax details to database set by XMLreader object
		/// </summary>
		/// <param name="xr">XmlReader object containing import XML</param>
		/// <remarks>No postcode check, no Zip check</remarks>
		public void TX15Import(XmlReader xr)
		{
			try
			{
				// A null reader imports nothing, and the derived agent and refund flags keep their
				// previous values.
				if(xr != null)
				{
					bool blnAdvanced = false;
					// ReadElementContentAsString already moves the reader past the element's end
					// tag onto the next node. blnAdvanced skips the next Read so that node is
					// examined and not stepped over.
					while (blnAdvanced || xr.Read())
					{
						blnAdvanced = false;
						if (xr.NodeType == XmlNodeType.Element)
						{
							switch (xr.Name)
							{
								case "tax_file_number":
                                    // Breaking before the read leaves blnAdvanced false. The loop
                                    // then reads into the element's text, which is not an Element
                                    // node and is ignored, so the imported TFN is dropped.
                                    if (!txc.StoreTFN)
                                        break;
									_TFN = xr.ReadElementContentAsString();
									blnAdvanced = true;
									// We don't allow for spaces in the TFN so remove them
									_TFN = _TFN.Replace(" ", "");
									// Tell the software there have been changes
									_isDirty = true;
									break;
								case "australian_business_number":
									_ABN = xr.ReadElementContentAsString();
									blnAdvanced = true;
									// We don't allow for spaces in the ABN so remove them
									_ABN = _ABN.Replace(" ", "");
									_isDirty = true;
									break;
								case "tax_contact":
									_AgentContact = xr.ReadElementContentAsString();
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "tax_agent":
									_AgentName = xr.ReadElementContentAsString();
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "client_reference":
									_Reference = xr.ReadElementContentAsString();
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "account_name":
									_AccountName = xr.ReadElementContentAsString();
									blnAdvanced = true;
									break;
								case "bsb":
									_AccountBSB = xr.ReadElementContentAsString();
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "account_number":
                                    // As with the TFN, the element is skipped unread when account
                                    // numbers are not to be stored, and any existing
                                    // _AccountNumber is left unchanged.
                                    if (!txc.StoreAccountNumber)
                                        break;
									_AccountNumber = xr.ReadElementContentAsString();
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "exemption_entitlement":
									// The comparison is exact and case-sensitive: only "True" sets
									// the flag, and "true", "1" or "yes" all give false.
									_MedicareExemption = xr.ReadElementContentAsString() == "True";
									blnAdvanced = true;
									_isDirty = true;
									break;
								case "private_health_insurance":
									_HealthInsurance = xr.ReadElementContentAsString() == "True";
									blnAdvanced = true;
									_isDirty = true;
									break;
								default:
									break;
							}
						}
					}
					// Determine whether agent details relevant
					if (_AgentName != "" | _AgentContact != "")
					{
						_AgentQuery = true;
					}
					else
					{
						_AgentQuery = false;
					}
					// Determine whether bank account details are relevant
					if (_AccountName != "" | _AccountBSB != "" | _AccountNumber != "")
					{
						_EFTQuery = true;
					}
					else
					{
						_EFTQuery = false;
					}
				}
			}
			catch (Exception e)
			{
				throw new TXDataException(ErrorSeverity.High, e.Source,
					"PDTaxDetails import XML error", e.Message);
			}

		}
		/// <summary>
		/// Save personal tax details to a PDF document using MigraDoc
		/// </summary>
		/// <param name="sect">Section (MigraDoc class) PDF section to be written to</param>
		/// <param name="_exportSensitive">Do we export sensitive information (TFN, account number)</param>
		public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sect, bool _exportSensitive)
		{
			MigraDoc.DocumentObjectModel.Paragraph paragraph;
			paragraph = sect.AddParagraph();
			paragraph.AddFormattedText("Tax Details", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
			paragraph.AddLineBreak();
			// The jurisdiction match is exact and case-sensitive. A profile that is neither "USA"
			// nor "Australia" prints no identifier block at all, but still prints the agent and
			// refund sections.
			if (_Profile.TaxJurisdiction == "USA")
			{
				// Print SSN
				paragraph.AddFormattedText("Social Security No: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				// The tab counts differ per label so that the values line up in one column. A
				// changed label may need a different number of tabs.
				paragraph.AddTab();
				paragraph.AddFormattedText(_SSN, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
				paragraph.AddLineBreak();
				// Print filing status
				paragraph.AddFormattedText("Filing Status: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				paragraph.AddFormattedText(_FilingStatus, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
				paragraph.AddLineBreak();
			}
			if (_Profile.TaxJurisdiction == "Australia")
			{
				// Print TFN
				paragraph.AddFormattedText("Tax file number: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				// Within the identifier blocks, only the TFN is masked by _exportSensitive. The
				// SSN above and the ABN below print whatever value is held.
				if (_exportSensitive)
				{
					if (_TFN != "")
					{
						paragraph.AddFormattedText(_TFN, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					else
					{
						paragraph.AddFormattedText("[No TFN]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
				}
				else
				{
					paragraph.AddFormattedText("[TFN not printed]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
				paragraph.AddFormattedText("ABN: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				paragraph.AddTab();
				paragraph.AddTab();
				paragraph.AddFormattedText(_ABN, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
				paragraph.AddLineBreak();
			}
			paragraph.AddFormattedText("Tax Agent?: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
			paragraph.AddTab();
			paragraph.AddTab();
			paragraph.AddTab();
			// The agent details print only when AgentQuery is set. Empty fields then show a
			// bracketed placeholder instead of a blank.
			if (_AgentQuery == true)
			{
				paragraph.AddFormattedText("Yes", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
				paragraph.AddFormattedText("Tax Agent name: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				if (_AgentName != "")
				{
					paragraph.AddFormattedText(_AgentName, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				else
				{
					paragraph.AddFormattedText("[No agent name]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
				paragraph.AddFormattedText("Tax Agent contact: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				if (_AgentContact != "")
				{
					paragraph.AddFormattedText(_AgentContact, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				else
				{
					paragraph.AddFormattedText("[No agent contact]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
				paragraph.AddFormattedText("Tax Agent reference: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				if (_Reference != "")
				{
					paragraph.AddFormattedText(_Reference, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				else
				{
					paragraph.AddFormattedText("[No agent reference]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
			}
			else
			{
				paragraph.AddFormattedText("No", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
			}
			paragraph.AddLineBreak();
			paragraph.AddFormattedText("Pay refund into account?: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
			paragraph.AddTab();
			// Bank details are shown only when EFTQuery is set. Which account fields appear
			// depends on the jurisdiction, and the number and name print for every jurisdiction.
			if (_EFTQuery == true)
			{
				paragraph.AddFormattedText("Yes", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
				if (_Profile.TaxJurisdiction == "Australia")
				{
					paragraph.AddFormattedText("Account BSB: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					paragraph.AddTab();
					paragraph.AddTab();
					paragraph.AddTab();
					if (_AccountBSB != "")
					{
						paragraph.AddFormattedText(_AccountBSB, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					else
					{
						paragraph.AddFormattedText("[No account BSB]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					paragraph.AddLineBreak();
				}
				if (_Profile.TaxJurisdiction == "USA")
				{
					paragraph.AddFormattedText("Routing Number: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					paragraph.AddTab();
					paragraph.AddTab();
					if (_RoutingNumber != "")
					{
						paragraph.AddFormattedText(_RoutingNumber, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					else
					{
						paragraph.AddFormattedText("[No routing number]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					paragraph.AddLineBreak();
					paragraph.AddFormattedText("Account Type: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					paragraph.AddTab();
					paragraph.AddTab();
					if (_AccountType != "")
					{
						paragraph.AddFormattedText(_AccountType, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					else
					{
						paragraph.AddFormattedText("[No accpunt type]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					paragraph.AddLineBreak();
				}
				paragraph.AddFormattedText("Account Number: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				// The account number is the only bank field masked by _exportSensitive. The name,
				// BSB, routing number and account type always print when present.
				if (_exportSensitive)
				{
					if (_AccountNumber != "")
					{
						paragraph.AddFormattedText(_AccountNumber, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
					else
					{
						paragraph.AddFormattedText("[No account number]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
					}
				}
				else
				{
					paragraph.AddFormattedText("[Account Number not printed]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
				paragraph.AddFormattedText("Account name: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddTab();
				paragraph.AddTab();
				if (_AccountName != "")
				{
					paragraph.AddFormattedText(_AccountName, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				else
				{
					paragraph.AddFormattedText("[No account name]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				}
				paragraph.AddLineBreak();
			}
			else
			{
				paragraph.AddFormattedText("No", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = 10;
				paragraph.AddLineBreak();
			}
			paragraph.AddLineBreak();
			paragraph.AddLineBreak();
		}
	}
}
