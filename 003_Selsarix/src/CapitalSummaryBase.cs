using System;

namespace Selsarix
{
    internal class CapitalSummaryBase : ItemBase
    {
    }
}
