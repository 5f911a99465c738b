using System;

namespace Selsarix
{
    public class AddressBase
    {
    }
}
