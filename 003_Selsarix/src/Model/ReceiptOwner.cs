/*
 * Declares a receipt type that adds nothing to ReceiptBase; its constructor only calls the base
 * constructor.
 */
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows;

namespace Selsarix.Model
{
	/// <summary>
	/// Description of ReceiptOwner.
	/// </summary>
    public class ReceiptOwner : ReceiptBase
    {
        public ReceiptOwner()
            : base()
        {
        }
    }
}
