/*
 * Loads, edits and saves one workpaper item that belongs to a profile, storing its fields as XML
 * inside a ProfileDataItem. GetData builds the item from an item ID, or from the profile,
 * workpaper type and display name, or as a blank item. It then parses the stored XML into subclass
 * fields through SetNodeValues. Save writes the item back only when a property setter or an import
 * has marked it dirty, building the XML from common elements plus whatever CompileLocalXML adds.
 * Subclasses extend the load and save sequence through the empty virtual hooks called at fixed
 * points.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Selsarix
{
    /// <summary>
    /// Base for workpaper items; a subclass supplies its own fields through SetNodeValues (reading)
    /// and CompileLocalXML (writing), using matching element names so that a saved item parses
    /// back.
    /// </summary>
    public class ItemBase : INotifyPropertyChanged
    {
        #region Data Structures
        /// <summary>
        /// Created in SetUpAttributes; SetTypeKey and SaveData read its ProfileName, so GetData has
        /// to run before either of them.
        /// </summary>
        protected Profile _Profile;
        /// <summary>
        /// The stored record behind this item. In this class it is assigned only in SetUpAttributes
        /// and GetData, so ItemID, ParentItemID, RelatedItemID and the DisplayName setter need one
        /// of those to have run first.
        /// </summary>
        protected ProfileDataItem _Item;

        /// <summary>
        /// Created in GetData; SaveData does not create it, and CompileItemXML writes _Version,
        /// which is taken from it.
        /// </summary>
        protected TaxstarConfig txc;

        protected TaxstarLicense lic;
        #endregion

        #region Local Attributes

        #region Key Variables
        protected string _ProfileID = "";
        protected string _DisplayName = "";
        protected string _WorkpaperType = "";
        protected string _ItemType = "";
        protected string _ItemID = "";
        protected string _ParentItemID = "";
        protected string _RelatedItemID = "";
        /// <summary>
        /// Set by the property setters and by ImportItem, and cleared after a successful save;
        /// SaveData does nothing while it is false.
        /// </summary>
        protected bool _isDirty;
        /// <summary>
        /// Filled from txc at the end of GetData, after parsing, and written as the Version element
        /// on save.
        /// </summary>
        protected string _Version;
        protected string _VersionReceived;
        #endregion

        #region Data Value Variables
        /// <summary>
        /// Defaults to today's date as a short date string in the current culture, for example
        /// "3/4/2024" under en-US.
        /// </summary>
        protected string _Created =
            System.DateTime.Today.Date.ToShortDateString();
        protected string _Updated =
            System.DateTime.Today.Date.ToShortDateString();
        #endregion

        #endregion

        #region Construction
        /// <summary>
        /// The constructors only record key values; nothing is loaded until GetData is called.
        /// </summary>
        protected ItemBase()
        { }
        protected ItemBase(string strProfile)
        {
            _ProfileID = strProfile;
        }
        protected ItemBase(string strProfile, string strDisplayName)
        {
            _ProfileID = strProfile;
            _DisplayName = strDisplayName;
        }
        protected ItemBase(string strProfile, string strDisplayName,
            string strItemID)
        {
            _ProfileID = strProfile;
            _DisplayName = strDisplayName;
            _ItemID = strItemID;
        }
        protected ItemBase(string strProfile, string strDisplayName,
            string strItemID, string strParentItemID)
        {
            _ProfileID = strProfile;
            _DisplayName = strDisplayName;
            _ItemID = strItemID;
            _ParentItemID = strParentItemID;
        }
        #endregion

        #region Properties
        #region Special Properties (Calculated)
        /// <summary>
        /// Read-only and taken from the loaded record, not from _ItemID, so it reflects the record
        /// GetData chose.
        /// </summary>
        public string ItemID
        {
            get
            {
                return (_Item.ID);
            }
        }
        public string ParentItemID
        {
            get
            {
                return (_Item.ParentItemID);
            }
            set
            {
                _Item.ParentItemID = value;
            }
        }
        public string RelatedItemID
        {
            get
            {
                return (_Item.RelatedItemID);
            }
            set
            {
                _Item.RelatedItemID = value;
            }
        }
        #endregion
        #region Common Properties
        public string ProfileID
        {
            // The setters below change only the local field and mark the item dirty; nothing is
            // persisted until Save.
            get
            {
                return (_ProfileID);
            }
            set
            {
                _ProfileID = value;
                _isDirty = true;
            }
        }
        public string WorkpaperType
        {
            get
            {
                return (_WorkpaperType);
            }
            set
            {
                _WorkpaperType = value;
                _isDirty = true;
            }
        }
        public string ItemType
        {
            get
            {
                return (_ItemType);
            }
            set
            {
                _ItemType = value;
                _isDirty = true;
            }
        }
        public string Created
        {
            get
            {
                return (_Created);
            }
            set
            {
                _Created = value;
                _isDirty = true;
            }
        }
        public string Updated
        {
            get
            {
                return (_Updated);
            }
            set
            {
                _Updated = value;
                _isDirty = true;
            }
        }
        /// <summary>
        /// Unlike the other common properties, this setter also writes through to the record, so it
        /// requires _Item to exist.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (_DisplayName);
            }
            set
            {
                _DisplayName = value;
                _Item.DisplayName = value;
                _isDirty = true;
            }
        }
        #endregion
        #endregion

        #region Virtual Methods

        #region Data Load, Save, Refresh
        /// <summary>
        /// Builds the profile and a blank record from the key fields. GetData then replaces the
        /// record but keeps _Profile for SetTypeKey.
        /// </summary>
        protected virtual void SetUpAttributes()
        {
            _Profile = new Profile(_ProfileID);
            _Item = new ProfileDataItem();
            _Item.ProfileID = _ProfileID;
            _Item.Workpaper = _WorkpaperType;
            _Item.DisplayName = _DisplayName;
            _Item.ParentItemID = _ParentItemID;
        }

        public virtual void Postrequisites()
        {
        }
        /// <summary>
        /// Order matters: prerequisites, then config and license, then attributes (which create
        /// _Profile), then the record lookup, then display and type keys, then parsing, then
        /// Postrequisites, and last the version.
        /// </summary>
        public virtual void GetData()
        {
            DoPrerequisites();


            txc = new TaxstarConfig();
            lic = new TaxstarLicense();
            SetUpAttributes();


            // A known item ID wins. If the stored record belongs to a different profile, a blank
            // record for this profile is used instead, so an item is never loaded across profiles.
            if (_ItemID != "") // figure out which item based on itemID
            {
                _Item = new ProfileDataItem(_ItemID);
                if (_Item.ProfileID != _ProfileID)
                {
                    _Item = new ProfileDataItem();
                    _Item.ProfileID = _ProfileID;
                    _Item.Workpaper = _WorkpaperType;
                    _Item.DisplayName = _DisplayName;
                    _Item.ParentItemID = _ParentItemID;
                }
            }
            else if (_DisplayName != "" && _WorkpaperType != "")
            {
                try
                {
                    _Item =
                        new ProfileDataItem(
                            _ProfileID, _WorkpaperType, _DisplayName);
                }
                catch
                {
                    _Item = new ProfileDataItem();
                    _Item.ProfileID = _ProfileID;
                    _Item.Workpaper = _WorkpaperType;
                    _Item.DisplayName = _DisplayName;
                    _Item.ParentItemID = _ParentItemID;
                }
            }
            else
            {
                _Item = new ProfileDataItem();
                _Item.ProfileID = _ProfileID;
                _Item.Workpaper = _WorkpaperType;
                _Item.DisplayName = _DisplayName;
                _Item.ParentItemID = _ParentItemID;
            }

            // SetTypeKey overwrites _ItemType on every load as "<workpaper> for <profile name>",
            // for example "Payroll" with profile "Main" gives "Payroll for Main".
            SetDisplayKey();
            SetTypeKey();

            // A blank record has nothing to parse, so subclass fields keep their defaults; any
            // parse failure becomes a critical TXDataException.
            if (_Item.XMLData != "")
            {
                try
                {
                    ParseItem();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(
                            GalvaRo.Framework.Library.ErrorSeverity.
                            Critical, ex.Source,
                            "Error parsing in ItemBase",
                            ex.Message);
                }
            }

            Postrequisites();

            _Version = txc.GetVersion();
        }
        protected virtual void DoPrerequisites()
        {
        }
        /// <summary>
        /// A refresh is a full reload, so field values that have not been saved are replaced by
        /// what the record holds.
        /// </summary>
        public virtual void RefreshData()
        {
            GetData();
        }
        /// <summary>
        /// Wraps SaveData so that any failure reaches the caller as a critical TXDataException.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                SaveData();
            }
            catch (Exception e)
            {
                throw new TXDataException(GalvaRo.Framework.
                    Library.ErrorSeverity.Critical, e.Source,
                        "Error saving Item", e.Message);
            }
        }
        protected virtual void PreSave()
        {
        }
        /// <summary>
        /// Only dirty items are written. A blank display name falls back to the workpaper type
        /// through SetDisplayKey, and an empty type falls back to "&lt;workpaper&gt; for
        /// &lt;profile name&gt;".
        /// </summary>
        protected virtual void SaveData()
        {
            if (_isDirty)
            {
                if (_DisplayName.Trim() == "")
                {
                    SetDisplayKey();
                }
                if (_ItemType == "")
                {
                    _ItemType = _WorkpaperType + " for " +
                        _Profile.ProfileName;
                }

                // PreSave runs before the XML is compiled, so a subclass can adjust fields that
                // CompileLocalXML then writes.
                PreSave();
                try
                {
                    _Item.XMLData = CompileItemXML();
                    _Item.DisplayName = _DisplayName;
                    _Item.Type = _ItemType;
                    _Item.Workpaper = _WorkpaperType;
                    _Item.Save();

                    // The dirty flag is cleared only after _Item.Save returns, so a failed save
                    // leaves the item dirty for another attempt.
                    _isDirty = false;
                }
                catch (Exception e)
                {
                    throw new TXDataException(GalvaRo.Framework.
                        Library.ErrorSeverity.Critical, e.Source,
                            "Error saving in ItemBase", e.Message);
                }
                // PostSave runs only when something was actually saved.
                PostSave();
            }
        }
        protected virtual void WriteXML(XmlTextWriter xwr)
        {

        }
        protected virtual void PostSave()
        {
        }
        /// <summary>
        /// Each direct child of the root element is passed to SetNodeValues by element name, with
        /// its inner text decoded by DataHelper.DecodeString. Nested structure inside a child is
        /// flattened to text.
        /// </summary>
        protected virtual void ParseItem()
        {
            var sXML = _Item.XMLData;
            var root = new XmlDocument();

            if (_Item.XMLData != null & _Item.XMLData != "")
            {
                root.LoadXml(sXML);
                if (root == null |
                    root.ToString() == "")
                {
                    System.Windows.MessageBox.Show(
                            "There is no data to display.",
                            "Data Load Error",
                            System.Windows.MessageBoxButton.OK);
                    return;
                }

                // Common elements such as Version, ProfileID and Created are passed to
                // SetNodeValues too, so a subclass sees them unless it ignores those names.
                var tNode = root.DocumentElement;

                if (tNode.HasChildNodes)
                {
                    for (int count = 0;
                            count < tNode.ChildNodes.Count;
                                    count++)
                    {
                        var nodeName =
                            tNode.ChildNodes[count].Name.ToString();
                        var xNode = tNode.ChildNodes[count];
                        string nodeValue = xNode.InnerText;

                        try
                        {
                            SetNodeValues(nodeName,
                                DataHelper.DecodeString(nodeValue));
                        }
                        catch (Exception ex)
                        {
                            throw new TXDataException(
                                GalvaRo.Framework.Library.
                                ErrorSeverity.Critical, ex.Source,
                                    "Error parsing in ItemBase",
                                        ex.Message);
                        }
                    }
                }
                // PostParseItem runs only when there was XML to parse; SetDisplayKey runs in
                // either case.
                PostParseItem();
            }
            SetDisplayKey();
        }
        protected virtual void PostParseItem()
        {
        }
        /// <summary>
        /// Parses the import XML file.
        /// </summary>
        /// <param name="xr">The XML reader.</param>
        public bool ParseImportItem(XmlReader xr)
        {
            // Reads a stream element by element, decoding each element's content and handing it to
            // SetNodeValues by name. A null reader is skipped and the method still returns true;
            // any read failure becomes a TXDataException.
            if (xr != null)
            {
                try
                {

                    while (xr.Read())
                    {
                        XmlNodeType ntype = xr.NodeType;
                        if (ntype == XmlNodeType.Element)
                        {
                            SetNodeValues(xr.Name,
                                DataHelper.DecodeString(
                                xr.ReadElementContentAsString()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new TXDataException(
                        GalvaRo.Framework.Library.
                        ErrorSeverity.Critical, ex.Source,
                            "Error parsing in ItemBase",
                                ex.Message);
                }

            }
            return true;
        }

        /// <summary>
        /// Sets the item's property from a XmlNode
        /// </summary>
        /// <param name="xNode">Parsed XmlNode</param>
        protected virtual void SetNodeValues(XmlNode xNode)
        {
        }
        /// <summary>
        /// Sets the item's property by a string
        /// </summary>
        /// <param name="strNode">Item Property</param>
        protected virtual void SetNodeValues(string strNode)
        {
        }
        /// <summary>
        /// The name/value hook that ParseItem, ParseImportItem and ImportItem rely on; this base
        /// version ignores every value.
        /// </summary>
        protected virtual void SetNodeValues(string strNodeName,
                                            string strNodeValue)
        {
        }

        /// <summary>
        /// Produces a Workpaper root holding Version, ProfileID and WorkpaperType, then the
        /// subclass elements, then Created and Updated. ParseItem later reads the same children
        /// back by name.
        /// </summary>
        protected string CompileItemXML()
        {
            var xml = new System.Text.StringBuilder();
            try
            {
                var xwSettings = new XmlWriterSettings();
                xwSettings.Encoding = System.Text.Encoding.UTF8;
                xwSettings.Indent = true;
                xwSettings.IndentChars = "   ";
                var xwr = XmlWriter.Create(xml, xwSettings);
                xwr.WriteStartDocument();
                xwr.WriteStartElement("Workpaper");

                xwr.WriteElementString("Version", _Version);
                xwr.WriteElementString("ProfileID", _ProfileID);
                xwr.WriteElementString("WorkpaperType", _WorkpaperType);

                // The subclass receives the open writer, adds its elements inside Workpaper, and
                // returns the writer to use for the remaining elements.
                xwr = CompileLocalXML(xwr);

                xwr.WriteElementString("Created", _Created);
                xwr.WriteElementString("Updated", _Updated);

                xwr.WriteEndElement();
                xwr.WriteEndDocument();
                xwr.Close();
            }
            catch (Exception e)
            {
                throw new TXDataException(GalvaRo.Framework.
                    Library.ErrorSeverity.Critical, e.Source,
                        "Error compiling XML in ItemBase", e.Message);
            }
            // The writer is closed before the text is read, so all buffered output is present in
            // the builder.
            return (xml.ToString());
        }
        protected virtual XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            return (xwriter);
        }

        /// <summary>
        /// An empty display name falls back to the workpaper type. The result is always copied into
        /// the record, so the record's name matches the local one.
        /// </summary>
        protected virtual void SetDisplayKey()
        {
            if (_DisplayName == "")
            {
                _DisplayName = _WorkpaperType;
            }
            _Item.DisplayName = _DisplayName;
        }
        protected virtual void SetTypeKey()
        {
            _ItemType = _WorkpaperType + " for " +
                _Profile.ProfileName;
        }
        #endregion

        #region Interface Methods
        #region OnPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        protected virtual void OnPropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
        #endregion

        #endregion

        #region Import Methods

        /// <summary>
        /// Imports from an XML string. A non-empty string that does not load returns false, while
        /// an empty string returns true with nothing imported. Each direct child is applied through
        /// SetNodeValues and marks the item dirty.
        /// </summary>
        public virtual bool ImportItem(string strX, bool _newProfile)
        {
            var xmlItem = new XmlDocument();
            if (strX != "")
            {
                try
                {
                    xmlItem.LoadXml(strX);
                }
                catch
                {
                    xmlItem = null;
                }
                if (xmlItem == null ||
                    xmlItem.ToString() == "")
                {
                    return (false);
                }

                var tNode = xmlItem.DocumentElement;

                if (tNode.HasChildNodes)
                {
                    for (int count = 0; count < tNode.ChildNodes.Count;
                                                            count++)
                    {
                        var nodeName = tNode.ChildNodes[count].
                            Name.ToString();
                        var xNode = tNode.ChildNodes[count];
                        string nodeValue = xNode.InnerText;

                        try
                        {
                            // An ItemRow child is passed whole to the XmlNode overload so that it
                            // keeps its nested structure. Other children pass their raw inner
                            // text, which is not decoded the way ParseItem decodes it.
                            if (nodeName == "ItemRow")
                            {
                                SetNodeValues(xNode);
                            }
                            else
                            {
                                SetNodeValues(nodeName, nodeValue);
                            }

                        }
                        catch (Exception ex)
                        {
                            throw new TXDataException(
                                GalvaRo.Framework.Library.
                                ErrorSeverity.Critical, ex.Source,
                                    "Error importing XML in ItemBase",
                                        ex.Message);
                        }
                        _isDirty = true;
                    }
                }
            }
            // The display key is refreshed even when the string was empty, so the record's display
            // name is set in that case as well.
            SetDisplayKey();

            return (true);
        }
        #endregion
    }
}
