// Stand-in for SpreadsheetLight.SLDocument (not served by any registry): one workbook, worked on
// through its first worksheet, with the members the programs call, handed on to EPPlus.
using System;
using System.Globalization;
using System.IO;
using OfficeOpenXml;

namespace SpreadsheetLight
{
    public class SLDocument : IDisposable
    {
        private readonly ExcelPackage package;
        private readonly ExcelWorksheet hoja;

        public SLDocument()
        {
            package = new ExcelPackage();
            hoja = package.Workbook.Worksheets.Add("Sheet1");
        }

        public SLDocument(string fileName)
            : this(new ExcelPackage(new FileInfo(fileName)))
        {
        }

        public SLDocument(Stream stream)
            : this(new ExcelPackage(stream))
        {
        }

        private SLDocument(ExcelPackage package)
        {
            this.package = package;
            hoja = package.Workbook.Worksheets.Count > 0 ? package.Workbook.Worksheets[1] : package.Workbook.Worksheets.Add("Sheet1");
        }

        public bool SetCellValue(string cellReference, string data) { return Set(Celda(cellReference), data); }
        public bool SetCellValue(string cellReference, int data) { return Set(Celda(cellReference), data); }
        public bool SetCellValue(string cellReference, decimal data) { return Set(Celda(cellReference), data); }
        /// <summary>
        /// The row and column overloads here pass their indexes straight to EPPlus, which throws
        /// for an index below 1. SpreadsheetLight checks the indexes itself and returns false for
        /// one outside the sheet's limits.
        /// </summary>
        public bool SetCellValue(int rowIndex, int columnIndex, string data) { return Set(hoja.Cells[rowIndex, columnIndex], data); }
        public bool SetCellValue(int rowIndex, int columnIndex, int data) { return Set(hoja.Cells[rowIndex, columnIndex], data); }
        public bool SetCellValue(int rowIndex, int columnIndex, decimal data) { return Set(hoja.Cells[rowIndex, columnIndex], data); }

        /// <summary>The cell named; null, as SpreadsheetLight takes it, for a reference that names no cell.</summary>
        private ExcelRange Celda(string cellReference)
        {
            return ExcelCellBase.IsValidCellAddress(cellReference) ? hoja.Cells[cellReference] : null;
        }

        /// <summary>False, setting nothing, for no cell, as SpreadsheetLight does.</summary>
        private static bool Set(ExcelRange celda, object data)
        {
            if (celda == null) return false;
            celda.Value = data;
            return true;
        }

        public bool SetCellStyle(string cellReference, SLStyle style)
        {
            if (Celda(cellReference) == null) return false;
            if (style.Font != null)
            {
                hoja.Cells[cellReference].Style.Font.Bold = style.Font.Bold;
            }
            return true;
        }

        public string GetCellValueAsString(string cellReference) { return AsString(Celda(cellReference)?.Value); }
        public string GetCellValueAsString(int rowIndex, int columnIndex) { return AsString(hoja.Cells[rowIndex, columnIndex].Value); }
        public decimal GetCellValueAsDecimal(int rowIndex, int columnIndex) { return AsDecimal(hoja.Cells[rowIndex, columnIndex].Value); }
        public int GetCellValueAsInt32(string cellReference) { return (int)AsDecimal(Celda(cellReference)?.Value); }
        public int GetCellValueAsInt32(int rowIndex, int columnIndex) { return (int)AsDecimal(hoja.Cells[rowIndex, columnIndex].Value); }

        private static string AsString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static decimal AsDecimal(object value)
        {
            if (value == null) return 0;
            if (value is string)
            {
                decimal leido;
                return decimal.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out leido) ? leido : 0;
            }
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>The used range of the worksheet; rows and columns are counted from the first one.</summary>
        public SLWorksheetStatistics GetWorksheetStatistics()
        {
            var dimension = hoja.Dimension;
            return new SLWorksheetStatistics
            {
                NumberOfRows = dimension == null ? 0 : dimension.End.Row,
                NumberOfColumns = dimension == null ? 0 : dimension.End.Column
            };
        }

        public void SaveAs(string fileName)
        {
            package.SaveAs(new FileInfo(Path.GetFullPath(fileName)));
        }

        public void Dispose()
        {
            package.Dispose();
        }
    }

    public class SLWorksheetStatistics
    {
        public int NumberOfRows { get; internal set; }
        public int NumberOfColumns { get; internal set; }
    }
}
