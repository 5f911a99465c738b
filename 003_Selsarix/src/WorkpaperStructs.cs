using System;

namespace Selsarix
{
    public struct AssetCostStruct
    {
    }

    public struct AssetSalesStruct
    {
    }

    public struct VehicleExpenseStruct
    {
    }

    public struct PropertyIncomeStruct
    {
    }

    public struct UnionStruct
    {
    }

    public struct TaxRelatedStruct
    {
    }

    public struct ShareIncomeStruct
    {
    }

    public struct ShareExpenseStruct
    {
    }

    public struct PropertyExpenseStruct
    {
    }

    public struct PersonalServicesStruct
    {
    }

    public struct PartnershipExpenseStruct
    {
    }

    public struct OtherIncomeStruct
    {
    }

    public struct OtherExpensesStruct
    {
    }

    public struct NetMedicalStruct
    {
    }

    public struct ManagedFundExpenseStruct
    {
    }

    public struct InterestIncomeStruct
    {
    }

    public struct InterestExpenseStruct
    {
    }

    public struct GiftsStruct
    {
    }

    public struct ForeignIncomeStruct
    {
    }

    public struct EmploymentRelatedStruct
    {
    }

    public struct EducationExpensesStruct
    {
    }

    public struct ETPStruct
    {
    }

    public struct ChildCareStruct
    {
    }

    public struct CapDeprecItemsStruct
    {
    }

    public struct BusinessIncomeStruct
    {
    }

    public struct AllowancesStruct
    {
    }

    public struct AUOtherPensionsStruct
    {
    }

    public struct AUGovPensionsStruct
    {
    }

}
