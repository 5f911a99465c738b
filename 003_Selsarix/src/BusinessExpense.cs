using System;

namespace Selsarix
{
    internal class BusinessExpense : TableItemBase
    {
    }
}
