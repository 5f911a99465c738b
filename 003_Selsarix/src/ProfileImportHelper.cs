/*
 * Imports one asset record and its dependent records into a profile from an XML string, with one
 * public static method per asset kind. Each method parses the string, walks the direct children of
 * the root element in document order, and switches on each child's element name. The details child
 * creates and saves the main item, and the other recognised children create records tied to that
 * item by its display name, so the details child must come before its dependents. Every record
 * goes through the same call order: constructor, GetData, ImportItem with the child's own outer
 * XML, then Save. Any failure is rethrown as a TXDataException.
 */
using System;
using System.Windows;
using GalvaRo.Framework.Library;
using System.Xml;

namespace Selsarix
{
  /// <summary>
  /// Holds only static methods and no fields, so calls share no state. Each call keeps its own
  /// parent name and flag in locals, which reset to empty and false at the start of every call.
  /// </summary>
  public class ProfileImportHelper
  {
    #region public methods

    /// <summary>
    /// Imports an interest item and its income and expense records for the profile _ProfileID. Only
    /// the children's names are checked, never the root element's own name. Example: for a root
    /// holding Interest_Details then Interest_Income, the details are saved first and their
    /// DisplayName is kept, then the income record is built with that name. With the two children
    /// swapped, the income child is skipped because no details item exists yet when it is reached.
    /// </summary>
    public static void ImportInterest(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        // An empty string imports nothing and returns without error or any saved record.
        if (strX != "")
        {
          // Malformed XML throws here, before any record is saved, and surfaces as the wrapped
          // TXDataException from the catch block.
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            // Holds the display name of the most recently saved interest. Income and expense
            // children pass it to their constructors to name their parent.
            string interestname = "";
            // Stays false until a details child has been saved. Until then, income and expense
            // children are passed over without error.
            bool item_added = false;
            // Only direct children of the root are visited. Anything nested inside a child reaches
            // the item only as part of that child's outer XML. Whitespace text and comment nodes
            // have names such as #text or #comment, match no case and are ignored.
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              // Element names are matched exactly and case-sensitively. A child with any other
              // name falls through the switch and is ignored.
              switch (nodename)
              {
                case "Interest_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      // Builds a new interest item for the profile. GetData runs before
                      // ImportItem, so ImportItem works on the item after its data has been
                      // fetched, and Save comes last to store the combined result.
                      Interest item = new Interest(_ProfileID);
                      item.GetData();
                      // strX now holds only this child's XML. The whole document was parsed before
                      // the loop, so overwriting the parameter does not change which children are
                      // visited.
                      strX = node.OuterXml;
                      // _newProfile is passed through unchanged. Every ImportItem call in this
                      // class receives the caller's flag as given.
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      
                      //to be able to use in import of the others
                      item_added = true;
                      // Read after Save, so the name is taken from the item as it stands once
                      // saved. If the XML holds a second details child, every later dependent
                      // attaches to that second item instead of the first.
                      interestname = item.DisplayName;
                    }
                    break;
                  }
                case "Interest_Income":
                  {
                    if (item_added)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // The income record is tied to its parent interest only by the display
                        // name. No item ID is passed.
                        InterestIncome item = new InterestIncome(_ProfileID, interestname);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Interest_Expense":
                  {
                    if (item_added)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Follows the same pattern as the income case. The expense record is built
                        // with the saved interest's display name.
                        InterestExpense item = new InterestExpense(_ProfileID, interestname);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any exception from parsing, fetching, importing or saving with HIGH severity, the
        // original source and the original message. This method does not undo Save calls that
        // earlier children already made.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport interest error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a partnership and its dependents: income, US income, expense, and the three capital
    /// records. As in ImportInterest, a dependent is imported only if a Partnership_Details child
    /// came before it in document order.
    /// </summary>
    public static void ImportPartnership(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            // Holds the display name of the last saved partnership. Every dependent constructor
            // below receives it, including the three shared capital record types.
            string _ItemName = "";
            // Gates every dependent case. It becomes true only after the details item has been
            // saved.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "Partnership_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      // Each details child creates a new partnership from the profile ID alone.
                      // The name that links the dependents is known only after Save.
                      Partnership item = new Partnership(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      // Taken after Save. A second Partnership_Details child would redirect all
                      // later dependents to that second partnership.
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "Partnership_Income":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        PartnershipIncome item = new PartnershipIncome(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Unlike the other names in this switch, this element name has no underscore. The
                // XML must use the same spelling for the case to match.
                case "PartnershipIncomeUS":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        PartnershipIncomeUS item = new PartnershipIncomeUS(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                        // This is the only dependent in the class that also calls
                        // SaveTransactions. The call comes after Save, so the record itself is
                        // stored before its transactions.
                        item.SaveTransactions();
                      }
                    }
                    break;
                  }
                case "Partnership_Expense":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        PartnershipExpense item = new PartnershipExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // The capital records use shared base classes for every asset kind. The third
                // argument tags the record with its asset kind, so the same Capital_Cost element
                // is stored with "Partnership Capital Cost" here and with "Business Capital Cost"
                // in ImportBusiness.
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Partnership Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Same shared-class pattern for sales. The tag here is "Partnership Capital
                // Sales".
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Partnership Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Same shared-class pattern for the summary. The tag here is "Partnership Capital
                // Summary".
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Partnership Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Uses the same wrapping as the other methods, with a partnership-specific message.
        // Records saved before the failure stay saved.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport partnership error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a business and its income, expense and capital records. The ordering and gating
    /// rules match ImportPartnership, and each capital tag begins with "Business".
    /// </summary>
    public static void ImportBusiness(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Becomes true once Business_Details has been saved. Until then every dependent child
            // is skipped.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "Business_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      Business item = new Business(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      // Taken after Save. This display name is the only link between the business
                      // and each dependent built below.
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "Business_Income":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        BusinessIncome item = new BusinessIncome(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // This element name is plural, unlike the _Expense names in the other methods. A
                // child named Business_Expense would match no case and be ignored.
                case "Business_Expenses":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        BusinessExpense item = new BusinessExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // The category string "Business Capital Cost" separates this record from the other
                // asset kinds' capital cost records.
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Business Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Business capital sales, tagged "Business Capital Sales".
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Business Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Business capital summary, tagged "Business Capital Summary".
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Business Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure as a HIGH-severity TXDataException with a business-specific message.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport business error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a property and its dependents. Besides the income, expense and capital records, it
    /// also imports insurance and liability records, which are linked to the property by its item
    /// ID as well as its name.
    /// </summary>
    public static void ImportProperty(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Holds the ItemID of the last saved property. Only the insurance and liability cases
            // use it.
            string _ItemID = "";
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "Property_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      Property item = new Property(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      _ItemName = item.DisplayName;
                      // Read after Save, together with the display name. Both values are replaced
                      // if a later Property_Details child appears.
                      _ItemID = item.ItemID;
                    }
                    break;
                  }
                case "Property_Income":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Property income is linked to its parent by display name only, like the
                        // dependents in the other methods.
                        PropertyIncome item = new PropertyIncome(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Property_Expense":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        PropertyExpense item = new PropertyExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Capital records for a property are tagged with strings beginning
                        // "Property".
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Property Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Property Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Property Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "PropertyInsurance":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // The constructor receives both the parent name and the parent ID. The
                        // third argument is passed as an empty string.
                        PropertyInsurance item = new PropertyInsurance(_ProfileID, _ItemName, "", _ItemID);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        // Assigned after ImportItem, so the parent ID always ends up as the saved
                        // property's ID, whatever ParentItemID the imported XML set. Moving this
                        // line above ImportItem would let the imported data override the link.
                        item.ParentItemID = _ItemID;
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Liability":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // A liability is built the same way as insurance: parent name, an empty
                        // third argument, and the parent ID.
                        Liability item = new Liability(_ProfileID, _ItemName, "", _ItemID);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        // Set after ImportItem for the same reason as for insurance, so the
                        // liability stays attached to the property just saved.
                        item.ParentItemID = _ItemID;
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure as a HIGH-severity TXDataException with a property-specific message.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport property error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a share holding with its income, expense and capital records. It follows the same
    /// document-order rule, and its capital tags begin with "Share".
    /// </summary>
    public static void ImportShare(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Becomes true only after Share_Details is saved. Income, expense and capital children
            // that come earlier are dropped.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "Share_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      Share item = new Share(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      // This display name is the parent key that every later share dependent
                      // receives.
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "Share_Income":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        ShareIncome item = new ShareIncome(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Share_Expense":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        ShareExpense item = new ShareExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Share capital cost, tagged "Share Capital Cost".
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Share Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Share capital sales, tagged "Share Capital Sales".
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Share Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Share capital summary, tagged "Share Capital Summary".
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Share Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure with a share-specific message. Earlier saves in the same call are left
        // in place.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport share error", ex.Message);
      }
    }

    /// <summary>
    /// Imports an other-asset item with only the three capital records, since there is no income or
    /// expense case. Any other child name is ignored.
    /// </summary>
    public static void ImportOtherAsset(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Gates the capital cases until OtherAsset_Details has been saved.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "OtherAsset_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      OtherAsset item = new OtherAsset(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // The tag here uses the plural "OtherAssets", so it differs from the
                        // details element's spelling.
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "OtherAssets Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Capital sales for the other asset, tagged "OtherAssets Capital Sales".
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "OtherAssets Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Capital summary for the other asset, tagged "OtherAssets Capital
                        // Summary".
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "OtherAssets Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure with an other-asset message and HIGH severity.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport otherasset error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a managed fund with income, expense, capital gain and the three capital records. The
    /// capital tags begin with "Fund", not "ManagedFund".
    /// </summary>
    public static void ImportManagedFund(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Becomes true only once ManagedFund_Details is saved. All dependents below depend on
            // it.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "ManagedFund_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      ManagedFund item = new ManagedFund(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      // This display name is the parent key for the fund's dependents.
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "ManagedFund_Income":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        ManagedFundIncome item = new ManagedFundIncome(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "ManagedFund_Expense":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        ManagedFundExpense item = new ManagedFundExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Only this method has a capital gain case. The record is built like income and
                // expense, with the fund's display name.
                case "ManagedFund_CapitalGain":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        ManagedFundCapitalGain item = new ManagedFundCapitalGain(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Fund capital cost, tagged "Fund Capital Cost".
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Fund Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Fund capital sales, tagged "Fund Capital Sales".
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Fund Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Fund capital summary, tagged "Fund Capital Summary".
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Fund Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure with a fund-specific message.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport fund error", ex.Message);
      }
    }

    /// <summary>
    /// Imports a vehicle with its expense, log and capital records. It applies the same rule that
    /// Vehicle_Details must precede its dependents.
    /// </summary>
    public static void ImportVehicle(string strX, string _ProfileID, bool _newProfile)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (strX != "")
        {
          doc.LoadXml(strX);
          XmlNode xParent = doc.DocumentElement;
          if (xParent.HasChildNodes)
          {
            string _ItemName = "";
            // Stays false until the vehicle itself is saved. Expense, log and capital children met
            // before then are skipped.
            bool _newitem = false;
            for (int i = 0; i < xParent.ChildNodes.Count; i++)
            {
              string nodename = xParent.ChildNodes[i].Name.ToString();
              XmlNode node = xParent.ChildNodes[i];
              string val = node.InnerText;
              switch (nodename)
              {
                case "Vehicle_Details":
                  {
                    XmlNode newnode = node.CloneNode(true);
                    if (newnode != null)
                    {
                      Vehicle item = new Vehicle(_ProfileID);
                      item.GetData();
                      strX = node.OuterXml;
                      item.ImportItem(strX, _newProfile);
                      item.Save();
                      _newitem = true;
                      // This display name links every later dependent to this vehicle.
                      _ItemName = item.DisplayName;
                    }
                    break;
                  }
                case "Vehicle_Expense":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        VehicleExpense item = new VehicleExpense(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                // Only this method has a log case. The log record follows the same GetData,
                // ImportItem, Save order as the other dependents.
                case "Vehicle_Log":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        VehicleLog item = new VehicleLog(_ProfileID, _ItemName);
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Cost":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Vehicle capital cost, tagged "Vehicle Capital Cost".
                        CapitalCostBase item = new CapitalCostBase(_ProfileID, _ItemName, "Vehicle Capital Cost");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Sales":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Vehicle capital sales, tagged "Vehicle Capital Sales".
                        CapitalSalesBase item = new CapitalSalesBase(_ProfileID, _ItemName, "Vehicle Capital Sales");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
                case "Capital_Summary":
                  {
                    if (_newitem)
                    {
                      XmlNode newnode = node.CloneNode(true);
                      if (newnode != null)
                      {
                        // Vehicle capital summary, tagged "Vehicle Capital Summary".
                        CapitalSummaryBase item = new CapitalSummaryBase(_ProfileID, _ItemName, "Vehicle Capital Summary");
                        item.GetData();
                        strX = node.OuterXml;
                        item.ImportItem(strX, _newProfile);
                        item.Save();
                      }
                    }
                    break;
                  }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps any failure with a vehicle-specific message and HIGH severity. Records already
        // saved in this call remain saved.
        throw new TXDataException(ErrorSeverity.HIGH, ex.Source, "ProfileImport vehicle error", ex.Message);
      }
    }

    #endregion
  }
}
