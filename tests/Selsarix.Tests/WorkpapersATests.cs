/*
 * The tests are grouped into regions: employment, overseas, United States, business and interest,
 * deductions, child care, and files and budget. Most follow one pattern: add rows, read the totals
 * the class keeps, search the printed text, and look inside or re-import the exported XML. The
 * nested Saving classes expose PostSave through a public SaveRows method, so rows reach the
 * transaction store without the full Save. TransactionDataHelper then reads the stored rows back
 * by ItemID, with text in Text1, the date as yyyyMMdd in Date, and amounts in Value1 and Value2. A
 * few tests change the culture or save a second profile with another jurisdiction.
 */
using System;
using System.Data;
using System.Globalization;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// The workpapers A–I: each is loaded for a saved profile (year 2024, 1 July 2023 to 30 June
    /// 2024) on a fresh database, filled through the class, and checked by its totals, its report
    /// section and its XML. Saving through ProfileDataItem names MessageBox, so stored rows are
    /// written by the transaction path and checked by reading them back.
    /// </summary>
    [Collection("DataFolder")]
    public class WorkpapersATests : DataFolderTest
    {
        /// <summary>
        /// ID of the profile saved in the constructor, shared by every workpaper a test creates.
        /// </summary>
        private readonly string _ProfileID;

        /// <summary>
        /// xUnit builds a fresh instance for each test, so each test gets its own saved profile.
        /// </summary>
        public WorkpapersATests()
        {
            Profile profile = new Profile { ProfileName = "Smith", ProfileYear = "2024" };
            // A failed profile save stops the test here, before any workpaper depends on the ID.
            Assert.True(profile.Save());
            _ProfileID = profile.ProfileID;
        }

        #region Helpers
        /// <summary>PostSave is the part of Save after the ProfileData row: rows to transactions and back.</summary>
        internal class SavingChildCare : ChildCare
        {
            /// <summary>
            /// The profile ID passes through unchanged; SaveRows is the only addition.
            /// </summary>
            public SavingChildCare(string strProfileID) : base(strProfileID) { }
            /// <summary>
            /// Lets a test write and reload the child care rows, then read them from the store by
            /// ItemID.
            /// </summary>
            public void SaveRows() { PostSave(); }
        }

        internal class SavingAllowances : Allowances
        {
            public SavingAllowances(string strProfileID) : base(strProfileID) { }
            /// <summary>
            /// Used by the test that saves the same text twice.
            /// </summary>
            public void SaveRows() { PostSave(); }
        }

        internal class SavingEmploymentRelatedExpensesOS : EmploymentRelatedExpensesOS
        {
            public SavingEmploymentRelatedExpensesOS(string strProfileID) : base(strProfileID) { }
            /// <summary>
            /// Used to check that the share totals and the exchange rate hold after the rows are
            /// stored.
            /// </summary>
            public void SaveRows() { PostSave(); }
        }
        #endregion

        #region Employment
        [Fact]
        public void Allowances_TotalPrintAndExport()
        {
            Allowances wp = Load(new Allowances(_ProfileID));
            Add(wp, "Description", "Tool allowance", "Amount", 10.50m);
            Add(wp, "Description", "Uniform", "Amount", 4.25m);

            // 10.50 + 4.25 = 14.75.
            Assert.Equal(14.75m, wp.TotalAmount);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("Tool allowance", text);
            Assert.Contains("14.75", text);
            // The export writes one Description element per row.
            Assert.Contains("<Description>Uniform</Description>", Xml(wp.ExportLocalXML));
        }

        [Fact]
        public void Allowances_TextSavedTwice_IsReadBackAsGiven()
        {
            SavingAllowances wp = Load(new SavingAllowances(_ProfileID));
            // The description mixes an apostrophe, an ampersand, double quotes and a newline. The
            // rows are stored and reloaded through the transaction path, and these characters must
            // come back exactly as given.
            Add(wp, "Description", "Tool's & \"kit\"\nbag", "Amount", 1m);
            wp.SaveRows();
            // The second save stores rows that were themselves reloaded by the first. Any change
            // made on the way in or out would show after two passes.
            wp.SaveRows();

            // Each save reloads the table from the stored transactions.
            Assert.Equal("Tool's & \"kit\"\nbag", wp.ItemTable.Rows[0]["Description"]);
        }

        [Fact]
        public void AUGovPensions_Tx15RowIsStoredAndListed()
        {
            AUGovPensions wp = Load(new AUGovPensions(_ProfileID));
            // The TX15 row has newlines and spaces between its elements. The date 2024-03-15 must
            // land in the Date column as 20240315.
            wp.TX15Import(Tx15("<row>\n <date>2024-03-15</date>\n <payer_name>Centrelink</payer_name>\n <benefit_type>Age</benefit_type>\n"
                + " <gross_amount>1200.50</gross_amount>\n <tax_withheld>80</tax_withheld>\n</row>"));

            // TranList.rmList holds the imported rows. They are saved straight through
            // TransactionDataHelper and read back by the workpaper's ItemID.
            Assert.True(TransactionDataHelper.SaveProfileDataTransaction(wp.TranList.rmList));
            DataTable stored = TransactionDataHelper.GetTransactionList(wp.ItemID);
            Assert.Equal("Centrelink", stored.Rows[0]["Text1"]);
            Assert.Equal("20240315", stored.Rows[0]["Date"]);
            Assert.Equal(1200.50m, stored.Rows[0].Field<decimal>("Value1"));

            // A row with no whitespace between its elements, and a blank tax withheld.
            wp.TX15Import(Tx15("<row><payer_name>DVA</payer_name><gross_amount>300</gross_amount><tax_withheld></tax_withheld></row>"));
            // The second import adds a row at index 1 rather than replacing the first. The empty
            // tax_withheld element becomes 0 in Value2.
            Assert.Equal(300m, wp.TranList.rmList.Rows[1].Field<decimal>("Value1"));
            Assert.Equal(0m, wp.TranList.rmList.Rows[1].Field<decimal>("Value2"));
        }

        [Fact]
        public void AUOtherPensions_TotalsAndPrint()
        {
            AUOtherPensions wp = Load(new AUOtherPensions(_ProfileID));
            Add(wp, "PayerName", "Super Fund", "Amount", 300m, "Tax", 45.50m, "UndeductedPrice", 12m);
            Add(wp, "PayerName", "Annuity Co", "Amount", 200m, "Tax", 0m, "UndeductedPrice", 8m);

            // Each column is totalled separately: 300 + 200 = 500 amount, 45.50 + 0 = 45.50 tax,
            // and 12 + 8 = 20 undeducted price.
            Assert.Equal(500m, wp.TotalAmount);
            Assert.Equal(45.50m, wp.TotalTax);
            Assert.Equal(20m, wp.TotalUndeductedPrice);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("Annuity Co", text);
            Assert.Contains("500.00", text);
        }

        [Fact]
        public void ETP_TotalsAndExport()
        {
            ETP wp = Load(new ETP(_ProfileID));
            Add(wp, "PayerName", "Acme", "Amount", 5000m, "Tax", 1500m);
            Add(wp, "PayerName", "Zenith", "Amount", 250m, "Tax", 50m);

            // 5,000 + 250 = 5,250 amount and 1,500 + 50 = 1,550 tax.
            Assert.Equal(5250m, wp.TotalAmount);
            Assert.Equal(1550m, wp.TotalTax);
            // The print includes the second payer, not only the first.
            Assert.Contains("Zenith", Pdf(wp.PrintToPdf));
            Assert.Contains("<PayerName>Acme</PayerName>", Xml(wp.ExportLocalXML));
        }
        #endregion

        #region Overseas
        [Fact]
        public void AllowancesOS_HomeAmountIsForeignTimesRate()
        {
            AllowancesOS wp = Load(new AllowancesOS(_ProfileID));
            Add(wp, "IncomeType", "Living", "Description", "Housing", "Currency", "USD", "AmountOS", 200m, "ExchangeRate", 1.5m);

            // AmountHome is worked out per row: 200 USD × 1.5 = 300. The totals keep the foreign
            // sum and the home sum apart.
            Assert.Equal(300m, wp.ItemTable.Rows[0]["AmountHome"]);
            Assert.Equal(200m, wp.TotalAmountOS);
            Assert.Equal(300m, wp.TotalAmountHome);
            Assert.Contains("300.00", Pdf(wp.PrintToPdf));
        }

        [Fact]
        public void EmploymentRelatedExpensesOS_SharesSurviveSavingAndExportImport()
        {
            SavingEmploymentRelatedExpensesOS wp = Load(new SavingEmploymentRelatedExpensesOS(_ProfileID));
            Add(wp, "Description", "Books", "AmountPaidOS", 200m, "ShareExpenses", 80m, "ShareExpensesPrivate", 25m, "ExchangeRate", 1.5m);
            // From 200 paid at an 80% share: 160, of which 25% private gives a personal share of
            // 40 and an employment share of 120. At rate 1.5 the home employment share is 120 ×
            // 1.5 = 180.
            Assert.Equal(40m, wp.TotalShareAmountPersonalOS);
            Assert.Equal(120m, wp.TotalShareAmountEmploymentOS);
            Assert.Equal(180m, wp.TotalShareAmountEmploymentHome);

            wp.SaveRows();
            // The same 180 after SaveRows shows that the stored rows still carry the shares and
            // the rate.
            Assert.Equal(180m, wp.TotalShareAmountEmploymentHome);
            Assert.Contains("180.00", Pdf(wp.PrintToPdf));

            EmploymentRelatedExpensesOS copy = Load(new EmploymentRelatedExpensesOS(_ProfileID));
            copy.ImportItem(Part(Xml(wp.ExportLocalXML), "EmploymentRelatedExpensesOS"), true);
            // The imported row keeps its 1.5 rate, and the personal share at home is 40 × 1.5 =
            // 60.
            Assert.Equal(1.5m, copy.ItemTable.Rows[0]["ExchangeRate"]);
            Assert.Equal(60m, copy.TotalShareAmountPersonalHome);
        }

        [Fact]
        public void ForeignIncome_AudAmountsUseTheRowRate()
        {
            ForeignIncome wp = Load(new ForeignIncome(_ProfileID));
            Add(wp, "Description", "Dividend", "ForeignAmount", 1000m, "ForeignTax", 150m, "ExchangeRate", 0.65m);

            // At rate 0.65: 1,000 × 0.65 = 650 amount and 150 × 0.65 = 97.50 tax.
            Assert.Equal(650m, wp.TotalAUDAmount);
            Assert.Equal(97.50m, wp.TotalAUDTax);
            Assert.Contains("97.50", Pdf(wp.PrintToPdf));
            Assert.Contains("<Description>Dividend</Description>", Xml(wp.ExportLocalXML));
        }

        [Fact]
        public void EmploymentIncomeOS_PrintsAndExportsTheEmployer()
        {
            EmploymentIncomeOS wp = Load(new EmploymentIncomeOS(_ProfileID));
            wp.EmployerName = "Globex & Co";
            wp.Currency = "EUR";
            wp.OSFrom = new DateTime(2023, 9, 1);

            // The ampersand prints as written but is exported as &amp;. The OSFrom date exports as
            // yyyyMMdd: 20230901.
            Assert.Contains("Globex & Co", Pdf(wp.PrintToPdf));
            string xml = Xml(wp.ExportLocalXML);
            Assert.Contains("<OSFrom>20230901</OSFrom>", xml);
            Assert.Contains("Globex &amp; Co", xml);
        }
        #endregion

        #region United States
        [Fact]
        public void FormW2USA_ImportedTaxRowsAreSummed()
        {
            FormW2USA wp = Load(new FormW2USA(_ProfileID));
            wp.ImportItem("<FormW2><Employer>Initech</Employer><Wages>52000</Wages>"
                + "<ItemRow><Text1>CA</Text1><Text2>123-4567</Text2><Text3>LA</Text3><Value1>52000</Value1><Value2>120.50</Value2><Value3>0</Value3><Value4>30</Value4></ItemRow>"
                + "<ItemRow><Text1>NY</Text1><Text2>987-6543</Text2><Text3>NYC</Text3><Value1>1000</Value1><Value2>200</Value2><Value3>0</Value3><Value4>0</Value4></ItemRow></FormW2>", true);
            // SetTotals is called after the import, before the sums are read.
            wp.SetTotals();

            // 350.50 is Value2 plus Value4 over both rows (120.50 + 30 + 200 + 0). Value3 is 0 in
            // both rows, so it adds nothing. CountTaxes counts the two ItemRows.
            Assert.Equal(350.50m, wp.SumTaxes);
            Assert.Equal(2, wp.CountTaxes);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("Initech", text);
            Assert.Contains("NY", text);
            // The exported amount keeps the two decimals it was imported with.
            Assert.Contains("<Value2>120.50</Value2>", Xml(wp.ExportLocalXML));
        }

        [Fact]
        public void DistributionsPensionsUS_ExportHidesTheAccountNumberUnlessSensitive()
        {
            DistributionsPensionsUS wp = Load(new DistributionsPensionsUS(_ProfileID));
            wp.PayerName = "Vanguard";
            wp.AccountNumber = "778899";
            wp.GrossDistribution = 4321m;

            Assert.Contains("Vanguard", Pdf(wp.PrintToPdf));
            // Here the placeholder goes in the AccountNumber element itself, not in an
            // AccountNumber_e element as for Interest and Liability.
            Assert.Contains("<AccountNumber>[Not exported]</AccountNumber>", Xml(x => wp.ExportLocalXML(x, false)));
            Assert.Contains("<AccountNumber>778899</AccountNumber>", Xml(x => wp.ExportLocalXML(x, true)));
            // The whole amount 4321 is exported without decimals, whether or not sensitive data is
            // included.
            Assert.Contains("<GrossDistribution>4321</GrossDistribution>", Xml(x => wp.ExportLocalXML(x, false)));
        }

        [Fact]
        public void EducationCredits_TotalAndPrint()
        {
            EducationCredits wp = Load(new EducationCredits(_ProfileID));
            Add(wp, "StudentName", "Ann", "Type", "Lifetime", "Amount", 1200m);
            Add(wp, "StudentName", "Bob", "Type", "Hope", "Amount", 800m);

            // 1,200 + 800 = 2,000, printed as 2,000.00.
            Assert.Equal(2000m, wp.TotalAmount);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("Bob", text);
            Assert.Contains("2,000.00", text);
        }

        [Fact]
        public void EducationCredits_AmountExportedWithADecimalCommaIsImportedAsWritten()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // en-AU uses a point as its decimal separator, so parsing under this culture alone
            // would not turn 1200,50 into 1200.50.
            CultureInfo.CurrentCulture = new CultureInfo("en-AU");
            try
            {
                EducationCredits wp = Load(new EducationCredits(_ProfileID));
                // 1200,50 is how an export made under a comma-decimal culture writes 1200.50.
                wp.ImportItem("<EducationCredits><Item><ID>e1</ID><StudentName>Ann</StudentName><Type>Hope</Type>"
                    + "<Amount>1200,50</Amount></Item></EducationCredits>", true);
                // The total equals the amount as written, so the comma was read as the decimal
                // separator.
                Assert.Equal(1200.50m, wp.TotalAmount);
            }
            finally
            {
                // Restoring the saved culture keeps the change from reaching later tests on the
                // same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }
        #endregion

        #region Business and interest
        [Fact]
        public void Business_PrintsAustralianLinesAndExports()
        {
            Business wp = Load(new Business(_ProfileID));
            wp.Name = "Corner Cafe";
            wp.ABN = "51824753556";
            // A Part Year period prints its From date.
            wp.Period = "Part Year";
            wp.From = new DateTime(2023, 10, 1);

            // The print takes a second argument here, passed as false.
            string text = Pdf(s => wp.PrintToPdf(s, false));
            Assert.Contains("51824753556", text);
            // The expected date is built with ToShortDateString, so the check follows the current
            // culture's short date format.
            Assert.Contains(new DateTime(2023, 10, 1).ToShortDateString(), text);
            Assert.Contains("<Name>Corner Cafe</Name>", Xml(x => wp.ExportLocalXML(x, false)));
        }

        [Fact]
        public void BusinessIncome_TotalAndPrint()
        {
            BusinessIncome wp = Load(new BusinessIncome(_ProfileID));
            Add(wp, "Description", "Sales", "Amount", 900m);
            Add(wp, "Description", "Catering", "Amount", 99.99m);

            Assert.Equal(999.99m, wp.TotalAmount);
            Assert.Contains("999.99", Pdf(wp.PrintToPdf));
            Assert.Contains("<Description>Catering</Description>", Xml(wp.ExportLocalXML));
        }

        [Fact]
        public void CapitalDepreciable_SplitsTheShareIntoBusinessAndPrivate()
        {
            CapitalDepreciable wp = Load(new CapitalDepreciable(_ProfileID));
            // 1,000 × 50% = 500 share. 20% of that, 100, is private, and the other 400 is
            // business.
            Add(wp, "Description", "Laptop", "AmountPaid", 1000m, "ShareExpenses", 50m, "ShareExpensesPrivate", 20m);

            Assert.Equal(400m, wp.TotalShareAmountBusiness);
            Assert.Equal(100m, wp.TotalShareAmountPrivate);
            Assert.Contains("400.00", Pdf(wp.PrintToPdf));
        }

        [Fact]
        public void Interest_ExportAndPrintHideTheAccountNumber()
        {
            Interest wp = Load(new Interest(_ProfileID));
            wp.Institution = "First Bank";
            wp.AccountNumber = "12345678";
            wp.ShareOfIncome = 50m;

            string xml = Xml(x => wp.ExportLocalXML(x, false));
            Assert.Contains("<AccountNumber_e>[Not exported]</AccountNumber_e>", xml);
            Assert.Contains("<ShareOfIncome>50</ShareOfIncome>", xml);
            // The print leaves the account number out as well, not only the export made with
            // false.
            string text = Pdf(s => wp.PrintToPdf(s, false));
            Assert.Contains("First Bank", text);
            Assert.DoesNotContain("12345678", text);
        }

        [Fact]
        public void InterestIncome_SharesFollowOwnership()
        {
            InterestIncome wp = Load(new InterestIncome(_ProfileID));
            // Ownership is set before the row is added.
            wp.Ownership = 50m;
            Add(wp, "Description", "Term deposit", "Amount", 250m, "TaxWithheld", 40m);

            // 250 × 50% = 125 amount and 40 × 50% = 20 tax.
            Assert.Equal(125m, wp.TotalShareAmount);
            Assert.Equal(20m, wp.TotalShareTax);
            Assert.Contains("125.00", Pdf(wp.PrintToPdf));
        }

        [Fact]
        public void InterestExpense_ShareIsCappedAtOneHundredPercent()
        {
            InterestExpense wp = Load(new InterestExpense(_ProfileID));
            Add(wp, "Description", "Margin loan", "AmountPaid", 250m, "ShareExpenses", 150m);
            // After DoTotals the row's 150% share reads 100, so the share amount is the full 250.
            wp.DoTotals();

            Assert.Equal(100m, wp.ItemTable.Rows[0]["ShareExpenses"]);
            Assert.Equal(250m, wp.TotalShareAmount);
            Assert.Contains("Margin loan", Pdf(wp.PrintToPdf));
        }
        #endregion

        #region Deductions
        [Fact]
        public void EmploymentRelatedExpenses_SplitsPersonalAndEmployment()
        {
            EmploymentRelatedExpenses wp = Load(new EmploymentRelatedExpenses(_ProfileID));
            Add(wp, "Description", "Phone", "AmountPaid", 200m, "ShareExpenses", 80m, "ShareExpensesPrivate", 25m);

            // Same split without a rate: 200 × 80% = 160, of which 25% (40) is personal and 120 is
            // employment.
            Assert.Equal(40m, wp.TotalShareAmountPersonal);
            Assert.Equal(120m, wp.TotalShareAmountEmployment);
            Assert.Contains("120.00", Pdf(wp.PrintToPdf));
        }

        [Fact]
        public void GiftsDonations_ShareOfTheGift()
        {
            GiftsDonations wp = Load(new GiftsDonations(_ProfileID));
            Add(wp, "Description", "Red Cross", "AmountPaid", 250m, "ShareExpenses", 40m);

            // 250 × 40% = 100.
            Assert.Equal(100m, wp.TotalShareAmount);
            Assert.Contains("Red Cross", Pdf(wp.PrintToPdf));
            Assert.Contains("<Description>Red Cross</Description>", Xml(wp.ExportLocalXML));
        }

        [Fact]
        public void EducationExpenses_TotalAndPrint()
        {
            EducationExpenses wp = Load(new EducationExpenses(_ProfileID));
            Add(wp, "ChildName", "Tom", "Description", "Fees", "AmountPaid", 330m);
            Add(wp, "ChildName", "Tom", "Description", "Books", "AmountPaid", 70m);

            // The same child on two rows still counts twice: 330 + 70 = 400.
            Assert.Equal(400m, wp.TotalAmount);
            Assert.Contains("400.00", Pdf(wp.PrintToPdf));
        }
        #endregion

        #region Child care
        [Fact]
        public void ChildCare_RowsAreStoredAndReloadedWithTheNetPayment()
        {
            SavingChildCare wp = Load(new SavingChildCare(_ProfileID));
            Add(wp, "Description", "Day care", "GrossPayment", 500m, "CCBPaid", 200m);
            // Net payment = 500 gross − 200 CCB paid = 300.
            Assert.Equal(300m, wp.TotalNetPayment);

            wp.SaveRows();
            DataTable stored = TransactionDataHelper.GetTransactionList(wp.ItemID);
            Assert.Equal("Day care", stored.Rows[0]["Text1"]);
            // The row was given no date. The stored Date is 20230701, the first day of this 2024
            // profile year.
            Assert.Equal("20230701", stored.Rows[0]["Date"]);
            // After SaveRows the reloaded row still holds the 300 net payment.
            Assert.Equal(300m, wp.ItemTable.Rows[0]["NetPayment"]);
            Assert.Contains("300.00", Pdf(wp.PrintToPdf));
        }

        [Fact]
        public void ChildCareProviders_AddressSurvivesExportAndImport()
        {
            ChildCareProviders wp = Load(new ChildCareProviders(_ProfileID));
            Add(wp, "ProviderName", "Little Steps", "ProviderAddress", "1 Main St", "Amount", 640m);
            Assert.Equal(640m, wp.TotalPayment);
            Assert.Contains("Little Steps", Pdf(wp.PrintToPdf));

            ChildCareProviders copy = Load(new ChildCareProviders(_ProfileID));
            copy.ImportItem(Part(Xml(wp.ExportLocalXML), "ChildCareProviders"), true);
            Assert.Equal("1 Main St", copy.ItemTable.Rows[0]["ProviderAddress"]);
        }

        [Fact]
        public void ChildCare_PrintsForAJurisdictionOtherThanAustraliaOrUsa()
        {
            // A second profile with jurisdiction UK. The test only asks that the print completes
            // and shows a Total line.
            Profile uk = new Profile { ProfileName = "Jones", ProfileYear = "2024", TaxJurisdiction = "UK" };
            Assert.True(uk.Save());
            ChildCare wp = Load(new ChildCare(uk.ProfileID));
            Add(wp, "Description", "Nursery", "GrossPayment", 500m, "CCBPaid", 200m);

            Assert.Contains("Total", Pdf(wp.PrintToPdf));
        }
        #endregion

        #region Files and budget
        [Fact]
        public void FileAttachments_ImportedFilesPrintAndExport()
        {
            // FileAttachments is built for an owner key, not a profile. Each imported row takes
            // OWNER1 as its OwnerItem.
            FileAttachments files = new FileAttachments("OWNER1");
            // The description arrives escaped twice (&amp;amp;). It prints as Dentist & scan, so
            // the text is decoded once more after the XML parser's own unescaping.
            files.ImportItem("<Files><Version>1</Version><File><FileName>receipt.pdf</FileName><FileDescription>Dentist &amp;amp; scan</FileDescription></File></Files>", false);

            Assert.Equal("OWNER1", files.FilesList.Rows[0]["OwnerItem"]);
            Assert.Contains("Dentist & scan", Pdf(files.PrintToPdf));
            Assert.Contains("<FileName>receipt.pdf</FileName>", Xml(files.ExportLocalXML));
        }

        [Fact]
        public void FileAttachments_RowTickedDeleteIsGoneAfterSaving_AndTheOtherReadsBackDecoded()
        {
            FileAttachments files = new FileAttachments("OWNER1");
            // An empty row is saved first, followed by a row whose description has an apostrophe,
            // an ampersand and quotes.
            files.FilesList.Rows.Add(files.FilesList.NewRow());
            DataRow row = files.FilesList.NewRow();
            row["FileDescription"] = "Dentist's & \"scan\"";
            files.FilesList.Rows.Add(row);
            Assert.True(files.Save());

            // A new instance reloads both rows from storage. Ticking DelRow on the first row and
            // saving removes that row.
            FileAttachments stored = new FileAttachments("OWNER1");
            stored.FilesList.Rows[0]["DelRow"] = true;
            Assert.True(stored.Save());

            // A third load finds one row, the described one, with its text read back unchanged.
            DataTable after = new FileAttachments("OWNER1").FilesList;
            Assert.Equal(1, after.Rows.Count);
            Assert.Equal("Dentist's & \"scan\"", after.Rows[0]["FileDescription"]);
        }

        [Fact]
        public void BudgetSetter_MonthlyEntriesFillTheProfileYear()
        {
            // The start date, 15 January 2023, falls before the profile year, which runs from 1
            // July 2023.
            BudgetSetter budget = new BudgetSetter(_ProfileID, "BUDGET1", "Rent") { BudgetFrequency = "Monthly", BudgetType = "Income", BudgetAmount = 250m, BudgetShare = 40m, BudgetStartDate = new DateTime(2023, 1, 15) };

            // CreateBudgetEntries stores its rows in BudgetTrans under the ProfileDataID given to
            // the constructor, BUDGET1.
            Assert.True(budget.CreateBudgetEntries());
            DataTable stored = new SQLCEDatabase().GetDataTable("SELECT Value4 FROM BudgetTrans WHERE ProfileDataID='BUDGET1'");
            // Monthly entries give twelve rows for the profile year. Value4 holds the share: 250 ×
            // 40% = 100.
            Assert.Equal(12, stored.Rows.Count);
            Assert.Equal(100m, Convert.ToDecimal(stored.Rows[0]["Value4"]));
        }
        #endregion
    }
}
