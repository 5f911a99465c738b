/*
 * Holds one employer's wage statement for a profile. The scalar amounts, four paired text/amount
 * entries, three Y/N flags and an employer address live in fields. State and local tax lines live
 * in the DataTable _dtTaxes. Property setters mark the item dirty only on real changes, and the
 * two SetNodeValues overloads rebuild fields and table rows from XML elements whose names match
 * what the three writer methods emit. GetData loads the tax lines from the transaction store and
 * recomputes the cached count and sum, and SaveTransactions, ExportLocalXML and PrintToPdf then
 * read that same table.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.SqlServerCe;
using GalvaRo.Framework;
using GalvaRo.Framework.Library;


namespace Selsarix

{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Derives from ItemBase and overrides its data-load, XML read/write and display-key hooks.
    /// Each override works on protected state inherited from ItemBase, such as _isDirty,
    /// _ProfileID, _Item, _DisplayName, _Created, _Updated, _WorkpaperType and _VersionReceived,
    /// none of which is declared in this class.
    /// </summary>
    internal class FormW2USA : ItemBase
    {
        /// <summary>
        /// Employer name. When a loaded Description is still empty, SetNodeValues copies this name
        /// into it, and SetDisplayKey uses it as the base for a unique description. PrintToPdf
        /// prints only the heading when it is empty.
        /// </summary>
        private string _EmployerName = "";
        /// <summary>
        /// Free-text label that SetDisplayKey copies into _DisplayName. It is empty until it is
        /// loaded, set through the property, or filled from the employer name.
        /// </summary>
        private string _Description = "";
        /// <summary>
        /// Employer EIN and control number are plain text, decoded on load and encoded on write.
        /// PrintToPdf shows a bracketed placeholder for either one when it is empty.
        /// </summary>
        private string _EmployerEIN = "";
        private string _ControlNumber = "";
        /// <summary>
        /// Created up front so SetNodeValues can assign the Address* parts one at a time as
        /// elements arrive. The writers and PrintToPdf read its members without a null check, so
        /// assigning null through the EmployerAddress property would make them throw.
        /// </summary>
        private AddressBase _EmployerAddress = new AddressBase();
        /// <summary>
        /// Amount fields start at 0 and are reset to 0 whenever a stored value fails to parse. Each
        /// is written with decimal.ToString and read with decimal.TryParse, both in the current
        /// culture, so a saved value reads back unchanged only while the culture stays the same.
        /// </summary>
        private decimal _Wages = 0;
        private decimal _SocialSecurityWages = 0;
        private decimal _MedicareWages = 0;
        private decimal _SocialSecurityTips = 0;
        private decimal _FederalIncomeTaxWithheld = 0;
        private decimal _SocialSecurityTaxWithheld = 0;
        private decimal _MedicareTaxWithheld = 0;
        private decimal _AllocatedTips = 0;
        private decimal _DependentCareBenefits = 0;
        private decimal _NonqualifiedPlans = 0;
        /// <summary>
        /// _12a_1 to _12d_1 hold the text half and _12a_2 to _12d_2 the amount half of four paired
        /// entries. PrintToPdf joins each pair as text|amount, so text "AB" with amount 1500.00
        /// prints as "AB|1500.00".
        /// </summary>
        private string _12a_1 = "";
        private decimal _12a_2 = 0;
        private string _12b_1 = "";
        private decimal _12b_2 = 0;
        private string _12c_1 = "";
        private decimal _12c_2 = 0;
        private string _12d_1 = "";
        private decimal _12d_2 = 0;
        /// <summary>
        /// Flags are stored as "Y" or "N". On load only an exact decoded "Y" gives true, so an
        /// empty value, "N", or a lowercase "y" all read as false.
        /// </summary>
        private bool _StatEmpl = false;
        private bool _RetirementPlan = false;
        private bool _SickPay = false;
        /// <summary>
        /// Single amount printed in the Payments table on the "Other" row, next to an empty
        /// right-hand pair.
        /// </summary>
        private decimal _Other = 0;

        /// <summary>
        /// Cached number of tax rows and cached sum of their Value2 and Value4 columns. SetTotals
        /// overwrites both from _dtTaxes, and the writers persist them with the other fields.
        /// </summary>
        private int _countTaxes = 0;
        private decimal _sumTaxes = 0;
        /// <summary>
        /// Tax lines printed as state/locality rows. GetData assigns this table, and CreateRow only
        /// adds rows to it, so CreateRow needs GetData to have run first. SetTotals,
        /// ExportLocalXML, SaveTransactions and PrintToPdf all read its Rows.
        /// </summary>
        private DataTable _dtTaxes;

        /// <summary>
        /// Every scalar property in this class follows this pattern: the setter stores the value
        /// and sets _isDirty only when it differs from the current one. Assigning an equal value
        /// therefore leaves a clean item clean.
        /// </summary>
        public string EmployerName
        {
            get { return _EmployerName; }
            set
            {
                if (value != _EmployerName)
                {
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
                if (value != _Description)
                {
                    _Description = value;
                    _isDirty = true;
                }
            }
        }

        public string EmployerEIN
        {
            get { return _EmployerEIN; }
            set
            {
                if (value != _EmployerEIN)
                {
                    _EmployerEIN = value;
                    _isDirty = true;
                }
            }
        }

        public string ControlNumber
        {
            get { return _ControlNumber; }
            set
            {
                if (value != _ControlNumber)
                {
                    _ControlNumber = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one marks the item dirty on every assignment, even when
        /// the same AddressBase instance is set again. Changing members of the existing instance
        /// through the getter does not set _isDirty in this class.
        /// </summary>
        public AddressBase EmployerAddress
        {
            get { return _EmployerAddress; }
            set
            {
                _EmployerAddress = value;
                _isDirty = true;
            }
        }

        public decimal Wages
        {
            get { return _Wages; }
            set
            {
                if (value != _Wages)
                {
                    _Wages = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SocialSecurityWages
        {
            get { return _SocialSecurityWages; }
            set
            {
                if (value != _SocialSecurityWages)
                {
                    _SocialSecurityWages = value;
                    _isDirty = true;
                }
            }
        }

        public decimal MedicareWages
        {
            get { return _MedicareWages; }
            set
            {
                if (value != _MedicareWages)
                {
                    _MedicareWages = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SocialSecurityTips
        {
            get { return _SocialSecurityTips; }
            set
            {
                if (value != _SocialSecurityTips)
                {
                    _SocialSecurityTips = value;
                    _isDirty = true;
                }
            }
        }

        public decimal FederalIncomeTaxWithheld
        {
            get { return _FederalIncomeTaxWithheld; }
            set
            {
                if (value != _FederalIncomeTaxWithheld)
                {
                    _FederalIncomeTaxWithheld = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SocialSecurityTaxWithheld
        {
            get { return _SocialSecurityTaxWithheld; }
            set
            {
                if (value != _SocialSecurityTaxWithheld)
                {
                    _SocialSecurityTaxWithheld = value;
                    _isDirty = true;
                }
            }
        }

        public decimal MedicareTaxWithheld
        {
            get { return _MedicareTaxWithheld; }
            set
            {
                if (value != _MedicareTaxWithheld)
                {
                    _MedicareTaxWithheld = value;
                    _isDirty = true;
                }
            }
        }

        public decimal AllocatedTips
        {
            get { return _AllocatedTips; }
            set
            {
                if (value != _AllocatedTips)
                {
                    _AllocatedTips = value;
                    _isDirty = true;
                }
            }
        }

        public decimal DependentCareBenefits
        {
            get { return _DependentCareBenefits; }
            set
            {
                if (value != _DependentCareBenefits)
                {
                    _DependentCareBenefits = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NonqualifiedPlans
        {
            get { return _NonqualifiedPlans; }
            set
            {
                if (value != _NonqualifiedPlans)
                {
                    _NonqualifiedPlans = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Other
        {
            get { return _Other; }
            set
            {
                if (value != _Other)
                {
                    _Other = value;
                    _isDirty = true;
                }
            }
        }

        public string Part12a_1
        {
            get { return _12a_1; }
            set
            {
                if (value != _12a_1)
                {
                    _12a_1 = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Part12a_2
        {
            get { return _12a_2; }
            set
            {
                if (value != _12a_2)
                {
                    _12a_2 = value;
                    _isDirty = true;
                }
            }
        }

        public string Part12b_1
        {
            get { return _12b_1; }
            set
            {
                if (value != _12b_1)
                {
                    _12b_1 = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Part12b_2
        {
            get { return _12b_2; }
            set
            {
                if (value != _12b_2)
                {
                    _12b_2 = value;
                    _isDirty = true;
                }
            }
        }

        public string Part12c_1
        {
            get { return _12c_1; }
            set
            {
                if (value != _12c_1)
                {
                    _12c_1 = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Part12c_2
        {
            get { return _12c_2; }
            set
            {
                if (value != _12c_2)
                {
                    _12c_2 = value;
                    _isDirty = true;
                }
            }
        }

        public string Part12d_1
        {
            get { return _12d_1; }
            set
            {
                if (value != _12d_1)
                {
                    _12d_1 = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Part12d_2
        {
            get { return _12d_2; }
            set
            {
                if (value != _12d_2)
                {
                    _12d_2 = value;
                    _isDirty = true;
                }
            }
        }

        public bool isStatutoryEmployee
        {
            get { return _StatEmpl; }
            set
            {
                if (value != _StatEmpl)
                {
                    _StatEmpl = value;
                    _isDirty = true;
                }
            }
        }

        public bool isRetirementPlan
        {
            get { return _RetirementPlan; }
            set
            {
                if (value != _RetirementPlan)
                {
                    _RetirementPlan = value;
                    _isDirty = true;
                }
            }
        }

        public bool isThirdPartySickPay
        {
            get { return _SickPay; }
            set
            {
                if (value != _SickPay)
                {
                    _SickPay = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Settable from outside, and marks the item dirty when changed. SetTotals assigns
        /// _sumTaxes directly, though, so a value set here lasts only until the next SetTotals
        /// call, and recomputing never sets _isDirty.
        /// </summary>
        public decimal SumTaxes
        {
            get { return _sumTaxes; }
            set
            {
                if (value != _sumTaxes)
                {
                    _sumTaxes = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Same as SumTaxes: SetTotals replaces this with _dtTaxes.Rows.Count without going through
        /// the setter.
        /// </summary>
        public int CountTaxes
        {
            get { return _countTaxes; }
            set
            {
                if (value != _countTaxes)
                {
                    _countTaxes = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// All three constructors set the same workpaper type label after the base constructor
        /// runs. The overloads pass the profile and display name straight to ItemBase.
        /// </summary>
        public FormW2USA()
        {
            _WorkpaperType = "Form W2 Details";
        }

        public FormW2USA(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Form W2 Details";
        }

        public FormW2USA(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Form W2 Details";
        }

        public override void GetData()
        {
            // The base load runs first. Only after it does this method replace _dtTaxes, using
            // _Item.ID as the key.
            base.GetData();

            // Assigning a new table drops any rows CreateRow had added to the previous one.
            // SetTotals must come after this line because it walks _dtTaxes.Rows.
            _dtTaxes = TransactionDataHelper.GetTransactionList(_Item.ID);
            SetTotals();
        }

        /// <summary>
        /// Called with one element name and its text at a time. Unknown names hit the default case
        /// and are ignored. Version and ProfileID are stored as given, other text goes through
        /// DataHelper.DecodeString, and numbers are parsed from the raw text. A failed parse stores
        /// 0 instead of keeping the previous value.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                case "Version": _VersionReceived = strNodeValue; break;
                case "ProfileID": _ProfileID = strNodeValue; break;
                // Description is filled from the employer only if it is still empty here, so
                // element order matters. The writers emit Description before Employer, so a saved
                // description survives a reload. If Employer came first, a later Description
                // element would overwrite the copy.
                case "Employer":
                    _EmployerName = DataHelper.DecodeString(strNodeValue);
                    if (_Description == "")
                    {
                        _Description = _EmployerName;
                    }
                    break;
                case "Description": _Description = DataHelper.DecodeString(strNodeValue); break;
                case "EmployerEIN": _EmployerEIN = DataHelper.DecodeString(strNodeValue); break;
                case "ControlNumber": _ControlNumber = DataHelper.DecodeString(strNodeValue); break;
                // Worked example: "52000.50" gives 52000.50, while "" or "abc" fails TryParse and
                // gives 0. Every amount case below follows the same pattern, including the Part12
                // amounts and SumTaxes.
                case "Wages":
                    decimal Wages1 = 0;
                    if (!decimal.TryParse(strNodeValue, out Wages1))
                    {
                        _Wages = 0;
                    }
                    else
                    {
                        _Wages = Wages1;
                    }
                    break;
                case "SocialSecurityWages":
                    decimal SocialSecurityWages1 = 0;
                    if (!decimal.TryParse(strNodeValue, out SocialSecurityWages1))
                    {
                        _SocialSecurityWages = 0;
                    }
                    else
                    {
                        _SocialSecurityWages = SocialSecurityWages1;
                    }
                    break;
                case "MedicareWages":
                    decimal MedicareWages1 = 0;
                    if (!decimal.TryParse(strNodeValue, out MedicareWages1))
                    {
                        _MedicareWages = 0;
                    }
                    else
                    {
                        _MedicareWages = MedicareWages1;
                    }
                    break;
                case "SocialSecurityTips":
                    decimal SocialSecurityTips1 = 0;
                    if (!decimal.TryParse(strNodeValue, out SocialSecurityTips1))
                    {
                        _SocialSecurityTips = 0;
                    }
                    else
                    {
                        _SocialSecurityTips = SocialSecurityTips1;
                    }
                    break;
                case "FederalIncomeTaxWithheld":
                    decimal FederalIncomeTaxWithheld1 = 0;
                    if (!decimal.TryParse(strNodeValue, out FederalIncomeTaxWithheld1))
                    {
                        _FederalIncomeTaxWithheld = 0;
                    }
                    else
                    {
                        _FederalIncomeTaxWithheld = FederalIncomeTaxWithheld1;
                    }
                    break;
                case "SocialSecurityTaxWithheld":
                    decimal SocialSecurityTaxWithheld1 = 0;
                    if (!decimal.TryParse(strNodeValue, out SocialSecurityTaxWithheld1))
                    {
                        _SocialSecurityTaxWithheld = 0;
                    }
                    else
                    {
                        _SocialSecurityTaxWithheld = SocialSecurityTaxWithheld1;
                    }
                    break;
                case "MedicareTaxWithheld":
                    decimal MedicareTaxWithheld1 = 0;
                    if (!decimal.TryParse(strNodeValue, out MedicareTaxWithheld1))
                    {
                        _MedicareTaxWithheld = 0;
                    }
                    else
                    {
                        _MedicareTaxWithheld = MedicareTaxWithheld1;
                    }
                    break;
                case "AllocatedTips":
                    decimal AllocatedTips1 = 0;
                    if (!decimal.TryParse(strNodeValue, out AllocatedTips1))
                    {
                        _AllocatedTips = 0;
                    }
                    else
                    {
                        _AllocatedTips = AllocatedTips1;
                    }
                    break;
                case "DependentCareBenefits":
                    decimal DependentCareBenefits1 = 0;
                    if (!decimal.TryParse(strNodeValue, out DependentCareBenefits1))
                    {
                        _DependentCareBenefits = 0;
                    }
                    else
                    {
                        _DependentCareBenefits = DependentCareBenefits1;
                    }
                    break;
                case "NonqualifiedPlans":
                    decimal NonqualifiedPlans1 = 0;
                    if (!decimal.TryParse(strNodeValue, out NonqualifiedPlans1))
                    {
                        _NonqualifiedPlans = 0;
                    }
                    else
                    {
                        _NonqualifiedPlans = NonqualifiedPlans1;
                    }
                    break;
                case "Other":
                    decimal Other1 = 0;
                    if (!decimal.TryParse(strNodeValue, out Other1))
                    {
                        _Other = 0;
                    }
                    else
                    {
                        _Other = Other1;
                    }
                    break;
                // The text half of each paired entry is decoded. The matching amount case right
                // after it parses the raw text like the other amounts.
                case "Part12a_1": _12a_1 = DataHelper.DecodeString(strNodeValue); break;
                case "Part12a_2":
                    decimal p12a_2 = 0;
                    if (!decimal.TryParse(strNodeValue, out p12a_2))
                    {
                        _12a_2 = 0;
                    }
                    else
                    {
                        _12a_2 = p12a_2;
                    }
                    break;
                case "Part12b_1": _12b_1 = DataHelper.DecodeString(strNodeValue); break;
                case "Part12b_2":
                    decimal p12b_2 = 0;
                    if (!decimal.TryParse(strNodeValue, out p12b_2))
                    {
                        _12b_2 = 0;
                    }
                    else
                    {
                        _12b_2 = p12b_2;
                    }
                    break;
                case "Part12c_1": _12c_1 = DataHelper.DecodeString(strNodeValue); break;
                case "Part12c_2":
                    decimal p12c_2 = 0;
                    if (!decimal.TryParse(strNodeValue, out p12c_2))
                    {
                        _12c_2 = 0;
                    }
                    else
                    {
                        _12c_2 = p12c_2;
                    }
                    break;
                case "Part12d_1": _12d_1 = DataHelper.DecodeString(strNodeValue); break;
                case "Part12d_2":
                    decimal p12d_2 = 0;
                    if (!decimal.TryParse(strNodeValue, out p12d_2))
                    {
                        _12d_2 = 0;
                    }
                    else
                    {
                        _12d_2 = p12d_2;
                    }
                    break;
                // The flag becomes true only when the decoded text equals "Y" exactly, matching
                // the "Y"/"N" the writers produce.
                case "StatEmpl":
                    _StatEmpl = DataHelper.DecodeString(strNodeValue) == "Y" ? true : false;
                    break;
                case "RetirementPlan":
                    _RetirementPlan = DataHelper.DecodeString(strNodeValue) == "Y" ? true : false;
                    break;
                case "SickPay":
                    _SickPay = DataHelper.DecodeString(strNodeValue) == "Y" ? true : false;
                    break;
                // Each address part is written into the existing _EmployerAddress object. If only
                // some Address* elements arrive, the other parts keep whatever the object already
                // held.
                case "AddressType": _EmployerAddress.AddressType = DataHelper.DecodeString(strNodeValue); break;
                case "AddressUnitApt": _EmployerAddress.AddressUnitApt = DataHelper.DecodeString(strNodeValue); break;
                case "AddressStreet": _EmployerAddress.AddressStreet = DataHelper.DecodeString(strNodeValue); break;
                case "AddressStreet2": _EmployerAddress.AddressStreet2 = DataHelper.DecodeString(strNodeValue); break;
                case "AddressSuburb": _EmployerAddress.AddressSuburb = DataHelper.DecodeString(strNodeValue); break;
                case "AddressPostcode": _EmployerAddress.AddressPostcode = DataHelper.DecodeString(strNodeValue); break;
                case "AddressState": _EmployerAddress.AddressState = DataHelper.DecodeString(strNodeValue); break;
                case "AddressCountry": _EmployerAddress.AddressCountry = DataHelper.DecodeString(strNodeValue); break;
                // Created and Updated are stored as decoded strings. The writers emit them without
                // EncodeString.
                case "Created": _Created = DataHelper.DecodeString(strNodeValue); break;
                case "Updated": _Updated = DataHelper.DecodeString(strNodeValue); break;
                // Restores the persisted tax total. The next SetTotals call, such as the one in
                // GetData, replaces it with a value computed from _dtTaxes.
                case "SumTaxes":
                    decimal s1 = 0;
                    if (!decimal.TryParse(strNodeValue, out s1))
                    {
                        _sumTaxes = 0;
                    }
                    else
                    {
                        _sumTaxes = s1;
                    }
                    break;
                // Parsed as an int, so text such as "2.0" fails int.TryParse and stores 0.
                case "CountTaxes":
                    int int1 = 0;
                    if (!int.TryParse(strNodeValue, out int1))
                    {
                        _countTaxes = 0;
                    }
                    else
                    {
                        _countTaxes = int1;
                    }
                    break;
                default: break;
            }
        }

        #region Transactions
        /// <summary>
        /// Turns one XML element into a new _dtTaxes row. Each child element is passed to
        /// SetRowValues, except ID, which is replaced by a fresh GUID, so a stored ID is never
        /// reused and loading the same element twice adds two rows with different IDs. Columns the
        /// XML does not carry are then forced to fixed defaults, and the row is linked to this
        /// item. Any exception comes back as a TXDataException carrying the original message.
        /// </summary>
        private void CreateRow(XmlNode xNode)
        {
            try
            {
                if (xNode == null | xNode.ToString() == "")
                {
                    return;
                }
                // An element without child elements produces no row.
                if (xNode.ChildNodes.Count > 0)
                {
                    // NewRow uses the table's schema, so every column named in this method must
                    // exist in _dtTaxes. SetField with a missing column throws, and the catch
                    // below rewraps that exception.
                    DataRow row = _dtTaxes.NewRow();
                    for (int n = 0; n < xNode.ChildNodes.Count; n++)
                    {
                        string strNodeName = xNode.ChildNodes[n].Name.ToString();
                        XmlNode xnode = xNode.ChildNodes[n];
                        string strNodeValue = xnode.InnerText;

                        // The stored ID text is ignored, and each load generates a new GUID.
                        if (strNodeName == "ID")
                        { row.SetField<string>("ID", Guid.NewGuid().ToString()); }

                        else { row = SetRowValues(strNodeName, strNodeValue, row); }
                    }

                    // Handles XML without an ID child. The new row's ID is then unset, and because
                    // both DBNull and an empty string print as empty, the row still gets a GUID.
                    if (row["ID"].ToString() == "")
                    { row.SetField<string>("ID", Guid.NewGuid().ToString()); }

                    // The row is linked to this profile and to the current item through _Item.ID.
                    // The remaining columns get fixed values, and Paid starts as "N" for every row
                    // built from XML. SetRowValues only touches Text1 to Text3 and Value1 to
                    // Value4, so nothing here overwrites those.
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    row.SetField<string>("Date", "");
                    row.SetField<string>("Text4", "");
                    row.SetField<string>("Text5", "");
                    row.SetField<decimal>("Value5", 0);
                    row.SetField<decimal>("Percent1", 0);
                    row.SetField<decimal>("Percent2", 0);
                    row.SetField<decimal>("Percent3", 0);
                    row.SetField<decimal>("Percent4", 0);
                    row.SetField<decimal>("Percent5", 0);
                    row.SetField<int>("Int1", 0);
                    row.SetField<int>("Int2", 0);
                    row.SetField<int>("Int3", 0);
                    row.SetField<int>("Int4", 0);
                    row.SetField<int>("Int5", 0);
                    row.SetField<string>("Cargo", "");
                    row.SetField<string>("Paid", "N");

                    if (row["ID"].ToString() != "")
                    {
                        _dtTaxes.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the row, including a column missing from the schema,
                // is rethrown as TXDataException with the inner exception's source and message.
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "TableItemBase createrow argument null error", ex.Message);
            }
        }

        /// <summary>
        /// Overload for elements handed over whole. An element with children becomes a tax row
        /// through CreateRow; one without children is skipped.
        /// </summary>
        protected override void SetNodeValues(XmlNode xNode)
        {
            if (xNode.ChildNodes.Count > 0) { CreateRow(xNode); }
        }

        /// <summary>
        /// Copies one child element into the row and returns the same row instance, so the
        /// reassignment in CreateRow keeps the same object. Names other than Text1 to Text3 and
        /// Value1 to Value4 fall through without changing the row.
        /// </summary>
        private DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "Text1": row.SetField<string>("Text1", DataHelper.DecodeString(strNodeValue)); break;
                case "Text2": row.SetField<string>("Text2", DataHelper.DecodeString(strNodeValue)); break;
                case "Text3": row.SetField<string>("Text3", DataHelper.DecodeString(strNodeValue)); break;
                // Amounts are decoded before parsing, unlike the scalar amounts in SetNodeValues.
                // TryParse leaves the out value at 0 on failure, so "abc" stores 0 in the column.
                case "Value1":
                    decimal v1 = 0;
                    Decimal.TryParse(DataHelper.DecodeString(strNodeValue), out v1);
                    row.SetField<decimal>("Value1", v1);
                    break;
                case "Value2":
                    decimal v2 = 0;
                    Decimal.TryParse(DataHelper.DecodeString(strNodeValue), out v2);
                    row.SetField<decimal>("Value2", v2);
                    break;
                case "Value3":
                    decimal v3 = 0;
                    Decimal.TryParse(DataHelper.DecodeString(strNodeValue), out v3);
                    row.SetField<decimal>("Value3", v3);
                    break;
                case "Value4":
                    decimal v4 = 0;
                    Decimal.TryParse(DataHelper.DecodeString(strNodeValue), out v4);
                    row.SetField<decimal>("Value4", v4);
                    break;
            }
            return row;
        }
        #endregion

        /// <summary>
        /// Writes every scalar field as a flat run of elements and writes no start or end element
        /// of its own, so the enclosing element belongs to the caller. The tax rows are not
        /// included. Text goes through EncodeString, amounts use default decimal formatting, and
        /// flags become Y or N.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
                xwriter.WriteElementString("EmployerEIN", DataHelper.EncodeString(_EmployerEIN));
                xwriter.WriteElementString("ControlNumber", DataHelper.EncodeString(_ControlNumber));
                // Default decimal formatting keeps the stored scale, so 1200.50m is written as
                // "1200.50", which SetNodeValues parses back to the same value.
                xwriter.WriteElementString("Wages", _Wages.ToString());
                xwriter.WriteElementString("SocialSecurityWages", _SocialSecurityWages.ToString());
                xwriter.WriteElementString("MedicareWages", _MedicareWages.ToString());
                xwriter.WriteElementString("SocialSecurityTips", _SocialSecurityTips.ToString());
                xwriter.WriteElementString("FederalIncomeTaxWithheld", _FederalIncomeTaxWithheld.ToString());
                xwriter.WriteElementString("SocialSecurityTaxWithheld", _SocialSecurityTaxWithheld.ToString());
                xwriter.WriteElementString("MedicareTaxWithheld", _MedicareTaxWithheld.ToString());
                xwriter.WriteElementString("AllocatedTips", _AllocatedTips.ToString());
                xwriter.WriteElementString("DependentCareBenefits", _DependentCareBenefits.ToString());
                xwriter.WriteElementString("NonqualifiedPlans", _NonqualifiedPlans.ToString());
                xwriter.WriteElementString("Other", _Other.ToString());
                xwriter.WriteElementString("Part12a_1", DataHelper.EncodeString(_12a_1));
                xwriter.WriteElementString("Part12a_2", _12a_2.ToString());
                xwriter.WriteElementString("Part12b_1", DataHelper.EncodeString(_12b_1));
                xwriter.WriteElementString("Part12b_2", _12b_2.ToString());
                xwriter.WriteElementString("Part12c_1", DataHelper.EncodeString(_12c_1));
                xwriter.WriteElementString("Part12c_2", _12c_2.ToString());
                xwriter.WriteElementString("Part12d_1", DataHelper.EncodeString(_12d_1));
                xwriter.WriteElementString("Part12d_2", _12d_2.ToString());
                xwriter.WriteElementString("StatEmpl", _StatEmpl ? "Y" : "N");
                xwriter.WriteElementString("RetirementPlan", _RetirementPlan ? "Y" : "N");
                xwriter.WriteElementString("SickPay", _SickPay ? "Y" : "N");
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_EmployerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_EmployerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_EmployerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_EmployerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_EmployerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_EmployerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_EmployerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_EmployerAddress.AddressCountry));
                // The cached totals are written as well. On load they are read back and then
                // replaced whenever SetTotals runs.
                xwriter.WriteElementString("CountTaxes", _countTaxes.ToString());
                xwriter.WriteElementString("SumTaxes", _sumTaxes.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
            }
            catch (Exception ex)
            {
                // Any writer failure is rethrown as TXDataException with the original source and
                // message.
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "TableItemBase XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Emits the same element sequence as WriteXML but on an XmlWriter, and returns that same
        /// writer so the caller can keep writing. Like WriteXML it leaves out the tax rows and
        /// rewraps any failure as TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
                xwriter.WriteElementString("EmployerEIN", DataHelper.EncodeString(_EmployerEIN));
                xwriter.WriteElementString("ControlNumber", DataHelper.EncodeString(_ControlNumber));
                xwriter.WriteElementString("Wages", _Wages.ToString());
                xwriter.WriteElementString("SocialSecurityWages", _SocialSecurityWages.ToString());
                xwriter.WriteElementString("MedicareWages", _MedicareWages.ToString());
                xwriter.WriteElementString("SocialSecurityTips", _SocialSecurityTips.ToString());
                xwriter.WriteElementString("FederalIncomeTaxWithheld", _FederalIncomeTaxWithheld.ToString());
                xwriter.WriteElementString("SocialSecurityTaxWithheld", _SocialSecurityTaxWithheld.ToString());
                xwriter.WriteElementString("MedicareTaxWithheld", _MedicareTaxWithheld.ToString());
                xwriter.WriteElementString("AllocatedTips", _AllocatedTips.ToString());
                xwriter.WriteElementString("DependentCareBenefits", _DependentCareBenefits.ToString());
                xwriter.WriteElementString("NonqualifiedPlans", _NonqualifiedPlans.ToString());
                xwriter.WriteElementString("Other", _Other.ToString());
                xwriter.WriteElementString("Part12a_1", DataHelper.EncodeString(_12a_1));
                xwriter.WriteElementString("Part12a_2", _12a_2.ToString());
                xwriter.WriteElementString("Part12b_1", DataHelper.EncodeString(_12b_1));
                xwriter.WriteElementString("Part12b_2", _12b_2.ToString());
                xwriter.WriteElementString("Part12c_1", DataHelper.EncodeString(_12c_1));
                xwriter.WriteElementString("Part12c_2", _12c_2.ToString());
                xwriter.WriteElementString("Part12d_1", DataHelper.EncodeString(_12d_1));
                xwriter.WriteElementString("Part12d_2", _12d_2.ToString());
                xwriter.WriteElementString("StatEmpl", _StatEmpl ? "Y" : "N");
                xwriter.WriteElementString("RetirementPlan", _RetirementPlan ? "Y" : "N");
                xwriter.WriteElementString("SickPay", _SickPay ? "Y" : "N");
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_EmployerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_EmployerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_EmployerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_EmployerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_EmployerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_EmployerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_EmployerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_EmployerAddress.AddressCountry));
                xwriter.WriteElementString("CountTaxes", _countTaxes.ToString());
                xwriter.WriteElementString("SumTaxes", _sumTaxes.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDSpouse XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other two writers, this one wraps the fields in its own FormW2 element and
        /// then appends one ItemRow element per tax row, so its output stands on its own. The
        /// opening WriteStartElement and the final WriteEndElement must stay paired, or the writer
        /// is left inside FormW2.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("FormW2");

                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_EmployerName));
                xwriter.WriteElementString("EmployerEIN", DataHelper.EncodeString(_EmployerEIN));
                xwriter.WriteElementString("ControlNumber", DataHelper.EncodeString(_ControlNumber));
                xwriter.WriteElementString("Wages", _Wages.ToString());
                xwriter.WriteElementString("SocialSecurityWages", _SocialSecurityWages.ToString());
                xwriter.WriteElementString("MedicareWages", _MedicareWages.ToString());
                xwriter.WriteElementString("SocialSecurityTips", _SocialSecurityTips.ToString());
                xwriter.WriteElementString("FederalIncomeTaxWithheld", _FederalIncomeTaxWithheld.ToString());
                xwriter.WriteElementString("SocialSecurityTaxWithheld", _SocialSecurityTaxWithheld.ToString());
                xwriter.WriteElementString("MedicareTaxWithheld", _MedicareTaxWithheld.ToString());
                xwriter.WriteElementString("AllocatedTips", _AllocatedTips.ToString());
                xwriter.WriteElementString("DependentCareBenefits", _DependentCareBenefits.ToString());
                xwriter.WriteElementString("NonqualifiedPlans", _NonqualifiedPlans.ToString());
                xwriter.WriteElementString("Other", _Other.ToString());
                xwriter.WriteElementString("Part12a_1", DataHelper.EncodeString(_12a_1));
                xwriter.WriteElementString("Part12a_2", _12a_2.ToString());
                xwriter.WriteElementString("Part12b_1", DataHelper.EncodeString(_12b_1));
                xwriter.WriteElementString("Part12b_2", _12b_2.ToString());
                xwriter.WriteElementString("Part12c_1", DataHelper.EncodeString(_12c_1));
                xwriter.WriteElementString("Part12c_2", _12c_2.ToString());
                xwriter.WriteElementString("Part12d_1", DataHelper.EncodeString(_12d_1));
                xwriter.WriteElementString("Part12d_2", _12d_2.ToString());
                xwriter.WriteElementString("StatEmpl", _StatEmpl ? "Y" : "N");
                xwriter.WriteElementString("RetirementPlan", _RetirementPlan ? "Y" : "N");
                xwriter.WriteElementString("SickPay", _SickPay ? "Y" : "N");
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_EmployerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_EmployerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_EmployerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_EmployerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_EmployerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_EmployerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_EmployerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_EmployerAddress.AddressCountry));
                xwriter.WriteElementString("CountTaxes", _countTaxes.ToString());
                xwriter.WriteElementString("SumTaxes", _sumTaxes.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                // Reads _dtTaxes, so the table must already be loaded. With zero rows, FormW2
                // simply has no ItemRow children.
                for (int i = 0; i < _dtTaxes.Rows.Count; i++)
                {
                    xwriter.WriteStartElement("ItemRow");

                    // Only Text1 to Text3 and Value1 to Value4 are exported, and the text is
                    // written without EncodeString. ID and the link columns are left out, which
                    // fits CreateRow assigning new IDs and links when it reads an ItemRow back.
                    xwriter.WriteElementString("Text1", _dtTaxes.Rows[i].Field<string>("Text1"));
                    xwriter.WriteElementString("Text2", _dtTaxes.Rows[i].Field<string>("Text2"));
                    xwriter.WriteElementString("Text3", _dtTaxes.Rows[i].Field<string>("Text3"));
                    // N2 gives two decimals with the current culture's group separator, so 1234.5
                    // is written as "1,234.50" in a culture that groups with commas.
                    // Field<decimal> needs a non-null value in each amount column.
                    xwriter.WriteElementString("Value1", _dtTaxes.Rows[i].Field<decimal>("Value1").ToString("N2"));
                    xwriter.WriteElementString("Value2", _dtTaxes.Rows[i].Field<decimal>("Value2").ToString("N2"));
                    xwriter.WriteElementString("Value3", _dtTaxes.Rows[i].Field<decimal>("Value3").ToString("N2"));
                    xwriter.WriteElementString("Value4", _dtTaxes.Rows[i].Field<decimal>("Value4").ToString("N2"));

                    // Closes this ItemRow before the next row starts, keeping each row's four
                    // amounts and three texts grouped together.
                    xwriter.WriteEndElement();
                }

                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "FormW2USA XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Passes the whole tax table to TransactionDataHelper in one call, and only when it has
        /// rows, so an empty table leads to no save call here. Failures come back as
        /// TXDataException.
        /// </summary>
        public void SaveTransactions()
        {
            try
            {
                if (_dtTaxes.Rows.Count > 0)
                {
                    TransactionDataHelper.SaveProfileDataTransaction(_dtTaxes);
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "FormW2USA save trans error", ex.Message);
            }
        }

        /// <summary>
        /// Public entry point that runs the protected SetDisplayKey override.
        /// </summary>
        public void DoDisplayKey()
        {
            SetDisplayKey();
        }

        /// <summary>
        /// Resets both totals and rebuilds them from _dtTaxes. The sum adds Value2 and Value4 of
        /// every row, which PrintToPdf labels as state income tax and local income tax. For
        /// example, rows (Value2 100, Value4 20) and (Value2 50, Value4 0) give _sumTaxes 170 and
        /// _countTaxes 2. The fields are written directly, so _isDirty stays unchanged, and a
        /// DBNull in either column makes Field&lt;decimal&gt; throw.
        /// </summary>
        public void SetTotals()
        {
            int n = 0;
            _sumTaxes = 0;
            _countTaxes = 0;
            for (n = 0; n < _dtTaxes.Rows.Count; n++)
            {
                _sumTaxes += _dtTaxes.Rows[n].Field<decimal>("Value2");
                _sumTaxes += _dtTaxes.Rows[n].Field<decimal>("Value4");
            }
            _countTaxes = _dtTaxes.Rows.Count;
        }

        /// <summary>
        /// Runs only while _DisplayName is empty, so an existing display name is never recomputed.
        /// When both the description and the employer name are empty, _DisplayName is assigned the
        /// empty description and stays empty.
        /// </summary>
        protected override void SetDisplayKey()
        {
            if (_DisplayName == "")
            {
                // Builds a description only when there is none but an employer name exists. The
                // non-short-circuit & evaluates both comparisons, which has no side effect here.
                if (_Description == "" & _EmployerName != "")
                {
                    _Description = _EmployerName;
                    int i = 0;
                    // Each pass asks ProfileDataHelper whether this profile already has an item of
                    // type "Form W2 USA" with this description. The suffix is always appended to
                    // the employer name, not to the previous attempt. For example, if "Depot" and
                    // "Depot(1)" both exist, the result is "Depot(2)".
                    while (ProfileDataHelper.ExistsProfileDataItem(_ProfileID, "Form W2 USA", _Description)) //Assure unique
                    {
                        i++;
                        _Description = _EmployerName + "(" + i.ToString() + ")";
                    }
                }
                // An existing description is used as it is, with no uniqueness check.
                _DisplayName = _Description;
            }
        }

        /// <summary>
        /// Appends this item to a MigraDoc section: a heading paragraph with employer details, a
        /// four-column Payments table, then a State and Local paragraph followed by a seven-column
        /// table built from _dtTaxes. MigraDoc renders section content in the order it is added,
        /// and that order sets the printed layout. When the employer name is empty, only the title
        /// and the Employer label are written.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sect)
        {
            MigraDoc.DocumentObjectModel.Paragraph para = sect.AddParagraph();
            #region Part A
            para.AddFormattedText("Form W2", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(12);
            para.AddLineBreak();

            para.AddFormattedText("Employer: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
            para.AddTab(); para.AddTab();
            // The employer name gates everything else. All details, the Payments table and the
            // state section sit inside this branch, so an item with no employer name prints almost
            // nothing.
            if (_EmployerName != "")
            {
                #region employer details
                para.AddFormattedText(_EmployerName, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddLineBreak();

                para.AddFormattedText("Description: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddTab(); para.AddTab();
                para.AddFormattedText(_Description, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddLineBreak();

                para.AddFormattedText("Employer EIN: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddTab();
                // An empty EIN prints "[No EIN]" and an empty control number prints "[No control
                // number]", so neither row shows a blank value.
                if (_EmployerEIN != "")
                {
                    para.AddFormattedText(_EmployerEIN, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                }
                else
                {
                    para.AddFormattedText("[No EIN]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                }
                para.AddLineBreak();

                para.AddFormattedText("Employer Address: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddTab();
                // The address prints as the single string AddressBase supplies in AddressString,
                // on one line after the label.
                para.AddFormattedText(_EmployerAddress.AddressString, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddLineBreak();


                para.AddFormattedText("Control Number: ", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddTab();
                if (_ControlNumber != "")
                {
                    para.AddFormattedText(_ControlNumber, MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                }
                else
                {
                    para.AddFormattedText("[No control number]", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                }
                para.AddLineBreak();
                para.AddLineBreak();
                #endregion

                #region Wages details
                // This bold label ends the heading paragraph. The table created next is added to
                // the section after that paragraph.
                para.AddFormattedText("Payments ", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                para.AddLineBreak();

                MigraDoc.DocumentObjectModel.Tables.Table table;
                // The table is added to the section, not to para, so it appears after the heading
                // paragraph in section order.
                table = sect.AddTable();
                table.Style = "Table";
                table.Borders.Color = PDFSetStyles.TableBorder;
                table.Borders.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.25);
                table.Borders.Left.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
                table.Borders.Right.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
                table.Rows.LeftIndent = MigraDoc.DocumentObjectModel.Unit.FromPoint(0);

                MigraDoc.DocumentObjectModel.Tables.Column columnTable;
                // The widths 8 + 2.5 + 8 + 2.5 cm add up to 21 cm. The columns form two pairs,
                // each a left-aligned label column followed by a right-aligned value column.
                columnTable = table.AddColumn("8cm");
                columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                columnTable = table.AddColumn("2.5cm");
                columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                columnTable = table.AddColumn("8cm");
                columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                columnTable = table.AddColumn("2.5cm");
                columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                MigraDoc.DocumentObjectModel.Tables.Row row;
                // Every row of this table repeats the same setup: 10 pt, not bold, 1.5 pt top
                // padding, and grey shading on label cells 0 and 2, while value cells 1 and 3 stay
                // unshaded.
                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Wages, tips, other compensation");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                // Amounts in this table use N2, so 52000.5 prints as "52,000.50" in a culture that
                // groups with commas.
                row.Cells[1].AddParagraph(_Wages.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Federal income tax withheld");
                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_FederalIncomeTaxWithheld.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Social security wages");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_SocialSecurityWages.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Social security tax withheld");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_SocialSecurityTaxWithheld.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Medicare wages and tips");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_MedicareWages.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Medicare tax withheld");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_MedicareTaxWithheld.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Social security tips");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_SocialSecurityTips.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Allocated tips");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_AllocatedTips.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                // The left pair of this row is left empty so that Dependent care benefits sits in
                // the right-hand pair.
                row.Cells[0].AddParagraph("");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph("");

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Dependent care benefits");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_DependentCareBenefits.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Non-qualified plans");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_NonqualifiedPlans.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("12a");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                // Printed as text|amount with default decimal formatting rather than N2. A pair
                // that was never set shows as "|0".
                row.Cells[3].AddParagraph(_12a_1 + "|" + _12a_2.ToString());

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Statement for statutory employee");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                // Each flag prints Y or N in the value column of its row, next to one of the 12b,
                // 12c and 12d pairs.
                if (_StatEmpl) { row.Cells[1].AddParagraph("Y"); }
                else { row.Cells[1].AddParagraph("N"); }

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("12b");

                row.Cells[3].Format.Alignment =  MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_12b_1 + "|" + _12b_2.ToString());

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Statement for retirement plan");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                if (_RetirementPlan) { row.Cells[1].AddParagraph("Y"); }
                else { row.Cells[1].AddParagraph("N"); }

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("12c");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_12c_1 + "|" + _12c_2.ToString());

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Statement for sick pay");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                if (_SickPay) { row.Cells[1].AddParagraph("Y"); }
                else { row.Cells[1].AddParagraph("N"); }

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("12d");

                row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_12d_1 + "|" + _12d_2.ToString());

                // para still refers to the heading paragraph placed before the table, so this line
                // break is appended there, not between table rows.
                para.AddLineBreak();

                row = table.AddRow();
                row.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                row.Format.Font.Bold = false;
                row.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Other");

                row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_Other.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("");

                row.Cells[3].Format.Alignment =  MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row.Cells[3].AddParagraph("");

                // These breaks also go to the heading paragraph before the table. Space after the
                // table comes from the new paragraph added next.
                para.AddLineBreak(); para.AddLineBreak();
                #endregion

                #region Part A
                // The new paragraph is added after the Payments table, so the state heading starts
                // below it. From here on para points to this paragraph, which is where the closing
                // line breaks of the method land.
                para = sect.AddParagraph();
                para.AddFormattedText("State and Local ", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);

                // With no tax rows, only a notice is printed and no state table is created.
                if (_dtTaxes.Rows.Count == 0)
                {
                    para.AddFormattedText("There is no State income/tax to report", MigraDoc.DocumentObjectModel.TextFormat.Italic).Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(10);
                    para.AddLineBreak();

                }
                else
                {
                    MigraDoc.DocumentObjectModel.Tables.Table table1;

                    // This table is also added to the section, so it follows the State and Local
                    // paragraph.
                    table1 = sect.AddTable();
                    table1.Style = "Table";
                    table1.Borders.Color = PDFSetStyles.TableBorder;
                    table1.Borders.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.25);
                    table1.Borders.Left.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
                    table1.Borders.Right.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
                    table1.Rows.LeftIndent = MigraDoc.DocumentObjectModel.Unit.FromPoint(0);

                    // The widths 4 + 4 + 2 + 2 + 2 + 2 + 4 cm add up to 20 cm. Text columns are
                    // left-aligned and the four amount columns are right-aligned.
                    columnTable = table1.AddColumn("4cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                    columnTable = table1.AddColumn("4cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                    columnTable = table1.AddColumn("2cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                    columnTable = table1.AddColumn("2cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                    columnTable = table1.AddColumn("2cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                    columnTable = table1.AddColumn("2cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

                    columnTable = table1.AddColumn("4cm");
                    columnTable.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                    MigraDoc.DocumentObjectModel.Tables.Row row1;
                    // The header row uses 9 pt text, with every cell shaded grey and labelled in
                    // the same column order as the data rows below.
                    row1 = table1.AddRow();
                    row1.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(9);
                    row1.Format.Font.Bold = false;
                    row1.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                    row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row1.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[0].AddParagraph("State");

                    row1.Cells[1].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row1.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[1].AddParagraph("Employer's state ID number");

                    row1.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row1.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[2].AddParagraph("State wages, tips, etc");

                    row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row1.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[3].AddParagraph("State income tax");

                    row1.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row1.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[4].AddParagraph("Local wages, tips, etc");

                    row1.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row1.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[5].AddParagraph("Local income tax");

                    row1.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row1.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[6].AddParagraph("Locality name");

                    // One printed row per tax row, in table order. Text1 is the state, Text2 the
                    // state ID, Value1 state wages, Value2 state tax, Value3 local wages, Value4
                    // local tax, and Text3 the locality. Amounts use default decimal formatting,
                    // not N2.
                    for (int i = 0; i < _dtTaxes.Rows.Count; i++)
                    {
                        row1 = table1.AddRow();
                        row1.Format.Font.Size = MigraDoc.DocumentObjectModel.Unit.FromPoint(9);
                        row1.Format.Font.Bold = false;
                        row1.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromPoint(1.5);

                        row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        row1.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        // Field<string> returns null for a DBNull text column, and the cell then
                        // gets a paragraph from that null value.
                        row1.Cells[0].AddParagraph(_dtTaxes.Rows[i].Field<string>("Text1"));

                        row1.Cells[1].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        row1.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[1].AddParagraph(_dtTaxes.Rows[i].Field<string>("Text2"));

                        row1.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        row1.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[2].AddParagraph(_dtTaxes.Rows[i].Field<decimal>("Value1").ToString());

                        row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        row1.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[3].AddParagraph(_dtTaxes.Rows[i].Field<decimal>("Value2").ToString());

                        row1.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        row1.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[4].AddParagraph(_dtTaxes.Rows[i].Field<decimal>("Value3").ToString());

                        row1.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[5].Format.Alignment =  MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                        row1.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[5].AddParagraph(_dtTaxes.Rows[i].Field<decimal>("Value4").ToString());

                        row1.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                        row1.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                        row1.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row1.Cells[6].AddParagraph(_dtTaxes.Rows[i].Field<string>("Text3"));
                    }
                }
                #endregion
            }
            #endregion

            // These breaks go to whichever paragraph para refers to: the heading paragraph when
            // the employer name is empty, otherwise the State and Local paragraph that precedes
            // the state table.
            para.AddLineBreak(); para.AddLineBreak();

            // A trailing empty paragraph after the last table, placed before anything the caller
            // adds to the section next.
            sect.AddParagraph() ;
        }
    }
}
