using System;

namespace Selsarix
{
    /// <summary>
    /// The licence as the About window reads it: the same licence, file and checks as
    /// TaxstarLicense.
    /// </summary>
    public class MivarelLicense : TaxstarLicense
    {
    }
}
