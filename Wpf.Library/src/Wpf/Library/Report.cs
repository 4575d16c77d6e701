/*
 * Turns the first table of a DataSet into files: an HTML table with grouping rows and totals, an
 * Excel workbook, or a semicolon-separated CSV. Field lists the columns to show with their
 * headers, and Section describes a grouping column with an optional nested SubSection.
 * GenerateReport rebuilds htmlContent from scratch by writing the header row and then recursing
 * through the section chain. SaveReport generates the HTML and writes it to a file, while the
 * Excel and CSV exports build their own content apart from htmlContent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using OfficeOpenXml;

namespace Wpf.Library
{
    /// <summary>
    /// Columna de un Report: el nombre de la columna de datos y su encabezado.
    /// </summary>
    public class Field
    {
        public Field(string fieldName, string header)
        {
            FieldName = fieldName;
            Header = header;
        }

        public string FieldName { get; set; }

        public string Header { get; set; }
    }

    /// <summary>
    /// Agrupamiento de un Report por una columna; SubSection agrupa dentro de cada grupo.
    /// </summary>
    public class Section
    {
        public Section(string groupBy, string titlePrefix)
        {
            GroupBy = groupBy;
            TitlePrefix = titlePrefix;
        }

        public string GroupBy { get; set; }

        public string TitlePrefix { get; set; }

        public bool IncludeTotal { get; set; }

        public Section SubSection { get; set; }
    }

    /// <summary>
    /// Reporte HTML de la primera tabla de ReportSource: título, columnas de ReportFields, grupos
    /// anidados de Sections con subtotales y total general de TotalFields.
    /// </summary>
    public class Report
    {
        public Report()
        {
            ReportFields = new List<Field>();
            Sections = new List<Section>();
            TotalFields = new List<string>();
            htmlContent = new StringBuilder();
        }

        public string ReportTitle { get; set; }

        public List<Field> ReportFields { get; set; }

        public List<Section> Sections { get; set; }

        public List<string> TotalFields { get; set; }

        public DataSet ReportSource { get; set; }

        public StringBuilder htmlContent { get; private set; }

        public void GenerateReport()
        {
            // A fresh builder on every call keeps repeated generations from piling up in
            // htmlContent.
            htmlContent = new StringBuilder();
            htmlContent.Append("<html><head><meta charset=\"utf-8\"><title>").Append(Html(ReportTitle)).Append("</title></head><body>");
            htmlContent.Append("<h2>").Append(Html(ReportTitle)).Append("</h2>");
            htmlContent.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"border-collapse:collapse;font-family:Arial;font-size:12px\">");
            htmlContent.Append("<tr style=\"background-color:#e5e5e5\">");
            foreach (Field field in ReportFields)
                htmlContent.Append("<th>").Append(Html(field.Header)).Append("</th>");
            htmlContent.Append("</tr>");

            List<DataRow> rows = Rows();
            // Only the first entry of Sections starts the grouping; deeper levels come from its
            // SubSection chain.
            AppendRows(rows, Sections.FirstOrDefault(), 0);
            // The grand total row sums the TotalFields over all rows, regardless of grouping.
            if (TotalFields != null && TotalFields.Count > 0)
                AppendTotal("Total", rows);

            htmlContent.Append("</table></body></html>");
        }

        public void SaveReport(string fileName)
        {
            GenerateReport();
            File.WriteAllText(fileName, htmlContent.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Writes the title, the headers and every row of the data's first table to a workbook.
        /// </summary>
        public void ExportReportToExcel(string fileName, DataSet data)
        {
            DataTable table = data != null && data.Tables.Count > 0 ? data.Tables[0] : null;
            using (ExcelPackage package = new ExcelPackage())
            {
                // Worksheet names are capped at 31 characters, so a longer title is cut, and an
                // empty title becomes Reporte.
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(ReportTitle) ? "Reporte" : ReportTitle.Length > 31 ? ReportTitle.Substring(0, 31) : ReportTitle);
                sheet.Cells[1, 1].Value = ReportTitle;
                for (int c = 0; c < ReportFields.Count; c++)
                    sheet.Cells[2, c + 1].Value = ReportFields[c].Header;
                // Data comes from the data argument, not from ReportSource. Row 1 holds the title
                // and row 2 the headers, and table row r goes to sheet row r + 3, so the first
                // record lands on row 3.
                if (table != null)
                {
                    for (int r = 0; r < table.Rows.Count; r++)
                    {
                        for (int c = 0; c < ReportFields.Count; c++)
                        {
                            // A field whose column is absent from the table leaves its cells
                            // blank, and DBNull is written as an empty cell.
                            if (table.Columns.Contains(ReportFields[c].FieldName))
                            {
                                object value = table.Rows[r][ReportFields[c].FieldName];
                                sheet.Cells[r + 3, c + 1].Value = value == DBNull.Value ? null : value;
                            }
                        }
                    }
                }
                File.WriteAllBytes(fileName, package.GetAsByteArray());
            }
        }

        public void ExportReportToCSV(string fileName)
        {
            StringBuilder csv = new StringBuilder();
            // Semicolons separate the values, and the header line is written even when there is no
            // data.
            csv.AppendLine(string.Join(";", ReportFields.Select(f => Csv(f.Header))));
            foreach (DataRow row in Rows())
                csv.AppendLine(string.Join(";", ReportFields.Select(f => Csv(Value(row, f.FieldName)))));
            File.WriteAllText(fileName, csv.ToString(), Encoding.UTF8);
        }

        private List<DataRow> Rows()
        {
            if (ReportSource == null || ReportSource.Tables.Count == 0 || ReportSource.Tables[0] == null)
                return new List<DataRow>();
            return ReportSource.Tables[0].Rows.Cast<DataRow>().ToList();
        }

        private void AppendRows(List<DataRow> rows, Section section, int level)
        {
            if (section == null)
            {
                foreach (DataRow row in rows)
                {
                    htmlContent.Append("<tr>");
                    foreach (Field field in ReportFields)
                        htmlContent.Append("<td>").Append(Html(Value(row, field.FieldName))).Append("</td>");
                    htmlContent.Append("</tr>");
                }
                return;
            }

            // Rows are grouped by the formatted text of the GroupBy column. Groups therefore
            // follow the order in which their first row appears, and rows lacking the column fall
            // into one group with an empty key.
            foreach (IGrouping<string, DataRow> group in rows.GroupBy(r => Value(r, section.GroupBy)))
            {
                // The group title spans every column and is indented 15 px per level: 3 px at
                // level 0 and 18 px at level 1.
                htmlContent.AppendFormat("<tr style=\"background-color:#f2f2f2\"><td colspan=\"{0}\" style=\"padding-left:{1}px\"><b>{2}{3}</b></td></tr>",
                    Math.Max(1, ReportFields.Count), 3 + level * 15, Html(section.TitlePrefix), Html(group.Key));
                AppendRows(group.ToList(), section.SubSection, level + 1);
                // A group's subtotal row comes after its rows and any nested groups.
                if (section.IncludeTotal && TotalFields != null && TotalFields.Count > 0)
                    AppendTotal("Total " + group.Key, group.ToList());
            }
        }

        private void AppendTotal(string title, List<DataRow> rows)
        {
            htmlContent.Append("<tr style=\"font-weight:bold\">");
            for (int i = 0; i < ReportFields.Count; i++)
            {
                Field field = ReportFields[i];
                string text = string.Empty;
                // For fields [Cliente, Importe] with TotalFields [Importe] and values 10.5 and 4,
                // the row reads Total and 14.50 under en-US formatting. The title fills only the
                // first column, and only when that column is not itself totalled.
                if (TotalFields.Contains(field.FieldName))
                    text = rows.Sum(r => Number(r, field.FieldName)).ToString("N2");
                else if (i == 0)
                    text = title;
                htmlContent.Append("<td>").Append(Html(text)).Append("</td>");
            }
            htmlContent.Append("</tr>");
        }

        private static string Value(DataRow row, string column)
        {
            // Missing columns and DBNull both become the empty string; other values are formatted
            // with the current culture.
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return string.Empty;
            return Convert.ToString(row[column], CultureInfo.CurrentCulture);
        }

        private static decimal Number(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return 0;
            try
            {
                // Text that is not a number counts as 0, but other conversion errors, such as
                // overflow or an unconvertible type, are not caught.
                return Convert.ToDecimal(row[column], CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return 0;
            }
        }

        private static string Html(string text)
        {
            // Encoding keeps <, >, & and quotes in the data from being read as markup, and null
            // becomes empty.
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        private static string Csv(string text)
        {
            text = text ?? string.Empty;
            // A value containing a semicolon, a quote or a line break is quoted, with inner quotes
            // doubled: a"b becomes "a""b".
            return text.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
