/*
 * Holds one overseas employment record: employer name, description, occupation, employer type,
 * four addresses, a currency and an overseas date range. The property setters raise the inherited
 * _isDirty flag. SetNodeValues rebuilds the record one XML element at a time. WriteXML,
 * CompileLocalXML and ExportLocalXML write the same elements back, with the dates as yyyyMMdd text
 * that the loader slices by position. SetDisplayKey derives a display name from the description or
 * employer, adding a counter until ProfileDataHelper reports no existing item with that name.
 * PrintToPdf renders the record into a MigraDoc section.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Windows;
using MigraDocCore.DocumentObjectModel;
using GalvaRo.Framework.Library;

namespace Selsarix
{
	/// <summary>
	/// Fields used here but not declared, such as _isDirty, _WorkpaperType, _ProfileID, _Profile,
	/// _DisplayName, _Created and _Updated, come from ItemBase or its bases. The overrides below
	/// supply this record's element names and layout.
	/// </summary>
	internal class EmploymentIncomeOS : ItemBase
	{
		//Variables
		string _EmployerName = "";
		/// <summary>
		/// Also the source of the display name. When it is still empty, it is filled from the
		/// employer name, either when the Employer element is loaded or in SetDisplayKey.
		/// </summary>
		string _Description = "";
		string _Occupation = "";
		string _EmployerType = "";
		/// <summary>
		/// Printed after EmployerType as a " - " suffix. It is stored and saved independently of
		/// EmployerType.
		/// </summary>
		string _EmployerTypeOther = "";
		/// <summary>
		/// All four addresses are created up front, so SetNodeValues can assign their parts one
		/// element at a time without first creating the object.
		/// </summary>
		AddressBase _EmployerAddressDom = new AddressBase();
		AddressBase _EmployerAddressOS = new AddressBase();
		AddressBase _MyAddressOS = new AddressBase();
		AddressBase _MyPostalAddressOS = new AddressBase();
		DataTable _dtForeignIncome = new DataTable();

		string _Currency = "";
		string _Duration = "";

		/// <summary>
		/// Both ends of the overseas period start as today's date until they are loaded or set.
		/// They are saved as yyyyMMdd strings.
		/// </summary>
		DateTime _OSFrom = DateTime.Today.Date;
		DateTime _OSTo = DateTime.Today.Date;
		DataTable _dtState = new DataTable();

		//Property Getters and Setters **************************************
		public string EmployerName
		{
			get { return _EmployerName; }
			set
			{
				// The flag is set only when the value actually changes, so assigning the current
				// value leaves _isDirty as it was. The same pattern is used by every string and
				// date property here.
				if (value != _EmployerName) {
					_EmployerName = value;
					_isDirty = true;
			}
		}
		}

		public string Description
		{
			get { return _Description; }
			set
			{
				if (value != _Description) {
					_Description = value;
					_isDirty = true;
			}
		}
		}

		public string Occupation
		{
			get { return _Occupation; }
			set
			{
				if (value != _Occupation) {
					_Occupation = value;
					_isDirty = true;
			}
		}
		}

		public string EmployerType
		{
			get { return _EmployerType; }
			set
			{
				if (value != _EmployerType) {
					_EmployerType = value;
					_isDirty = true;
			}
		}
		}

		public string EmployerTypeOther
		{
			get { return _EmployerTypeOther; }
			set
			{
				if (value != _EmployerTypeOther) {
					_EmployerTypeOther = value;
					_isDirty = true;
			}
		}
		}

		public AddressBase EmployerAddressDom
		{
			get { return _EmployerAddressDom; }
			set
			{
				// Unlike the string properties, the address setters do not compare values. Any
				// assignment, even of the same object, marks the record dirty.
				_EmployerAddressDom = value;
				_isDirty = true;
			}
		}

		public AddressBase EmployerAddressOS
		{
			get { return _EmployerAddressOS; }
			set
			{
				_EmployerAddressOS = value;
				_isDirty = true;
			}
		}

		public AddressBase MyAddressOS
		{
			get { return _MyAddressOS; }
			set
			{
				_MyAddressOS = value;
				_isDirty = true;
			}
		}

		public AddressBase MyPostalAddressOS
		{
			get { return _MyPostalAddressOS; }
			set
			{
				_MyPostalAddressOS = value;
				_isDirty = true;
			}
		}

		public string Currency
		{
			get { return _Currency; }
			set
			{
				if (value != _Currency) {
					_Currency = value;
					_isDirty = true;
			}
		}
		}

		public DateTime OSFrom
		{
			get { return _OSFrom; }
			set
			{
				// DateTime equality compares the full value including time of day, so a date that
				// differs only in time still counts as a change.
				if (value != _OSFrom) {
					_OSFrom = value;
					_isDirty = true;
			}
		}
		}

		public DateTime OSTo
		{
			get { return _OSTo; }
			set
			{
				if (value != _OSTo) {
					_OSTo = value;
					_isDirty = true;
			}
		}
		}


		//Constructors **************************************
		public EmploymentIncomeOS()
		{
			// Each constructor stamps the same workpaper type tag, whichever base constructor it
			// chains to.
			_WorkpaperType = "EmploymentIncomeOS";
		}

		/// <summary>
		/// Passes the profile string to the base constructor, then sets the type tag.
		/// </summary>
		public EmploymentIncomeOS(string strProfile)
			: base(strProfile)
		{
			_WorkpaperType = "EmploymentIncomeOS";
		}

		/// <summary>
		/// Passes both the profile string and the display name to the base constructor. A non-empty
		/// display name here makes SetDisplayKey leave it untouched.
		/// </summary>
		public EmploymentIncomeOS(string strProfile, string _DisplayName)
			: base(strProfile, _DisplayName)
		{
			_WorkpaperType = "EmploymentIncomeOS";
		}

#region Xml File Routines (Protected and Public)
		//Load XML Data (Protected) ---------------------------------------------------------
		protected override void SetNodeValues(string strNodeName, string strNodeValue)
		{

			// Called with one element name and its text. Names not listed fall through the switch
			// and are ignored, so extra or unknown elements do not stop a load. Every value except
			// Version and ProfileID is passed through DataHelper.DecodeString first.
			switch (strNodeName) {
				case "Version":
					_VersionReceived = strNodeValue;
					break;
				case "ProfileID":
					_ProfileID = strNodeValue;
					break;
			// The employer name seeds Description only while Description is empty. The writers
			// emit Description before Employer, so a saved non-empty description loads first and
			// survives. If a Description element arrives after Employer, it overwrites the seeded
			// value.
			case "Employer":
				_EmployerName = DataHelper.DecodeString(strNodeValue);
				if (_Description == "")
					_Description = _EmployerName;
				break;
			case "Description":
				_Description = DataHelper.DecodeString(strNodeValue);
				break;
			case "Occupation":
				_Occupation = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerType":
				_EmployerType = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerTypeOther":
				_EmployerTypeOther = DataHelper.DecodeString(strNodeValue);
				break;

			// The domestic employer address reads the Street2Dom spelling, which is also the name
			// all three writers use for that part.
			case "EmployerAddressTypeDom":
				_EmployerAddressDom.AddressType = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressUnitAptDom":
				_EmployerAddressDom.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressStreetDom":
				_EmployerAddressDom.AddressStreet = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressStreet2Dom":
				_EmployerAddressDom.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressSuburbDom":
				_EmployerAddressDom.AddressSuburb = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressPostcodeDom":
				_EmployerAddressDom.AddressPostcode = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressStateDom":
				_EmployerAddressDom.AddressState = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressCountryDom":
				_EmployerAddressDom.AddressCountry = DataHelper.DecodeString(strNodeValue);
				break;

			case "EmployerAddressTypeOS":
				_EmployerAddressOS.AddressType = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressUnitAptOS":
				_EmployerAddressOS.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressStreetOS":
				_EmployerAddressOS.AddressStreet = DataHelper.DecodeString(strNodeValue);
				break;
			// Both spellings are accepted. The writers emit the Street2tOS form for every overseas
			// address, so renaming either case would stop saved files from loading that part.
			case "EmployerAddressStreet2OS":
			case "EmployerAddressStreet2tOS":
				_EmployerAddressOS.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressSuburbOS":
				_EmployerAddressOS.AddressSuburb = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressPostcodeOS":
				_EmployerAddressOS.AddressPostcode = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressStateOS":
				_EmployerAddressOS.AddressState = DataHelper.DecodeString(strNodeValue);
				break;
			case "EmployerAddressCountryOS":
				_EmployerAddressOS.AddressCountry = DataHelper.DecodeString(strNodeValue);
				break;

			case "MyAddressTypeOS":
				_MyAddressOS.AddressType = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressUnitAptOS":
				_MyAddressOS.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressStreetOS":
				_MyAddressOS.AddressStreet = DataHelper.DecodeString(strNodeValue);
				break;
			// Same dual spelling as the employer address: saved files carry MyAddressStreet2tOS.
			case "MyAddressStreet2OS":
			case "MyAddressStreet2tOS":
				_MyAddressOS.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressSuburbOS":
				_MyAddressOS.AddressSuburb = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressPostcodeOS":
				_MyAddressOS.AddressPostcode = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressStateOS":
				_MyAddressOS.AddressState = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyAddressCountryOS":
				_MyAddressOS.AddressCountry = DataHelper.DecodeString(strNodeValue);
				break;

			case "MyPostalAddressTypeOS":
				_MyPostalAddressOS.AddressType = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressUnitAptOS":
				_MyPostalAddressOS.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressStreetOS":
				_MyPostalAddressOS.AddressStreet = DataHelper.DecodeString(strNodeValue);
				break;
			// Same dual spelling again: saved files carry MyPostalAddressStreet2tOS.
			case "MyPostalAddressStreet2OS":
			case "MyPostalAddressStreet2tOS":
				_MyPostalAddressOS.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressSuburbOS":
				_MyPostalAddressOS.AddressSuburb = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressPostcodeOS":
				_MyPostalAddressOS.AddressPostcode = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressStateOS":
				_MyPostalAddressOS.AddressState = DataHelper.DecodeString(strNodeValue);
				break;
			case "MyPostalAddressCountryOS":
				_MyPostalAddressOS.AddressCountry = DataHelper.DecodeString(strNodeValue);
				break;

			case "Currency":
				_Currency = DataHelper.DecodeString(strNodeValue);
				break;
			// Expects the decoded text in yyyyMMdd form. Characters 0–3 give the year, 4–5 the
			// month and 6–7 the day. Text shorter than eight characters makes Substring throw, and
			// the DateTime constructor throws when the parsed parts do not form a valid date.
			case "OSFrom":
				strNodeValue = DataHelper.DecodeString(strNodeValue);
				// The year, month and day locals are first set from the profile start date. Each
				// TryParse call then replaces its local with the parsed number.
				int usYear = _Profile.StartDate.Year;
				int usMonth = _Profile.StartDate.Month;
				int usDay = _Profile.StartDate.Day;
				int.TryParse(strNodeValue.Substring(0, 4), out usYear);
				int.TryParse(strNodeValue.Substring(4, 2), out usMonth);
				int.TryParse(strNodeValue.Substring(6, 2), out usDay);
				_OSFrom = new DateTime(usYear, usMonth, usDay);
				break;
			case "OSTo":
				// Same positional yyyyMMdd parsing as OSFrom. Here the locals are first set from
				// the profile end date, and the decoded text is held in strFrom.
				string strFrom = DataHelper.DecodeString(strNodeValue);
				int osYear = _Profile.EndDate.Year;
				int osMonth = _Profile.EndDate.Month;
				int osDay = _Profile.EndDate.Day;
				int.TryParse(strFrom.Substring(0, 4), out osYear);
				int.TryParse(strFrom.Substring(4, 2), out osMonth);
				int.TryParse(strFrom.Substring(6, 2), out osDay);
				_OSTo = new DateTime(osYear, osMonth, osDay);
				break;
			// Created and Updated are decoded here, but the writers store them without
			// EncodeString.
			case "Created":
				_Created = DataHelper.DecodeString(strNodeValue);
				break;
			case "Updated":
				_Updated = DataHelper.DecodeString(strNodeValue);
				break;
			}
		}

		//Save XML Data (Protected) ---------------------------------------------------------
		protected override void WriteXML(XmlTextWriter xwriter)
		{
			// Writes every persisted field as a flat element under whatever element the caller has
			// open. Description precedes Employer, which the loader relies on to keep a saved
			// description.
			try {
				xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
				xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
				xwriter.WriteElementString("Currency", DataHelper.EncodeString(_Currency));
				xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
				xwriter.WriteElementString("EmployerType", DataHelper.EncodeString(_EmployerType));
				xwriter.WriteElementString("EmployerTypeOther", DataHelper.EncodeString(_EmployerTypeOther));

				xwriter.WriteElementString("EmployerAddressTypeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptDom", DataHelper.EncodeString(_EmployerAddressDom.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetDom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet));
				xwriter.WriteElementString("EmployerAddressStreet2Dom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbDom", DataHelper.EncodeString(_EmployerAddressDom.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateDom", DataHelper.EncodeString(_EmployerAddressDom.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryDom", DataHelper.EncodeString(_EmployerAddressDom.AddressCountry));

				xwriter.WriteElementString("EmployerAddressTypeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptOS", DataHelper.EncodeString(_EmployerAddressOS.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet));
				// The overseas Street2 parts are written with the Street2t spelling, which
				// SetNodeValues accepts alongside Street2.
				xwriter.WriteElementString("EmployerAddressStreet2tOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbOS", DataHelper.EncodeString(_EmployerAddressOS.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateOS", DataHelper.EncodeString(_EmployerAddressOS.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryOS", DataHelper.EncodeString(_EmployerAddressOS.AddressCountry));

				xwriter.WriteElementString("MyAddressTypeOS", DataHelper.EncodeString(_MyAddressOS.AddressType));
				xwriter.WriteElementString("MyAddressUnitAptOS", DataHelper.EncodeString(_MyAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyAddressStreetOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet));
				xwriter.WriteElementString("MyAddressStreet2tOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyAddressSuburbOS", DataHelper.EncodeString(_MyAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyAddressPostcodeOS", DataHelper.EncodeString(_MyAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyAddressStateOS", DataHelper.EncodeString(_MyAddressOS.AddressState));
				xwriter.WriteElementString("MyAddressCountryOS", DataHelper.EncodeString(_MyAddressOS.AddressCountry));

				xwriter.WriteElementString("MyPostalAddressTypeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressType));
				xwriter.WriteElementString("MyPostalAddressUnitAptOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyPostalAddressStreetOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet));
				xwriter.WriteElementString("MyPostalAddressStreet2tOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyPostalAddressSuburbOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyPostalAddressPostcodeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyPostalAddressStateOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressState));
				xwriter.WriteElementString("MyPostalAddressCountryOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressCountry));

				// The yyyyMMdd format yields exactly eight digits for four-digit years, matching
				// the fixed positions SetNodeValues slices on load.
				xwriter.WriteElementString("OSFrom", DataHelper.EncodeString(_OSFrom.ToString("yyyyMMdd")));
				xwriter.WriteElementString("OSTo", DataHelper.EncodeString(_OSTo.ToString("yyyyMMdd")));
				xwriter.WriteElementString("Created", _Created);
				xwriter.WriteElementString("Updated", _Updated);
			}
			catch (Exception ex) {
				// Any failure while writing is rethrown as a TXDataException at Error severity,
				// carrying the failing source and message.
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "EmploymentIncomeOS XML compile error", ex.Message);
			}
		}

		//Save Local XML (Protected) ---------------------------------------------------------
		protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
		{
			// Writes the same elements as WriteXML with Currency moved after EmployerTypeOther.
			// The loader matches by name, so this order change does not affect reading. The writer
			// is returned so the caller can keep writing.
			try {
				xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
				xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
				xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
				xwriter.WriteElementString("EmployerType", DataHelper.EncodeString(_EmployerType));
				xwriter.WriteElementString("EmployerTypeOther", DataHelper.EncodeString(_EmployerTypeOther));
				xwriter.WriteElementString("Currency", DataHelper.EncodeString(_Currency));

				xwriter.WriteElementString("EmployerAddressTypeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptDom", DataHelper.EncodeString(_EmployerAddressDom.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetDom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet));
				xwriter.WriteElementString("EmployerAddressStreet2Dom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbDom", DataHelper.EncodeString(_EmployerAddressDom.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateDom", DataHelper.EncodeString(_EmployerAddressDom.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryDom", DataHelper.EncodeString(_EmployerAddressDom.AddressCountry));

				xwriter.WriteElementString("EmployerAddressTypeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptOS", DataHelper.EncodeString(_EmployerAddressOS.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet));
				xwriter.WriteElementString("EmployerAddressStreet2tOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbOS", DataHelper.EncodeString(_EmployerAddressOS.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateOS", DataHelper.EncodeString(_EmployerAddressOS.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryOS", DataHelper.EncodeString(_EmployerAddressOS.AddressCountry));

				xwriter.WriteElementString("MyAddressTypeOS", DataHelper.EncodeString(_MyAddressOS.AddressType));
				xwriter.WriteElementString("MyAddressUnitAptOS", DataHelper.EncodeString(_MyAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyAddressStreetOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet));
				xwriter.WriteElementString("MyAddressStreet2tOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyAddressSuburbOS", DataHelper.EncodeString(_MyAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyAddressPostcodeOS", DataHelper.EncodeString(_MyAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyAddressStateOS", DataHelper.EncodeString(_MyAddressOS.AddressState));
				xwriter.WriteElementString("MyAddressCountryOS", DataHelper.EncodeString(_MyAddressOS.AddressCountry));

				xwriter.WriteElementString("MyPostalAddressTypeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressType));
				xwriter.WriteElementString("MyPostalAddressUnitAptOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyPostalAddressStreetOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet));
				xwriter.WriteElementString("MyPostalAddressStreet2tOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyPostalAddressSuburbOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyPostalAddressPostcodeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyPostalAddressStateOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressState));
				xwriter.WriteElementString("MyPostalAddressCountryOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressCountry));

				// Dates use the same fixed eight-character format the loader parses by position.
				xwriter.WriteElementString("OSFrom", DataHelper.EncodeString(_OSFrom.ToString("yyyyMMdd")));
				xwriter.WriteElementString("OSTo", DataHelper.EncodeString(_OSTo.ToString("yyyyMMdd")));
				xwriter.WriteElementString("Created", _Created);
				xwriter.WriteElementString("Updated", _Updated);

				return xwriter;
			}
			catch (Exception ex) {
				// Failures are wrapped the same way as in WriteXML, so callers handle one
				// exception type for either save path.
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "EmploymentIncomeOS XML compile error", ex.Message);
			}
		}

		/// <summary>
		/// Save Local XML (Public)
		/// </summary>
		public void ExportLocalXML(XmlTextWriter xwriter)
		{
			// Unlike the two protected writers, this one opens and closes its own
			// EmploymentIncomeOS element. The record therefore arrives as a self-contained child
			// element of whatever the caller is writing.
			try {
				// This start element is paired with the WriteEndElement at the end of the try
				// block. Any element added in between lands inside the wrapper.
				xwriter.WriteStartElement("EmploymentIncomeOS");
				xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
				xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
				xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
				xwriter.WriteElementString("EmployerType", DataHelper.EncodeString(_EmployerType));
				xwriter.WriteElementString("EmployerTypeOther", DataHelper.EncodeString(_EmployerTypeOther));
				xwriter.WriteElementString("Currency", DataHelper.EncodeString(_Currency));

				xwriter.WriteElementString("EmployerAddressTypeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptDom", DataHelper.EncodeString(_EmployerAddressDom.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetDom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet));
				xwriter.WriteElementString("EmployerAddressStreet2Dom", DataHelper.EncodeString(_EmployerAddressDom.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbDom", DataHelper.EncodeString(_EmployerAddressDom.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeDom", DataHelper.EncodeString(_EmployerAddressDom.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateDom", DataHelper.EncodeString(_EmployerAddressDom.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryDom", DataHelper.EncodeString(_EmployerAddressDom.AddressCountry));

				xwriter.WriteElementString("EmployerAddressTypeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressType));
				xwriter.WriteElementString("EmployerAddressUnitAptOS", DataHelper.EncodeString(_EmployerAddressOS.AddressUnitApt));
				xwriter.WriteElementString("EmployerAddressStreetOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet));
				xwriter.WriteElementString("EmployerAddressStreet2tOS", DataHelper.EncodeString(_EmployerAddressOS.AddressStreet2));
				xwriter.WriteElementString("EmployerAddressSuburbOS", DataHelper.EncodeString(_EmployerAddressOS.AddressSuburb));
				xwriter.WriteElementString("EmployerAddressPostcodeOS", DataHelper.EncodeString(_EmployerAddressOS.AddressPostcode));
				xwriter.WriteElementString("EmployerAddressStateOS", DataHelper.EncodeString(_EmployerAddressOS.AddressState));
				xwriter.WriteElementString("EmployerAddressCountryOS", DataHelper.EncodeString(_EmployerAddressOS.AddressCountry));

				xwriter.WriteElementString("MyAddressTypeOS", DataHelper.EncodeString(_MyAddressOS.AddressType));
				xwriter.WriteElementString("MyAddressUnitAptOS", DataHelper.EncodeString(_MyAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyAddressStreetOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet));
				xwriter.WriteElementString("MyAddressStreet2tOS", DataHelper.EncodeString(_MyAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyAddressSuburbOS", DataHelper.EncodeString(_MyAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyAddressPostcodeOS", DataHelper.EncodeString(_MyAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyAddressStateOS", DataHelper.EncodeString(_MyAddressOS.AddressState));
				xwriter.WriteElementString("MyAddressCountryOS", DataHelper.EncodeString(_MyAddressOS.AddressCountry));

				xwriter.WriteElementString("MyPostalAddressTypeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressType));
				xwriter.WriteElementString("MyPostalAddressUnitAptOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressUnitApt));
				xwriter.WriteElementString("MyPostalAddressStreetOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet));
				xwriter.WriteElementString("MyPostalAddressStreet2tOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressStreet2));
				xwriter.WriteElementString("MyPostalAddressSuburbOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressSuburb));
				xwriter.WriteElementString("MyPostalAddressPostcodeOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressPostcode));
				xwriter.WriteElementString("MyPostalAddressStateOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressState));
				xwriter.WriteElementString("MyPostalAddressCountryOS", DataHelper.EncodeString(_MyPostalAddressOS.AddressCountry));

				// Same yyyyMMdd encoding as the other writers, so an exported record can be read
				// back by SetNodeValues.
				xwriter.WriteElementString("OSFrom", DataHelper.EncodeString(_OSFrom.ToString("yyyyMMdd")));
				xwriter.WriteElementString("OSTo", DataHelper.EncodeString(_OSTo.ToString("yyyyMMdd")));
				xwriter.WriteElementString("Created", _Created);
				xwriter.WriteElementString("Updated", _Updated);

				// Closes the wrapper opened above, returning the writer to the caller's nesting
				// level.
				xwriter.WriteEndElement();
			}
			catch (Exception ex) {
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "EmploymentIncomeOS XML compile argument error", ex.Message);
			}
		}
		#endregion

		//Local subs and functions
		public void DoDisplayKey()
		{
			// Public entry point to the protected SetDisplayKey, so outside code can trigger
			// display-name derivation.
			SetDisplayKey();
		}

		protected override void SetDisplayKey()
		{
			// Runs only while no display name is set. Once _DisplayName has a value, later calls
			// change nothing.
			if (_DisplayName == "") {
				// Applies only when there is no description but there is an employer name. A
				// non-empty description is used as it is, without the uniqueness check.
				if (_Description == "" & _EmployerName != "") {
					_Description = _EmployerName;
					int d = 0;
					// Keeps renaming until ProfileDataHelper finds no Employment Overseas item
					// with this description for the profile. For example, if employer E already
					// exists, the description becomes E(1). If that also exists, it becomes E(2),
					// and so on.
					while (ProfileDataHelper.ExistsProfileDataItem(_ProfileID, "Employment Overseas", _Description)) {
						d += 1;
						_Description = _EmployerName + "(" + d.ToString() + ")";
					}
				}
				// If both the description and the employer name are empty, the display name
				// becomes empty. Because of the guard above, the derivation then runs again on the
				// next call.
				_DisplayName = _Description;
			}
		}


		//print section **************************************
		public void PrintToPdf(Section sect)
		{
			// Builds a single paragraph of label/value lines at 10 pt, not bold, using runs of
			// tabs to line up the values after labels of different lengths.
			Paragraph para = sect.AddParagraph();
			para.AddFormattedText("Employer: ", TextFormat.NotBold).Font.Size = 10;
			para.AddTab();
			para.AddTab();
			para.AddTab();
			para.AddTab();
			// With no employer name, only the Employer label and its tabs are printed, followed by
			// the blank line and empty paragraph at the end.
			if (_EmployerName != "") {
				para.AddFormattedText(_EmployerName, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Description: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddFormattedText(_Description, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Employer Address overseas: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				// AddressString supplies each address as one formatted string, so each address
				// fits on a single line here.
				para.AddFormattedText(_EmployerAddressOS.AddressString, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Employer Address domestic: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddFormattedText(_EmployerAddressDom.AddressString, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("My Address overseas: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddTab();
				// The longer label gets two tabs where the address labels above get one, so its
				// value lines up with theirs.
				para.AddFormattedText(_MyAddressOS.AddressString, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Overseas employment from: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				// ToShortDateString formats with the current culture, so the printed date order
				// follows the machine's regional settings.
				para.AddFormattedText(_OSFrom.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;
				para.AddFormattedText(" to: ", TextFormat.NotBold).Font.Size = 10;
				para.AddFormattedText(_OSTo.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Occupation: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddFormattedText(_Occupation, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Employer Type: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddFormattedText(_EmployerType, TextFormat.NotBold).Font.Size = 10;
				// The suffix is added whenever EmployerType is non-empty. An empty
				// EmployerTypeOther therefore still prints the " - " separator.
				if (_EmployerType != "")
					para.AddFormattedText(" - " + _EmployerTypeOther, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();

				para.AddFormattedText("Currency used: ", TextFormat.NotBold).Font.Size = 10;
				para.AddTab();
				para.AddTab();
				para.AddTab();
				para.AddFormattedText(_Currency, TextFormat.NotBold).Font.Size = 10;
				para.AddLineBreak();
			}
			// The extra line break and the empty paragraph leave a gap, so the next printed item
			// in the section starts visibly apart from this one.
			para.AddLineBreak();

			sect.AddParagraph();
		}
	}
}
