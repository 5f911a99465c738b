using System;
using System.Windows;

namespace Selsarix
{
	/// <summary>
	/// Import results from the Taxstar 15.0 Profile workpapers folder
	/// </summary>
	public class TX15Importer
	{
		/// <summary>
		/// Profile key that ImportDocument reads on the worker thread. ImportWorkpapers overwrites
		/// it at the start of every run, and an empty value makes that method return before any
		/// import starts.
		/// </summary>
		private string strProfileID = "";
		/// <summary>
		/// Root folder of the profile. Every importer first checks that it exists and then looks
		/// for its file one level down, so a root of Root gives Root\Workpapers\Shares.dex for the
		/// shares import.
		/// </summary>
		private string strPath = "";

		/// <summary>
		/// Plain accessor over strProfileID. Setting it does not start an import, and the next
		/// ImportWorkpapers call replaces whatever was set here.
		/// </summary>
		public string ProfileID
		{
			get
			{
				return this.strProfileID;
			}
			set
			{
				this.strProfileID = value;
			}
		}

		/// <summary>
		/// Plain accessor over strPath. Like ProfileID, it is overwritten by ImportWorkpapers, so
		/// setting it beforehand has no effect on a run.
		/// </summary>
		public string Path
		{
			get
			{
				return this.strPath;
			}
			set
			{
				this.strPath = value;
			}
		}

		/// <summary>
		/// Does no setup. Both fields keep their empty-string initial values until ImportWorkpapers
		/// or the property setters assign them.
		/// </summary>
		public TX15Importer()
		{

		}

