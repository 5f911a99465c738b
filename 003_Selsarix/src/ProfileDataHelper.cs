/*
 * Reads, writes, deletes and copies rows of the ProfileData table, along with the notes, files,
 * transaction and budget rows tied to a profile. It builds SQL text by concatenation, with most
 * quoted values escaped by SqlValue, and runs it through SQLCEDatabase. Methods that touch the
 * database each construct their own SQLCEDatabase, so no state is shared between calls.
 * SaveProfileData asks ExistsProfileDataItem whether to update or insert. CloneProfileData inserts
 * item copies first, then relinks parents, then copies notes and files. Exceptions caught in the
 * try blocks are rethrown as Severe TXDataException carrying the original message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Has only static members and no fields, so its methods can be called in any order without
    /// setup.
    /// </summary>
    class ProfileDataHelper
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' literal; for example, it's
        /// becomes it''s. A null value is treated as an empty string, so a null argument filters on
        /// '' instead of failing.
        /// </summary>
        private static string SqlValue(string strValue)
        {
            return (strValue ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Shared column list for ProfileData queries, in the same order as
        /// GetEmptyProfileDataTable. The trailing space lets callers append their WHERE clause;
        /// used alone it returns every row.
        /// </summary>
        public static string ProfileDataSelectBase()
        {
            return "SELECT ID,ProfileID,ParentItemID,RelatedItemID,Workpaper,DisplayName,Type,XMLData FROM ProfileData ";
        }

        /// <summary>
        /// Selects by ID alone, with no profile filter, so a matching row from any profile is
        /// returned.
        /// </summary>
        public static string ProfileDataItemSelect(string strID)
        {
            return "SELECT ID,ProfileID,ParentItemID,RelatedItemID,Workpaper,DisplayName,Type,XMLData FROM ProfileData WHERE ID='" + SqlValue(strID) + "'";
        }

        /// <summary>
        /// Builds an in-memory table with the same eight string columns as the select lists above
        /// and no rows. The GetProfileData overloads return it when they skip the query or
        /// GetDataTable returns null, so callers get this schema in those cases.
        /// </summary>
        public static DataTable GetEmptyProfileDataTable()
        {
            DataTable dtEmptyProfileData = new DataTable("ProfileData");

            DataColumn dcID = new DataColumn("ID", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcID);

            DataColumn dcProfileID = new DataColumn("ProfileID", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcProfileID);

            DataColumn dcParentItemID = new DataColumn("ParentItemID", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcParentItemID);

            DataColumn dcRelatedItemID = new DataColumn("RelatedItemID", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcRelatedItemID);
            
            DataColumn dcWorkpaper = new DataColumn("Workpaper", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcWorkpaper);

            DataColumn dcDisplayName = new DataColumn("DisplayName", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcDisplayName);

            DataColumn dcType = new DataColumn("Type", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcType);

            DataColumn dcData = new DataColumn("XMLData", System.Type.GetType("System.String"));
            dtEmptyProfileData.Columns.Add(dcData);

            // Making ID the primary key lets Rows.Find look rows up by ID, and makes adding a
            // second row with an existing ID throw a ConstraintException.
            DataColumn[] PrimaryKey = new DataColumn[1];
            PrimaryKey[0] = dtEmptyProfileData.Columns["ID"];
            dtEmptyProfileData.PrimaryKey = PrimaryKey;

            return dtEmptyProfileData;
        }

        /// <summary>
        /// Builds an empty two-column table for employer names and company numbers. It has no
        /// primary key, so duplicate rows are accepted.
        /// </summary>
        public static DataTable GetNewEmployerTable()
        {
            DataTable dtNewEmployers = new DataTable("Employers");

            DataColumn dcEmployerName = new DataColumn("EmployerName", System.Type.GetType("System.String"));
            dtNewEmployers.Columns.Add(dcEmployerName);

            // The column is named CompanyNumber even though the variable is called dcEmployerID.
            DataColumn dcEmployerID = new DataColumn("CompanyNumber", System.Type.GetType("System.String"));
            dtNewEmployers.Columns.Add(dcEmployerID);

            return dtNewEmployers;
        }

        /// <summary>
        /// Upserts one item and saves only the first row of dsUpdated. All eight columns are
        /// converted with ToString, so DBNull values are stored as empty strings. An empty table
        /// throws at Rows[0] before the try block, so that error is not wrapped. The strProfileID
        /// and strItemID arguments, not the row's own values, choose which stored record is
        /// updated.
        /// </summary>
        public static bool SaveProfileData(DataTable dsUpdated, string strProfileID, string strItemID)
        {
            // The existence check and the update use the same ProfileID and ID filter, so the
            // record found is the record that gets updated.
            string strSQL = ProfileDataSelectBase() + " WHERE ProfileID='" + SqlValue(strProfileID) + "' AND ID='" + SqlValue(strItemID) + "';";

            Dictionary<string, object> colFields = new Dictionary<string, object>();

            colFields.Add("ID", dsUpdated.Rows[0]["ID"].ToString());
            colFields.Add("ProfileID", dsUpdated.Rows[0]["ProfileID"].ToString());
            colFields.Add("ParentItemID", dsUpdated.Rows[0]["ParentItemID"].ToString());
            colFields.Add("RelatedItemID", dsUpdated.Rows[0]["RelatedItemID"].ToString());
            colFields.Add("Workpaper", dsUpdated.Rows[0]["Workpaper"].ToString());
            colFields.Add("DisplayName", dsUpdated.Rows[0]["DisplayName"].ToString());
            colFields.Add("Type", dsUpdated.Rows[0]["Type"].ToString());
            colFields.Add("XMLData", dsUpdated.Rows[0]["XMLData"].ToString());

            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                // ExistsProfileDataItem opens its own connection. A failure there arrives as a
                // TXDataException that the catch below wraps again.
                if (ExistsProfileDataItem(strSQL))
                {
                    if (sqlData.Update("ProfileData", colFields, " ProfileID='" + SqlValue(strProfileID) + "' AND ID='" + SqlValue(strItemID) + "'"))
                    {
                        return true;
                    }
                    else
                    {
                        // A failed update is shown to the user here, while a failed insert shows
                        // only in the return value.
                        MessageBox.Show("Unable to update record.", "Error saving data", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    // No stored row matched both IDs, so the row's values are inserted as a new
                    // record.
                    return sqlData.Insert("ProfileData", colFields);
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "SaveProfileData Update system exception", ex.Message);
            }
        }

        /// <summary>
        /// Deletes the items that match profile, workpaper, display name and parent together, and
        /// returns false when Delete reports failure. Unlike the three-argument overload, it does
        /// not remove the items' transaction or budget rows.
        /// </summary>
        public static bool DeleteItems(string strProfileID, string strWorkpaperType, string strDisplay, string strParentItemID)
        {
            bool blnReturn = true;
            string strSQL = ProfileDataSelectBase() + " WHERE DisplayName='" + SqlValue(strDisplay) + "' AND ProfileID='" + SqlValue(strProfileID) + "' AND ParentItemID='" + SqlValue(strParentItemID) + "'";
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                DataTable dtData = sqlData.GetDataTable(strSQL);

                if (!(sqlData.Delete("ProfileData", "ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplay) + "' AND ParentItemID='" + SqlValue(strParentItemID) + "'")))
                {
                    blnReturn = false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Delete ProfileData items exception", ex.Message);
            }

            return blnReturn;
        }

        /// <summary>
        /// Deletes the item with this ID in whatever profile holds it, and returns whatever Delete
        /// reports. Its transactions, notes and files are not removed here.
        /// </summary>
        public static bool DeleteItem(string strID)
        {
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                return sqlData.Delete("ProfileData", "ID='" + SqlValue(strID) + "'");
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Delete ProfileData item exception", ex.Message);
            }
        }

        /// <summary>
        /// Deletes items by profile, workpaper and display name, then removes the transaction and
        /// budget rows of the deleted item.
        /// </summary>
        public static bool DeleteItems(string strProfileID, string strWorkpaperType, string strDisplay)
        {
            bool blnReturn = true;
            // This lookup uses the same filter as the delete, so it finds an item being deleted.
            // It must run before the delete, while the row still exists, to capture its ID.
            string strSQL = ProfileDataSelectBase() + " WHERE DisplayName='" + SqlValue(strDisplay) + "' AND ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "'";
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                DataTable dtData = sqlData.GetDataTable(strSQL);

                // The dependent deletes run only after this delete succeeds. If it fails, the
                // item's transactions are left untouched and the method returns false.
                if (sqlData.Delete("ProfileData", "ProfileID='" + SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplay) + "'"))
                {
                    // Only the first row found supplies the ProfileDataID. If the lookup found
                    // nothing, no dependent rows are touched and the result stays true.
                    if (dtData.Rows.Count > 0)
                    {
                        // Transaction rows are matched by ProfileDataID, which holds the item's
                        // ID, not the profile's.
                        if (!(sqlData.Delete("[Transaction]", "ProfileDataID='" + SqlValue(dtData.Rows[0]["ID"].ToString()) + "'")))
                        {
                            blnReturn = false;
                        }

                        // This delete runs even when the transaction delete failed, and either
                        // failure makes the method return false.
                        if (!(sqlData.Delete("[BudgetTrans]", "ProfileDataID='" + SqlValue(dtData.Rows[0]["ID"].ToString()) + "'")))
                        {
                            blnReturn = false;
                        }
                    }
                }
                else
                {
                    blnReturn = false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Delete ProfileData items exception", ex.Message);
            }

            return blnReturn;
        }

        /// <summary>
        /// Removes a whole profile: its ProfileData items, the notes and files owned by it, and its
        /// transaction and budget rows. The _ID argument is a profile ID, compared against
        /// ProfileID and OwnerItem.
        /// </summary>
        public static bool deleteProfileData(string _ID)
        {
            bool blnReturn = true;
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                // If deleting the items fails, no dependent table is touched and the result is
                // false.
                if (sqlData.Delete("ProfileData", "ProfileID='" + SqlValue(_ID) + "'"))
                {
                    // Each dependent delete runs regardless of earlier failures, so one failing
                    // table does not stop the others. Any failure makes the result false.
                    if (!(sqlData.Delete("NotesData", "OwnerItem='" + SqlValue(_ID) + "'")))
                    {
                        blnReturn = false;
                    }
                    if (!(sqlData.Delete("FilesData", "OwnerItem='" + SqlValue(_ID) + "'")))
                    {
                        blnReturn = false;
                    }
                    // Matching on ProfileID removes the transactions of every item in the profile
                    // in one statement.
                    if (!(sqlData.Delete("[Transaction]", "ProfileID='" + SqlValue(_ID) + "'")))
                    {
                        blnReturn = false;
                    }
                    if (!(sqlData.Delete("BudgetTrans", "ProfileID='" + SqlValue(_ID) + "'")))
                    {
                        blnReturn = false;
                    }
                }
                else
                {
                    blnReturn = false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Delete ProfileData items exception", ex.Message);
            }

            return blnReturn;
        }

        /// <summary>
        /// Copies every item of the source profile under _newProfileID with fresh GUIDs, together
        /// with each item's transactions, the profile's budget rows, its notes and its files. Items
        /// are inserted first, then a second pass points each copied ParentItemID at the copied
        /// parent. Returns false when the source profile has no items, and in that case no notes or
        /// files are copied either.
        /// </summary>
        public static bool CloneProfileData(string _SourceProfileID, string _newProfileID, string _newName)
        {
            string strSQL = ProfileDataSelectBase() + " WHERE ProfileID = '" + SqlValue(_SourceProfileID) + "'";
            
            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                DataTable dtData = sqlData.GetDataTable(strSQL);
                // Maps each source item ID to the GUID of its copy. Only items whose insert
                // succeeded are added.
                Dictionary<string, string> colIDs = new Dictionary<string,string>();
                // Each insert overwrites this value, so the method returns the result of the last
                // item's insert.
                bool blnReturn = true;

                if (dtData.Rows.Count > 0)
                {
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        // Every copy gets a new GUID, so copied rows never reuse source IDs.
                        string strNew = Guid.NewGuid().ToString();
                        Dictionary<string, object> colFields = new Dictionary<string, object>();

                        colFields.Add("ID", strNew);
                        colFields.Add("ProfileID", _newProfileID);
                        colFields.Add("Workpaper", dtData.Rows[i]["Workpaper"].ToString());
                        colFields.Add("DisplayName", dtData.Rows[i]["DisplayName"].ToString());
                        // Type is rebuilt, not copied; for example, Workpaper Income and _newName
                        // Copy give "Income for Copy". ParentItemID is left out here and set in
                        // the second pass, once every copy has an ID.
                        colFields.Add("Type", dtData.Rows[i]["Workpaper"].ToString() + " for " + _newName);
                        colFields.Add("XMLData", dtData.Rows[i]["XMLData"].ToString());
                        
                        try
                        {
                            blnReturn = sqlData.Insert("ProfileData", colFields);

                            // When the insert fails, the item gets no mapping. Its transactions
                            // are then not copied, and the second pass cannot relink children that
                            // point to it.
                            if (blnReturn)
                            {
                                colIDs.Add(dtData.Rows[i]["ID"].ToString(), strNew);
                                // Transactions are listed by the source item's ID. Each copy is
                                // moved to the new item and profile, and the Insert results are
                                // not checked.
                                string strTranSQL = TransactionDataHelper.ProfileDataTransactionListSelect(dtData.Rows[i]["ID"].ToString());
                                DataTable dtTrans = sqlData.GetDataTable(strTranSQL);

                                if (dtTrans.Rows.Count > 0)
                                {
                                    for (int iT = 0; iT < dtTrans.Rows.Count; iT++)
                                    {
                                        Dictionary<string, object> colTransFields = new Dictionary<string, object>();
                                        colTransFields.Add("[ID]", Guid.NewGuid().ToString());
                                        colTransFields.Add("[ProfileDataID]", strNew);
                                        colTransFields.Add("[ProfileID]", _newProfileID);
                                        colTransFields.Add("[Date]", dtTrans.Rows[iT]["Date"].ToString());
                                        colTransFields.Add("[Text1]", dtTrans.Rows[iT]["Text1"].ToString());
                                        colTransFields.Add("[Text2]", dtTrans.Rows[iT]["Text2"].ToString());
                                        colTransFields.Add("[Text3]", dtTrans.Rows[iT]["Text3"].ToString());
                                        colTransFields.Add("[Text4]", dtTrans.Rows[iT]["Text4"].ToString());
                                        colTransFields.Add("[Text5]", dtTrans.Rows[iT]["Text5"].ToString());
                                        colTransFields.Add("[Value1]", dtTrans.Rows[iT]["Value1"].ToString());
                                        colTransFields.Add("[Value2]", dtTrans.Rows[iT]["Value2"].ToString());
                                        colTransFields.Add("[Value3]", dtTrans.Rows[iT]["Value3"].ToString());
                                        colTransFields.Add("[Value4]", dtTrans.Rows[iT]["Value4"].ToString());
                                        colTransFields.Add("[Value5]", dtTrans.Rows[iT]["Value5"].ToString());
                                        colTransFields.Add("[Percent1]", dtTrans.Rows[iT]["Percent1"].ToString());
                                        colTransFields.Add("[Percent2]", dtTrans.Rows[iT]["Percent2"].ToString());
                                        colTransFields.Add("[Percent3]", dtTrans.Rows[iT]["Percent3"].ToString());
                                        colTransFields.Add("[Percent4]", dtTrans.Rows[iT]["Percent4"].ToString());
                                        colTransFields.Add("[Percent5]", dtTrans.Rows[iT]["Percent5"].ToString());
                                        colTransFields.Add("[Cargo]", dtTrans.Rows[iT]["Cargo"].ToString());
                                        colTransFields.Add("[Int1]", dtTrans.Rows[iT]["Int1"].ToString());
                                        colTransFields.Add("[Int2]", dtTrans.Rows[iT]["Int2"].ToString());
                                        colTransFields.Add("[Int3]", dtTrans.Rows[iT]["Int3"].ToString());
                                        colTransFields.Add("[Int4]", dtTrans.Rows[iT]["Int4"].ToString());
                                        colTransFields.Add("[Int5]", dtTrans.Rows[iT]["Int5"].ToString());
                                        colTransFields.Add("[Paid]", dtTrans.Rows[iT]["Paid"].ToString());

                                        sqlData.Insert("[Transaction]", colTransFields);
                                    }
                                }

                                //Clone Budget Transactions

                                string strBudgetSQL = BudgetDataHelper.ProfileDataBudgetTransactionListSelect(_SourceProfileID);
                                // This query runs after every successful item insert, but its rows
                                // are used only after the first one.
                                DataTable dtBudgetTrans = sqlData.GetDataTable(strBudgetSQL);

                                // The budget belongs to the profile, not to an item: it is copied
                                // once, with the first item copied, under the new profile's ID,
                                // where the Budget tile reads it.
                                if (colIDs.Count == 1 && dtBudgetTrans.Rows.Count > 0)
                                {
                                    for (int iT = 0; iT < dtBudgetTrans.Rows.Count; iT++)
                                    {
                                        Dictionary<string, object> colTransFields = new Dictionary<string, object>();
                                        colTransFields.Add("[ID]", Guid.NewGuid().ToString());
                                        colTransFields.Add("[ProfileDataID]", _newProfileID);
                                        colTransFields.Add("[ProfileID]", _newProfileID);
                                        // Field<DateTime> needs a non-null DateTime in Date, and
                                        // the value is written back as yyyyMMdd text. Transaction
                                        // dates above are instead copied with plain ToString.
                                        colTransFields.Add("[Date]", dtBudgetTrans.Rows[iT].Field<DateTime>("Date").ToString("yyyyMMdd"));
                                        colTransFields.Add("[Text1]", dtBudgetTrans.Rows[iT]["Text1"].ToString());
                                        colTransFields.Add("[Text2]", dtBudgetTrans.Rows[iT]["Text2"].ToString());
                                        colTransFields.Add("[Text3]", dtBudgetTrans.Rows[iT]["Text3"].ToString());
                                        colTransFields.Add("[Text4]", dtBudgetTrans.Rows[iT]["Text4"].ToString());
                                        colTransFields.Add("[Text5]", dtBudgetTrans.Rows[iT]["Text5"].ToString());
                                        colTransFields.Add("[Value1]", dtBudgetTrans.Rows[iT]["Value1"].ToString());
                                        colTransFields.Add("[Value2]", dtBudgetTrans.Rows[iT]["Value2"].ToString());
                                        colTransFields.Add("[Value3]", dtBudgetTrans.Rows[iT]["Value3"].ToString());
                                        colTransFields.Add("[Value4]", dtBudgetTrans.Rows[iT]["Value4"].ToString());
                                        colTransFields.Add("[Value5]", dtBudgetTrans.Rows[iT]["Value5"].ToString());
                                        colTransFields.Add("[Percent1]", dtBudgetTrans.Rows[iT]["Percent1"].ToString());
                                        colTransFields.Add("[Percent2]", dtBudgetTrans.Rows[iT]["Percent2"].ToString());
                                        colTransFields.Add("[Percent3]", dtBudgetTrans.Rows[iT]["Percent3"].ToString());
                                        colTransFields.Add("[Percent4]", dtBudgetTrans.Rows[iT]["Percent4"].ToString());
                                        colTransFields.Add("[Percent5]", dtBudgetTrans.Rows[iT]["Percent5"].ToString());
                                        colTransFields.Add("[Cargo]", dtBudgetTrans.Rows[iT]["Cargo"].ToString());
                                        colTransFields.Add("[Int1]", dtBudgetTrans.Rows[iT]["Int1"].ToString());
                                        colTransFields.Add("[Int2]", dtBudgetTrans.Rows[iT]["Int2"].ToString());
                                        colTransFields.Add("[Int3]", dtBudgetTrans.Rows[iT]["Int3"].ToString());
                                        colTransFields.Add("[Int4]", dtBudgetTrans.Rows[iT]["Int4"].ToString());
                                        colTransFields.Add("[Int5]", dtBudgetTrans.Rows[iT]["Int5"].ToString());
                                        colTransFields.Add("[Paid]", dtBudgetTrans.Rows[iT]["Paid"].ToString());

                                        sqlData.Insert("[BudgetTrans]", colTransFields);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Wraps a failure in one item's copy; the outer catch then wraps this
                            // exception once more. Items already inserted stay in the database.
                            throw new TXDataException(ErrorSeverity.Severe, ex.Source, "SaveProfileData Insert system exception", ex.Message);
                        }
                    }

                    // Runs after all inserts, so a parent copied later in the loop than its child
                    // can still be found in colIDs. For example, source parent a1 and child b1
                    // (ParentItemID a1) are copied as a2 and b2, and b2's ParentItemID is then set
                    // to a2.
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        // Top-level items have an empty ParentItemID and keep it.
                        if (dtData.Rows[i]["ParentItemID"].ToString() != "")
                        {
                            string strDataValue = "";
                            string strIDValue = "";

                            // Both lookups must succeed, so a parent that is not in this profile,
                            // or a copy whose insert failed, is skipped.
                            if (colIDs.TryGetValue(dtData.Rows[i]["ParentItemID"].ToString(), out strDataValue))
                            {
                                if (colIDs.TryGetValue(dtData.Rows[i]["ID"].ToString(), out strIDValue))
                                {
                                    Dictionary<string, object> colUpdateValues = new Dictionary<string, object>();
                                    colUpdateValues.Add("ParentItemID", strDataValue);
                                    // The update targets the copy by its new ID, and its result is
                                    // not checked.
                                    sqlData.Update("ProfileData", colUpdateValues, " ID='" + strIDValue + "'");
                                }
                            }
                        }
                    }

                    //clone notes
                    Notes ntsToClone = new Notes(_SourceProfileID);

                    // Notes owned by the source profile are copied. Each copy is owned by the new
                    // profile with an empty SubOwnerItem, its subject and body pass through
                    // DataHelper.EncodeString, and Created and Updated are set to today as
                    // yyyyMMdd.
                    if (ntsToClone.NotesList.Rows.Count > 0)
                    {
                        for (int iNote = 0; iNote < ntsToClone.NotesList.Rows.Count; iNote++)
                        {
                            Dictionary<string, object> colFields = new Dictionary<string, object>();
                            colFields.Add("ID", Guid.NewGuid().ToString());
                            colFields.Add("OwnerItem", _newProfileID);
                            colFields.Add("SubOwnerItem", "");
                            colFields.Add("NoteSubject", DataHelper.EncodeString(ntsToClone.NotesList.Rows[iNote]["NoteSubject"].ToString()));
                            colFields.Add("NoteBody", DataHelper.EncodeString(ntsToClone.NotesList.Rows[iNote]["NoteBody"].ToString()));
                            colFields.Add("Created", DateTime.Today.Date.ToString("yyyyMMdd"));
                            colFields.Add("Updated", DateTime.Today.Date.ToString("yyyyMMdd"));
                            sqlData.Insert("NotesData", colFields);
                        }
                    }

                    //clone attached files
                    FilesList flCloneRMs = new FilesList();
                    // OwnerID is set before GetList, and rmList is read only after GetList has
                    // run.
                    flCloneRMs.OwnerID = _SourceProfileID;
                    flCloneRMs.GetList();

                    // Each file record is copied with a new ID, the new owner and today's dates,
                    // and the Insert results are ignored.
                    if (flCloneRMs.rmList.Rows.Count > 0)
                    {
                        for (int iRM = 0; iRM < flCloneRMs.rmList.Rows.Count; iRM++)
                        {
                            Dictionary<string, object> colRMFields = new Dictionary<string, object>();
                            colRMFields.Add("ID", Guid.NewGuid().ToString());
                            colRMFields.Add("OwnerItem", _newProfileID);
                            colRMFields.Add("SubOwnerItem", "");
                            colRMFields.Add("FileName", DataHelper.EncodeString(flCloneRMs.rmList.Rows[iRM]["FileName"].ToString()));
                            colRMFields.Add("FileDescription", DataHelper.EncodeString(flCloneRMs.rmList.Rows[iRM]["FileDescription"].ToString()));
                            colRMFields.Add("Created", DateTime.Today.Date.ToString("yyyyMMdd"));
                            colRMFields.Add("Updated", DateTime.Today.Date.ToString("yyyyMMdd"));
                            sqlData.Insert("FilesData", colRMFields);
                        }
                    }

                    // Note and file copies do not affect this value.
                    return blnReturn;
                }

                // Reached only when the source profile has no items.
                return false;

            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Clone ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Returns the items that match profile, workpaper and display name. An empty string in any
        /// of the three returns the empty typed table without querying. A null argument is not
        /// caught by that check and reaches the query as ''.
        /// </summary>
        public static DataTable GetProfileData(string strProfileID, string strWorkpaperType, string strDisplayName)
        {
            DataTable dtProfileData = GetEmptyProfileDataTable();
            
            string strSQL = "SELECT ID,ProfileID,ParentItemID,RelatedItemID,Workpaper,DisplayName,Type,XMLData FROM ProfileData WHERE ProfileID='" + 
                SqlValue(strProfileID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplayName) + "';";

            // The single | evaluates all three comparisons, which gives the same outcome as ||.
            if (strProfileID == "" | strWorkpaperType == "" | strDisplayName == "")
            {
                return dtProfileData;
            }

            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                dtProfileData = sqlData.GetDataTable(strSQL);

                // A null result from GetDataTable is replaced, so callers receive a table rather
                // than null.
                if (dtProfileData == null)
                {
                    dtProfileData = GetEmptyProfileDataTable();
                }

                return dtProfileData;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Get ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Same as the three-argument overload with ParentItemID added to the filter. The parent is
        /// not in the empty-string check, so an empty parent selects items stored with ParentItemID
        /// ''.
        /// </summary>
        public static DataTable GetProfileData(string strProfileID, string strWorkpaperType, string strDisplayName, string strParentItemID)
        {
            DataTable dtProfileData = GetEmptyProfileDataTable();

            string strSQL = "SELECT ID,ParentItemID,ProfileID,Workpaper,DisplayName,Type,XMLData FROM ProfileData WHERE ProfileID='" +
                SqlValue(strProfileID) + "' AND ParentItemID='" + SqlValue(strParentItemID) + "' AND Workpaper='" + SqlValue(strWorkpaperType) + "' AND DisplayName='" + SqlValue(strDisplayName) + "';";

            if (strProfileID == "" | strWorkpaperType == "" | strDisplayName == "")
            {
                return dtProfileData;
            }

            try
            {
                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                dtProfileData = sqlData.GetDataTable(strSQL);

                if (dtProfileData == null)
                {
                    dtProfileData = GetEmptyProfileDataTable();
                }

                return dtProfileData;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Get ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Fetches one item by ID. An empty ID shows an error box and returns null rather than an
        /// empty table. Otherwise the table from GetDataTable is returned as it is, without the
        /// null replacement that GetProfileData does.
        /// </summary>
        public static DataTable GetProfileDataItem(string strID)
        {
            string strSQL = ProfileDataItemSelect(strID);

            try
            {
                if (strID == "")
                {
                    MessageBox.Show("Invalid data - unable to get saved information", "Get Workpaper - Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }

                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");
                DataTable dtReturn;
                dtReturn = sqlData.GetDataTable(strSQL);

                return dtReturn;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Get ProfileData item exception", ex.Message);
            }
        }

        /// <summary>
        /// Runs a query supplied by the caller and returns true when it yields at least one row.
        /// SaveProfileData passes its ProfileID-and-ID select here.
        /// </summary>
        public static bool ExistsProfileDataItem(string strSQL)
        {
            string sql = strSQL;

            try
            {
                if (strSQL == "")
                {
                    // Thrown inside the try, so the catch below wraps it again as a Severe
                    // TXDataException.
                    throw new TXDataException(ErrorSeverity.Warning, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
                }

                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                DataTable dtReturn;
                dtReturn = sqlData.GetDataTable(sql);

                if (dtReturn.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Exists ProfileData item exception", ex.Message);
            }
        }

        /// <summary>
        /// Reports whether the profile has any item of this workpaper, using the list query built
        /// by ProfileDataItemListHelper. Both arguments must be non-empty.
        /// </summary>
        public static bool ExistsProfileDataItem(string strProfileID, string strWorkpaperType)
        {
            string strSQL = ProfileDataItemListHelper.ProfileDataItemListSelect(strProfileID, strWorkpaperType);

            try
            {
                if (strProfileID == "" | strWorkpaperType == "")
                {
                    throw new TXDataException(ErrorSeverity.Warning, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
                }

                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                DataTable dtReturn;
                dtReturn = sqlData.GetDataTable(strSQL);

                if (dtReturn.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Exists ProfileData item exception", ex.Message);
            }
        }

        /// <summary>
        /// Adds the display name to the check, and all three arguments must be non-empty.
        /// </summary>
        public static bool ExistsProfileDataItem(string strProfileID, string strWorkpaperType, string strDisplay)
        {
            string strSQL = ProfileDataItemListHelper.ProfileDataItemListSelect(strProfileID, strWorkpaperType, strDisplay);

            try
            {
                if (strProfileID == "" | strWorkpaperType == "" | strDisplay == "")
                {
                    throw new TXDataException(ErrorSeverity.Warning, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
                }

                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                DataTable dtReturn;
                dtReturn = sqlData.GetDataTable(strSQL);

                if (dtReturn.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Exists ProfileData item exception", ex.Message);
            }
        }

        /// <summary>
        /// Adds the parent item to the filter. As in GetProfileData, the parent is not checked for
        /// an empty string.
        /// </summary>
        public static bool ExistsProfileDataItem(string strProfileID, string strWorkpaperType, string strDisplay, string strParentItemID)
        {
            string strSQL = ProfileDataItemListHelper.ProfileDataItemListSelect(strProfileID, strWorkpaperType, strDisplay, strParentItemID);

            try
            {
                if (strProfileID == "" | strWorkpaperType == "" | strDisplay == "")
                {
                    throw new TXDataException(ErrorSeverity.Warning, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
                }

                SQLCEDatabase sqlData = new SQLCEDatabase("TaxstarData");

                DataTable dtReturn;
                dtReturn = sqlData.GetDataTable(strSQL);

                if (dtReturn.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Exists ProfileData item exception", ex.Message);
            }
        }
    }
}
