/*
 * Tests the workpaper classes without going through their ProfileDataHelper save: Stored writes
 * the ProfileData row directly, Load finds it, and each test then imports old-format rows or XML,
 * checks the totals and shares, prints to PDF and exports. RoundTrip is the shared check, in which
 * an export imported into a blank item of a new profile must export exactly the same text again.
 * Imported chains these steps for table workpapers, storing their rows through
 * TransactionDataHelper and reloading them from the database. The small subclasses expose PostSave
 * and CompileItemXML so a test can call them. Tests that switch CurrentCulture restore it in
 * finally, so other tests keep the culture they started with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Selsarix.Tests
{
    /// <summary>
    /// Workpapers M to Z: report sections, XML export and import, old-format (TX15) import, the
    /// totals and shares the classes work out, and table rows stored and listed through
    /// TransactionDataHelper. Saving an item goes through ProfileDataHelper, which names
    /// MessageBox and so cannot run under Mono: stored items are checked by reading them. Each
    /// test has a fresh database (Mono takes the local application data from XDG_DATA_HOME).
    /// </summary>
    [Collection("DataFolder")]
    public class WorkpapersBTests : DataFolderTest
    {

        #region Helpers
        /// <summary>The export as it is written, with no enclosing element, as ImportItem takes it.</summary>
        new static string Xml(Action<XmlTextWriter> export)
        {
            // Without WriteStartDocument or an enclosing element the output is a bare fragment,
            // which is the form ImportItem takes. The new modifier hides an inherited member of
            // the same name.
            var sw = new StringWriter();
            var xw = new XmlTextWriter(sw);
            export(xw);
            // Flush pushes buffered output into the StringWriter; without it, ToString could
            // return incomplete text.
            xw.Flush();
            return sw.ToString();
        }

        /// <summary>Old-format files as they are written, one element a line.</summary>
        static XmlReader Reader(string xml) => XmlReader.Create(new StringReader(xml.Replace("><", ">\n<")));

        /// <summary>
        /// Stores the workpaper's ProfileData row, imports one old-format row into it, stores its
        /// transactions through TransactionDataHelper and returns the workpaper loaded afresh. Its
        /// export, imported into another profile, must export the same again.
        /// </summary>
        static T Imported<T>(Func<string, T> make, Func<T, XmlReader, bool> tx15, Action<T, XmlTextWriter> export, string row)
            where T : TableItemBase
        {
            // Every profile ID is a new GUID, so this item and the one RoundTrip imports into
            // never share rows.
            string p = NewProfile();
            T first = Stored(make(p));
            tx15(first, Reader("<row>" + row + "</row>"));
            // The rows are saved through the helper directly, because the item's own Save would go
            // through ProfileDataHelper.
            Assert.True(TransactionDataHelper.SaveProfileDataTransaction(first.TranList.rmList));
            // A new instance for the same profile must find the same ProfileData row and exactly
            // the one transaction just stored.
            T again = Load(make(p));
            Assert.Equal(first.ItemID, again.ItemID);
            Assert.Equal(1, TransactionDataHelper.GetTransactionList(again.ItemID).Rows.Count);
            RoundTrip(again, make, export);
            return again;
        }

        /// <summary>
        /// Stores the item's ProfileData row as ProfileDataItem.Save would (its helper names
        /// MessageBox), then loads the item, which finds that row.
        /// </summary>
        static T Stored<T>(T item) where T : ItemBase
        {
            // Mirrors what ProfileDataItem.Save writes, with a new GUID as ID and empty Type and
            // XMLData. WorkpaperType and DisplayName come from the item, so Load can find the row
            // again.
            Assert.True(new SQLCEDatabase().Insert("ProfileData", new Dictionary<string, object> {
                { "ID", Guid.NewGuid().ToString() }, { "ProfileID", item.ProfileID }, { "ParentItemID", "" },
                { "RelatedItemID", "" }, { "Workpaper", item.WorkpaperType }, { "DisplayName", item.DisplayName },
                { "Type", "" }, { "XMLData", "" } }));
            return Load(item);
        }

        /// <summary>
        /// Imports the workpaper's export into a fresh one of another profile, checks that it
        /// exports the same and returns it.
        /// </summary>
        static T RoundTrip<T>(T item, Func<string, T> make, Action<T, XmlTextWriter> export) where T : ItemBase
        {
            // The expected text is this item's export. The comparison at the end is a plain string
            // match, so element order, number formats and escaping must all survive the import.
            string xml = Xml(w => export(item, w));
            // The target item belongs to a new profile, so the import cannot lean on anything
            // stored for the source item.
            T back = Load(make(NewProfile()));
            Assert.True(back.ImportItem(xml, false));
            Assert.Equal(xml, Xml(w => export(back, w)));
            return back;
        }

        /// <summary>
        /// A new GUID each call, so items made within one test never collide in the shared
        /// database.
        /// </summary>
        static string NewProfile() => Guid.NewGuid().ToString();

        /// <summary>PostSave is the part of Save after the ProfileData row: rows to transactions and back.</summary>
        internal class SavingUnionFees : UnionFees
        {
            public SavingUnionFees(string strProfileID) : base(strProfileID) { }
            /// <summary>
            /// Runs just the row-saving step of Save, which sends rows to the transactions table
            /// and reads them back.
            /// </summary>
            public void SaveRows() { PostSave(); }
        }

        internal class StoringVehicle : Vehicle
        {
            public StoringVehicle(string strProfileID) : base(strProfileID) { }
            /// <summary>
            /// Returns the XML that would be stored in the item's ProfileData row.
            /// </summary>
            public string StoredXml() { return CompileItemXML(); }
        }

        internal class SavingVehicleLog : VehicleLog
        {
            /// <summary>
            /// The fixed parent name ties every log to one vehicle.
            /// </summary>
            public SavingVehicleLog(string strProfileID) : base(strProfileID, "Falcon - ABC123") { }
            public void SaveRows() { PostSave(); }
        }

        internal class SavingVehicleExpense : VehicleExpense
        {
            public SavingVehicleExpense(string strProfileID) : base(strProfileID, "Falcon - ABC123") { }
            public void SaveRows() { PostSave(); }
        }

        /// <summary>
        /// Saves three rows, ticks the first Del in a later session's instance and saves again:
        /// the other two read back.
        /// </summary>
        static void FirstOfThreeTickedDel<T>(Func<string, T> make, Action<T> save, string column) where T : TableItemBase
        {
            // Three rows are saved in one session. A separate instance then loads them from the
            // database, so Del is ticked on stored rows and not on rows still held in memory.
            string p = NewProfile();
            T first = Stored(make(p));
            foreach (string text in new[] { "Client", "Bank", "Site" })
                Add(first, column, text);
            save(first);

            T later = Load(make(p));
            later.ItemTable.Rows[0]["Del"] = true;
            // The surviving values are captured before the save, because saving can change the
            // table's rows.
            object[] kept = { later.ItemTable.Rows[1][column], later.ItemTable.Rows[2][column] };
            save(later);

            DataTable back = Load(make(p)).ItemTable;
            // Both sides are sorted, so the check does not depend on the order in which rows come
            // back.
            Assert.Equal(kept.OrderBy(o => o), back.AsEnumerable().Select(r => r[column]).OrderBy(o => o));
        }
        #endregion

        #region Item workpapers
        [Fact]
        public void ManagedFundExportsImportsAndPrints()
        {
            // The name holds an ampersand to test escaping. Ownership has five decimals and is
            // expected to print with four, as 33.3333.
            var fund = Load(new ManagedFund(NewProfile()) { Name = "Growth & Income", Code = "GRF01", Number = "N-77", Ownership = 33.33333m });
            var back = RoundTrip(fund, p => new ManagedFund(p), (f, w) => f.ExportLocalXML(w));
            Assert.Equal("Growth & Income", back.Name);
            string text = Pdf(back.PrintToPdf);
            Assert.Contains("GRF01", text);
            Assert.Contains("33.3333", text);
        }

        [Fact]
        public void ManagedFundCapitalGainSharesFollowOwnership()
        {
            // Indexed 1,000 + discount 500 + other 250 = 1,750; at 40% the shares are 400, 200,
            // 100 and 700, and a net gain of 900 gives 360.
            var gain = Load(new ManagedFundCapitalGain(NewProfile()) { Ownership = 40 });
            // Ownership is set before the import, so the shares in the comment above are worked
            // out at 40%.
            gain.TX15Import(Reader("<section_3><gross_indexed>1000</gross_indexed><gross_discount>500</gross_discount>" +
                "<gross_other>250</gross_other><net_capital_gain>900</net_capital_gain></section_3>"));
            Assert.Equal(1750m, gain.GrossTotal);
            Assert.Equal(700m, gain.ShareGrossTotal);
            Assert.Equal(360m, gain.ShareNetGain);
            var back = RoundTrip(gain, p => new ManagedFundCapitalGain(p), (g, w) => g.ExportLocalXML(w));
            string text = Pdf(back.PrintToPdf);
            Assert.Contains("1,750.00", text);
            Assert.Contains("360.00", text);
        }

        [Fact]
        public void OtherAssetExportsImportsAndPrints()
        {
            var asset = Load(new OtherAsset(NewProfile()) { Name = "Painting", Description = "Oil", Ownership = 50 });
            var back = RoundTrip(asset, p => new OtherAsset(p), (a, w) => a.ExportLocalXML(w));
            Assert.Contains("Painting", Pdf(back.PrintToPdf));

            // Exported with a decimal point, imported under a comma-decimal culture.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // The export uses a point as the decimal separator. Under de-DE a
                // culture-dependent parse would read that point differently, so the 12.5 read back
                // shows the import does not depend on culture.
                CultureInfo.CurrentCulture = new CultureInfo("en-AU");
                asset.Ownership = 12.5m;
                string xml = Xml(w => asset.ExportLocalXML(w));
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var moved = Load(new OtherAsset(NewProfile()));
                Assert.True(moved.ImportItem(xml, false));
                Assert.Equal(12.5m, moved.Ownership);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PersonalDetails_BirthDateExportedUnderOneCultureIsImportedUnderAnother()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // 3 April 1980 has a day and a month that are both valid months, so reading it in
                // en-AU day-first order instead of en-US month-first order would give 4 March
                // rather than an error.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                var person = Load(new PDPersonalDetails(NewProfile()));
                person.DOB = new DateTime(1980, 4, 3);
                string xml = Xml(w => person.ExportLocalXML(w));
                CultureInfo.CurrentCulture = new CultureInfo("en-AU");
                var back = Load(new PDPersonalDetails(NewProfile()));
                Assert.True(back.ImportItem(xml, false));
                Assert.Equal(new DateTime(1980, 4, 3), back.DOB);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PartnershipExportsImportsAndPrints()
        {
            var firm = Load(new Partnership(NewProfile()) { Name = "Smithco", Description = "Farming", Ownership = 25 });
            // Partnership's export and print take an extra false argument that the other
            // workpapers here do not. Ownership 25 prints as 25.0000.
            var back = RoundTrip(firm, p => new Partnership(p), (f, w) => f.ExportLocalXML(w, false));
            string text = Pdf(s => back.PrintToPdf(s, false));
            Assert.Contains("Farming", text);
            Assert.Contains("25.0000", text);
        }

        [Fact]
        public void PartnershipIncomeSharesFollowOwnership()
        {
            // Primary 1,250.00 at 40% is 500.00; non-primary -300.00 is -120.00.
            var income = Load(new PartnershipIncome(NewProfile()) { Primary = 1250, NonPrimary = -300 });
            // Ownership is set after the amounts, and the shares still follow, so they are worked
            // out when read.
            income.Ownership = 40;
            Assert.Equal(500m, income.SharePrimary);
            Assert.Equal(-120m, income.ShareNonPrimary);
            var back = RoundTrip(income, p => new PartnershipIncome(p), (i, w) => i.ExportLocalXML(w));
            Assert.Equal(500m, back.SharePrimary);
            Assert.Contains("500.00", Pdf(back.PrintToPdf));
        }

        [Fact]
        public void PaymentSummaryExportsImportsAndPrints()
        {
            // GrossPayments is a double here, and it prints with a thousands separator as
            // 52,000.50.
            var summary = Load(new PaymentSummary(NewProfile()) { Employer = "Acme", GrossPayments = 52000.5, TaxWithheld = 9800 });
            var back = RoundTrip(summary, p => new PaymentSummary(p), (s, w) => s.ExportLocalXML(w));
            string text = Pdf(back.PrintToPdf);
            Assert.Contains("52,000.50", text);
            Assert.Contains("9,800.00", text);

            var imported = Load(new PaymentSummary(NewProfile()));
            // The old-format section lists its fields in a different order from the export, and
            // 52000.50 is read back as 52000.5.
            imported.TX15Import(Tx15("<section_1><employer_name>Acme</employer_name><tax_withheld>9800</tax_withheld>"
                + "<gross_payments>52000.50</gross_payments></section_1>"));
            Assert.Equal(9800, imported.TaxWithheld);
            Assert.Equal(52000.5, imported.GrossPayments);
        }

        [Fact]
        public void PropertyExportsImportsAndPrints()
        {
            var house = Load(new Property(NewProfile()) { PurchasePrice = 450000 });
            // The street is set on the PropertyAddress object but read back through the item's
            // Address property. The price prints without a thousands separator.
            house.PropertyAddress.AddressStreet = "12 High St";
            var back = RoundTrip(house, p => new Property(p), (h, w) => h.ExportLocalXML(w));
            Assert.Equal("12 High St", back.Address);
            Assert.Contains("450000.00", Pdf(back.PrintToPdf));
        }

        [Fact]
        public void PropertyInsuranceExportsImportsAndPrints()
        {
            // The two extra constructor arguments are given the same values again in RoundTrip's
            // factory, so the blank item matches the original.
            var policy = Load(new PropertyInsurance(NewProfile(), "Cover", "") { Insurer = "Safeco", PremiumAmount = 1234.5m });
            var back = RoundTrip(policy, p => new PropertyInsurance(p, "Cover", ""), (i, w) => i.ExportLocalXML(w));
            Assert.Contains("1234.50", Pdf(back.PrintToPdf));
        }

        [Fact]
        public void ShareExportsImportsAndPrints()
        {
            var share = Load(new Share(NewProfile()) { Name = "BHP", SRN = "X123", Ownership = 60 });
            var back = RoundTrip(share, p => new Share(p), (s, w) => s.ExportLocalXML(w));
            Assert.Contains("60.0000", Pdf(back.PrintToPdf));
        }

        [Fact]
        public void VehicleImportWorksOutDistanceAndPartYear()
        {
            // 16,000 - 1,000 = 15,000 km; bought inside the profile's year (1/7/2019 to
            // 30/6/2020), so it was not held for the full year.
            var profile = new Profile { ProfileName = "Lee", ProfileYear = "2020" };
            // The profile is saved for year 2020 so the vehicle has a period (1/7/2019 to
            // 30/6/2020) to compare its purchase date with.
            Assert.True(profile.Save());
            var car = Load(new Vehicle(profile.ProfileID));
            car.TX15Import(Reader("<section_1><motor_vehicle_make>Falcon</motor_vehicle_make><registration_number>ABC123</registration_number>" +
                "<date_purchased>2019-08-15</date_purchased><opening_odometer>1000</opening_odometer><closing_odometer>16000</closing_odometer></section_1>"));
            // The distance is worked out on import from the two odometer readings, and a purchase
            // date inside the period clears FullYear.
            Assert.Equal(15000m, car.Distance);
            Assert.False(car.FullYear);
            var back = RoundTrip(car, p => new Vehicle(p), (v, w) => v.ExportLocalXML(w));
            string text = Pdf(back.PrintToPdf);
            Assert.Contains("15,000.0", text);
            Assert.Contains("From:", text);
        }

        [Fact]
        public void VehiclePeriodDatesSurviveTheStoredXml()
        {
            // StartDate and EndDate are written into the stored XML and must come back exactly
            // when another profile's vehicle imports it.
            var car = Load(new StoringVehicle(NewProfile()));
            car.StartDate = new DateTime(2019, 8, 15);
            car.EndDate = new DateTime(2020, 3, 31);
            var back = Load(new Vehicle(NewProfile()));
            Assert.True(back.ImportItem(car.StoredXml(), false));
            Assert.Equal(new DateTime(2019, 8, 15), back.StartDate);
            Assert.Equal(new DateTime(2020, 3, 31), back.EndDate);
        }
        #endregion

        #region Table workpapers
        [Fact]
        public void ManagedFundExpenseRowsStoredListedAndPrinted()
        {
            // A 50% share of the 80 paid gives the 40 asserted below, which matches the
            // share_expenses value in the row.
            var exp = Imported(p => new ManagedFundExpense(p, "Fund A"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Fees</description><share_percentage_expenses>50</share_percentage_expenses><amount_paid>80</amount_paid><share_expenses>40</share_expenses>");
            Assert.Equal(80m, exp.TotalAmount);
            Assert.Equal(40m, exp.TotalShareAmount);
            Assert.Contains("Fees", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void MiscIncomeUSAImportedRowsTotalAndPrint()
        {
            var misc = Load(new MiscIncomeUSA(NewProfile(), "Misc"));
            // Two Item elements are imported. The totals add them: 700 + 300 = 1,000 paid and 70 +
            // 30 = 100 federal tax.
            Assert.True(misc.ImportItem("<MiscIncomeUS><Item><ID>m1</ID><PayerName>Acme</PayerName><AmountPaid>700</AmountPaid>" +
                "<FederalTax>70</FederalTax><StateTax>7</StateTax></Item><Item><ID>m2</ID><PayerName>Beta</PayerName>" +
                "<AmountPaid>300</AmountPaid><FederalTax>30</FederalTax><StateTax>3</StateTax></Item></MiscIncomeUS>", false));
            Assert.Equal(1000m, misc.TotalAmount);
            Assert.Equal(100m, misc.TotalFederalTax);
            // RoundTrip's returned item is not used. The PDF is printed from the original, which
            // prints the total with a thousands separator.
            RoundTrip(misc, p => new MiscIncomeUSA(p, "Misc"), (m, w) => m.ExportLocalXML(w, false));
            Assert.Contains("1,000.00", Pdf(misc.PrintToPdf));
        }

        [Fact]
        public void NetMedicalExpensesRowsStoredListedAndPrinted()
        {
            // Gross 900 less a rebate of 300 leaves the net 600 that TotalNet reports, while
            // TotalBenefit is the rebate.
            var med = Imported(p => new NetMedicalExpenses(p, "Medical"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Dentist</description><gross_amount>900</gross_amount><rebate>300</rebate><net_payment>600</net_payment>");
            Assert.Equal(300m, med.TotalBenefit);
            Assert.Equal(600m, med.TotalNet);
            Assert.Contains("Dentist", Pdf(med.PrintToPdf));
        }

        [Fact]
        public void OtherCreditsImportedRowsTotalAndPrint()
        {
            var credits = Load(new OtherCredits(NewProfile(), "Credits"));
            // Amounts 150 + 250 = 400. The spouse column adds 50 + 0 = 50.
            Assert.True(credits.ImportItem("<OtherCredits><Item><ID>c1</ID><CreditType>Zone</CreditType><Amount>150</Amount>" +
                "<AmountSpouse>50</AmountSpouse></Item><Item><ID>c2</ID><CreditType>Senior</CreditType><Amount>250</Amount>" +
                "<AmountSpouse>0</AmountSpouse></Item></OtherCredits>", false));
            Assert.Equal(400m, credits.TotalAmount);
            Assert.Equal(50m, credits.TotalAmountSpouse);
            RoundTrip(credits, p => new OtherCredits(p, "Credits"), (c, w) => c.ExportLocalXML(w));
            Assert.Contains("400.00", Pdf(credits.PrintToPdf));
        }

        [Fact]
        public void OtherExpensesShareFollowsEditedAmount()
        {
            // 40% of 250.00 is 100.00 as imported; editing the amount to 300.00 makes it 120.00.
            var other = Imported(p => new OtherExpenses(p), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Agent</description><share_percentage_expenses>40</share_percentage_expenses><amount_paid>250</amount_paid><share_expenses>100</share_expenses>");
            Assert.Equal(100m, other.TotalShareAmount);
            // TotalShareAmount is worked out again from the row's current AmountPaid and
            // percentage, not kept from the imported share_expenses.
            other.ItemTable.Rows[0]["AmountPaid"] = 300m;
            Assert.Equal(120m, other.TotalShareAmount);
            Assert.Contains("120.00", Pdf(other.PrintToPdf));
        }

        [Fact]
        public void OtherIncomeRowsStoredListedAndPrinted()
        {
            var income = Imported(p => new OtherIncome(p), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Prize</description><gross_amount>1500</gross_amount>");
            Assert.Equal(1500m, income.TotalAmount);
            Assert.Contains("Prize", Pdf(income.PrintToPdf));
        }

        [Fact]
        public void PartnershipExpenseRowsStoredListedAndPrinted()
        {
            // A 25% share of 400 paid is the imported 100.
            var exp = Imported(p => new PartnershipExpense(p, "Smithco"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Fuel</description><share_percentage_expenses>25</share_percentage_expenses><amount_paid>400</amount_paid><share_expenses>100</share_expenses>");
            Assert.Equal(400m, exp.TotalAmount);
            Assert.Equal(100m, exp.TotalShareAmount);
            Assert.Contains("Fuel", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void PersonalServicesRowsStoredListedAndPrinted()
        {
            // There is no description field: the payer name is what the PDF is checked for.
            var psi = Imported(p => new PersonalServices(p), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<payer_name>Client</payer_name><gross_amount>5000</gross_amount><tax_withheld>1000</tax_withheld>");
            Assert.Equal(5000m, psi.TotalAmount);
            Assert.Equal(1000m, psi.TotalTax);
            Assert.Contains("Client", Pdf(psi.PrintToPdf));
        }

        [Fact]
        public void PropertyExpenseTotalAndShareFromAgentAndOwner()
        {
            // Agent 120 + owner 80 = 200 paid; a 25% share of it is 50.
            var exp = Imported(p => new PropertyExpense(p, "12 High St"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Rates</description><share_percentage_expenses>25</share_percentage_expenses><property_agent_amount>120</property_agent_amount><owner_amount>80</owner_amount>");
            Assert.Equal(200m, exp.TotalPayment);
            Assert.Equal(50m, exp.TotalShare);
            Assert.Contains("50.00", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void PropertyIncomeSharesFollowOwnership()
        {
            // Agent 1,000 + owner 500 = 1,500 rent; a 40% owner's share is 600.
            var rent = Imported(p => new PropertyIncome(p, "12 High St"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Rent</description><property_agent_amount>1000</property_agent_amount><owner_amount>500</owner_amount>");
            // The import happens at the default ownership, so after Ownership is changed DoTotals
            // has to run before the share reflects 40%.
            rent.Ownership = 40;
            rent.DoTotals();
            Assert.Equal(1500m, rent.TotalAmount);
            Assert.Equal(600m, rent.ShareTotalAmount);
            Assert.Contains("600.00", Pdf(rent.PrintToPdf));
        }

        [Fact]
        public void ShareExpenseRowsStoredListedAndPrinted()
        {
            var exp = Imported(p => new ShareExpense(p, "BHP - X123"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Brokerage</description><share_percentage_expenses>50</share_percentage_expenses><amount_paid>30</amount_paid><share_expenses>15</share_expenses>");
            Assert.Equal(15m, exp.TotalShareAmount);
            Assert.Contains("Brokerage", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void ShareIncomeSharesFollowOwnership()
        {
            // Franked 700 and credit 300 at 50% give 350 and 150.
            var div = Imported(p => new ShareIncome(p, "BHP - X123"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Final</description><franked_dividend>700</franked_dividend><unfranked_dividend>100</unfranked_dividend><franking_credit>300</franking_credit>");
            // As with rent, the share needs DoTotals after the ownership change. The unfranked 100
            // only feeds its own total.
            div.Ownership = 50;
            div.DoTotals();
            Assert.Equal(700m, div.TotalFrankedDividend);
            Assert.Equal(100m, div.TotalUnfrankedDividend);
            Assert.Equal(350m, div.ShareTotalFrankedDividend);
            Assert.Equal(150m, div.ShareTotalFrankingCredit);
            Assert.Contains("350.00", Pdf(div.PrintToPdf));
        }

        [Fact]
        public void TaxRelatedExpensesRowsStoredListedAndPrinted()
        {
            // At 100% the share equals the 220 paid.
            var exp = Imported(p => new TaxRelatedExpenses(p), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Agent</description><share_percentage_expenses>100</share_percentage_expenses><amount_paid>220</amount_paid><share_expenses>220</share_expenses>");
            Assert.Equal(220m, exp.TotalShareAmount);
            Assert.Contains("220.00", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void UnionFeesKeepTheImportedDate()
        {
            var fees = Imported(p => new UnionFees(p), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<date>2019-09-15</date><description>Union</description><amount>480</amount>");
            // The old-format date must end up in the row as a DateTime, not as text.
            Assert.Equal(new DateTime(2019, 9, 15), fees.ItemTable.Rows[0].Field<DateTime>("Date"));
            Assert.Equal(480m, fees.TotalAmount);
            Assert.Contains("480.00", Pdf(fees.PrintToPdf));
        }

        [Fact]
        public void UnionFeesRowTickedDelIsGoneAfterSaving()
        {
            var fees = Load(new SavingUnionFees(NewProfile()));
            // Rows are added with column and value pairs. PayeeName is stored as the transaction's
            // Text1, which the final check reads.
            Add(fees, "PayeeName", "Union", "Amount", 480m);
            Add(fees, "PayeeName", "Guild", "Amount", 120m);
            Add(fees, "PayeeName", "Typo", "Amount", 1m);
            // The third row is ticked Del before its first save, so it is never kept.
            fees.ItemTable.Rows[2]["Del"] = true;
            fees.SaveRows();
            // The value is read after the first save, because the rows' positions may have changed
            // by then.
            object kept = fees.ItemTable.Rows[1]["PayeeName"];
            // Ticks the first stored row for deletion in the same instance. Only the row whose
            // value was captured may remain.
            fees.ItemTable.Rows[0]["Del"] = true;
            fees.SaveRows();

            DataTable stored = TransactionDataHelper.GetTransactionList(fees.ItemID);
            Assert.Equal(1, stored.Rows.Count);
            Assert.Equal(kept, stored.Rows[0]["Text1"]);
        }

        [Fact]
        public void VehicleExpenseRowsStoredListedAndPrinted()
        {
            var exp = Imported(p => new VehicleExpense(p, "Falcon - ABC123"), (w, r) => w.TX15Import(r), (w, x) => w.ExportLocalXML(x),
                "<description>Service</description><amount>350</amount>");
            Assert.Equal(350m, exp.TotalAmount);
            Assert.Contains("Service", Pdf(exp.PrintToPdf));
        }

        [Fact]
        public void VehicleLogAndExpenseRowTickedDelInALaterSessionIsGone()
        {
            // The same three-row, later-session check runs for logs keyed on Purpose and for
            // expenses keyed on Description.
            FirstOfThreeTickedDel(p => new SavingVehicleLog(p), l => l.SaveRows(), "Purpose");
            FirstOfThreeTickedDel(p => new SavingVehicleExpense(p), e => e.SaveRows(), "Description");
        }

        [Fact]
        public void VehicleLogDistanceFromOdometer()
        {
            // 10,250 - 10,000 = 250 km; an end reading below the start is raised to it.
            var log = Load(new VehicleLog(NewProfile(), "Falcon - ABC123"));
            // A trip added straight into the table, with both dates on the same day.
            DataRow trip = log.ItemTable.NewRow();
            trip["Purpose"] = "Client";
            trip["From"] = trip["To"] = new DateTime(2019, 8, 1);
            trip["StartOdo"] = 10000m;
            trip["EndOdo"] = 10250m;
            log.ItemTable.Rows.Add(trip);
            Assert.Equal(250m, log.TotalDistance);
            RoundTrip(log, p => new VehicleLog(p, "Falcon - ABC123"), (l, w) => l.ExportLocalXML(w));
            // Setting an end reading below the start is caught when the row changes and raised to
            // the start of 10,000, which makes the distance 0.
            trip["EndOdo"] = 9000m;
            Assert.Equal(10000m, trip["EndOdo"]);
            Assert.Equal(0m, log.TotalDistance);
            Assert.Contains("Client", Pdf(log.PrintToPdf));
        }
        #endregion

        #region Old-format import helpers
        [Fact]
        public void TX15ParseDateAndStripString()
        {
            var fallback = new DateTime(2014, 7, 1);
            // Dates are read day first: 15/03/2014 is 15 March. When the day and month are not
            // numbers, the result is 1 July of the given year rather than the fallback.
            Assert.Equal(new DateTime(2014, 3, 15), TX15Importer.ParseDate("15/03/2014", fallback));
            Assert.Equal(new DateTime(2014, 7, 1), TX15Importer.ParseDate("x/y/2014", new DateTime(2014, 1, 1)));
            // An ISO-style date is not read, and the fallback is returned.
            Assert.Equal(fallback, TX15Importer.ParseDate("2014-03-15", fallback));
            // StripString removes the dollar sign, the thousands comma and the trailing CR LF.
            Assert.Equal("1234.50", TX15Importer.StripString("$1,234.50\r\n"));
        }

        [Fact]
        public void TX15ProfileCreatedForAJulyToJuneYear()
        {
            DataTable list = TX15ImportHelper.GetEmptyV15ProfileTable();
            DataRow row = list.NewRow();
            row["DisplayName"] = "Smith";
            row["Year"] = "2015";
            // Year 2015 names the year that ends on 30 June 2015, so the profile runs from 1 July
            // 2014.
            var profile = new Profile(TX15ImportHelper.CreateV15Profile(row));
            Assert.Equal("Smith", profile.ProfileName);
            Assert.Equal(new DateTime(2014, 7, 1), profile.StartDate);
            Assert.Equal(new DateTime(2015, 6, 30), profile.EndDate);
        }
        #endregion
    }
}
