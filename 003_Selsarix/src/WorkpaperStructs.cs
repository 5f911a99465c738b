/*
 * Plain value records, one for each kind of workpaper row, each holding that row's fields as text
 * with no methods or checks. Every field is a string, including dates, quantities and amounts, so
 * any parsing to numbers or dates happens in the code that fills or reads them. Being structs,
 * they are copied whole on assignment or when passed by value, so changing a copy leaves the
 * original as it was. An instance made with new or default has every field null rather than empty.
 */
using System;

namespace Selsarix
{
    /// <summary>
    /// Each stage has its own Qty and Cost pair as separate text fields; the struct holds no rule
    /// tying the four pairs together.
    /// </summary>
    public struct AssetCostStruct
    {
        public string DateCreated;
        public string Description;
        public string OpeningQty;
        public string OpeningCost;
        public string AdditionQty;
        public string AdditionCost;
        public string ReductionQty;
        public string ReductionCost;
        public string ClosingQty;
        public string ClosingCost;
    }

    public struct AssetSalesStruct
    {
        public string DateCreated;
        public string Description;
        public string SaleQty;
        public string SaleProceeds;
        public string ShareSellingExpenses;
        public string SellingExpenses;
        public string ShareAmount;
    }

    /// <summary>
    /// Dated by DateCreated, while other structs here use Date, so code copying between the two
    /// kinds must map that field by hand.
    /// </summary>
    public struct VehicleExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ExpenseType;
        public string AmountPaid;
    }

    public struct PropertyIncomeStruct
    {
        public string DateCreated;
        public string Description;
        public string PropertyAgentAmount;
        public string OwnerAmount;
        public string TotalAmount;
    }

    /// <summary>
    /// For new UnionStruct(), Date, PayeeName and Amount are all null, so a reader must handle null
    /// before parsing Amount.
    /// </summary>
    public struct UnionStruct
    {
        public string Date;
        public string PayeeName;
        public string Amount;
    }

    /// <summary>
    /// TaxRelatedStruct, OtherExpensesStruct and GiftsStruct have the same five fields as the
    /// expense structs below, but with Date in place of DateCreated.
    /// </summary>
    public struct TaxRelatedStruct
    {
        public string Date;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct ShareIncomeStruct
    {
        public string DateCreated;
        public string Description;
        public string FrankedDividend;
        public string UnfrankedDividend;
        public string FrankingCredit;
        public string TaxWithheld;
    }

    /// <summary>
    /// ShareExpenseStruct, PartnershipExpenseStruct, ManagedFundExpenseStruct and
    /// InterestExpenseStruct declare the same five fields in the same order, yet are distinct
    /// types, so one cannot be assigned to another without copying field by field.
    /// </summary>
    public struct ShareExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct PropertyExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ShareExpenses;
        public string PropertyAgentAmountPaid;
        public string OwnerAmountPaid;
        public string TotalAmountPaid;
        public string ShareAmount;
    }

    /// <summary>
    /// Has no date field, as do ETPStruct, AUOtherPensionsStruct and AUGovPensionsStruct; it holds
    /// only the payer name and two amounts.
    /// </summary>
    public struct PersonalServicesStruct
    {
        public string PayerName;
        public string Amount;
        public string Tax;
    }

    public struct PartnershipExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct OtherIncomeStruct
    {
        public string DateCreated;
        public string Description;
        public string AmountPaid;
    }

    public struct OtherExpensesStruct
    {
        public string Date;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct NetMedicalStruct
    {
        public string DateCreated;
        public string Description;
        public string GrossPayment;
        public string BenefitPaid;
        public string NetPayment;
    }

    public struct ManagedFundExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct InterestIncomeStruct
    {
        public string DateCreated;
        public string Description;
        public string Amount;
        public string ShareAmount;
        public string TaxWithheld;
        public string ShareTaxWithheld;
    }

    public struct InterestExpenseStruct
    {
        public string DateCreated;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    public struct GiftsStruct
    {
        public string Date;
        public string Description;
        public string ShareExpenses;
        public string AmountPaid;
        public string ShareAmount;
    }

    /// <summary>
    /// Keeps the foreign figures and the AmountAUD and TaxAUD figures side by side as text; the
    /// struct performs no conversion with ExchangeRate.
    /// </summary>
    public struct ForeignIncomeStruct
    {
        public string Date;
        public string Description;
        public string IncomeType;
        public string ForeignCurrency;
        public string ForeignAmount;
        public string ForeignTax;
        public string ExchangeRate;
        public string AmountAUD;
        public string TaxAUD;
    }

    /// <summary>
    /// DeductionType is free text like every other field, so nothing here limits it to a fixed set
    /// of values.
    /// </summary>
    public struct EmploymentRelatedStruct
    {
        public string Date;
        public string Description;
        public string DeductionType;
        public string ShareExpenses;
        public string ShareExpensesPrivate;
        public string AmountPaid;
        public string ShareAmountPersonal;
        public string ShareAmountEmployment;
    }

    public struct EducationExpensesStruct
    {
        public string Date;
        public string Description;
        public string ChildName;
        public string AmountPaid;
    }

    public struct ETPStruct
    {
        public string PayerName;
        public string PayerType;
        public string Amount;
        public string Tax;
    }

    public struct ChildCareStruct
    {
        public string Date;
        public string Description;
        public string GrossPayment;
        public string CCBPaid;
        public string NetPayment;
    }

    public struct CapDeprecItemsStruct
    {
        public string Date;
        public string Description;
        public string Supplier;
        public string ShareExpenses;
        public string ShareExpensesPrivate;
        public string AmountPaid;
        public string ShareAmountPrivate;
        public string ShareAmountBusiness;
    }

    public struct BusinessIncomeStruct
    {
        public string DateCreated;
        public string Description;
        public string Amount;
    }

    public struct AllowancesStruct
    {
        public string Date;
        public string Description;
        public string Amount;
    }

    public struct AUOtherPensionsStruct
    {
        public string PayerName;
        public string PayerType;
        public string Amount;
        public string Tax;
        public string UndeductedPrice;
    }

    /// <summary>
    /// CustomerNumber is held as text, so any leading zeros or separators survive unchanged.
    /// </summary>
    public struct AUGovPensionsStruct
    {
        public string PayerName;
        public string BenefitType;
        public string CustomerNumber;
        public string GrossAmount;
        public string TaxWithheld;
    }

}
