// Stand-in for the WPF Toolkit (assembly WPFToolkit, namespace Microsoft.Windows.Controls), which is
// not served: its DataGrid, the column types and DataGridCell that 003 uses, and DatePicker, built on
// WPF's own DataGrid and DatePicker. The grid's rows make toolkit DataGridCells, so a toolkit text
// column's GenerateElement/GenerateEditingElement overrides get the cell in the toolkit's type.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        // WPF's own row template, with the cells presenter swapped for one that makes toolkit cells.
        private static readonly System.Windows.Controls.ControlTemplate RowTemplate = (System.Windows.Controls.ControlTemplate)((ResourceDictionary)Application.LoadComponent(
            new Uri("/WPFToolkit;component/DataGridRowTemplate.xaml", UriKind.Relative)))["RowTemplate"];

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new System.Windows.Controls.DataGridRow { Template = RowTemplate };
        }
    }

    public class DataGridCell : System.Windows.Controls.DataGridCell
    {
    }

    internal class DataGridCellsPresenter : System.Windows.Controls.Primitives.DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridCell();
        }
    }

    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
        protected sealed override FrameworkElement GenerateElement(System.Windows.Controls.DataGridCell cell, object dataItem)
        {
            return GenerateElement((DataGridCell)cell, dataItem);
        }

        protected sealed override FrameworkElement GenerateEditingElement(System.Windows.Controls.DataGridCell cell, object dataItem)
        {
            return GenerateEditingElement((DataGridCell)cell, dataItem);
        }

        protected virtual FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateElement(cell, dataItem);
        }

        protected virtual FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateEditingElement(cell, dataItem);
        }
    }

    public class DataGridTemplateColumn : System.Windows.Controls.DataGridTemplateColumn
    {
    }

    public class DataGridComboBoxColumn : System.Windows.Controls.DataGridComboBoxColumn
    {
    }

    public class DataGridCheckBoxColumn : System.Windows.Controls.DataGridCheckBoxColumn
    {
    }

    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
