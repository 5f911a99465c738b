/*
 * A payment summary item, built on ItemBase, holding an employer's name, ABN and occupation plus a
 * set of amounts: gross payments, tax withheld, FBT, CDEP, other exempt income, lump sums A, B, D
 * and E, tax on A and B, and a free-text type for A. Values arrive three ways: through property
 * setters that flag the item dirty, through SetNodeValues one saved node at a time, and through
 * TX15Import, which reads a differently named element set. They leave through three writers that
 * emit the same element list, and through PrintToPdf, which lays out a labelled block and a
 * payments table. SetDisplayKey derives the display name from the description and falls back to
 * the employer name.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// All strings start as "" rather than null and all amounts start at 0. The empty-string tests
    /// in SetNodeValues, SetDisplayKey and PrintToPdf depend on that default.
    /// </summary>
    class PaymentSummary : ItemBase
    {
        #region Instance Variables  

        /// <summary>
        /// Employer name. SetNodeValues and SetDisplayKey copy it into _Description when the
        /// description is still empty.
        /// </summary>
        private string _Employer = "";
        /// <summary>
        /// Stored, read and written as raw text, without the EncodeString/DecodeString pair used
        /// for the employer name, occupation and description.
        /// </summary>
        private string _EmployerABN = "";
        private string _Occupation = "";
        /// <summary>
        /// Amounts are plain doubles. They are parsed with double.TryParse and written with
        /// ToString(), both under the current culture, so a value saved under one culture is read
        /// back under the same rules.
        /// </summary>
        private double _GrossPayments;
        private double _TaxWithheld;
        private double _FBT;
        private double _CDEP;
        private double _OtherExempt;
        private double _LumpSumA;
        private double _LumpSumATax;
        /// <summary>
        /// Free text rather than an amount. It is written and printed as-is, and no numeric parsing
        /// is applied to it.
        /// </summary>
        private string _LumpSumAType = "";
        private double _LumpSumB;
        private double _LumpSumBTax;
        private double _LumpSumD;
        private double _LumpSumE;
        /// <summary>
        /// Source of the display name in SetDisplayKey. When it is empty, it can be filled from
        /// _Employer on load or when the key is set.
        /// </summary>
        private string _Description = "";

        #endregion

        #region Accessors

        /// <summary>
        /// Each setter compares before assigning and raises _isDirty only on a real change.
        /// Assigning the current value again leaves the item clean. The loaders below write the
        /// fields directly, so loading does not mark the item dirty.
        /// </summary>
        public string Employer
        {
            get { return _Employer; }
            set
            {
                if (value != _Employer)
                {
                    _Employer = value;
                    this._isDirty = true;
                }
            }
        }

        public string EmployerABN
        {
            get { return _EmployerABN; }
            set
            {
                if (value != _EmployerABN)
                {
                    _EmployerABN = value;
                    this._isDirty = true;
                }
            }
        }

        public string Occupation
        {
            get { return _Occupation; }
            set
            {
                if (value != _Occupation)
                {
                    _Occupation = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Uses exact double equality. Setting 1.5 over 1.5 is ignored, but NaN never equals
        /// itself, so assigning NaN always marks the item dirty.
        /// </summary>
        public double GrossPayments
        {
            get { return _GrossPayments; }
            set
            {
                if (value != _GrossPayments)
                {
                    _GrossPayments = value;
                    this._isDirty = true;
                }
            }
        }

        public double TaxWithheld
        {
            get { return _TaxWithheld; }
            set
            {
                if (value != _TaxWithheld)
                {
                    _TaxWithheld = value;
                    this._isDirty = true;
                }
            }
        }

        public double FBT
        {
            get { return _FBT; }
            set
            {
                if (value != _FBT)
                {
                    _FBT = value;
                    this._isDirty = true;
                }
            }
        }

        public double CDEP
        {
            get { return _CDEP; }
            set
            {
                if (value != _CDEP)
                {
                    _CDEP = value;
                    this._isDirty = true;
                }
            }
        }

        public double OtherExempt
        {
            get { return _OtherExempt; }
            set
            {
                if (value != _OtherExempt)
                {
                    _OtherExempt = value;
                    this._isDirty = true;
                }
            }
        }

        public double LumpSumA
        {
            get { return _LumpSumA; }
            set
            {
                if (value != _LumpSumA)
                {
                    _LumpSumA = value;
                    this._isDirty = true;
                }
            }
        }


        public double LumpSumATax
        {
            get { return _LumpSumATax; }
            set
            {
                if (value != _LumpSumATax)
                {
                    _LumpSumATax = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// A string comparison, so "a" and "A" count as different values and the change sets
        /// _isDirty.
        /// </summary>
        public string LumpSumAType
        {
            get { return _LumpSumAType; }
            set
            {
                if (value != _LumpSumAType)
                {
                    _LumpSumAType = value;
                    this._isDirty = true;
                }
            }
        }


        public double LumpSumB
        {
            get { return _LumpSumB; }
            set
            {
                if (value != _LumpSumB)
                {
                    _LumpSumB = value;
                    this._isDirty = true;
                }
            }
        }


        public double LumpSumBTax
        {
            get { return _LumpSumBTax; }
            set
            {
                if (value != _LumpSumBTax)
                {
                    _LumpSumBTax = value;
                    this._isDirty = true;
                }
            }
        }

        public double LumpSumD
        {
            get { return _LumpSumD; }
            set
            {
                if (value != _LumpSumD)
                {
                    _LumpSumD = value;
                    this._isDirty = true;
                }
            }
        }
        public double LumpSumE
        {
            get { return _LumpSumE; }
            set
            {
                if (value != _LumpSumE)
                {
                    _LumpSumE = value;
                    this._isDirty = true;
                }
            }
        }

        /// <summary>
        /// Changing the description after a display name already exists does not rename the item,
        /// because SetDisplayKey only acts while _DisplayName is empty.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                if (value != _Description)
                {
                    _Description = value;
                    this._isDirty = true;
                }
            }
        }
        
        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public PaymentSummary()
        {
            // Each constructor sets the same workpaper type string, so all three produce items of
            // one category whatever base constructor runs.
            _WorkpaperType = "Payment Summary Details";
        }

        /// <summary>
        /// Hands the profile identifier to ItemBase. SetDisplayKey later uses _ProfileID to check
        /// for existing names within that profile.
        /// </summary>
        public PaymentSummary(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Payment Summary Details";
        }

        /// <summary>
        /// The parameter has the same name as the inherited _DisplayName field, but here it is only
        /// forwarded to the base constructor.
        /// </summary>
        public PaymentSummary(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Payment Summary Details";
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes one node name and value at a time and assigns the matching field. Names not listed
        /// fall through the switch without effect. Employer, Occupation, Description, Created and
        /// Updated are passed through DecodeString. Version, ProfileID, EmployerABN and
        /// LumpSumAType are stored as given.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                case "Version": _VersionReceived = strNodeValue; break;
                case "ProfileID": _ProfileID = strNodeValue; break;
                // Because nodes arrive one by one, order matters. If Employer comes first,
                // _Description is filled from it and a later Description node replaces it. If
                // Description comes first and is non-empty, the employer name does not overwrite
                // it.
                case "Employer": 
                    _Employer = DataHelper.DecodeString(strNodeValue);
                    if (_Description == "")
                    {
                        _Description = _Employer;
                    }
                    break;
                case "EmployerABN": _EmployerABN = strNodeValue; break;
                case "Occupation": _Occupation = DataHelper.DecodeString(strNodeValue); break;
                // Every amount uses the same rule: a value that fails to parse becomes 0 instead
                // of raising. For example, "1234.5" gives 1234.5, while "" or "n/a" gives 0. With
                // the default number style, group separators such as "1,234.50" are accepted when
                // they match the current culture.
                case "GrossPayments":
                    double i = 0;
                    if (!(double.TryParse(strNodeValue, out i)))
                    {                       
                        _GrossPayments = 0;
                    }
                    else
                    {
                        _GrossPayments = i;
                    }
                    break;
                case "TaxWithheld":
                    double f = 0;
                    if (!(double.TryParse(strNodeValue, out f)))
                    {                                              
                        _TaxWithheld = 0;
                    }
                    else
                    {
                        _TaxWithheld = f;
                    }
                    break;
                case "FBT":
                    double g = 0;
                    if (!(double.TryParse(strNodeValue, out g)))
                    {
                        _FBT = 0;
                    }
                    else
                    {
                        _FBT = g;
                    }
                    break;
                case "CDEP":
                    double h = 0;
                    if (!(double.TryParse(strNodeValue, out h)))
                    {
                        _CDEP = 0;                        
                    }
                    else
                    {
                        _CDEP = h;
                    }
                    break;
                case "OtherExempt":
                    double j = 0;
                    if (!(double.TryParse(strNodeValue, out j)))
                    {
                        _OtherExempt = 0;
                    }
                    else
                    {
                        _OtherExempt = j;
                    }
                    break;
                case "LumpSumA":
                    double k = 0;
                    if (!(double.TryParse(strNodeValue, out k)))
                    {
                        _LumpSumA = 0;                        
                    }
                    else
                    {
                        _LumpSumA = k;
                    }
                    break;
                case "LumpSumATax":
                    double l = 0;
                    if (!(double.TryParse(strNodeValue, out l)))
                    {
                        _LumpSumATax = 0;                        
                    }
                    else
                    {
                        _LumpSumATax = l;
                    }
                    break;
                // Kept verbatim, with no decoding, matching the writers that emit it without
                // encoding.
                case "LumpSumAType": _LumpSumAType = strNodeValue; break;
                case "LumpSumB":
                    double m = 0;
                    if (!(double.TryParse(strNodeValue, out m)))
                    {                        
                        _LumpSumB = 0;
                    }
                    else
                    {
                        _LumpSumB = m;
                    }
                    break;
                case "LumpSumBTax":
                    double n = 0;
                    if (!(double.TryParse(strNodeValue, out n)))
                    {                        
                        _LumpSumBTax = 0;
                    }
                    else
                    {
                        _LumpSumBTax = n;
                    }
                    break;
                case "LumpSumD":
                    double o = 0;
                    if (!(double.TryParse(strNodeValue, out o)))
                    {                        
                        _LumpSumD = 0;
                    }
                    else
                    {
                        _LumpSumD = o;
                    }
                    break;
                case "LumpSumE":
                    double p = 0;
                    if (!(double.TryParse(strNodeValue, out p)))
                    {                        
                        _LumpSumE = 0;
                    }
                    else
                    {
                        _LumpSumE = p;
                    }
                    break;
                // Replaces any value copied earlier from Employer in this same load.
                case "Description":
                    _Description = DataHelper.DecodeString(strNodeValue);
                    break;
                // Timestamps are kept as decoded strings. No date parsing happens here.
                case "Created": _Created = DataHelper.DecodeString(strNodeValue); break;
                case "Updated": _Updated = DataHelper.DecodeString(strNodeValue); break;
            }
        }
        /// <summary>
        /// Writes only the child elements, with no enclosing element, so the caller must already
        /// have an element open. Any failure is rethrown as a major TXDataException carrying the
        /// original Source and Message. Only those two pieces of the original exception are passed
        /// on.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {

                // The element names here must match the case labels in SetNodeValues for a saved
                // item to load back. Renaming one side alone would leave that field at its default
                // on reload.
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_Employer));                
                // No encoding here, mirroring the raw assignment of EmployerABN in SetNodeValues.
                xwriter.WriteElementString("EmployerABN", _EmployerABN);                
                xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
                // The default ToString() uses the current culture. A value like 1234.5 becomes
                // "1234.5" under a culture with a dot decimal separator and is parsed back the
                // same way.
                xwriter.WriteElementString("GrossPayments", _GrossPayments.ToString());
                xwriter.WriteElementString("TaxWithheld", _TaxWithheld.ToString());
                xwriter.WriteElementString("FBT", _FBT.ToString());
                xwriter.WriteElementString("CDEP", _CDEP.ToString());
                xwriter.WriteElementString("OtherExempt", _OtherExempt.ToString());
                xwriter.WriteElementString("LumpSumA", _LumpSumA.ToString());
                xwriter.WriteElementString("LumpSumATax", _LumpSumATax.ToString());
                xwriter.WriteElementString("LumpSumAType", _LumpSumAType);
                xwriter.WriteElementString("LumpSumB", _LumpSumB.ToString());
                xwriter.WriteElementString("LumpSumBTax", _LumpSumBTax.ToString());
                xwriter.WriteElementString("LumpSumD", _LumpSumD.ToString());
                xwriter.WriteElementString("LumpSumE", _LumpSumE.ToString());
                // Created and Updated are written as stored, while SetNodeValues passes them
                // through DecodeString when reading.
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "PaymentSummary XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Emits the same element list as WriteXML but takes the more general XmlWriter. It returns
        /// that same writer so the caller can keep writing after these elements. Any field added to
        /// the item needs adding here, in WriteXML, in ExportLocalXML and in SetNodeValues to keep
        /// all paths consistent.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {

                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_Employer));                
                xwriter.WriteElementString("EmployerABN", _EmployerABN);                
                xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
                xwriter.WriteElementString("GrossPayments", _GrossPayments.ToString());
                xwriter.WriteElementString("TaxWithheld", _TaxWithheld.ToString());
                xwriter.WriteElementString("FBT", _FBT.ToString());
                xwriter.WriteElementString("CDEP", _CDEP.ToString());
                xwriter.WriteElementString("OtherExempt", _OtherExempt.ToString());
                xwriter.WriteElementString("LumpSumA", _LumpSumA.ToString());
                xwriter.WriteElementString("LumpSumATax", _LumpSumATax.ToString());
                xwriter.WriteElementString("LumpSumAType", _LumpSumAType);
                xwriter.WriteElementString("LumpSumB", _LumpSumB.ToString());
                xwriter.WriteElementString("LumpSumBTax", _LumpSumBTax.ToString());
                xwriter.WriteElementString("LumpSumD", _LumpSumD.ToString());
                xwriter.WriteElementString("LumpSumE", _LumpSumE.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                // The return sits inside the try, so a failure on any element skips it and only
                // the wrapped exception reaches the caller.
                return xwriter;

            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "PaymentSummary XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same element list as the other two writers, but wraps it in its own
        /// Payment_Summary element, so this method can be called repeatedly on one writer to add
        /// several items side by side.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {


                // Opening and closing happen in this method. If an element write fails partway,
                // the end element is never written and the wrapped exception leaves the writer
                // inside an unclosed element.
                xwriter.WriteStartElement("Payment_Summary");

                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Employer", DataHelper.EncodeString(_Employer));
                xwriter.WriteElementString("EmployerABN", _EmployerABN);
                xwriter.WriteElementString("Occupation", DataHelper.EncodeString(_Occupation));
                xwriter.WriteElementString("GrossPayments", _GrossPayments.ToString());
                xwriter.WriteElementString("TaxWithheld", _TaxWithheld.ToString());
                xwriter.WriteElementString("FBT", _FBT.ToString());
                xwriter.WriteElementString("CDEP", _CDEP.ToString());
                xwriter.WriteElementString("OtherExempt", _OtherExempt.ToString());
                xwriter.WriteElementString("LumpSumA", _LumpSumA.ToString());
                xwriter.WriteElementString("LumpSumATax", _LumpSumATax.ToString());
                xwriter.WriteElementString("LumpSumAType", _LumpSumAType);
                xwriter.WriteElementString("LumpSumB", _LumpSumB.ToString());
                xwriter.WriteElementString("LumpSumBTax", _LumpSumBTax.ToString());
                xwriter.WriteElementString("LumpSumD", _LumpSumD.ToString());
                xwriter.WriteElementString("LumpSumE", _LumpSumE.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                // Closes Payment_Summary. Without it, the next item's elements would nest inside
                // this one.
                xwriter.WriteEndElement();

            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "PaymentSummary XML compile error", ex.Message);
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Force the display key
        /// </summary>
        public void DoDisplayKey()
        {
            SetDisplayKey();
        }


        /// <summary>
        /// Acts only while _DisplayName is empty, so an existing display name is never replaced.
        /// When the description is empty and an employer name exists, it builds a description from
        /// the employer name that is not already taken in this profile's "Payment Summary" items.
        /// The result becomes the display name.
        /// </summary>
        protected override void SetDisplayKey()
        {            
            if (_DisplayName == "")
            {
                // The single & evaluates both comparisons. Since both are plain string comparisons
                // without side effects, the outcome matches &&.
                if (_Description == "" & _Employer != "")
                {
                    _Description = _Employer;
                    int i = 0;
                    // Each pass checks the current candidate against existing items in the same
                    // profile. For employer "Works", where "Works" and "Works(1)" already exist,
                    // the candidates run "Works", "Works(1)", "Works(2)", and the loop stops at
                    // "Works(2)".
                    while (ProfileDataHelper.ExistsProfileDataItem(this._ProfileID, "Payment Summary", _Description))
                    {
                        i++;
                        // The suffix is rebuilt from _Employer on every pass rather than appended
                        // to the previous candidate, so the counter gives "Works(2)" and not
                        // "Works(1)(2)". No space is inserted before the parenthesis.
                        _Description = _Employer + "(" + i.ToString() + ")";
                    }
                }
                // If both description and employer are empty, this assigns "" and the display name
                // stays empty, so a later call will try again.
                _DisplayName = _Description;
            }
        }

        /// <summary>
        /// Reads TX15 elements and maps them onto the fields by name, stripping each value with
        /// StripString first. Amounts follow the same parse-or-zero rule as SetNodeValues. A null
        /// reader does nothing. Fields are assigned directly, so _isDirty is not raised, and
        /// _Description is not filled here. SetDisplayKey can do that later from the imported
        /// employer name.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // ReadElementContentAsString consumes the element and leaves the reader on the
                    // following node. Calling Read() again would skip that node, which may itself
                    // be a wanted element. While this flag is true, the loop re-examines the
                    // current node instead of reading.
                    bool advanced = false;
                    // Ends only when Read() returns false, so it walks the reader to its end
                    // rather than stopping at the end of one item. A repeated element such as a
                    // second employer_name overwrites the earlier value.
                    while (advanced || xr.Read())
                    {
                        // Set before the switch. A matched element leaves it true because the
                        // reader has already moved on. A non-element node such as whitespace or an
                        // end tag sets it false, so the next test calls Read().
                        advanced = xr.NodeType == XmlNodeType.Element;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "employer_name": _Employer = TX15Importer.StripString(xr.ReadElementContentAsString()); break;
                                case "employer_abn": _EmployerABN = TX15Importer.StripString(xr.ReadElementContentAsString()); break;
                                case "occupation": _Occupation = TX15Importer.StripString(xr.ReadElementContentAsString()); break;
                                case "tax_withheld":
                                    double a = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out a)))
                                    {
                                        _TaxWithheld = 0;
                                    }
                                    else
                                    {
                                        _TaxWithheld = a;
                                    }
                                    break;
                                case "gross_payments":
                                    double b = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out b)))
                                    {
                                        _GrossPayments = 0;
                                    }
                                    else
                                    {
                                        _GrossPayments = b;
                                    }
                                    break;
                                case "fbt_rfba":
                                    double c = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out c)))
                                    {
                                        _FBT = 0;
                                    }
                                    else
                                    {
                                        _FBT = c;
                                    }
                                    break;
                                case "cdep_payments":
                                    double d = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out d)))
                                    {
                                        _CDEP = 0;
                                    }
                                    else
                                    {
                                        _CDEP = d;
                                    }
                                    break;
                                // The TX15 other_income value is stored in the OtherExempt field.
                                case "other_income":
                                    double e1 = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out e1)))
                                    {
                                        _OtherExempt = 0;
                                    }
                                    else
                                    {
                                        _OtherExempt = e1;
                                    }
                                    break;
                                case "lump_sum_a":
                                    double f = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out f)))
                                    {
                                        _LumpSumA = 0;
                                    }
                                    else
                                    {
                                        _LumpSumA = f;
                                    }
                                    break;
                                case "lump_sum_b":
                                    double g = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out g)))
                                    {
                                        _LumpSumB = 0;
                                    }
                                    else
                                    {
                                        _LumpSumB = g;
                                    }
                                    break;
                                case "lump_sum_d":
                                    double h = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out h)))
                                    {
                                        _LumpSumD = 0;
                                    }
                                    else
                                    {
                                        _LumpSumD = h;
                                    }
                                    break;
                                case "lump_sum_e":
                                    double i = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out i)))
                                    {
                                        _LumpSumE = 0;
                                    }
                                    else
                                    {
                                        _LumpSumE = i;
                                    }
                                    break;
                                case "lump_sum_a_tax_withheld":
                                    double j = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out j)))
                                    {
                                        _LumpSumATax = 0;
                                    }
                                    else
                                    {
                                        _LumpSumATax = j;
                                    }
                                    break;
                                case "lump_sum_b_tax_withheld":
                                    double k = 0;
                                    if (!(double.TryParse(TX15Importer.StripString(xr.ReadElementContentAsString()), out k)))
                                    {
                                        _LumpSumBTax = 0;
                                    }
                                    else
                                    {
                                        _LumpSumBTax = k;
                                    }
                                    break;
                                case "lump_sum_a_type": _LumpSumAType = TX15Importer.StripString(xr.ReadElementContentAsString()); break;
                                // Unknown elements are not consumed. Clearing the flag makes the
                                // loop Read() into them, so wanted elements nested inside wrapper
                                // elements are still reached.
                                default: advanced = false; break;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any reader or parsing error becomes a major TXDataException with the original
                // Source and Message. Fields already assigned before the error keep their new
                // values.
                throw new TXDataException(ErrorSeverity.Major, ex.Source, "PaymentSummary import XML error", ex.Message);
            }
        }

        /// <summary>
        /// Adds a label-and-value paragraph to the section and, when an employer name exists, a
        /// four-column payments table. With an empty employer, only the "Employer: " label and its
        /// tabs are printed, followed by the closing line break and spacer paragraph. Every text
        /// run is set to 10 points.
        /// </summary>
        public void PrintToPdf(Section sect)
        {
            Paragraph paragraph = sect.AddParagraph();
            FormattedText bullet = paragraph.AddFormattedText("Employer: ", TextFormat.NotBold);
            bullet.Font.Size = 10;

            paragraph.AddTab();
            paragraph.AddTab();
            // The whole detail block and the table depend on an employer name being present. A
            // summary with amounts but no employer prints no amounts.
            if (_Employer != "")
            {
                FormattedText content = paragraph.AddFormattedText(_Employer, TextFormat.NotBold);
                content.Font.Size = 10;
                paragraph.AddLineBreak();

                bullet = paragraph.AddFormattedText("Description: ", TextFormat.NotBold);
                bullet.Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                content = paragraph.AddFormattedText(_Description, TextFormat.NotBold);
                content.Font.Size = 10;
                paragraph.AddLineBreak();

                // This label gets one tab where the other labels get two, so its value column
                // position differs from theirs.
                bullet = paragraph.AddFormattedText("Employer ABN: ", TextFormat.NotBold);
                bullet.Font.Size = 10;
                paragraph.AddTab();
                // Empty ABN and occupation values print a bracketed placeholder so the line is
                // never blank.
                if (_EmployerABN != "")
                {
                    content = paragraph.AddFormattedText(_EmployerABN, TextFormat.NotBold);
                    content.Font.Size = 10;
                }
                else
                {
                    content = paragraph.AddFormattedText("[No ABN]", TextFormat.NotBold);
                    content.Font.Size = 10;
                }
                paragraph.AddLineBreak();

                bullet = paragraph.AddFormattedText("Occupation: ", TextFormat.NotBold);
                bullet.Font.Size = 10;
                paragraph.AddTab();
                paragraph.AddTab();
                if (_Occupation != "")
                {
                    content = paragraph.AddFormattedText(_Occupation, TextFormat.NotBold);
                    content.Font.Size = 10;
                }
                else
                {
                    content = paragraph.AddFormattedText("[No occupation]", TextFormat.NotBold);
                    content.Font.Size = 10;
                }
                paragraph.AddLineBreak();

                // The second break leaves an empty line between the occupation and the "Payments "
                // heading.
                paragraph.AddLineBreak();
                bullet = paragraph.AddFormattedText("Payments ", TextFormat.Bold);
                bullet.Font.Size = 10;

                // Added to the section after the first paragraph, so the table is laid out below
                // the "Payments " heading that ends that paragraph.
                Table table = sect.AddTable();
                table.Style = "Table";
                table.Borders.Color = PDFSetStyles.TableBorder;
                // Inner borders are 0.25 and the left and right edges 0.5. Plain doubles convert
                // to MigraDoc points.
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.5;
                table.Borders.Right.Width = 0.5;

                // A zero indent lines the table up with the section's left margin, like the
                // paragraph above.
                table.Rows.LeftIndent = 0;
                // Columns alternate label and value: 4cm, 3cm, 4cm, 3cm, 14cm in all. Label
                // columns are left-aligned and value columns right-aligned. The per-cell settings
                // below repeat the same alignments.
                Column column = table.AddColumn("4cm");
                column.Format.Alignment = ParagraphAlignment.Left;
                column = table.AddColumn("3cm");
                column.Format.Alignment = ParagraphAlignment.Right;
                column = table.AddColumn("4cm");
                column.Format.Alignment = ParagraphAlignment.Left;
                column = table.AddColumn("3cm");

                column.Format.Alignment = ParagraphAlignment.Right;

                // Each row pairs a left label and value with a right label and value. There are
                // seven rows: gross, tax withheld, FBT, CDEP and other exempt on the left, beside
                // lump sum A, A tax, A type, B, B tax, D and E on the right.
                Row row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Gross Payments");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                // "N2" gives two decimals with group separators under the current culture. For
                // example, 1234.5 prints as "1,234.50" where the comma groups thousands.
                row.Cells[1].AddParagraph(_GrossPayments.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum A");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumA.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Tax Withheld");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_TaxWithheld.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum A Tax");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumATax.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("FBT");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_FBT.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum A type");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                // Printed as stored text, with no number formatting, but still right-aligned like
                // the amounts.
                row.Cells[3].AddParagraph(_LumpSumAType);

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("CDEP");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_CDEP.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum B");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumB.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("Other Exempt");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph(_OtherExempt.ToString("N2"));

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum B Tax");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumBTax.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                // The left pair has no values for the last two rows. Empty paragraphs keep the
                // cells, and the gray label shading still applies, so the grid stays even.
                row.Cells[0].AddParagraph("");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph("");

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum D");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumD.ToString("N2"));

                row = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                row.TopPadding = 1.5;

                row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[0].AddParagraph("");

                row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[1].AddParagraph("");

                row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row.Cells[2].AddParagraph("Lump Sum E");

                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                row.Cells[3].AddParagraph(_LumpSumE.ToString("N2"));

            }
            // paragraph still refers to the first paragraph, so this break lands before the table
            // in the layout, not after it. The empty paragraph added next is what separates the
            // table from whatever the section receives afterwards.
            paragraph.AddLineBreak();
            sect.AddParagraph();
        }
        
    #endregion
    }
}
