using System;

namespace Selsarix.Model
{
    /// <summary>
    /// Base of the receipt model classes such as ReceiptOwner. It holds nothing of its own;
    /// its subclasses are built through its parameterless constructor.
    /// </summary>
    public class ReceiptBase
    {
    }
}
