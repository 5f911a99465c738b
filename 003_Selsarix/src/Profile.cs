using System;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// One taxpayer's profile for one year, kept as a row of the Profiles table. Every workpaper
    /// hangs off its ProfileID. The tax jurisdiction is held in the Cargo column as the first
    /// pipe-separated field.
    /// </summary>
    public class Profile
    {
        #region Member Variables

        private string _ProfileID = "";
        private string _ProfileName = "";
        private string _ProfileOwner = "";
        private string _ProfileYear = "";
        private string _ModuleType = "";
        private string _TaxJurisdiction = "Australia";
        /// <summary>
        /// A July to June year unless SetStartAndEnd or the stored row says otherwise.
        /// </summary>
        private string _YearStartDay = "01";
        private string _YearStartMonth = "07";
        private string _YearEndDay = "30";
        private string _YearEndMonth = "06";
        private string _Created = DateTime.Today.Date.ToShortDateString();
        private string _Updated = DateTime.Today.Date.ToShortDateString();

        #endregion

        #region Constructors

        /// <summary>
        /// A new profile, with a new ID that Save stores it under.
        /// </summary>
        public Profile()
        {
            _ProfileID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Loads the stored profile with this ID. An ID with no stored row, or an empty one, leaves
        /// the profile with an empty name.
        /// </summary>
        public Profile(string strProfileID)
        {
            _ProfileID = strProfileID;
            if (_ProfileID != "")
            {
                GetData();
            }
        }

        #endregion

        #region Public Properties

        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }
        public string ProfileName
        {
            get { return _ProfileName; }
            set { _ProfileName = value; }
        }
        public string ProfileYear
        {
            get { return _ProfileYear; }
            set { _ProfileYear = value; }
        }
        public string TaxJurisdiction
        {
            get { return _TaxJurisdiction; }
            set { _TaxJurisdiction = value; }
        }
        public string YearStartDay
        {
            get { return _YearStartDay; }
            set { _YearStartDay = value; }
        }
        public string YearStartMonth
        {
            get { return _YearStartMonth; }
            set { _YearStartMonth = value; }
        }
        public string YearEndDay
        {
            get { return _YearEndDay; }
            set { _YearEndDay = value; }
        }
        public string YearEndMonth
        {
            get { return _YearEndMonth; }
            set { _YearEndMonth = value; }
        }
        public string Created
        {
            get { return _Created; }
        }
        public string Updated
        {
            get { return _Updated; }
        }

        /// <summary>
        /// The first day of the profile's year. The year ends in ProfileYear, so a start day and
        /// month that fall after the end (1 July against 30 June) lie in the year before: 2013 runs
        /// from 1/07/2012 to 30/06/2013. A year that is not a number gives today.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                DateTime dtStart = GetDate(_YearStartDay, _YearStartMonth);
                if (dtStart > EndDate)
                {
                    dtStart = dtStart.AddYears(-1);
                }
                return dtStart;
            }
        }

        /// <summary>
        /// The last day of the profile's year, in ProfileYear.
        /// </summary>
        public DateTime EndDate
        {
            get { return GetDate(_YearEndDay, _YearEndMonth); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the year's start and end day and month for the jurisdiction: a USA profile follows
        /// the calendar year, any other a year from 1 July to 30 June.
        /// </summary>
        public void SetStartAndEnd()
        {
            if (_TaxJurisdiction == "USA")
            {
                _YearStartDay = "01";
                _YearStartMonth = "01";
                _YearEndDay = "31";
                _YearEndMonth = "12";
            }
            else
            {
                _YearStartDay = "01";
                _YearStartMonth = "07";
                _YearEndDay = "30";
                _YearEndMonth = "06";
            }
        }

        /// <summary>
        /// Writes the profile as its Profiles row, inserting it or updating the row with the same
        /// ID, and stamps Updated with today. Database failures come back as TXDataException.
        /// </summary>
        public bool Save()
        {
            _Updated = DateTime.Today.Date.ToShortDateString();

            DataTable dtProfile = ProfileHelper.GetEmptyProfileTable();
            DataRow row = dtProfile.NewRow();
            row["ID"] = _ProfileID;
            row["ProfileName"] = _ProfileName;
            row["ProfileOwner"] = _ProfileOwner;
            row["YearStartDay"] = _YearStartDay;
            row["YearStartMonth"] = _YearStartMonth;
            row["YearEndDay"] = _YearEndDay;
            row["YearEndMonth"] = _YearEndMonth;
            row["ProfileYear"] = _ProfileYear;
            row["ModuleType"] = _ModuleType;
            row["Created"] = _Created;
            row["Updated"] = _Updated;
            row["Cargo"] = _TaxJurisdiction;
            dtProfile.Rows.Add(row);

            return ProfileHelper.SaveProfile(dtProfile, _ProfileID);
        }

        /// <summary>
        /// Writes the profile as one Profile element of an export file; ImportProfile reads it
        /// back. Text is encoded as the workpapers' exports encode it.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Profile");
                xwriter.WriteElementString("ProfileID", _ProfileID);
                xwriter.WriteElementString("ProfileName", DataHelper.EncodeString(_ProfileName));
                xwriter.WriteElementString("ProfileYear", _ProfileYear);
                xwriter.WriteElementString("TaxJurisdiction", _TaxJurisdiction);
                xwriter.WriteElementString("YearStartDay", _YearStartDay);
                xwriter.WriteElementString("YearStartMonth", _YearStartMonth);
                xwriter.WriteElementString("YearEndDay", _YearEndDay);
                xwriter.WriteElementString("YearEndMonth", _YearEndMonth);
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Profile XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Takes the values of a Profile element written by ExportLocalXML. The imported name is
        /// taken only by a profile that has none, so an existing profile loaded by ID before the
        /// import keeps its own name.
        /// </summary>
        public void ImportProfile(string strXML)
        {
            try
            {
                XmlDocument xmlProfile = new XmlDocument();
                xmlProfile.LoadXml(strXML);

                foreach (XmlNode xNode in xmlProfile.DocumentElement.ChildNodes)
                {
                    string strValue = xNode.InnerText;
                    switch (xNode.Name)
                    {
                        case "ProfileID":
                            _ProfileID = strValue;
                            break;
                        case "ProfileName":
                            if (_ProfileName == "")
                            {
                                _ProfileName = DataHelper.DecodeString(strValue);
                            }
                            break;
                        case "ProfileYear":
                            _ProfileYear = strValue;
                            break;
                        case "TaxJurisdiction":
                            _TaxJurisdiction = strValue;
                            break;
                        case "YearStartDay":
                            _YearStartDay = strValue;
                            break;
                        case "YearStartMonth":
                            _YearStartMonth = strValue;
                            break;
                        case "YearEndDay":
                            _YearEndDay = strValue;
                            break;
                        case "YearEndMonth":
                            _YearEndMonth = strValue;
                            break;
                        case "Created":
                            _Created = strValue;
                            break;
                        case "Updated":
                            _Updated = strValue;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Profile import XML error", ex.Message);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the profile from its Profiles row. An empty first Cargo field leaves the
        /// jurisdiction as Australia, as the main window shows it.
        /// </summary>
        private void GetData()
        {
            DataTable dtProfile = ProfileHelper.GetProfile(_ProfileID);
            if (dtProfile == null || dtProfile.Rows.Count == 0)
            {
                return;
            }

            DataRow row = dtProfile.Rows[0];
            _ProfileName = row["ProfileName"].ToString();
            _ProfileOwner = row["ProfileOwner"].ToString();
            _YearStartDay = row["YearStartDay"].ToString();
            _YearStartMonth = row["YearStartMonth"].ToString();
            _YearEndDay = row["YearEndDay"].ToString();
            _YearEndMonth = row["YearEndMonth"].ToString();
            _ProfileYear = row["ProfileYear"].ToString();
            _ModuleType = row["ModuleType"].ToString();
            _Created = row["Created"].ToString();
            _Updated = row["Updated"].ToString();

            string strJurisdiction = row["Cargo"].ToString().Split('|')[0];
            if (strJurisdiction != "")
            {
                _TaxJurisdiction = strJurisdiction;
            }
        }

        /// <summary>
        /// The given day and month in ProfileYear, or today when the year is not a number.
        /// </summary>
        private DateTime GetDate(string strDay, string strMonth)
        {
            int intYear;
            if (!int.TryParse(_ProfileYear, out intYear))
            {
                return DateTime.Today.Date;
            }
            return new DateTime(intYear, Convert.ToInt32(strMonth), Convert.ToInt32(strDay));
        }

        #endregion
    }
}
