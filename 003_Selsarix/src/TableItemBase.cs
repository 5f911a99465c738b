/*
 * Holds an item whose contents are a table of transaction rows, and keeps three forms of it in
 * step: a TransactionList loaded by item ID, a DataTable watched by change handlers, and XML.
 * DoPrerequisites builds an empty table with handlers attached. Postrequisites then loads the
 * transactions, fills the table through the virtual conversion hook, computes totals and sets
 * _isSet. On save, rows go back to the transaction list and are stored through the budget or
 * regular helper, after which the list is refreshed and converted again. ImportItem reads header
 * fields and turns each Item element into a row through CreateRow and the SetRowValues hook, while
 * ParseItem reads only the header fields.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using static GalvaRo.Framework.Library.ErrorSeverity;

#endregion

namespace Selsarix
{
    internal class TableItemBase : ItemBase
	{
		/// <summary>
		/// Null until Postrequisites runs. PostSave and SaveTransactions use it, so Postrequisites
		/// must have run before a save.
		/// </summary>
		protected TransactionList tList;
	    /// <summary>
	    /// Stays false while the table is being filled by code, so that filling does not mark the
	    /// item dirty or stamp default values on new rows.
	    /// </summary>
	    protected Boolean _isSet;
		protected Boolean _isBudget;
		protected DataTable _ItemTable = new DataTable();
		protected List<Object> _List = new List<Object>();

		public TableItemBase() {}

		public TableItemBase(String strProfileID) : base(strProfileID) {}

		public TableItemBase(String strProfileID, String strDisplayName) : base(strProfileID, strDisplayName)
		{
			_DisplayName = strDisplayName;
		}

		public String XMLData
		{
			get => _Item.XMLData;
		    set
			{
				_Item.XMLData = value;
				_isDirty = true;
			}
		}

		public DataTable ItemTable
		{
			get => _ItemTable;
		    set
			{
				_ItemTable = value;
				_isDirty = true;
			}
		}

		public List<Object> ItemList
		{
			get => _List;
		    set
			{
				_List = value;
				_isDirty = true;
			}
		}

		public TransactionList TranList
		{
			get => tList;
		}

		public Boolean isBudget
		{
			get => _isBudget;
		    set => _isBudget = value;
		}

		protected override void SetUpAttributes()
		{
			base.SetUpAttributes();
		}

		protected override void DoPrerequisites()
		{
			base.DoPrerequisites();

			// Replaces the table made by the field initializer with one that has the change
			// handlers attached. A table assigned through the ItemTable setter gets no handlers
			// from this class.
			_ItemTable = GetEmptyTable();
		}

		public override void Postrequisites()
		{
			base.Postrequisites();

			// Item ID and _isBudget must already be set here. Changing isBudget after this point
			// does not reload the list.
			tList = new TransactionList(_Item.ID, _isBudget);
			tList.GetData();
			ConvertTransactionsToTable();

			SetTotals();

			_isSet = true;
		}

		protected virtual void ConvertTransactionsToTable()
		{
		}

		protected virtual void ConvertTransactionsFromTable()
		{
		}

		protected override void ParseItem()
		{
			try
			{
				_ItemTable.Clear();

				var doc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while loading.
				doc.XmlResolver = null;

			    // With null or empty XMLData the table stays cleared and SetTotals is not called.
			    if (XMLData != null && XMLData != "")
				{
					doc.LoadXml(XMLData);
					var oRoot = doc.DocumentElement;

					if (oRoot != null && oRoot.HasChildNodes)
					{
							for (var i = 0; i < oRoot.ChildNodes.Count; i++)
							{
								var sNodeName = oRoot.ChildNodes[i].Name.ToString();
								var sNodeTag = oRoot.ChildNodes[i];
								var sNodeValue = sNodeTag.InnerText;

								// Only the four header elements are read. Any other element,
								// including Item, is ignored, so ParseItem adds no rows.
								switch (sNodeName)
								{
									case "Version":
										_VersionReceived = sNodeValue;
										break;
									case "ProfileID":
										_ProfileID = sNodeValue;
										break;
									case "Created":
										_Created = DataHelper.DecodeString(sNodeValue);
										break;
									case "Updated":
										_Updated = DataHelper.DecodeString(sNodeValue);
										break;
								}
							}
					}

					SetTotals();
				}
			}
			catch (Exception ex)
			{
				// Any failure here, including malformed XML, is rethrown as a Severe
				// TXDataException that keeps the original message.
				throw new TXDataException(Severe, ex.Source, "TableItemBase XML Parse error", ex.Message);
			}
		}

		protected virtual void CreateRow(XmlNode mynode, Boolean _newProfile)
		{
			try
			{
				if (mynode.ChildNodes.Count > 0)
				{
					var dr = _ItemTable.NewRow();

					for (var i = 0; i < mynode.ChildNodes.Count; i++)
					{
						var strTagName = mynode.ChildNodes[i].Name.ToString();
						var oEleTag = mynode.ChildNodes[i];
						var strTagValue = oEleTag.InnerText;

						// For a new profile the ID element's value is replaced with a fresh GUID,
						// so each imported row gets a new identity instead of the one in the XML.
						if (strTagName == "ID" && _newProfile)
							dr.SetField<String>("ID", System.Guid.NewGuid().ToString());
						else
							dr = SetRowValues(strTagName, strTagValue, dr);
					}

					// NewRow raises TableNewRow, which assigns a GUID when _isSet is true. So rows
					// left with an empty or DBNull ID are dropped only while _isSet is false.
					if (dr["ID"].ToString() != "") _ItemTable.Rows.Add(dr);
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(Severe, ex.Source, "TableItemBase createrow argument null error", ex.Message);
			}
		}

		protected virtual DataRow SetRowValues(String strNodeName, String strNodeValue, DataRow row)
		{
			return row;
		}

		protected virtual DataTable GetEmptyTable()
		{
			var dt = TransactionDataHelper.GetEmptyTransactionTable();
			SetTableHandlers(dt);
			return dt;
		}

		protected override void PreSave()
		{
		}

		protected override void PostSave()
		{
			ConvertTransactionsFromTable();

			// If the save fails, the method returns early: the table is not refreshed and _isSet
			// stays true.
			if (!SaveTransactions()) return;

			// Clearing _isSet while the list is refreshed and converted keeps that refill from
			// marking the item dirty.
			_isSet = false;
			tList.RefreshList();

			ConvertTransactionsToTable();
			_isSet = true;
		}

		protected virtual Boolean SaveTransactions()
		{
			// An empty rmList counts as success and writes nothing. Otherwise the result is
			// whatever the chosen helper returns.
			if (tList.rmList.Rows.Count > 0)
				if (isBudget)
				{
					if (BudgetDataHelper.SaveProfileDataBudgetTransaction(tList.rmList))
						return true;
					return false;
				}
				else
				{
					if (TransactionDataHelper.SaveProfileDataTransaction(tList.rmList))
						return true;
					return false;
				}

            return true;
		}

		protected override void WriteXML(XmlTextWriter xwr)
		{
			try
			{
				if (_ItemTable.Rows.Count > 0)
					for (var i = 0; i < _ItemTable.Rows.Count; i++)
						if (_ItemTable.Rows[i].ItemArray[0].ToString() != "")
						{
							var oR = _ItemTable.Rows[i];
							WriteLocalXMLRow(xwr, oR);
						}
			}
			catch (Exception ex)
			{
				throw new TXDataException(Severe, ex.Source, "TableItemBase XML compile error", ex.Message);
			}
		}

		protected virtual void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
		{
		}

		protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
		{
			try
			{
				// This writes from _List, not _ItemTable. An empty list writes nothing.
				if (_List.Count > 0) CompileLocalXMLStruct(xwriter, _List);
			}
			catch (Exception ex)
			{
				throw new TXDataException(Severe, ex.Source, "TableItemBase XML compile error", ex.Message);
			}
			return xwriter;
		}

		protected virtual XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
		{
			return xwriter;
		}

		protected virtual XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<Object> _List)
		{
			return xwriter;
		}

		protected virtual void ExportLocalXML(XmlTextWriter xwriter)
		{
		}

		protected virtual void SetTableHandlers(DataTable dt)
		{
			dt.RowChanged += TableRowChanged;
			dt.ColumnChanged += TableColumnChanged;
			dt.TableNewRow += TableNewRow;
		}

		/// <summary>
		/// Detaches the same three handlers that SetTableHandlers attaches, so the two should be
		/// called as a pair.
		/// </summary>
		protected virtual void UnsetOtherExpensesTableHandlers(DataTable dt)
		{
			dt.RowChanged -= TableRowChanged;
			dt.ColumnChanged -= TableColumnChanged;
			dt.TableNewRow -= TableNewRow;
		}

		protected virtual void TableRowChanged(Object sender, DataRowChangeEventArgs e)
		{
			var cRow = e.Row;

			// Changes made before _isSet is true do not dirty the item, but SetTotals still runs
			// on every change.
			if (_isSet) _isDirty = true;

			SetTotals();
		}

		protected virtual void TableNewRow(Object sender, DataTableNewRowEventArgs e)
		{
			var rowNew = e.Row;

			try
			{
				if (_isSet)
				{
					// Defaults for a row added by a user: a new GUID ID, the profile's start date,
					// a placeholder description and an Amount of 0.
					rowNew.SetField<String>("ID", System.Guid.NewGuid().ToString());
					rowNew.SetField<DateTime>("DateCreated", _Profile.StartDate);
					rowNew.SetField<String>("Description", "[Enter Description]");
					rowNew.SetField<Int32>("Amount", 0);
				}

				SetTotals();
			}
			catch (Exception ex)
			{
				throw new TXDataException(Severe, ex.Source, "TableItemBase new row error", ex.Message);
			}
		}

		protected virtual void TableColumnChanged(Object sender, DataColumnChangeEventArgs e)
		{
			var cColumn = e.Column;
			var cRow = e.Row;

			if (_isSet) _isDirty = true;

			SetTotals();
		}

		protected virtual void SetTotals()
		{
		}

		public override Boolean ImportItem(String strX, Boolean _newProfile)
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;

			try
			{
				// An empty string returns true and changes nothing. A null string reaches LoadXml
				// and surfaces as a TXDataException.
				if (strX != "")
				{
					doc.LoadXml(strX);

					if (doc == null || doc.ToString() == "") return false;

					var root = doc.DocumentElement;

					if (root.HasChildNodes)
						for (var i = 0; i < root.ChildNodes.Count; i++)
						{
							var strTagName = root.ChildNodes[i].Name.ToString();
							var oEleTag = root.ChildNodes[i];
							var strTagValue = oEleTag.InnerText;

							switch (strTagName)
							{
								case "Version":
									_VersionReceived = strTagValue;
									break;
								case "ProfileID":
									_ProfileID = strTagValue;
									break;
								case "Item":

									// The Item element is deep-cloned and passed to CreateRow,
									// which treats each of its child elements as one column value.
									var node = oEleTag.CloneNode(true);
									if (node != null) CreateRow(node, _newProfile);
									break;
								case "Created":
									_Created = DataHelper.DecodeString(strTagValue);
									break;
								case "Updated":
									_Updated = DataHelper.DecodeString(strTagValue);
									break;
							}
						}

					// Totals are recomputed once after all rows are added, in addition to the
					// per-row recomputation done by the handlers.
					SetTotals();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(Severe, ex.Source, "TableItemBase import error", ex.Message);
			}
			return true;
		}
	}
}
