/*
 * Every test starts from the profile that the constructor saves, and the workpaper is created
 * against that profile's ID. A test fills the workpaper in one of two ways: from a TX15 fragment,
 * or by adding rows or setting properties. It then checks the computed figures and searches the
 * printed text for amounts formatted with thousands separators and two decimals. Most tests then
 * export XML, cut one element out of it with Part, and import that element into a second instance
 * with ImportItem. This shows that the values survive the round trip.
 */
using System;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// The workpaper classes added for the asset sheets (student loan, fund income, business
    /// expenses, liabilities, US partnership income and the capital summary), each loaded for a
    /// saved profile on a fresh database, filled through the class and checked by its figures, its
    /// report section and its XML.
    /// </summary>
    [Collection("DataFolder")]
    public class WorkpaperClassesTests : DataFolderTest
    {
        /// <summary>
        /// ID of the profile saved in the constructor. Every workpaper in the class is created
        /// against it.
        /// </summary>
        private readonly string _ProfileID;

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test saves and uses its
        /// own profile.
        /// </summary>
        public WorkpaperClassesTests()
        {
            Profile profile = new Profile { ProfileName = "Smith", ProfileYear = "2024" };
            // The save is asserted so that a test fails here, before any workpaper is built, if
            // the profile can't be stored.
            Assert.True(profile.Save());
            _ProfileID = profile.ProfileID;
        }

        [Fact]
        public void StudentLoan_Tx15AmountsArePrintedExportedAndImported()
        {
            StudentLoan wp = Load(new StudentLoan(_ProfileID));
            // The fragment gives HELP 12345.60 and SFSS 800. The print checks below expect
            // 12,345.60 and 800.00, so whole amounts are written with two decimals.
            wp.TX15Import(Tx15("<data_set_1><help>12345.60</help><sfss>800</sfss></data_set_1>"));

            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("12,345.60", text);
            Assert.Contains("800.00", text);

            // The second instance starts empty. Its HELP and SFSS values can only come from the
            // Student element imported from the first instance's export.
            StudentLoan copy = Load(new StudentLoan(_ProfileID, "Student Loan"));
            copy.ImportItem(Part(Xml(wp.ExportLocalXML), "Student"), true);
            Assert.Equal(12345.60m, copy.HELP);
            Assert.Equal(800m, copy.SFSS);
        }

        [Fact]
        public void ManagedFundIncome_Tx15SharesFollowTheOwnership()
        {
            ManagedFundIncome wp = Load(new ManagedFundIncome(_ProfileID, "Growth Fund - 17"));
            // Ownership is set before the TX15 import, and the shares are read after it. That is
            // the order in which these 40% figures are expected.
            wp.Ownership = 40m;
            wp.TX15Import(Tx15("<section_2><primary_production>1000</primary_production>"
                + "<franking_credits>250.50</franking_credits><nz_franking_credit>20</nz_franking_credit></section_2>"));

            // 1,000.00 x 40% = 400.00; 250.50 x 40% = 100.20; 20.00 x 40% = 8.00
            Assert.Equal(400m, wp.SharePrimary);
            Assert.Equal(100.20m, wp.ShareFrankingCredits);
            Assert.Equal(8m, wp.ShareNZFrankingCredits);
            // The printed text carries the whole-fund figure 1,000.00 as well as the 100.20
            // franking share.
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("1,000.00", text);
            Assert.Contains("100.20", text);
        }

        [Fact]
        public void CapitalSummary_GainIsProceedsLessCostAndSellingExpenses_AsOwnedShares()
        {
            CapitalCostBase cost = Load(new CapitalCostBase(_ProfileID, "Acme", "Share Capital Cost"));
            cost.Ownership = 50m;
            // Opening and reduction are the same full parcel of 100 at 9,500.00, so the whole
            // holding is reduced. In the same call, the sale side sells all 100 units.
            Add(cost, "Description", "Parcel 1", "OpeningQty", 100, "OpeningCost", 9500m, "ReductionQty", 100, "ReductionCost", 9500m);
            // DoTotals is called on the cost sheet before its share totals are copied into the
            // summary below.
            cost.DoTotals();
            CapitalSalesBase sales = Load(new CapitalSalesBase(_ProfileID, "Acme", "Share Capital Sales"));
            sales.Ownership = 50m;
            Add(sales, "Description", "Sold parcel 1", "SaleQty", 100, "SaleProceeds", 12000m, "SellingExpenses", 300m);

            CapitalSummaryBase wp = Load(new CapitalSummaryBase(_ProfileID, "Acme", "Share Capital Summary"));
            wp.Ownership = 50m;
            // The summary is given no raw amounts. Each share figure is copied from the sales or
            // cost sheet, and the selling expenses come from the sales sheet's TotalShareAmount.
            wp.SaleProceedsQtyShare = sales.TotalShareSaleQty;
            wp.ReductionQtyShare = cost.TotalShareReductionQty;
            wp.ShareAmountProceeds = sales.TotalShareSaleProceeds;
            wp.ShareAmountReductionCost = cost.TotalShareReductionCost;
            wp.ShareAmountSellingExpenses = sales.TotalShareAmount;

            // Half of 12,000.00 = 6,000.00 less (half of 9,500.00 = 4,750.00 + half of 300.00 = 150.00)
            Assert.Equal(4900m, wp.ShareAmountTotalExpenses);
            Assert.Equal(1100m, wp.ShareAmountGainLoss);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("6,000.00", text);
            Assert.Contains("1,100.00", text);

            // The copy belongs to a different holding, Other, and still reads back the 1,100.00
            // gain from the exported Capital_Summary element.
            CapitalSummaryBase copy = Load(new CapitalSummaryBase(_ProfileID, "Other", "Share Capital Summary"));
            copy.ImportItem(Part(Xml(wp.ExportLocalXML), "Capital_Summary"), true);
            Assert.Equal(1100m, copy.ShareAmountGainLoss);
        }

        [Fact]
        public void BusinessExpense_TotalPrintAndExportImport()
        {
            BusinessExpense wp = Load(new BusinessExpense(_ProfileID, "Corner Store"));
            Add(wp, "Description", "Rent", "AmountPaid", 1200.50m);
            Add(wp, "Description", "Power", "AmountPaid", 99.50m);

            // 1,200.50 + 99.50 = 1,300.00. The total is read straight after adding rows, with no
            // DoTotals call.
            Assert.Equal(1300m, wp.TotalAmount);
            string text = Pdf(wp.PrintToPdf);
            Assert.Contains("Power", text);
            Assert.Contains("1,300.00", text);

            BusinessExpense copy = Load(new BusinessExpense(_ProfileID, "Second Store"));
            copy.ImportItem(Part(Xml(wp.ExportLocalXML), "Business_Expenses"), true);
            // Both rows come through the import, not only the total.
            Assert.Equal(2, copy.ItemTable.Rows.Count);
            Assert.Equal(1300m, copy.TotalAmount);
        }

        [Fact]
        public void Liability_ExportHidesTheAccountNumberUnlessSensitive_AndImportsBack()
        {
            Liability wp = Load(new Liability(_ProfileID, "", "", "property-1"));
            wp.Description = "Home loan";
            // The ampersand shows that the lender name survives XML escaping on export and
            // unescaping on import.
            wp.Lender = "First Bank & Co";
            wp.AccountNumber = "123-456";
            wp.LiabilityAmount = 250000m;
            wp.StartDate = new DateTime(2020, 2, 1);

            // With false, the AccountNumber_e element holds the placeholder. Only the export made
            // with true, which holds 123-456, is used for the round trip.
            Assert.Contains("<AccountNumber_e>[Not exported]</AccountNumber_e>", Xml(x => wp.ExportLocalXML(x, false)));
            string xml = Xml(x => wp.ExportLocalXML(x, true));
            Assert.Contains("123-456", xml);

            Liability copy = Load(new Liability(_ProfileID, "", "", "property-1"));
            copy.ImportItem(Part(xml, "Liability"), true);
            Assert.Equal("First Bank & Co", copy.Lender);
            Assert.Equal("123-456", copy.AccountNumber);
            Assert.Equal(250000m, copy.LiabilityAmount);
            Assert.Equal(new DateTime(2020, 2, 1), copy.StartDate);
            // After import, DisplayName reads Home loan, the Description set above.
            Assert.Equal("Home loan", copy.DisplayName);
        }

        [Fact]
        public void PartnershipIncomeUS_ImportedRowsFillTheirListsAndPrintAsBoxTotals()
        {
            PartnershipIncomeUS wp = Load(new PartnershipIncomeUS(_ProfileID, "Acme LP"));
            // Each ItemRow names its target list in ListType. Two rows go to OtherIncomeList and
            // one to CreditsList. The NoSuchList row matches no list and is not added to either.
            wp.ImportItem("<PartnershipIncomeUS><Royalties>75</Royalties>"
                + "<ItemRow><ListType>PartnerOtherIncomeUS</ListType><IRSCode>A</IRSCode><Amount>100</Amount><ExchangeRate>1</ExchangeRate><AmountConverted>100</AmountConverted></ItemRow>"
                + "<ItemRow><ListType>PartnerOtherIncomeUS</ListType><IRSCode>F</IRSCode><Amount>250.25</Amount><ExchangeRate>1</ExchangeRate><AmountConverted>250.25</AmountConverted></ItemRow>"
                + "<ItemRow><ListType>PartnerCreditsUS</ListType><IRSCode>P</IRSCode><Amount>40</Amount><ExchangeRate>1</ExchangeRate><AmountConverted>40</AmountConverted></ItemRow>"
                + "<ItemRow><ListType>NoSuchList</ListType><Amount>999</Amount></ItemRow></PartnershipIncomeUS>", true);

            Assert.Equal(75m, wp.Royalties);
            Assert.Equal(2, wp.OtherIncomeList.Rows.Count);
            Assert.Single(wp.CreditsList.Rows);
            string text = Pdf(wp.PrintToPdf);
            // Each list prints as one box total: 100 + 250.25 = 350.25 for other income, and 40.00
            // for credits. The 999 from the unmatched row appears nowhere.
            Assert.Contains("350.25", text);
            Assert.Contains("40.00", text);
            Assert.DoesNotContain("999", text);
            // The export writes the ListType back on each row, so a re-import can route the rows
            // again.
            Assert.Contains("<ListType>PartnerCreditsUS</ListType>", Xml(wp.ExportLocalXML));
        }
    }
}
