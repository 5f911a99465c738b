using System;

namespace Selsarix
{
    public class MivarelLicense
    {
    }
}
