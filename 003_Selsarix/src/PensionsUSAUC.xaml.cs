using System.Windows.Controls;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for PensionsUSAUC.xaml
    /// Holds the Pensions tab of IncomeUSAUC. No data class holds US pensions (distributions from
    /// pensions have their own tab, DistributionsPensionsUSUC), so the tab shows nothing.
    /// </summary>
    public partial class PensionsUSAUC : UserControl
    {
        public PensionsUSAUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by IncomeUSAUC.SaveData with the other tabs; there is nothing to save.
        /// </summary>
        public void SaveData()
        {
        }
    }
}
