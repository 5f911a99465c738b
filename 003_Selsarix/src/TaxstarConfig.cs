using System;

namespace Selsarix
{
    public class TaxstarConfig
    {
    }
}
