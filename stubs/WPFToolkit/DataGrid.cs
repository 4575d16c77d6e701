// Stand-in for Microsoft.Windows.Controls.DataGrid and its rows and event arguments (WPF Toolkit):
// the framework's DataGrid, with rows and edit events of the toolkit's types.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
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

    public class DataGridRow : System.Windows.Controls.DataGridRow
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
