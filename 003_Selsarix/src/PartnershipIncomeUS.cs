using System;

namespace Selsarix
{
    internal class PartnershipIncomeUS : ItemBase
    {
    }
}
