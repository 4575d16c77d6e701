// Stand-in for Telerik.Reporting.Processing (Telerik Reporting): turns a report into the lines of
// text it shows, "prints" them to a recorded printer and exports them as a plain PDF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Telerik.Reporting.Processing
{
    /// <summary>What one PrintReport call sent to the printer.</summary>
    public class PrintedReport
    {
        public string PrinterName { get; set; }

        public int Copies { get; set; }

        public string ReportName { get; set; }

        public IList<string> Lines { get; set; }
    }

    public class RenderingResult
    {
        public byte[] DocumentBytes { get; set; }
    }

    public class ReportProcessor
    {
        private static readonly List<PrintedReport> _printed = new List<PrintedReport>();

        /// <summary>Every report printed in this process, oldest first.</summary>
        public static IList<PrintedReport> PrintedReports
        {
            get { lock (_printed) return _printed.ToArray(); }
        }

        /// <summary>
        /// Nothing reaches a printer. The printer name, copy count and rendered lines are only
        /// appended to PrintedReports, whereas Telerik's ReportProcessor sends the report to the
        /// printer. If reading the settings throws, the report is still recorded with a null
        /// printer and one copy.
        /// </summary>
        public void PrintReport(ReportSource reportSource, PrinterSettings printerSettings)
        {
            Report report = GetReport(reportSource);
            string printer = null;
            int copies = 1;
            if (printerSettings != null)
            {
                try
                {
                    printer = printerSettings.PrinterName;
                    copies = printerSettings.Copies;
                }
                catch (Exception)
                {
                }
            }
            PrintedReport printed = new PrintedReport { PrinterName = printer, Copies = copies, ReportName = report.Name, Lines = Render(report) };
            lock (_printed) _printed.Add(printed);
        }

        /// <summary>A PDF document of the report's lines (the only format asked for).</summary>
        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            // Format and deviceInfo are ignored, so every format name gives the same text-only
            // PDF. Telerik renders the format asked for and keeps the report's layout.
            return new RenderingResult { DocumentBytes = SimplePdf.Write(Render(GetReport(reportSource))) };
        }

        private static Report GetReport(ReportSource reportSource)
        {
            InstanceReportSource instance = reportSource as InstanceReportSource;
            if (instance == null || instance.ReportDocument == null)
                throw new ArgumentException("The report source holds no report.", "reportSource");
            return instance.ReportDocument;
        }

        /// <summary>The text of every visible item, in order; a detail section repeats per data row.</summary>
        private static IList<string> Render(Report report)
        {
            List<string> lines = new List<string>();
            object data = Unwrap(report.DataSource);
            // Items become lines in collection order within three bands: headers, then other
            // items, then footers. Location and Size play no part here, unlike Telerik, which lays
            // items out where they are placed.
            foreach (ReportItemBase item in report.Items.OrderBy(Position))
            {
                if (item is DetailSection && data is IEnumerable && !(data is string))
                {
                    foreach (object row in (IEnumerable)data)
                        RenderItem(item, row, report, lines);
                }
                else
                {
                    RenderItem(item, data, report, lines);
                }
            }
            return lines;
        }

        /// <summary>Headers print first, then the detail, then the footers.</summary>
        private static int Position(ReportItemBase section)
        {
            if (section is PageHeaderSection || section is ReportHeaderSection)
                return 0;
            if (section is ReportFooterSection || section is PageFooterSection)
                return 2;
            return 1;
        }

        private static void RenderItem(ReportItemBase item, object data, Report report, List<string> lines)
        {
            if (!item.Visible)
                return;
            if (item is TextBox)
            {
                TextBox textBox = (TextBox)item;
                AddLine(lines, Evaluate(textBox.Value, textBox.Format, data, report));
            }
            else if (item is Barcode)
            {
                AddLine(lines, Evaluate(((Barcode)item).Value, null, data, report));
            }
            else if (item is Table)
            {
                RenderTable((Table)item, data, report, lines);
            }
            else
            {
                foreach (ReportItemBase child in item.Items)
                    RenderItem(child, data, report, lines);
            }
        }

        private static void RenderTable(Table table, object data, Report report, List<string> lines)
        {
            List<TextBox> header = new List<TextBox>();
            List<TextBox> cells = new List<TextBox>();
            foreach (ReportItemBase item in table.Items)
            {
                TextBox textBox = item as TextBox;
                if (textBox == null || !textBox.Visible)
                    continue;
                // Table cells are sorted by their text alone here. A box whose value starts with
                // "=Fields." repeats per row, and every other visible box goes on one header line,
                // joined with " | ". Telerik instead builds the table from its rows, columns and
                // groups.
                if (textBox.Value != null && textBox.Value.Trim().StartsWith("=Fields.", StringComparison.Ordinal))
                    cells.Add(textBox);
                else
                    header.Add(textBox);
            }
            AddLine(lines, Join(header, null, report));
            object rows = Unwrap(table.DataSource);
            if (rows is IEnumerable && !(rows is string))
            {
                foreach (object row in (IEnumerable)rows)
                    AddLine(lines, Join(cells, row, report));
            }
            else if (rows != null)
            {
                AddLine(lines, Join(cells, rows, report));
            }
        }

        private static string Join(List<TextBox> boxes, object data, Report report)
        {
            List<string> values = new List<string>();
            foreach (TextBox box in boxes)
            {
                string value = Evaluate(box.Value, box.Format, data, report);
                if (!string.IsNullOrEmpty(value))
                    values.Add(value);
            }
            return string.Join(" | ", values);
        }

        private static void AddLine(List<string> lines, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            lines.AddRange(text.Replace("\r\n", "\n").Split('\n'));
        }

        private static object Unwrap(object dataSource)
        {
            ObjectDataSource objectDataSource = dataSource as ObjectDataSource;
            if (objectDataSource != null)
                dataSource = objectDataSource.DataSource;
            // A Type as data source, bare or inside an ObjectDataSource, gives no data here, so
            // fields read as empty. Telerik's ObjectDataSource would create an instance of that
            // type.
            return dataSource is Type ? null : dataSource;
        }

        /// <summary>
        /// Plain text is shown as it is; "=Fields.a.b" reads that property path of the data row,
        /// "=Parameters.x.Value" the report parameter, and "='text'" the quoted text.
        /// </summary>
        private static string Evaluate(string expression, string format, object data, Report report)
        {
            if (string.IsNullOrEmpty(expression))
                return string.Empty;
            object value = expression;
            string trimmed = expression.Trim();
            if (trimmed.StartsWith("=", StringComparison.Ordinal))
            {
                string path = trimmed.Substring(1).Trim();
                if (path.StartsWith("Fields.", StringComparison.Ordinal))
                {
                    value = ReadPath(data, path.Substring("Fields.".Length));
                }
                else if (path.StartsWith("Parameters.", StringComparison.Ordinal))
                {
                    string name = path.Substring("Parameters.".Length);
                    if (name.EndsWith(".Value", StringComparison.Ordinal))
                        name = name.Substring(0, name.Length - ".Value".Length);
                    ReportParameter parameter = report.ReportParameters[name];
                    value = parameter != null ? parameter.Value : null;
                }
                else if (path.Length >= 2 && (path[0] == '\'' || path[0] == '"') && path[path.Length - 1] == path[0])
                {
                    value = path.Substring(1, path.Length - 2);
                }
            }
            // An expression that matches none of the three forms keeps the whole original string
            // as its value. So "=Sum(Fields.x)" prints literally, where Telerik would evaluate it.
            if (value == null)
                return string.Empty;
            return string.IsNullOrEmpty(format) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, format, value);
        }

        private static object ReadPath(object data, string path)
        {
            object current = data;
            foreach (string name in path.Split('.'))
            {
                if (current == null)
                    return null;
                Type type = current.GetType();
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    current = property.GetValue(current, null);
                    continue;
                }
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (field == null)
                    return null;
                current = field.GetValue(current);
            }
            return current;
        }
    }

    /// <summary>A one-font, text-only PDF: 60 lines of Helvetica 10 per A4 page.</summary>
    internal static class SimplePdf
    {
        private const int LinesPerPage = 60;

        public static byte[] Write(IList<string> lines)
        {
            Encoding latin = Encoding.GetEncoding(1252);
            List<string> objects = new List<string>();
            int pageCount = Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage);
            // 1 catalog, 2 pages, 3 font, then a page and its content per page.
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pageCount; p++)
                kids.AppendFormat("{0} 0 R ", 4 + p * 2);
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add(string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids.ToString().Trim(), pageCount));
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pageCount; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf 12 TL 40 800 Td");
                for (int i = p * LinesPerPage; i < Math.Min(lines.Count, (p + 1) * LinesPerPage); i++)
                    content.Append(" (").Append(Escape(lines[i])).Append(") '");
                content.Append(" ET");
                objects.Add(string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {0} 0 R >>", 5 + p * 2));
                objects.Add(string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", latin.GetByteCount(content.ToString()), content));
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(latin.GetByteCount(pdf.ToString()));
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xref = latin.GetByteCount(pdf.ToString());
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1);
            foreach (int offset in offsets)
                pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref);
            return latin.GetBytes(pdf.ToString());
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
