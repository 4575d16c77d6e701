// Stand-in for the report items of Telerik Reporting: sections, text boxes, pictures, barcodes,
// tables, data sources, parameters and the report itself.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public abstract class ReportItemBase
    {
        protected ReportItemBase()
        {
            Items = new ItemCollection();
            Style = new Style();
            Visible = true;
        }

        public string Name { get; set; }

        public bool Visible { get; set; }

        public ItemCollection Items { get; }

        public Style Style { get; }
    }

    public class ItemCollection : Collection<ReportItemBase>
    {
        /// <summary>The item of that name among the direct children, or null.</summary>
        public ReportItemBase this[string name]
        {
            get { return this.FirstOrDefault(i => i.Name == name); }
        }

        public void AddRange(ReportItemBase[] items)
        {
            foreach (ReportItemBase item in items)
                Add(item);
        }
    }

    public class ReportItem : ReportItemBase
    {
        public PointU Location { get; set; }

        public SizeU Size { get; set; }

        public bool CanGrow { get; set; }

        public bool CanShrink { get; set; }
    }

    public class TextBox : ReportItem
    {
        public TextBox()
        {
            Value = string.Empty;
        }

        /// <summary>Plain text, or an expression such as "=Fields.descripcion".</summary>
        public string Value { get; set; }

        /// <summary>Format of the value, such as "{0:N2}".</summary>
        public string Format { get; set; }
    }

    public class PictureBox : ReportItem
    {
        public object Value { get; set; }
    }

    public class Barcode : ReportItem
    {
        public enum SymbologyType
        {
            Code128,
            Code128A,
            Code128B,
            Code128C,
            Code39,
            Code39Extended,
            Code93,
            EAN8,
            EAN13,
            EAN128,
            UPCA,
            UPCE,
            Codabar,
            Postnet
        }

        public string Value { get; set; }

        public SymbologyType Symbology { get; set; }
    }

    /// <summary>A table whose cells are its items; cells with field expressions repeat per row.</summary>
    public class Table : ReportItem
    {
        public object DataSource { get; set; }
    }

    public abstract class ReportSectionBase : ReportItemBase
    {
        public Unit Height { get; set; }
    }

    public class PageHeaderSection : ReportSectionBase
    {
    }

    public class ReportHeaderSection : ReportSectionBase
    {
    }

    /// <summary>The section printed once per data row.</summary>
    public class DetailSection : ReportSectionBase
    {
        public DetailSection()
        {
            ColumnCount = 1;
        }

        public int ColumnCount { get; set; }

        public Unit ColumnSpacing { get; set; }
    }

    public class ReportFooterSection : ReportSectionBase
    {
    }

    public class PageFooterSection : ReportSectionBase
    {
    }

    public class ObjectDataSource
    {
        public object DataSource { get; set; }

        public string Name { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameterCollection : Collection<ReportParameter>
    {
        /// <summary>The parameter of that name, or null when the report does not define it.</summary>
        public ReportParameter this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class Report : ReportItemBase, ISupportInitialize
    {
        public Report()
        {
            ReportParameters = new ReportParameterCollection();
            PageSettings = new PageSettings();
        }

        /// <summary>An object, a list of rows, or an ObjectDataSource holding either.</summary>
        public object DataSource { get; set; }

        public ReportParameterCollection ReportParameters { get; }

        public PageSettings PageSettings { get; set; }

        public UnitType UnitOfMeasure { get; set; }

        public Unit Width { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public abstract class ReportSource
    {
    }

    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }
}
