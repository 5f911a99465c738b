using System;

namespace Selsarix
{
    internal class ManagedFundIncome : ItemBase
    {
    }
}
