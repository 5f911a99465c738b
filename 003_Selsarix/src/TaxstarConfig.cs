using System;

namespace Selsarix
{
    /// <summary>
    /// The program's settings under the name the Taxstar classes use. It is the Mivarel
    /// configuration itself, kept in the same Mivarel.conf, so the validator and key read here
    /// are the ones every other reader of the settings sees.
    /// </summary>
    public class TaxstarConfig : MivarelConfig
    {
    }
}
