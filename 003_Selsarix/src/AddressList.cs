using System;

namespace Selsarix
{
    public class AddressList
    {
    }
}
