/*
 * Keeps a table of miscellaneous income rows (payer name, income type, payer and recipient IDs,
 * account number, amount paid, state and federal tax) and moves it between a transaction list, XML
 * and a PDF section. ConvertTransactionsToTable fills _ItemTable from tList.rmList, and
 * ConvertTransactionsFromTable writes edits back, matching rows by ID. SetRowValues reads XML
 * nodes, and the write methods produce them. The account number is encrypted on store and
 * decrypted on read, but only while txc.StoreAccountNumber is set; otherwise it is blanked.
 * GetData, TableRowChanged, TableNewRow and PrintToPdf each call SetTotals, which rebuilds the
 * three running totals from every row.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using GalvaRo.Framework.Library;

namespace Selsarix
{
  using MigraDoc = MigraDocCore;
  /// <summary>
  /// Per-row data lives in _ItemTable, whose columns come from GetEmptyTable. The only state this
  /// class adds is the three totals, which SetTotals derives from that table.
  /// </summary>
  class MiscIncomeUSA : TableItemBase
  {
    #region 'Private Variables

    /// <summary>
    /// Sum of AmountPaid over all rows. SetTotals resets it to zero and re-adds, so a value given
    /// through the TotalAmount setter lasts only until the next recompute. The same holds for the
    /// two tax totals below.
    /// </summary>
    private decimal _TotalAmount;
    private decimal _TotalStateTax;
    private decimal _TotalFederalTax;

    #endregion

    #region 'Accessors

    public decimal TotalAmount
    {
      get
      {
        return _TotalAmount;
      }
      set
      {
        _TotalAmount = value;
      }
    }

    public decimal TotalStateTax
    {
      get
      {
        return _TotalStateTax;
      }
      set
      {
        _TotalStateTax = value;
      }
    }

    public decimal TotalFederalTax
    {
      get
      {
        return _TotalFederalTax;
      }
      set
      {
        _TotalFederalTax = value;
      }
    }

    #endregion

    #region 'Constructor/Destructor

    /// <summary>
    /// All three constructors fix the workpaper type and display name to the same literal text.
    /// </summary>
    public MiscIncomeUSA()
    {
      _WorkpaperType = "Misc Income USA";
      _DisplayName = "Misc Income USA";
    }

    public MiscIncomeUSA(string strProfileID)
      : base(strProfileID)
    {
      _WorkpaperType = "Misc Income USA";
      _DisplayName = "Misc Income USA";
    }

    /// <summary>
    /// strDisplayName reaches the base constructor, but _DisplayName is then set to the fixed text,
    /// so the display name ends up the same as with the other constructors.
    /// </summary>
    public MiscIncomeUSA(string strProfileID, string strDisplayName)
      : base(strProfileID, strDisplayName)
    {
      _WorkpaperType = "Misc Income USA";
      _DisplayName = "Misc Income USA";
    }
    #endregion

    #region 'Public Methods

    /// <summary>
    /// Loading is left to the base class. Any exception it throws is rethrown as a critical
    /// TXDataException carrying the original source and message. Totals are only recomputed when
    /// the load succeeds.
    /// </summary>
    public override void GetData()
    {
      try
      {
        base.GetData();
      }
      catch (Exception ex)
      {
        throw new TXDataException(ErrorSeverity.Critical, ex.Source, "MiscIncomeUSA getdata error", ex.Message);
      }
      SetTotals();
    }

    /// <summary>
    /// Rebuilds _ItemTable from scratch. Clearing first matters because ID is the primary key when
    /// the table comes from GetEmptyTable, so re-adding a row whose ID is already present would
    /// throw instead of refreshing it.
    /// </summary>
    protected override void ConvertTransactionsToTable()
    {
      _ItemTable.Clear();
      if (tList.rmList.Rows.Count > 0)
      {
        // Generic transaction columns map to fields as follows: Text1 is PayerName, Text2
        // IncomeType, Text3 PayerID, Text4 RecipientID, Text5 the account number, Value1
        // AmountPaid, Value2 StateTax and Value3 FederalTax. ConvertTransactionsFromTable uses the
        // same mapping in reverse.
        for (int i = 0; i < tList.rmList.Rows.Count; i++)
        {
          DataRow emprow = _ItemTable.NewRow();
          emprow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
          emprow.SetField<string>("PayerName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
          emprow.SetField<string>("IncomeType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
          emprow.SetField<string>("PayerID", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
          emprow.SetField<string>("RecipientID", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text4")));
          if (txc.StoreAccountNumber)
          {
            // Only a Text5 whose decoded length is exactly 24 is sent to Decrypt. Any other
            // length, a disabled StoreAccountNumber, or a Decrypt that throws all give an empty
            // account number, so one unreadable value does not stop the load.
            if (DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text5")).Length == 24)
            {
              try
              {
                // The key material for Decrypt comes from txc.Validator: the whole string plus two
                // substrings, one from index 5 and one from index 0. Validator must therefore be
                // at least 16 characters long, or Substring throws (and that throw lands in the
                // catch below). Encrypt elsewhere in the class uses identical arguments so stored
                // values can be read back.
                emprow.SetField<string>("AccountNumber", DataHelper.DecodeString(TaxstarCrypto.Decrypt(tList.rmList.Rows[i].Field<string>("Text5"), txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256)));
              }
              catch (Exception ex)
              {
                emprow.SetField<string>("AccountNumber", "");
              }
            }
            else
            { emprow.SetField<string>("AccountNumber", ""); }
          }
          else
          { emprow.SetField<string>("AccountNumber", ""); }
          // Field<decimal> throws on DBNull, so Value1 to Value3 must hold decimals in every
          // transaction row.
          emprow.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
          emprow.SetField<decimal>("StateTax", tList.rmList.Rows[i].Field<decimal>("Value2"));
          emprow.SetField<decimal>("FederalTax", tList.rmList.Rows[i].Field<decimal>("Value3"));

          _ItemTable.Rows.Add(emprow);
        }
      }
    }

    /// <summary>
    /// The base conversion runs first. Each table row is then matched to a transaction row by ID,
    /// updating it in place if found and appending a new one if not. The search is linear, so the
    /// cost grows with table rows times transaction rows.
    /// </summary>
    protected override void ConvertTransactionsFromTable()
    {
      base.ConvertTransactionsFromTable();
      if (_ItemTable.Rows.Count > 0)
      {
        // x is declared outside the inner loop so that afterwards it holds either the matching
        // index or rmList.Rows.Count. For example, with 3 transactions and no match, x ends at 3
        // and the row takes the insert branch.
        int x = 0;
        for (int i = 0; i < _ItemTable.Rows.Count; i++)
        {
          for (x = 0; x < tList.rmList.Rows.Count; x++)
          {
            if (tList.rmList.Rows[x].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
              break;
          }
          if (x < tList.rmList.Rows.Count)
          {
            tList.rmList.Rows[x].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
            tList.rmList.Rows[x].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeType")));
            tList.rmList.Rows[x].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerID")));
            tList.rmList.Rows[x].SetField<string>("Text4", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("RecipientID")));
            if (txc.StoreAccountNumber)
            {
              // With StoreAccountNumber off, Text5 is overwritten with an empty string, so a
              // stored account number is dropped on the next save.
              tList.rmList.Rows[x].SetField<string>("Text5", DataHelper.EncodeString(TaxstarCrypto.Encrypt(_ItemTable.Rows[i].Field<string>("AccountNumber"), txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256)));
            }
            else { tList.rmList.Rows[x].SetField<string>("Text5", ""); }
            tList.rmList.Rows[x].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
            tList.rmList.Rows[x].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("StateTax"));
            tList.rmList.Rows[x].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("FederalTax"));
            // The Del flag is copied across rather than the transaction row being removed, so a
            // deletion reaches the transaction list as a flag on the row.
            tList.rmList.Rows[x].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

          }
          else
          {
            // A new transaction row is tied to its owner through ProfileDataID (from _Item.ID) and
            // ProfileID. It keeps the table row's ID so the next save finds it by the search
            // above.
            DataRow emprow = TransactionDataHelper.NewTransactionRow(tList.rmList);

            emprow.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
            emprow.SetField<string>("ProfileDataID", _Item.ID);
            emprow.SetField<string>("ProfileID", _ProfileID);
            emprow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
            emprow.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("IncomeType")));
            emprow.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerID")));
            emprow.SetField<string>("Text4", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("RecipientID")));
            if (txc.StoreAccountNumber)
            {
              emprow.SetField<string>("Text5", TaxstarCrypto.Encrypt(_ItemTable.Rows[i].Field<string>("AccountNumber"), txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256));
            }
            else { emprow.SetField<string>("Text5", ""); }
            emprow.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
            emprow.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("StateTax"));
            emprow.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("FederalTax"));
            // Unlike the other field writes, Del is read with Field<bool>. Rows from GetEmptyTable
            // default it to false, so it is not null unless set so explicitly.
            emprow.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
            tList.rmList.Rows.Add(emprow);
          }
        }
      }
    }

    /// <summary>
    /// Applies one XML node to the row by element name and returns the same row. A name not listed
    /// leaves the row unchanged, so element order in the XML does not matter.
    /// </summary>
    protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
    {

      switch (strNodeName)
      {
        case "ID":
          row["ID"] = strNodeValue;
          break;
        case "PayerName":
          row["PayerName"] = DataHelper.DecodeString(strNodeValue);
          break;
        case "IncomeType":
          row["IncomeType"] = DataHelper.DecodeString(strNodeValue);
          break;
        case "PayerID":
          row["PayerID"] = DataHelper.DecodeString(strNodeValue);
          break;
        case "RecipientID":
          row["RecipientID"] = DataHelper.DecodeString(strNodeValue);
          break;
        // Same rule as the transaction load: a raw value of exactly 24 characters is decrypted,
        // and anything else, including a failed decrypt, becomes an empty string.
        case "AccountNumber":
          if (txc.StoreAccountNumber)
          {
            if (strNodeValue.Length == 24)
            {
              try
              {
                row["AccountNumber"] = TaxstarCrypto.Decrypt(strNodeValue, txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256);
              }
              catch (Exception ex)
              {
                row["AccountNumber"] = "";
              }
            }
            else
            { row["AccountNumber"] = ""; }
          }
          else
          { row["AccountNumber"] = ""; }
          break;
        // A value TryParse rejects becomes 0 (for example an empty string or "abc"), while "12.50"
        // stores 12.50. Parsing uses the current culture's number format, and the tax cases follow
        // the same rule.
        case "AmountPaid":
          decimal decamt = 0;
          if (!Decimal.TryParse(strNodeValue, out decamt))
          { row["AmountPaid"] = 0; }
          else
          { row["AmountPaid"] = decamt; }
          break;
        case "StateTax":
          decimal decst = 0;
          if (!Decimal.TryParse(strNodeValue, out decst))
          { row["StateTax"] = 0; }
          else
          { row["StateTax"] = decst; }
          break;
        case "FederalTax":
          decimal decft = 0;
          if (!Decimal.TryParse(strNodeValue, out decft))
          { row["FederalTax"] = 0; }
          else
          { row["FederalTax"] = decft; }
          break;

      }

      return row;
    }

    /// <summary>
    /// ID is the primary key, so IDs must be unique across rows. New rows get the default ID "1"
    /// unless TableNewRow replaces it, and Del defaults to false. The other columns have no default
    /// and start as DBNull.
    /// </summary>
    protected override DataTable GetEmptyTable()
    {
      DataTable tab = new DataTable("Data");
      DataColumn dc = new DataColumn("ID", System.Type.GetType("System.String"));
      dc.DefaultValue = "1";
      tab.Columns.Add(dc);
      dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
      dc.DefaultValue = false;
      tab.Columns.Add(dc);
      dc = new DataColumn("IncomeType", System.Type.GetType("System.String"));
      tab.Columns.Add(dc);
      dc = new DataColumn("PayerName", System.Type.GetType("System.String"));
      tab.Columns.Add(dc);
      dc = new DataColumn("PayerID", System.Type.GetType("System.String"));
      tab.Columns.Add(dc);
      dc = new DataColumn("RecipientID", System.Type.GetType("System.String"));
      tab.Columns.Add(dc);
      dc = new DataColumn("AccountNumber", System.Type.GetType("System.String"));
      tab.Columns.Add(dc);
      dc = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
      tab.Columns.Add(dc);
      dc = new DataColumn("StateTax", System.Type.GetType("System.Decimal"));
      tab.Columns.Add(dc);
      dc = new DataColumn("FederalTax", System.Type.GetType("System.Decimal"));
      tab.Columns.Add(dc);
      DataColumn[] dcKeys = new DataColumn[1];
      dcKeys[0] = tab.Columns["ID"];
      tab.PrimaryKey = dcKeys;
      // The new table is passed to SetTableHandlers before it is returned.
      SetTableHandlers(tab);
      return tab;
    }

    /// <summary>
    /// Writes one Item element with the row's text fields run through EncodeString. Unlike
    /// CompileLocalXMLRow, AccountNumber here is encoded only, not encrypted. Amounts are written
    /// with ToString, so a DBNull amount becomes an empty element, which SetRowValues reads back as
    /// 0.
    /// </summary>
    protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
    {
      try
      {
        xwriter.WriteStartElement("Item");
        xwriter.WriteElementString("ID", row["ID"].ToString());
        xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
        xwriter.WriteElementString("PayerID", DataHelper.EncodeString(row["PayerID"].ToString()));
        xwriter.WriteElementString("RecipientID", DataHelper.EncodeString(row["RecipientID"].ToString()));
        xwriter.WriteElementString("AccountNumber", DataHelper.EncodeString(row["AccountNumber"].ToString()));
        xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
        xwriter.WriteElementString("StateTax", row["StateTax"].ToString());
        xwriter.WriteElementString("FederalTax", row["FederalTax"].ToString());
        xwriter.WriteEndElement();
      }
      catch (Exception ex)
      {
        throw new TXDataException(ErrorSeverity.Critical, ex.Source, "MiscIncomeUSA XML compile argument error", ex.Message);
      }
    }

    /// <summary>
    /// Same element layout as WriteLocalXMLRow, except AccountNumber. It is encrypted with the same
    /// arguments that SetRowValues passes to Decrypt, or written empty when StoreAccountNumber is
    /// off, so it round-trips only while that flag is set. The writer passed in is returned for
    /// chaining.
    /// </summary>
    protected override System.Xml.XmlWriter CompileLocalXMLRow(System.Xml.XmlWriter xwriter, System.Data.DataRow row)
    {
      try
      {
        xwriter.WriteStartElement("Item");
        xwriter.WriteElementString("ID", row["ID"].ToString());
        xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(row["IncomeType"].ToString()));
        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
        xwriter.WriteElementString("PayerID", DataHelper.EncodeString(row["PayerID"].ToString()));
        xwriter.WriteElementString("RecipientID", DataHelper.EncodeString(row["RecipientID"].ToString()));
        if (txc.StoreAccountNumber)
        { xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(row["AccountNumber"].ToString(), txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256)); }
        else { xwriter.WriteElementString("AccountNumber", ""); }
        xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
        xwriter.WriteElementString("StateTax", row["StateTax"].ToString());
        xwriter.WriteElementString("FederalTax", row["FederalTax"].ToString());
        xwriter.WriteEndElement();
        return xwriter;
      }
      catch (Exception ex)
      {
        throw new TXDataException(ErrorSeverity.Critical, ex.Source, "MiscIncomeUSA XML compile argument error", ex.Message);
      }        
      
    }

    /// <summary>
    /// Writes nothing and returns the writer unchanged, so this type adds no structure-level XML.
    /// </summary>
    protected override System.Xml.XmlWriter CompileLocalXMLStruct(System.Xml.XmlWriter xwriter, List<object> _List)
    {

      return xwriter;
    }

    /// <summary>
    /// Writes a MiscIncomeUS element holding one Item per row. An empty table writes nothing at
    /// all, not even the wrapper element. Any writer failure is rethrown as a critical
    /// TXDataException.
    /// </summary>
    public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
    {
      try
      {
        if (_ItemTable.Rows.Count > 0)
        {
          xwriter.WriteStartElement("MiscIncomeUS");
          for (int i = 0; i < _ItemTable.Rows.Count; i++)
          {
            xwriter.WriteStartElement("Item");
            xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
            xwriter.WriteElementString("IncomeType", DataHelper.EncodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));
            xwriter.WriteElementString("PayerName", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
            xwriter.WriteElementString("PayerID", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerID"].ToString()));
            xwriter.WriteElementString("RecipientID", DataHelper.EncodeString(_ItemTable.Rows[i]["RecipientID"].ToString()));
            // When sensitive export is off, the account number is replaced with the literal
            // placeholder text. Otherwise it is written as held in the row, encoded but not
            // encrypted.
            if (_exportSensitive)
            { xwriter.WriteElementString("AccountNumber", DataHelper.EncodeString(_ItemTable.Rows[i]["AccountNumber"].ToString())); }
            else { xwriter.WriteElementString("AccountNumber", "[Not exported]"); }
            xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
            xwriter.WriteElementString("StateTax", _ItemTable.Rows[i]["StateTax"].ToString());
            xwriter.WriteElementString("FederalTax", _ItemTable.Rows[i]["FederalTax"].ToString());
            xwriter.WriteEndElement();
          }
          xwriter.WriteEndElement();
        }
      }
      catch (Exception ex)
      {
        throw new TXDataException(ErrorSeverity.Critical, ex.Source, "MiscIncomeUSA XML compile argument error", ex.Message);
      }
    }

    /// <summary>
    /// A change marks the object dirty only once _isSet is true. Totals are recomputed on every
    /// change either way, so the total properties stay current.
    /// </summary>
    protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
    {
      DataRow drTemp = e.Row;
      if (_isSet)
      { _isDirty = true; }        
      SetTotals();
    }

    /// <summary>
    /// When _isSet is true, the new row gets a fresh GUID so repeated additions do not collide on
    /// the primary key. Without that, every new row would keep the default ID "1", and adding a
    /// second such row would break the key. Text fields are set to empty strings and amounts to
    /// zero.
    /// </summary>
    protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
    {
      DataRow drTemp = e.Row;
      if (_isSet)
      {
        try
        {
          drTemp.SetField<string>("ID", Guid.NewGuid().ToString());
          drTemp.SetField<string>("IncomeType", "");
          drTemp.SetField<string>("PayerName", "");
          drTemp.SetField<string>("PayerID", "");
          drTemp.SetField<string>("RecipientID", "");
          drTemp.SetField<string>("AccountNumber", ""); 
          drTemp.SetField<int>("AmountPaid", 0);
          drTemp.SetField<int>("StateTax", 0);
          drTemp.SetField<int>("FederalTax", 0);
        }
        catch (Exception ex)
        {
          throw new TXDataException(ErrorSeverity.Critical, ex.Source, "MiscIncomeUSA new row error", ex.Message);
        }
      }
      // Runs even when _isSet is false, keeping the totals in step with the table.
      SetTotals();
    }

    /// <summary>
    /// Each amount goes through ToString and TryParse, so a DBNull cell (whose text is empty)
    /// counts as 0 instead of throwing. For example, AmountPaid values of 100.00, DBNull and 25.50
    /// give a TotalAmount of 125.50.
    /// </summary>
    protected override void SetTotals()
    {
      _TotalAmount = new decimal(0);
      _TotalFederalTax = new decimal(0);
      _TotalStateTax = new decimal(0);
      int i;
      decimal tAmt = new decimal(0);
      decimal tTxState = new decimal(0);
      decimal tTxFed = new decimal(0);

      for (i = 0; i < _ItemTable.Rows.Count; i++)
      {
        if (!Decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out tAmt))
        { tAmt = 0; }
        _TotalAmount += tAmt;
        if (!Decimal.TryParse(_ItemTable.Rows[i]["StateTax"].ToString(), out tTxState))
        { tTxState = 0; }
        _TotalStateTax += tTxState;
        if (!Decimal.TryParse(_ItemTable.Rows[i]["FederalTax"].ToString(), out tTxFed))
        { tTxFed = 0; }
        _TotalFederalTax += tTxFed;                
      }
    }

    public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
    {
      // Totals are refreshed first so the Total row matches the rows printed below it.
      SetTotals();
      MigraDoc.DocumentObjectModel.Tables.Column column;
      MigraDoc.DocumentObjectModel.Tables.Row rowT;
      MigraDoc.DocumentObjectModel.Paragraph para = sectEmp.AddParagraph();
      MigraDoc.DocumentObjectModel.FormattedText ftTitle;
      ftTitle = para.AddFormattedText("Miscellaneous Income", MigraDoc.DocumentObjectModel.TextFormat.Bold);
      ftTitle.Font.Size = 12;
      para.AddLineBreak();
      MigraDoc.DocumentObjectModel.Tables.Table ptable1 = sectEmp.AddTable();
      ptable1.Style = "Table";
      #region Columns
      ptable1.Borders.Color = PDFSetStyles.TableBorder;
      ptable1.Borders.Width = 0.25;
      ptable1.Borders.Left.Width = 0.5;
      ptable1.Borders.Right.Width = 0.5;
      ptable1.Rows.LeftIndent = 0;

      // Eight columns, 4 + 4 + 6 × 3 = 26 cm wide in all. Their order must match the cell indexes
      // 0 to 7 used in the header, detail and total rows.
      column = ptable1.AddColumn("4cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("4cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

      column = ptable1.AddColumn("3cm");
      column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      #endregion
      rowT = ptable1.AddRow();
      // HeadingFormat marks the first row as a heading, which MigraDoc repeats when the table
      // breaks across pages.
      rowT.HeadingFormat = true;
      rowT.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
      rowT.Format.Font.Bold = true;
      rowT.Format.Font.Size = 10;
      rowT.Shading.Color = PDFSetStyles.TableBlue;

      rowT.Cells[0].AddParagraph("Income Type");
      rowT.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[0].Format.Font.Bold = true;
      rowT.Cells[1].AddParagraph("Payer Name");
      rowT.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[1].Format.Font.Bold = true;
      rowT.Cells[2].AddParagraph("Payer Federal ID");
      rowT.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[2].Format.Font.Bold = true;
      rowT.Cells[3].AddParagraph("Recipient ID");
      rowT.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[3].Format.Font.Bold = true;
      rowT.Cells[4].AddParagraph("Account Number");
      rowT.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[4].Format.Font.Bold = true;
      rowT.Cells[5].AddParagraph("Payments");
      rowT.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      rowT.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[5].Format.Font.Bold = true;
      // Column 6 shows federal tax and column 7 state tax, the reverse of the table's
      // StateTax-then-FederalTax column order. The detail and total rows keep this same order.
      rowT.Cells[6].AddParagraph("Federal Tax");
      rowT.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      rowT.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[6].Format.Font.Bold = true;
      rowT.Cells[7].AddParagraph("State Tax");
      rowT.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      rowT.Cells[7].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
      rowT.Cells[7].Format.Font.Bold = true;
      // Draws a single-line Box border of width 0.75 over a cell range that starts at column 0 of
      // the header row.
      ptable1.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

      if (_ItemTable.Rows.Count > 0)
      {
        for (int i = 0; i < _ItemTable.Rows.Count; i++)
        {
          // Unlike SetTotals, these reads use Field<decimal>, which throws on DBNull, so every
          // printed row must hold numeric amounts.
          decimal tAmt = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
          decimal tTxFed = _ItemTable.Rows[i].Field<decimal>("FederalTax");
          decimal tTxSt = _ItemTable.Rows[i].Field<decimal>("StateTax");
          rowT = ptable1.AddRow();
          rowT.Format.Font.Size = 10;
          rowT.Format.Font.Bold = false;
          rowT.TopPadding = 1.5;
          rowT.Cells[0].Shading.Color = PDFSetStyles.TableGray;
          rowT.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
          rowT.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
          rowT.Cells[0].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["IncomeType"].ToString()));
          rowT.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
          rowT.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
          rowT.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
          rowT.Cells[2].Shading.Color = PDFSetStyles.TableGray;
          rowT.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerID"].ToString()));
          rowT.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
          rowT.Cells[3].Shading.Color = PDFSetStyles.TableGray;
          rowT.Cells[3].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["RecipientID"].ToString()));
          rowT.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
          rowT.Cells[4].Shading.Color = PDFSetStyles.TableGray;
          // The account number is printed as held in the row. Values loaded through the decrypt
          // paths above are already plain text here.
          rowT.Cells[4].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["AccountNumber"].ToString()));
          rowT.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
          rowT.Cells[5].Shading.Color = PDFSetStyles.TableGray;
          // N2 formats with thousands separators and two decimals in the current culture, so
          // 1234.5 prints as 1,234.50 under an en-US culture.
          rowT.Cells[5].AddParagraph(tAmt.ToString("N2"));
          rowT.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
          rowT.Cells[6].Shading.Color = PDFSetStyles.TableGray;
          rowT.Cells[6].AddParagraph(tTxFed.ToString("N2"));
          rowT.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
          rowT.Cells[7].Shading.Color = PDFSetStyles.TableGray;
          rowT.Cells[7].AddParagraph(tTxSt.ToString("N2"));
        }
      }
      // Total row: only columns 0, 1 and 5 to 7 get shading and text, so columns 2 to 4 stay
      // blank. The figures are the ones SetTotals computed at the start.
      rowT = ptable1.AddRow();
      rowT.TopPadding = 1.5;
      rowT.Format.Font.Size = 10;
      rowT.Format.Font.Bold = true;
      rowT.Cells[0].Shading.Color = PDFSetStyles.TableGray;
      rowT.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
      rowT.Cells[0].AddParagraph("Total");
      rowT.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
      rowT.Cells[1].Shading.Color = PDFSetStyles.TableGray;
      rowT.Cells[1].AddParagraph("");
      rowT.Cells[5].Shading.Color = PDFSetStyles.TableGray;
      rowT.Cells[5].AddParagraph(_TotalAmount.ToString("N2"));
      rowT.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      rowT.Cells[6].Shading.Color = PDFSetStyles.TableGray;
      rowT.Cells[6].AddParagraph(_TotalFederalTax.ToString("N2"));
      rowT.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      rowT.Cells[7].Shading.Color = PDFSetStyles.TableGray;
      rowT.Cells[7].AddParagraph(_TotalStateTax.ToString("N2"));
      rowT.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
      // An empty paragraph after the table separates it from whatever is added to the section
      // next.
      sectEmp.AddParagraph("");
    }

    #endregion
  }
}
