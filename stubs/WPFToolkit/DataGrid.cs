// Stand-in for Microsoft.Windows.Controls.DataGrid and its rows and event arguments (WPF Toolkit):
// the framework's DataGrid, with rows, cells and edit events of the toolkit's types.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// The toolkit's DataGrid is a control of its own. This one derives from the framework's
    /// DataGrid, so it also passes wherever a System.Windows.Controls.DataGrid is expected.
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public new event EventHandler<DataGridCellEditEndingEventArgs> CellEditEnding;

        public new event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DataGridRow;
        }

        protected override void OnCellEditEnding(System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            if (CellEditEnding != null)
            {
                var args = new DataGridCellEditEndingEventArgs(e.Column, e.Row, e.EditingElement, e.EditAction);
                CellEditEnding(this, args);
                e.Cancel = args.Cancel;
            }
            base.OnCellEditEnding(e);
        }

        protected override void OnBeginningEdit(System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            if (BeginningEdit != null)
            {
                var args = new DataGridBeginningEditEventArgs(e.Column, e.Row, e.EditingEventArgs);
                BeginningEdit(this, args);
                e.Cancel = args.Cancel;
            }
            base.OnBeginningEdit(e);
        }
    }

    /// <summary>
    /// The framework's row template with a cells presenter that makes toolkit cells, so that a
    /// cell style aimed at the toolkit's DataGridCell applies.
    /// </summary>
    public class DataGridRow : System.Windows.Controls.DataGridRow
    {
        private const string Plantilla =
            "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
            "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
            "xmlns:tk=\"clr-namespace:Microsoft.Windows.Controls;assembly=WPFToolkit\" TargetType=\"{x:Type DataGridRow}\">" +
            "<Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" SnapsToDevicePixels=\"True\">" +
            "<SelectiveScrollingGrid>" +
            "<SelectiveScrollingGrid.ColumnDefinitions><ColumnDefinition Width=\"Auto\" /><ColumnDefinition Width=\"*\" /></SelectiveScrollingGrid.ColumnDefinitions>" +
            "<SelectiveScrollingGrid.RowDefinitions><RowDefinition Height=\"*\" /><RowDefinition Height=\"Auto\" /></SelectiveScrollingGrid.RowDefinitions>" +
            "<tk:DataGridCellsPresenter Grid.Column=\"1\" ItemsPanel=\"{TemplateBinding ItemsPanel}\" SnapsToDevicePixels=\"{TemplateBinding SnapsToDevicePixels}\" />" +
            "<DataGridDetailsPresenter Grid.Column=\"1\" Grid.Row=\"1\" Visibility=\"{TemplateBinding DetailsVisibility}\" " +
            "SelectiveScrollingGrid.SelectiveScrollingOrientation=\"{Binding AreRowDetailsFrozen, ConverterParameter={x:Static SelectiveScrollingOrientation.Vertical}, Converter={x:Static DataGrid.RowDetailsScrollingConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}\" />" +
            "<DataGridRowHeader Grid.RowSpan=\"2\" SelectiveScrollingGrid.SelectiveScrollingOrientation=\"Vertical\" " +
            "Visibility=\"{Binding HeadersVisibility, ConverterParameter={x:Static DataGridHeadersVisibility.Row}, Converter={x:Static DataGrid.HeadersVisibilityConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}\" />" +
            "</SelectiveScrollingGrid></Border></ControlTemplate>";

        private static ControlTemplate _plantilla;

        public DataGridRow()
        {
            if (_plantilla == null)
                _plantilla = (ControlTemplate)XamlReader.Parse(Plantilla);
            // The template is set as a local value, which outranks style setters in WPF. A row
            // style or ItemContainerStyle that sets Template therefore has no effect here, unlike
            // with the toolkit's row.
            Template = _plantilla;
        }
    }

    public class DataGridCellsPresenter : System.Windows.Controls.Primitives.DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridCell();
        }
    }

    public class DataGridCell : System.Windows.Controls.DataGridCell
    {
    }

    public class DataGridCellEditEndingEventArgs : System.Windows.Controls.DataGridCellEditEndingEventArgs
    {
        public DataGridCellEditEndingEventArgs(System.Windows.Controls.DataGridColumn column, System.Windows.Controls.DataGridRow row, FrameworkElement editingElement, System.Windows.Controls.DataGridEditAction editAction)
            : base(column, row, editingElement, editAction)
        {
        }
    }

    public class DataGridBeginningEditEventArgs : System.Windows.Controls.DataGridBeginningEditEventArgs
    {
        public DataGridBeginningEditEventArgs(System.Windows.Controls.DataGridColumn column, System.Windows.Controls.DataGridRow row, RoutedEventArgs editingEventArgs)
            : base(column, row, editingEventArgs)
        {
        }
    }

    /// <summary>
    /// Only a pixel width can be made here. The toolkit's DataGridLength also offers other kinds,
    /// such as Auto and Star, and exposes its value and unit.
    /// </summary>
    public struct DataGridLength
    {
        private readonly System.Windows.Controls.DataGridLength _valor;

        public DataGridLength(double pixels)
        {
            _valor = new System.Windows.Controls.DataGridLength(pixels);
        }

        public static implicit operator System.Windows.Controls.DataGridLength(DataGridLength length)
        {
            return length._valor;
        }
    }

    /// <summary>
    /// This stub exposes neither the item nor the column back. It can only be converted to the
    /// framework's DataGridCellInfo, whereas the toolkit's type offers Item and Column.
    /// </summary>
    public struct DataGridCellInfo
    {
        private readonly System.Windows.Controls.DataGridCellInfo _valor;

        public DataGridCellInfo(object item, System.Windows.Controls.DataGridColumn column)
        {
            _valor = new System.Windows.Controls.DataGridCellInfo(item, column);
        }

        public static implicit operator System.Windows.Controls.DataGridCellInfo(DataGridCellInfo cell)
        {
            return cell._valor;
        }
    }
}