		#region Import Objects
		/// <summary>
		/// Stores the arguments in the fields that ImportDocument reads later. They must be
		/// assigned before the worker starts, because the handler has no other way to receive the
		/// path and profile.
		/// </summary>
		public void ImportWorkpapers(string newProfileID, string strNewPath)
		{
			// assign globals
			this.strProfileID = newProfileID;
			this.strPath = strNewPath;

			// Only the empty string is rejected, and the fields have already been overwritten by
			// then, so a rejected call still leaves its values in ProfileID and Path. A null path
			// passes this test, but every importer's Directory.Exists check returns false for
			// null, so no file is opened.
			if (this.strPath == "" || this.strProfileID == "")
				return;

			// The dialog is fully configured before RunWorkerThread is called, so its texts and
			// flags are in place when the worker starts reporting.
			ProgressDialog progDialog = new ProgressDialog();
			// Making the main window the owner keeps the WPF dialog attached to that window
			// instead of leaving it as an independent top-level window.
			progDialog.Owner = Application.Current.MainWindow;
			progDialog.DialogText = "Import Taxstar Profile";
			progDialog.txtDialogMessage.Text = "Please wait ... Importing profile.";
			progDialog.lblStatus.Content = "Preparing to import profile...";
			progDialog.IsCancellingEnabled = true;
			// The bar is hidden because ImportDocument reports 0 percent at every step. Progress
			// is shown only through the status text sent with each report.
			progDialog.ShowProgressBar = false;

			//Start the process
			int intAddFlag = 1;

			//start the background worker thread
			try
			{
				// ImportDocument is passed as the DoWork handler, so the file reading and saving
				// run on the worker rather than on the UI thread. intAddFlag goes to
				// RunWorkerThread alongside the handler.
				progDialog.RunWorkerThread(intAddFlag, new System.ComponentModel.DoWorkEventHandler(ImportDocument));
			}
			catch (Exception ex)
			{
				// Reports only exceptions that come back out of the RunWorkerThread call on this
				// thread. Their message is placed after a blank line under a fixed explanation.
				MessageBox.Show("An unexpected exception occurred. Taxstar is unable to import the Profile. Message:" +
					"\n\n" + ex.Message, "Error in Import", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Runs all importers in sequence, each with the root path and profile stored in the
		/// fields. The first importer that throws ends the run: later areas are not imported, while
		/// the areas before it have already called Save.
		/// </summary>
		private void ImportDocument(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			//run the standard set of import methods
			try
			{
				// The same 0 is passed to every ReportProgress call, so only the status text
				// changes between steps.
				int percentageComplete = 0;  //use 0 to not show a progress count.
				// The sender of DoWork is the BackgroundWorker running this handler. The cast lets
				// the handler post status lines through it.
				System.ComponentModel.BackgroundWorker objBackgroundWorker = (System.ComponentModel.BackgroundWorker)sender;

				// Each status line is posted before its importer runs, so the dialog names the
				// area currently being read rather than the one just finished.
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Personal Details");
				ImportPersonalDetails(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Tax Details");
				ImportTaxDetails(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Spouse Details");
				ImportSpouseDetails(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing AU Gov Pensions");
				ImportAUGovPensions(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing AU Other Pensions");
				ImportAUOtherPensions(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Capital Depreciable Items");
				ImportCapDeprecItems(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Child Care");
				ImportChildCare(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Education Expenses");
				ImportEducationExpenses(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Employment Related Expenses");
				ImportEmploymentRelated(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing ETP");
				ImportETP(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Foreign Income");
				ImportForeignIncome(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Gifts and Donations");
				ImportGifts(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Net Medical Expenses");
				ImportNetMedical(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Other Expenses");
				ImportOtherExpenses(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Other Income");
				ImportOtherIncome(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Personal Services");
				ImportPersonalServices(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Student Loans");
				ImportStudent(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Tax Related Expenses");
				ImportTaxRelated(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Employment Income");
				ImportEmploymentIncome(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Business");
				ImportBusiness(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Interest Earning Accounts");
				ImportInterest(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Shares");
				ImportShare(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Managed Funds");
				ImportManagedFunds(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Partnerships");
				ImportPartnerships(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Other Assets");
				ImportOtherAsset(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Properties");
				ImportProperty(strPath, strProfileID);
				objBackgroundWorker.ReportProgress(percentageComplete, "Importing Vehicles");
				ImportVehicle(strPath, strProfileID);
				// Posted only after the last importer returns, so it appears only when every
				// earlier step has completed without an exception.
				objBackgroundWorker.ReportProgress(percentageComplete, "Import completed");
				// The 250 ms pause keeps the handler running briefly after the final status is
				// posted, which gives the dialog time to show "Import completed" before the work
				// ends.
				System.Threading.Thread.Sleep(250);

			}
			catch (TXDataException objEx)
			{
				// Rewraps the error with the original Severity and Source and the context
				// "ImportWP error". Only the message text carries over. Exceptions of other types
				// are not caught here and leave the handler unchanged.
				throw new TXDataException(objEx.Severity, objEx.Source, "ImportWP error", objEx.Message);
			}
		}

		/// <summary>
		/// Loads the personal-details and address records, overlays both from PersonalDetails.dex
		/// and saves them. The parameters hide the fields of the same names, so the Workpapers
		/// suffix added below changes only this call's copy of the path.
		/// </summary>
		private void ImportPersonalDetails(string strPath, string strProfileID)
		{
			try
			{
				// Both records are loaded before the folder check, so GetData runs even when
				// nothing is imported. They are saved only when the file exists.
				PDPersonalDetails objPersonal = new PDPersonalDetails(strProfileID);
				objPersonal.GetData();

				PDAddress objAddress = new PDAddress(strProfileID);
				objAddress.GetData();

				if (System.IO.Directory.Exists(strPath))
				{
					// Changes only the local string. The field and the path passed to the next
					// importer keep the root value, so each importer appends the suffix exactly
					// once.
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\PersonalDetails.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\PersonalDetails.dex");
						// Clearing XmlResolver stops the reader from resolving external resources,
						// such as a DTD referenced by the file.
						reader.XmlResolver = null;

						// Reads every node in document order and looks only at element start
						// nodes. An element with another name is passed over, but reading
						// continues into its children, so a matching element nested inside it is
						// still found.
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// personal_details and contact both go to the same
										// personal record. Each is read through a subtree reader
										// limited to that element, so TX15Import sees only that
										// block.
										case "personal_details":
											System.Xml.XmlReader xrPersonal = reader.ReadSubtree();
											objPersonal.TX15Import(xrPersonal);
											break;

										case "contact":
											System.Xml.XmlReader xrContact = reader.ReadSubtree();
											objPersonal.TX15Import(xrContact);
											break;

										// personal and postal both go to the same address object,
										// with "Street" and "Postal" passed as the second argument
										// to tell the two blocks apart.
										case "personal":
											System.Xml.XmlReader xrAddress = reader.ReadSubtree();
											objAddress.TX15Import(xrAddress, "Street");
											break;

										case "postal":
											System.Xml.XmlReader xrPostal = reader.ReadSubtree();
											objAddress.TX15Import(xrPostal, "Postal");
											break;
									}		// switch element name
									break;
							}			// switch node type
						}			// while()
						// Saving waits until the whole file has been read, so each record is
						// written once with every block the file supplied.
						objPersonal.Save();
						// CheckSameAddress runs after both the street and postal blocks have been
						// imported and before the address is saved, so the save includes its
						// result. Moving it above the read loop would make it see only what
						// GetData loaded.
						objAddress.CheckSameAddress();
						objAddress.Save();
					}	//if file exists

				}	// if patzh exists
			}
			catch (Exception ex)
			{
				// Any failure, including malformed XML or an exception from GetData or Save, is
				// rethrown as Critical with "PersonalImport XML error". ImportDocument then wraps
				// it once more.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PersonalImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Reads TaxInformation.dex. Only the data_set_1 element is used: its sections 1, 2 and 4
		/// go to the tax-details record and section 3 goes to the PAYG record.
		/// </summary>
		private static void ImportTaxDetails(string strPath, string strProfileID)
		{
			try
			{
				// Both records are loaded before the folder check and saved only when the file
				// exists, so a missing file leaves them untouched.
				PDTaxDetails objPersonal = new PDTaxDetails(strProfileID);
				objPersonal.GetData();

				PDPAYG objPAYG = new PDPAYG(strProfileID);
				objPAYG.GetData();

				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\TaxInformation.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\TaxInformation.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Any other data_set_ element is not matched here. The
										// outer loop reads through its sections without importing
										// them, because section names are matched only inside
										// data_set_1.
										case "data_set_1":
											System.Xml.XmlReader xr1 = reader.ReadSubtree();
											// The inner loop runs on the subtree reader, so it
											// stops at the end of data_set_1, and the outer loop
											// continues from there.
											while (xr1.Read())
											{
												switch (xr1.NodeType)
												{
													case System.Xml.XmlNodeType.Element:
														switch (xr1.Name)
														{
															// Sections 1, 2 and 4 are fed into the same
															// tax-details object one after another, in the order
															// the file lists them.
															case "section_1":
																System.Xml.XmlReader xrSection1 = xr1.ReadSubtree();
																objPersonal.TX15Import(xrSection1);
																break;

															case "section_2":
																System.Xml.XmlReader xrSection2 = xr1.ReadSubtree();
																objPersonal.TX15Import(xrSection2);
																break;

															case "section_3":
																System.Xml.XmlReader xrSection3 = xr1.ReadSubtree();
																// Section 3 is the only block that goes to the PAYG
																// record.
																objPAYG.TX15Import(xrSection3);
																break;

															case "section_4":
																System.Xml.XmlReader xrSection4 = xr1.ReadSubtree();
																objPersonal.TX15Import(xrSection4);
																break;

														}		// switch element name
														break;
												}			// switch node type
											}			// while()
											break;
									}				// switch section type
									break;
							}			// switch node type
						}			// while()
						// Each record is saved once, after the whole file has been read.
						objPersonal.Save();
						objPAYG.Save();
					}	//if file exists

				}	// if patzh exists
			}
			catch (Exception ex)
			{
				// Wraps any failure in this file as Critical with "TaxDetails XML error"; neither
				// record is saved when this happens.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "TaxDetails XML error", ex.Message);
			}
		}

		/// <summary>
		/// Turns each element whose name starts with data_set_ into its own Dependant: a fresh
		/// object is created, loaded, filled from that block and saved before the next block is
		/// read. A file with data_set_1 and data_set_2 therefore produces two saves.
		/// </summary>
		private static void ImportSpouseDetails(string strPath, string strProfileID)
		{
			// doiton is always true, so comparing StartsWith with it simply selects names that
			// have the prefix.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\SpouseInformation.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\SpouseInformation.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									// The prefix match is case-sensitive, so an element named
									// Data_Set_1 is not imported. A name such as data_set_extra
									// does match, because only the prefix is checked.
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr1 = reader.ReadSubtree();
										// A new Dependant for each block means no values carry
										// over from one block to the next.
										Dependant obj = new Dependant(strProfileID);
										obj.GetData();
										obj.TX15Import(xr1);
										obj.Save();
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if path exists
			}
			catch (Exception ex)
			{
				// A failure in one block stops the rest of the file. Blocks before it have already
				// called Save.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ImportSpouse XML error", ex.Message);
			}
		}

		// A.3 Govnet Pension
		private static void ImportAUGovPensions(string strPath, string strProfileID)
		{
			// Reads AustralianGovernmentPensions.dex into a single AUGovPensions record, passing
			// each row element to it in file order.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					// Profile is created here only to supply ProfileName for the item label. A
					// profile named Profile 7 gives "AUGov Pensions for Profile 7".
					Profile objProfile = new Profile(strProfileID);
					// The constructor receives the fixed label "AUGov Pensions". ItemType is then
					// replaced with the profile-specific text before any rows are read.
					AUGovPensions obj = new AUGovPensions(strProfileID, "AUGov Pensions");
					obj.GetData();
					obj.ItemType = "AUGov Pensions for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\AustralianGovernmentPensions.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\AustralianGovernmentPensions.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Every row goes to the same object, so a file with three
										// rows makes three TX15Import calls on one record. Any
										// other element, such as a wrapping rows element, is read
										// into and not imported itself.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Save sits outside the file check, so it runs whenever the root folder
					// exists. A missing .dex file still saves the record with what GetData loaded
					// and the new ItemType.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				// Any failure, including one from Save, is rethrown as Critical with
				// "AUGovPensionsImport XML error".
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "AUGovPensionsImport XML error", ex.Message);
			}
		}

		// C.1 Capital Depreciable
		private static void ImportCapDeprecItems(string strPath, string strProfileID)
		{
			// Reads CapitalDepreciableItems.dex into one CapitalDepreciable record, using the same
			// row-by-row pattern as the pension importer.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					CapitalDepreciable obj = new CapitalDepreciable(strProfileID, "Capital Depreciable");
					obj.GetData();
					// With a profile named Profile 7 the label becomes "Capital Depreciable for
					// Profile 7". It is set before the rows are read, so TX15Import runs against
					// the relabelled object.
					obj.ItemType = "Capital Depreciable for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\CapitalDepreciableItems.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\CapitalDepreciableItems.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row element adds to the same record. Elements that
										// are not rows are passed over while reading continues
										// into their children.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Runs even when CapitalDepreciableItems.dex is absent, as long as the root
					// folder exists.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "CapDeprecImport XML error", ex.Message);
			}
		}


		// F.3 ChildCare
		private static void ImportChildCare(string strPath, string strProfileID)
		{
			// Reads ChildCareExpenses.dex into one ChildCare record, in the same way as the other
			// single-record list importers.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					ChildCare obj = new ChildCare(strProfileID, "Child Care");
					obj.GetData();
					// The ItemType combines the area with the profile name, such as "Child Care
					// for Profile 7".
					obj.ItemType = "Child Care for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\ChildCareExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\ChildCareExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row is read through its own subtree reader, so
										// TX15Import cannot read past the end of that row.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved after all rows, or with only the GetData contents when the file is
					// missing.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ChildCareImport XML error", ex.Message);
			}
		}


		// A.6 Education Expenses
		private static void ImportEducationExpenses(string strPath, string strProfileID)
		{
			// Reads EducationExpenses.dex into one EducationExpenses record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					// The constructor label "EducationExpenses" has no space, while the ItemType
					// set next does; only the ItemType carries the profile name.
					EducationExpenses obj = new EducationExpenses(strProfileID, "EducationExpenses");
					obj.GetData();
					obj.ItemType = "Education Expenses for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\EducationExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\EducationExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Rows are imported in file order into the single record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Runs whenever the root folder exists, whether or not the file was found.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "EducationExpensesImport XML error", ex.Message);
			}
		}


		// A.4 ETP : Eligible Termination Payments
		private static void ImportETP(string strPath, string strProfileID)
		{
			// Reads EligibleTerminationPayments.dex into one ETP record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					ETP obj = new ETP(strProfileID, "ETP");
					obj.GetData();
					// Gives labels such as "ETP for Profile 7".
					obj.ItemType = "ETP for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\EligibleTerminationPayments.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\EligibleTerminationPayments.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Every row goes to the same ETP object.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved once after the file, or without file data when the file is absent.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ETPImport XML error", ex.Message);
			}
		}


		// F.4 Employment Related	
		private static void ImportEmploymentRelated(string strPath, string strProfileID)
		{
			// Reads EmploymentRelatedExpenses.dex into one EmploymentRelatedExpenses record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					// The constructor gets "Employment Related", while the ItemType below uses the
					// longer "Employment Related Expenses for" text.
					EmploymentRelatedExpenses obj = new EmploymentRelatedExpenses(strProfileID, "Employment Related");
					obj.GetData();
					obj.ItemType = "Employment Related Expenses for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\EmploymentRelatedExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\EmploymentRelatedExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row is passed to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved whenever the root folder exists.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "EmploymentRelatedImport XML error", ex.Message);
			}
		}

		// A.5 Foreign Income
		private static void ImportForeignIncome(string strPath, string strProfileID)
		{
			// Reads ForeignIncome.dex into one ForeignIncome record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					ForeignIncome obj = new ForeignIncome(strProfileID, "Foreign Income");
					obj.GetData();
					// Gives labels such as "Foreign Income for Profile 7".
					obj.ItemType = "Foreign Income for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\ForeignIncome.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\ForeignIncome.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Rows are handed to the record one at a time, in file
										// order.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Runs even without the file, saving what GetData loaded.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ForeignIncomeImport XML error", ex.Message);
			}
		}


		// F.7.5 Gifts
		private static void ImportGifts(string strPath, string strProfileID)
		{
			// Reads GiftsAndDonations.dex into one GiftsDonations record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					GiftsDonations obj = new GiftsDonations(strProfileID, "Gifts Donations");
					obj.GetData();
					// Gives labels such as "Gifts Donations for Profile 7", with no "and" between
					// the two words.
					obj.ItemType = "Gifts Donations for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\GiftsAndDonations.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\GiftsAndDonations.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Every row goes to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved once the whole file has been read, or directly when the file is
					// absent.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "GiftsImport XML error", ex.Message);
			}
		}


		// F.7.3 Net Medical
		private static void ImportNetMedical(string strPath, string strProfileID)
		{
			// Reads NetMedicalExpenses.dex into one NetMedicalExpenses record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					// Both the constructor label and the ItemType say "Medical Expenses", without
					// the word Net.
					NetMedicalExpenses obj = new NetMedicalExpenses(strProfileID, "Medical Expenses");
					obj.GetData();
					obj.ItemType = "Medical Expenses for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\NetMedicalExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\NetMedicalExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row is imported into the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Runs whenever the root folder exists.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "NetMedicalImport XML error", ex.Message);
			}
		}

		// F.8 Other Expenses
		private static void ImportOtherExpenses(string strPath, string strProfileID)
		{
			// Reads OtherExpenses.dex into one OtherExpenses record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					OtherExpenses obj = new OtherExpenses(strProfileID, "Other Expenses");
					obj.GetData();
					// Gives labels such as "Other Expenses for Profile 7".
					obj.ItemType = "Other Expenses for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\OtherExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\OtherExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Rows are passed to the single record in file order.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved after all rows have been read.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "OtherExpensesImport XML error", ex.Message);
			}
		}


		// A.2.3 and A.2.4 Other Income

		private static void ImportOtherIncome(string strPath, string strProfileID)
		{
			// Reads OtherIncome.dex into one OtherIncome record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					OtherIncome obj = new OtherIncome(strProfileID, "Other Income");
					obj.GetData();
					// Gives labels such as "Other Income for Profile 7".
					obj.ItemType = "Other Income for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\OtherIncome.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\OtherIncome.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row element goes to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved whether or not OtherIncome.dex was found.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "OtherIncomeImport XML error", ex.Message);
			}
		}


		// A.2.1 Personal services
		private static void ImportPersonalServices(string strPath, string strProfileID)
		{
			// Reads PersonalServicesIncome.dex into one PersonalServices record. The file name and
			// the object name differ, so searching by one will not find the other.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					PersonalServices obj = new PersonalServices(strProfileID, "Personal Services");
					obj.GetData();
					// Gives labels such as "Personal Services for Profile 7".
					obj.ItemType = "Personal Services for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\PersonalServicesIncome.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\PersonalServicesIncome.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Every row goes to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved once the root folder check has passed.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PersonalServiceImport XML error", ex.Message);
			}
		}


		// C.3 HECS / HELP
		private static void ImportStudent(string strPath, string strProfileID)
		{
			// Unlike the list importers, this loads the StudentLoan record before the folder check
			// and saves it only when HelpAndSfss.dex exists. Only data_set_1 elements are imported
			// into it.
			try
			{
				StudentLoan obj = new StudentLoan(strProfileID);
				obj.GetData();


				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\HelpAndSfss.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\HelpAndSfss.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// A second data_set_1 element in the file would be
										// imported into the same object, after the first one.
										case "data_set_1":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
						// Save sits inside the file check, so a missing file leaves the record as
						// GetData found it.
						obj.Save();
					}	// if patzh exists
				}
			}
			catch (Exception ex)
			{
				// Wraps any failure as Critical with "StudentImport XML error".
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "StudentImport XML error", ex.Message);
			}
		}


		// F.7.7 TaxRelated
		private static void ImportTaxRelated(string strPath, string strProfileID)
		{
			// Reads TaxRelatedExpenses.dex into one TaxRelatedExpenses record.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					TaxRelatedExpenses obj = new TaxRelatedExpenses(strProfileID, "Tax Related Expenses");
					obj.GetData();
					// Gives labels such as "Tax Related Expenses for Profile 7".
					obj.ItemType = "Tax Related Expenses for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\TaxRelatedExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\TaxRelatedExpenses.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row goes to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Runs whenever the root folder exists.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "TaxRelatedImport XML error", ex.Message);
			}
		}

		// A.3 AU Other Pensions
		private static void ImportAUOtherPensions(string strPath, string strProfileID)
		{
			// Reads OtherAustralianPensions.dex into one AUOtherPensions record. ImportDocument
			// calls it right after the government pensions import.
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					Profile objProfile = new Profile(strProfileID);
					AUOtherPensions obj = new AUOtherPensions(strProfileID, "AUOther Pensions");
					obj.GetData();
					// Gives labels such as "AUOther Pensions for Profile 7", with no space after
					// AU.
					obj.ItemType = "AUOther Pensions for " + objProfile.ProfileName;

					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\OtherAustralianPensions.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\OtherAustralianPensions.dex");
						reader.XmlResolver = null;
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									switch (reader.Name)
									{
										// Each row is passed to the same record.
										case "row":
											System.Xml.XmlReader xrsub = reader.ReadSubtree();
											obj.TX15Import(xrsub);
											break;
									}		// switch element name
									break;
							}			// switch node type
						}
					}
					// Saved even when the file is absent.
					obj.Save();
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "AUOtherPensions XML error", ex.Message);
			}
		}

		// A.2.5 Employment Income
		private static void ImportEmploymentIncome(string strPath, string strProfileID)
		{
			// Splits EmploymentIncome.dex into one payment summary for each data_set_ block. All
			// work per block is delegated to ParseEmpIncomeSub, which saves as it goes.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\EmploymentIncome.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\EmploymentIncome.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									// Matches any name that begins with data_set_, so blocks
									// numbered 1, 2, 3 and so on are each handled separately.
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// The subtree reader confines ParseEmpIncomeSub to one
										// block, so each payment summary sees only its own
										// sections.
										ParseEmpIncomeSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				// A failure from ParseEmpIncomeSub arrives already wrapped and is wrapped again
				// here, so blocks before it stay saved and the rest are skipped.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "EmploymentIncome XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one PaymentSummary from a data_set_ block. Sections 1 and 3 fill the summary
		/// itself, section 2 goes to a separate Allowances record and section 4 to a UnionFees
		/// record. Each of those is created, filled and saved as soon as its section is read.
		/// </summary>
		private static void ParseEmpIncomeSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				PaymentSummary obj = new PaymentSummary(_ProfileID);
				obj.GetData();
				// The copy refers to the same reader. When it is null the summary has already been
				// loaded but is neither filled nor saved.
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									// Sections 1 and 3 both feed the same summary, in the order
									// the file lists them.
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// Allowances are saved inside this loop, so they are
										// written before the payment summary itself is saved at
										// the end.
										ParseEmpIncomeAllowances(xr2, _ProfileID);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										obj.TX15Import(xr3);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// Union fees are likewise saved while the summary is still
										// open.
										ParseEmpIncomeUnion(xr4, _ProfileID);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()
					// DisplayName is set after every section has been read, so it uses the
					// imported Employer value; an Employer of "Employer A" gives the display name
					// "Employer A".
					obj.DisplayName = obj.Employer;
					obj.Save();
				}
			}
			catch (Exception ex)
			{
				// Errors chain through the levels: a failure in ParseEmpIncomeUnion is raised as
				// "EmploymentIncomeUnion XML error", wrapped here as "EmploymentIncomeSub XML
				// error", then as "EmploymentIncome XML error", then as "ImportWP error", and each
				// layer keeps only the inner message.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "EmploymentIncomeSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Gathers every row of one employment section 2 into a single Allowances record and saves
		/// it.
		/// </summary>
		private static void ParseEmpIncomeAllowances(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Allowances obj = new Allowances(_ProfileID);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Save sits outside the null check, so the record is saved even when the reader is
				// null or the section holds no rows.
				obj.Save();

			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "IncomeAllowancesImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Gathers every row of one employment section 4 into a single UnionFees record and saves
		/// it, whether or not any rows were found.
		/// </summary>
		private static void ParseEmpIncomeUnion(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				UnionFees obj = new UnionFees(_ProfileID);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after all the section's rows, with no check that any row was
				// imported.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "EmploymentIncomeUnion XML error", ex.Message);
			}
		}

		// C.2 Interest
		private static void ImportInterest(string strPath, string strProfileID)
		{
			// Splits Interest.dex into one Interest account for each data_set_ block and hands
			// each block to ParseInterestSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\Interest.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\Interest.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each block is parsed and saved in full before the outer
										// loop moves on to the next.
										ParseInterestSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "InterestImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one Interest account from a block. Section 1 fills the account, and sections 2
		/// and 3 go to income and expense records whose name is built from the account's
		/// AccountType and Institution at the moment that section is reached.
		/// </summary>
		private static void ParseInterestSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Interest obj = new Interest(_ProfileID);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now import the subsheets
										decimal _Ownership = 100.0m;
										// The starting 100 is replaced straight away by
										// ShareOfIncome, so the value passed on is whatever the
										// account holds when section 2 is reached.
										_Ownership = obj.ShareOfIncome;
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// The name depends on section 1 having come first in the
										// file; with AccountType "Term Deposit" and Institution
										// "Bank A" it becomes "Term Deposit - Bank A". If section
										// 2 came first, the name would be built from the values
										// GetData loaded.
										ParseInterestIncome(xr2, _ProfileID, obj.AccountType + " - " + obj.Institution, _Ownership);
										break;

									case "section_3":
										//now deal with interest sheet
										decimal _Ownership3 = 100.0m;
										_Ownership3 = obj.ShareOfIncome;
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										// Uses the same name rule as section 2, so income and
										// expense records for one account share a key.
										ParseInterestExpense(xr3, _ProfileID, obj.AccountType + " - " + obj.Institution, _Ownership3);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()

					// The account is saved after its income and expense records, which were saved
					// as their sections were read.
					obj.Save();
				}

			}
			catch (Exception ex)
			{
				// A failure in either child parser reaches here already wrapped, and the account
				// itself is not saved.
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "InterestSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one InterestIncome record under the given display name, imports every row of the
		/// section into it and saves it.
		/// </summary>
		private static void ParseInterestIncome(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				InterestIncome obj = new InterestIncome(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									// Matching rows explicitly does the same as letting it fall
									// through: nothing is imported for the element itself, and
									// reading continues into its row children.
									case "rows":
										// Do nothing
										break;

									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}
				// Saved even when the section held no rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "IntIncomeImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one InterestExpense record under the account's display name, imports each row
		/// into it and saves it.
		/// </summary>
		private static void ParseInterestExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				InterestExpense infoDetail = new InterestExpense(_ProfileID, _DisplayName);
				infoDetail.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									// Only the row children are imported; the wrapping rows
									// element is read into and not imported itself.
									case "rows":
										// Do nothing
										break;

									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										infoDetail.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after every row has been read.
				infoDetail.Save();

			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "InterestExpenseImport XML error", ex.Message);
			}
		}

		// D.2 Business
		private static void ImportBusiness(string strPath, string strProfileID)
		{
			// Splits Business.dex into one Business record for each data_set_ block, parsed by
			// ParseBusinessSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\Business.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\Business.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each block is saved by ParseBusinessSub before the next
										// one is read.
										ParseBusinessSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "BusinessImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one Business from a block. Section 1 fills it, sections 2 and 3 create income and
		/// expense records named after the business, and sections 4 and 5 create cost-base and sale
		/// records, but only when a name is known.
		/// </summary>
		private static void ParseBusinessSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Business obj = new Business(_ProfileID);
				obj.GetData();
				Profile objProfile = new Profile(_ProfileID);

				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now deal with income sheet
										decimal _Ownership = 100.0m;
										// The 100 default is replaced by the business's Ownership
										// as it stands after the sections read so far.
										_Ownership = obj.Ownership;
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// The income record is keyed by the business Name read
										// from section 1. If section 1 comes later in the file,
										// the key is whatever GetData loaded.
										ParseBusinessIncome(xr2, _ProfileID, obj.Name, _Ownership);
										break;

									case "section_3":
										decimal _Ownership3 = 100.0m;
										_Ownership3 = obj.Ownership;
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										ParseBusinessExpense(xr3, _ProfileID, obj.Name, _Ownership3);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// With an empty Name nothing from this section is
										// imported, because the cost-base record would have no
										// key.
										if (obj.Name != "")
											ParseAssetCost(xr4, _ProfileID, "Business", obj.Name);
										break;

									case "section_5":
										System.Xml.XmlReader xr5 = xrsub2.ReadSubtree();
										if (obj.Name != "")
											ParseAssetSales(xr5, _ProfileID, "Business", obj.Name, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()
					// DisplayName is copied from Name after every section has been read, so the
					// final imported name is used.
					obj.DisplayName = obj.Name;
					obj.Save();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "BusinessSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one BusinessIncome record under the business name, imports each row into it and
		/// saves it.
		/// </summary>
		private static void ParseBusinessIncome(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				BusinessIncome obj = new BusinessIncome(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved even if the section contained no rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "BusinessIncomeImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one BusinessExpense record under the business name and fills it row by row
		/// before saving.
		/// </summary>
		private static void ParseBusinessExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				BusinessExpense obj = new BusinessExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after all rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "BusinessExpenseImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates a CapitalCostBase keyed by AssetKey and labelled AssetType plus " Capital Cost",
		/// so a call with AssetType "Share" gives "Share Capital Cost". Every row of the section is
		/// imported into it before it is saved.
		/// </summary>
		private static void ParseAssetCost(System.Xml.XmlReader xrsub, string _ProfileID, string AssetType, string AssetKey)
		{
			try
			{
				CapitalCostBase obj = new CapitalCostBase(_ProfileID, AssetKey, AssetType + " Capital Cost");
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved even when no rows were read, as long as the caller had a non-empty key.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "AssetCostImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Reads the fields of a single cost row into a new AssetCostStruct and returns it.
		/// Elements with other names are ignored, and a field whose element is missing keeps the
		/// value a new struct holds.
		/// </summary>
		private static AssetCostStruct ParseAssetCostRow(System.Xml.XmlReader xrsub)
		{
			try
			{
				AssetCostStruct ss = new AssetCostStruct();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "date":
										// Every value is kept as the raw element text. No
										// StripString or ParseDate conversion happens here, so any
										// cleaning is left to whoever uses the struct.
										ss.DateCreated = xrsub2.ReadElementContentAsString();
										break;

									case "description":
										ss.Description = xrsub2.ReadElementContentAsString();
										break;

									case "opening_qty":
										ss.OpeningQty = xrsub2.ReadElementContentAsString();
										break;

									case "opening_cost":
										ss.OpeningCost = xrsub2.ReadElementContentAsString();
										break;

									case "addition_qty":
										ss.AdditionQty = xrsub2.ReadElementContentAsString();
										break;

									case "addition_cost":
										ss.AdditionCost = xrsub2.ReadElementContentAsString();
										break;

									case "reduction_qty":
										ss.ReductionQty = xrsub2.ReadElementContentAsString();
										break;

									case "reduction_cost":
										ss.ReductionCost = xrsub2.ReadElementContentAsString();
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				return ss;
			}
			catch (Exception ex)
			{
				// Wraps reading errors, such as a row element with mixed content, as
				// "assetCostImport XML error".
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "assetCostImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates a CapitalSalesBase keyed by AssetKey and labelled AssetType plus " Capital
		/// Sales", such as "Property Capital Sales", imports each row and saves it.
		/// </summary>
		private static void ParseAssetSales(System.Xml.XmlReader xrsub, string _ProfileID, string AssetType, string AssetKey, decimal Ownership)
		{
			try
			{
				CapitalSalesBase obj = new CapitalSalesBase(_ProfileID, AssetKey, AssetType + " Capital Sales");
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after every row of the section has been imported.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "AssetSalesImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Reads one sale row into a new AssetSalesStruct and returns it. Unknown elements are
		/// ignored and missing ones leave their field as a new struct holds it.
		/// </summary>
		private static AssetSalesStruct ParseAssetSaleRow(System.Xml.XmlReader xrsub)
		{
			try
			{
				AssetSalesStruct ss = new AssetSalesStruct();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "date":
										ss.DateCreated = xrsub2.ReadElementContentAsString();
										break;

									case "description":
										ss.Description = xrsub2.ReadElementContentAsString();
										break;

									case "sale_qty":
										ss.SaleQty = xrsub2.ReadElementContentAsString();
										break;

									case "sale_proceeds":
										ss.SaleProceeds = xrsub2.ReadElementContentAsString();
										break;

									// The selling-expense share and the selling-expense amount are
									// read as two separate strings, both unconverted.
									case "share_percentage_selling_expenses":
										ss.ShareSellingExpenses = xrsub2.ReadElementContentAsString();
										break;

									case "selling_expenses":
										ss.SellingExpenses = xrsub2.ReadElementContentAsString();
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				return ss;
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "AssetSaleRow XML error", ex.Message);
			}
		}

		// D.3 Shares
		private static void ImportShare(string strPath, string strProfileID)
		{
			// Splits Shares.dex into one Share holding for each data_set_ block, parsed by
			// ParseShareSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\Shares.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\Shares.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each holding is saved before the next block is read.
										ParseShareSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ShareImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one Share from a block. Income, expense, cost and sale records are keyed by Name
		/// plus " - " plus SRN, so two holdings with the same name but different SRNs stay apart.
		/// </summary>
		private static void ParseShareSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Share obj = new Share(_ProfileID);
				obj.GetData();
				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now import the subsheets
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// With Name "Company A" and SRN "123" the key is "Company
										// A - 123". It uses whatever section 1 has set by this
										// point.
										ParseShareIncome(xr2, _ProfileID, obj.Name + " - " + obj.SRN, obj.Ownership);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										ParseShareExpense(xr3, _ProfileID, obj.Name + " - " + obj.SRN, obj.Ownership);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// Cost bases are written only when Name is non-empty; an
										// empty SRN alone does not block them.
										if (obj.Name != "")
											ParseAssetCost(xr4, _ProfileID, "Share", obj.Name + " - " + obj.SRN);
										break;

									case "section_5":
										System.Xml.XmlReader xr5 = xrsub2.ReadSubtree();
										if (obj.Name != "")
											ParseAssetSales(xr5, _ProfileID, "Share", obj.Name + " - " + obj.SRN, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()
					// No DisplayName is assigned before this save, unlike the business, fund,
					// property and vehicle parsers.
					obj.Save();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ShareSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one ShareIncome record under the holding's key, imports each row and saves it.
		/// </summary>
		private static void ParseShareIncome(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				ShareIncome obj = new ShareIncome(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									// Only the row children carry data; the wrapping rows element
									// is read into and not imported itself.
									case "rows":
										// DO nothing
										break;

									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved even when the section has no rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ShareIncomeImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one ShareExpense record under the holding's key and fills it row by row.
		/// </summary>
		private static void ParseShareExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				ShareExpense obj = new ShareExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after the section has been read.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ShareExpenseImport XML error", ex.Message);
			}
		}

		// D.5 Managed Funds 
		private static void ImportManagedFunds(string strPath, string strProfileID)
		{
			// Splits ManagedFunds.dex into one managed fund for each data_set_ block, parsed by
			// ParseManagedFundSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\ManagedFunds.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\ManagedFunds.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each fund and its related records are saved before the
										// next block is read.
										ParseManagedFundSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ManagedFundImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one fund from a block together with one income and one capital-gain record that
		/// are held open for the whole block. Sections 2 and 4 both feed the income record, section
		/// 3 feeds the capital-gain record, and sections 5 to 7 go to expense, cost and sale
		/// parsers.
		/// </summary>
		private static void ParseManagedFundSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				ManagedFund obj = new ManagedFund(_ProfileID);
				obj.GetData();
				// Both related records are loaded at the start so that several sections can add to
				// them before the single save at the end.
				ManagedFundIncome objIncome = new ManagedFundIncome(_ProfileID);
				objIncome.GetData();
				ManagedFundCapitalGain objCapital = new ManagedFundCapitalGain(_ProfileID);
				objCapital.GetData();
				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now import the subsheets
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// Ownership is copied from the fund just before each
										// import, so the value comes from section 1 when that
										// section precedes this one.
										objIncome.Ownership = obj.Ownership;
										objIncome.TX15Import(xr2);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										objCapital.Ownership = obj.Ownership;
										objCapital.TX15Import(xr3);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// Section 4 goes into the same income record as section 2
										// and copies Ownership again, so both sections use the
										// fund's current value.
										objIncome.Ownership = obj.Ownership;
										objIncome.TX15Import(xr4);
										break;

									case "section_5":
										System.Xml.XmlReader xr5 = xrsub2.ReadSubtree();
										// Expenses are keyed by Name plus " - " plus Number, so
										// Name "Fund A" and Number "42" give "Fund A - 42".
										ParseManagedFundExpense(xr5, _ProfileID, obj.Name + " - " + obj.Number, obj.Ownership);
										break;

									case "section_6":
										System.Xml.XmlReader xr6 = xrsub2.ReadSubtree();
										// Cost and sale records for a fund are keyed by Name
										// alone, not by the Name and Number key used for expenses
										// and display names.
										if (obj.Name != "")
											ParseAssetCost(xr6, _ProfileID, "Fund", obj.Name);
										break;

									case "section_7":
										System.Xml.XmlReader xr7 = xrsub2.ReadSubtree();
										if (obj.Name != "")
											ParseAssetSales(xr7, _ProfileID, "Fund", obj.Name, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()

					// All three records get the same Name and Number display text, set only after
					// every section has been read.
					obj.DisplayName = obj.Name + " - " + obj.Number;
					obj.Save();

					objIncome.DisplayName = obj.Name + " - " + obj.Number;
					objIncome.Save();

					objCapital.DisplayName = obj.Name + " - " + obj.Number;
					objCapital.Save();
				}


			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ManagedFundsSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one ManagedFundExpense record under the fund's key, imports each row and saves
		/// it.
		/// </summary>
		private static void ParseManagedFundExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				ManagedFundExpense obj = new ManagedFundExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved even when no rows were read.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "ManagedFundExpenseImport XML error", ex.Message);
			}
		}

		// D.6 Partnership
		private static void ImportPartnerships(string strPath, string strProfileID)
		{
			// Splits Partnerships.dex into one partnership for each data_set_ block, parsed by
			// ParsePartnershipSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\Partnerships.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\Partnerships.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each block is saved in full before the next is read.
										ParsePartnershipSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PartnershipImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one partnership and one partnership-income record from a block. Section 1 fills
		/// the partnership, section 2 the income record, section 3 goes to an expense record named
		/// after the partnership, and sections 4 and 5 go to cost and sale records.
		/// </summary>
		private static void ParsePartnershipSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Partnership obj = new Partnership(_ProfileID);
				obj.GetData();
				// The income record is loaded up front and saved only after the whole block, so it
				// takes its display name from the final partnership Name.
				PartnershipIncome obj2 = new PartnershipIncome(_ProfileID);
				obj2.GetData();

				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now import the subsheets
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// Unlike the managed-fund income, no Ownership value is
										// copied onto this record before import.
										obj2.TX15Import(xr2);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										ParsePartnershipExpense(xr3, _ProfileID, obj.Name, obj.Ownership);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// Partnership cost bases are passed the type text "Fund",
										// so their label is "Fund Capital Cost" with the
										// partnership Name as key.
										if (obj.Name != "")
											ParseAssetCost(xr4, _ProfileID, "Fund", obj.Name);
										break;

									case "section_5":
										System.Xml.XmlReader xr5 = xrsub2.ReadSubtree();
										if (obj.Name != "")
											ParseAssetSales(xr5, _ProfileID, "Fund", obj.Name, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()
					// Both records are given the partnership Name as their display name after all
					// sections have been read.
					obj.DisplayName = obj.Name;
					obj.Save();

					obj2.DisplayName = obj.Name;
					obj2.Save();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PartnershipSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one PartnershipExpense record under the partnership name and imports each row
		/// before saving.
		/// </summary>
		private static void ParsePartnershipExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				PartnershipExpense obj = new PartnershipExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after all rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PartnershipExpense XML error", ex.Message);
			}
		}

		// D.7 Property
		private static void ImportProperty(string strPath, string strProfileID)
		{
			// Splits InvestmentProperties.dex into one property for each data_set_ block, parsed
			// by ParsePropertySub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\InvestmentProperties.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\InvestmentProperties.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each property and its related records are saved before
										// the next block is read.
										ParsePropertySub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PropertyImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one Property from a block. Its income, expense, cost and sale records are all
		/// keyed by Address plus ", " plus Suburb.
		/// </summary>
		private static void ParsePropertySub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Property obj = new Property(_ProfileID);
				obj.GetData();
				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										//now deal with income sheet
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// With Address "12 Main St" and Suburb "Springfield" the
										// key is "12 Main St, Springfield". It uses the values
										// section 1 has set by this point.
										ParsePropertyIncome(xr2, _ProfileID, obj.Address + ", " + obj.Suburb, obj.Ownership);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										ParsePropertyExpense(xr3, _ProfileID, obj.Address + ", " + obj.Suburb, obj.Ownership);
										break;

									case "section_4":
										System.Xml.XmlReader xr4 = xrsub2.ReadSubtree();
										// Only Address is checked, so an empty Suburb still lets
										// the cost base through with a key ending in ", ".
										if (obj.Address != "")
											ParseAssetCost(xr4, _ProfileID, "Property", obj.Address + ", " + obj.Suburb);
										break;

									case "section_5":
										System.Xml.XmlReader xr5 = xrsub2.ReadSubtree();
										if (obj.Address != "")
											ParseAssetSales(xr5, _ProfileID, "Property", obj.Address + ", " + obj.Suburb, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()
					// Uses the same Address and Suburb text as the related records, so they share
					// one name.
					obj.DisplayName = obj.Address + ", " + obj.Suburb;
					obj.Save();
				}

			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PropertySubImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one PropertyIncome record under the property key, imports each row and saves it.
		/// </summary>
		private static void ParsePropertyIncome(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				PropertyIncome obj = new PropertyIncome(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved even when the section has no rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PropertyIncomeImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one PropertyExpense record under the property key and fills it row by row.
		/// </summary>
		private static void ParsePropertyExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				PropertyExpense obj = new PropertyExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after the section has been read.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "PropertyExpenseImport XML error", ex.Message);
			}
		}

		// B.4 OtherAssets
		private static void ImportOtherAsset(string strPath, string strProfileID)
		{
			// Splits CapitalGains.dex into one OtherAsset for each data_set_ block. The file name
			// differs from the record type, so searching for one will not find the other.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\CapitalGains.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\CapitalGains.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each asset is saved before the next block is read.
										ParseOtherAssetSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "OtherAssetImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one OtherAsset from a block. Section 1 fills it, and sections 2 and 3 go directly
		/// to cost and sale records, with no separate income or expense sheets.
		/// </summary>
		private static void ParseOtherAssetSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				OtherAsset obj = new OtherAsset(_ProfileID);
				obj.GetData();
				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// Cost bases are labelled "OtherAssets Capital Cost" and
										// keyed by Name, and are skipped when Name is empty.
										if (obj.Name != "")
											ParseAssetCost(xr2, _ProfileID, "OtherAssets", obj.Name);
										break;

									case "section_3":
										System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
										if (obj.Name != "")
											ParseAssetSales(xr3, _ProfileID, "OtherAssets", obj.Name, obj.Ownership);
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()

					// Saved without a DisplayName assignment here.
					obj.Save();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "OtherAssetSub XML error", ex.Message);
			}
		}

		// D.4 Vehicle
		private static void ImportVehicle(string strPath, string strProfileID)
		{
			// Splits MotorVehicleExpenses.dex into one vehicle for each data_set_ block, parsed by
			// ParseVehicleSub.
			bool doiton = true;
			try
			{
				if (System.IO.Directory.Exists(strPath))
				{
					strPath += @"\Workpapers";
					if (System.IO.File.Exists(strPath + @"\MotorVehicleExpenses.dex"))
					{
						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strPath + @"\MotorVehicleExpenses.dex");
						reader.XmlResolver = null;

						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (reader.Name.StartsWith("data_set_") == doiton)
									{
										System.Xml.XmlReader xr = reader.ReadSubtree();
										// Each vehicle is saved before the next block is read.
										ParseVehicleSub(xr, strProfileID);
									}
									break;
							}			// switch node type
						}			// while()
					}	// if file exists
				}	// if patzh exists
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleImport XML error", ex.Message);
			}
		}

		/// <summary>
		/// Builds one Vehicle from a block. Sections 1 and 2 both fill the vehicle, and section 3
		/// goes to an expense record keyed by Name plus " - " plus Registration.
		/// </summary>
		private static void ParseVehicleSub(System.Xml.XmlReader xrsub, string _ProfileID)
		{
			try
			{
				Vehicle obj = new Vehicle(_ProfileID);
				obj.GetData();
				Profile objProfile = new Profile(_ProfileID);
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "section_1":
										System.Xml.XmlReader xr1 = xrsub2.ReadSubtree();
										obj.TX15Import(xr1);
										break;

									case "section_2":
										System.Xml.XmlReader xr2 = xrsub2.ReadSubtree();
										// Section 2 goes into the same vehicle object as section
										// 1, in file order.
										obj.TX15Import(xr2);
										break;

									case "section_3":
										// The Name check comes before ReadSubtree, so with an
										// empty Name the section's rows are read past by this loop
										// without being imported.
										if (obj.Name != "")
										{
											System.Xml.XmlReader xr3 = xrsub2.ReadSubtree();
											// Name "Car A" and Registration "ABC123" give the key
											// "Car A - ABC123".
											ParseVehicleExpense(xr3, _ProfileID, obj.Name + " - " + obj.Registration, obj.Ownership);
										}
										break;

								}		// switch element name
								break;
						}			// switch node type
					}			// while()

					// Uses the same text as the expense key, set after every section has been
					// read.
					obj.DisplayName = obj.Name + " - " + obj.Registration;
					obj.Save();
				}

			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleSub XML error", ex.Message);
			}
		}

		/// <summary>
		/// Creates one VehicleExpense record under the vehicle's key, imports each row and saves
		/// it.
		/// </summary>
		private static void ParseVehicleExpense(System.Xml.XmlReader xrsub, string _ProfileID, string _DisplayName, decimal _Ownership)
		{
			try
			{
				VehicleExpense obj = new VehicleExpense(_ProfileID, _DisplayName);
				obj.GetData();
				System.Xml.XmlReader xrsub2 = xrsub;
				if (xrsub2 != null)
				{
					while (xrsub2.Read())
					{
						switch (xrsub2.NodeType)
						{
							case System.Xml.XmlNodeType.Element:
								switch (xrsub2.Name)
								{
									case "row":
										System.Xml.XmlReader xr = xrsub2.ReadSubtree();
										obj.TX15Import(xr);
										break;
								}		// switch element name
								break;
						}			// switch node type
					}			// while()
				}

				// Saved once after all rows.
				obj.Save();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "VehicleExpense XML error", ex.Message);
			}
		}

		#endregion Import Objects

		#region Helpers

		/// <summary>
		/// Removes dollar signs, commas, tabs and line breaks so that "$1,234.50\r\n" becomes
		/// "1234.50". Minus signs, brackets and spaces are left in place, so "(1,000)" becomes
		/// "(1000)". A null argument throws on the first Replace.
		/// </summary>
		public static string StripString(string ss)
		{
			ss = ss.Replace("$", "");
			ss = ss.Replace(",", "");
			ss = ss.Replace("\t", "");
			ss = ss.Replace("\n", "");
			ss = ss.Replace("\r", "");
			return ss;
		}

		/// <summary>
		/// Parses day/month/year text, so "15/03/2014" gives 15 March 2014. Empty text, or text
		/// that does not split into exactly three parts, returns _default.
		/// </summary>
		public static DateTime ParseDate(string ss, DateTime _default)
		{
			DateTime rtn = _default;

			if (ss != "")
			{
				// Only the slash is a separator, so "15-03-2014" forms one part and returns
				// _default.
				char[] splitby ={'/'};
				string[] strday = ss.Split(splitby);
				// A null string is not equal to "" and reaches the Split call above, which throws.
				if (strday.Length != 3)
					rtn = _default;
				else
				{
					// These starting values do not survive a failed parse, because TryParse sets
					// its out argument to 0 on failure. That is why each part is reset explicitly
					// below.
					int d = 1;
					int m = 7;
					int y = rtn.Year;

					// An unreadable part falls back to day 1, month 7 or the default's year; with
					// a default in 2015, "x/y/z" gives 1 July 2015.
					if (!int.TryParse(strday[0], out d))
						d = 1;
					if (!int.TryParse(strday[1], out m))
						m = 7;
					// The year is used as written, so "15/03/14" gives the year 14, not 2014.
					if (!int.TryParse(strday[2], out y))
						y = rtn.Year;
					// Out-of-range parts, such as "31/02/2014" or month 13, make the DateTime
					// constructor throw ArgumentOutOfRangeException, which is not caught here.
					rtn = new DateTime(y, m, d);
				}
			}
			else
				rtn = _default;

			return rtn;
		}
		#endregion Helpers
	}
}
