using System;

namespace Selsarix.Model
{
    public class ReceiptBase
    {
    }
}
