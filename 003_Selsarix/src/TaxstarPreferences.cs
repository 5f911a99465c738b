using System;

namespace Selsarix
{
    public class TaxstarPreferences
    {
    }
}
