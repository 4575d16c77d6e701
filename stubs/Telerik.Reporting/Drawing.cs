// Stand-in for Telerik.Reporting.Drawing (Telerik Reporting): units, sizes, margins, page settings
// and the style values that the reports set.
using System.Drawing.Printing;

namespace Telerik.Reporting.Drawing
{
    public enum UnitType
    {
        Pixel,
        Point,
        Mm,
        Cm
    }

    public struct Unit
    {
        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        public UnitType Type { get; }

        public static Unit Point(double value) { return new Unit(value, UnitType.Point); }

        public static Unit Mm(double value) { return new Unit(value, UnitType.Mm); }

        public static Unit Cm(double value) { return new Unit(value, UnitType.Cm); }
    }

    public struct PointU
    {
        public PointU(Unit x, Unit y)
        {
            X = x;
            Y = y;
        }

        public Unit X { get; }

        public Unit Y { get; }
    }

    public struct SizeU
    {
        public SizeU(Unit width, Unit height)
        {
            Width = width;
            Height = height;
        }

        public Unit Width { get; }

        public Unit Height { get; }
    }

    public class MarginsU
    {
        public MarginsU()
        {
        }

        public MarginsU(Unit all) : this(all, all, all, all)
        {
        }

        public MarginsU(Unit left, Unit right, Unit top, Unit bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Unit Left { get; set; }

        public Unit Right { get; set; }

        public Unit Top { get; set; }

        public Unit Bottom { get; set; }
    }

    public class PageSettings
    {
        public PageSettings()
        {
            Margins = new MarginsU();
            PaperKind = PaperKind.A4;
        }

        public bool Landscape { get; set; }

        public MarginsU Margins { get; set; }

        public PaperKind PaperKind { get; set; }
    }

    public enum HorizontalAlign
    {
        Left,
        Center
    }

    public enum VerticalAlign
    {
        Top,
        Middle
    }

    public enum BorderType
    {
        None,
        Solid
    }

    public class BorderStyle
    {
        public BorderType Default { get; set; }
    }

    public class Font
    {
        public Unit Size { get; set; }
    }

    public class Style
    {
        public Style()
        {
            BorderStyle = new BorderStyle();
            Font = new Font();
        }

        public BorderStyle BorderStyle { get; }

        public Font Font { get; }

        public HorizontalAlign TextAlign { get; set; }

        public VerticalAlign VerticalAlign { get; set; }

        public System.Drawing.Color BackgroundColor { get; set; }
    }
}
