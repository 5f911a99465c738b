using System;

namespace Selsarix
{
    public class TaxstarException : Exception
    {
    }
}
