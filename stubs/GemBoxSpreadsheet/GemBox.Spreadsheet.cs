// Stands in for GemBox.Spreadsheet (a commercial spreadsheet library no registry here serves): the
// workbook, sheet, column, cell and style members the Testing app's run-history export calls. The
// xlsx itself is written by DocumentFormat.OpenXml.
namespace GemBox.Spreadsheet
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using X = DocumentFormat.OpenXml.Spreadsheet;

    /// <summary>
    /// How a font is underlined.
    /// </summary>
    public enum UnderlineStyle
    {
        None,
        Single
    }

    /// <summary>
    /// A workbook: its sheets, saved as xlsx.
    /// </summary>
    public class ExcelFile
    {
        public ExcelWorksheetCollection Worksheets { get; } = new ExcelWorksheetCollection();

        /// <summary>
        /// Writes the workbook as an xlsx package to the stream.
        /// </summary>
        public void SaveXlsx(Stream stream)
        {
            // The package is built in a buffer of its own, so any stream (also one that can't seek) takes it.
            using (var buffer = new MemoryStream())
            {
                using (var document = SpreadsheetDocument.Create(buffer, SpreadsheetDocumentType.Workbook))
                {
                    var styles = new List<CellStyle>() { new CellStyle() };
                    var workbook = document.AddWorkbookPart();
                    workbook.Workbook = new X.Workbook();
                    var sheets = workbook.Workbook.AppendChild(new X.Sheets());
                    uint sheetId = 1;

                    foreach (var worksheet in Worksheets)
                    {
                        var part = workbook.AddNewPart<WorksheetPart>();
                        part.Worksheet = worksheet.ToOpenXml(styles);
                        sheets.Append(new X.Sheet() { Id = workbook.GetIdOfPart(part), SheetId = sheetId++, Name = worksheet.Name });
                    }

                    workbook.AddNewPart<WorkbookStylesPart>().Stylesheet = CellStyle.ToStylesheet(styles);
                }

                buffer.WriteTo(stream);
            }
        }
    }

    /// <summary>
    /// The workbook's sheets in the order they were added.
    /// </summary>
    public class ExcelWorksheetCollection : List<ExcelWorksheet>
    {
        /// <summary>
        /// Adds an empty sheet; names are unique in a workbook (any case).
        /// </summary>
        public ExcelWorksheet Add(string name)
        {
            if (this.Any(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException($"A worksheet named '{name}' is already in the workbook.", nameof(name));
            }

            var worksheet = new ExcelWorksheet(name);
            Add(worksheet);

            return worksheet;
        }
    }

    /// <summary>
    /// A sheet: cells by row and column (both from 0) and column widths.
    /// </summary>
    public class ExcelWorksheet
    {
        internal ExcelWorksheet(string name)
        {
            Name = name;
            Cells = new CellRange(this);
            Columns = new ColumnCollection(this);
        }

        public string Name { get; }

        public CellRange Cells { get; }

        public ColumnCollection Columns { get; }

        internal SortedDictionary<int, SortedDictionary<int, ExcelCell>> Rows { get; } = new SortedDictionary<int, SortedDictionary<int, ExcelCell>>();

        /// <summary>
        /// The number of columns up to the last one that holds a value or a formula.
        /// </summary>
        public int CalculateMaxUsedColumns()
        {
            var used = Rows.Values.SelectMany(r => r).Where(c => c.Value.Value != null || c.Value.Formula != null).Select(c => c.Key + 1);

            return used.DefaultIfEmpty(0).Max();
        }

        internal IEnumerable<ExcelCell> ColumnCells(int column)
        {
            foreach (var row in Rows.Values)
            {
                ExcelCell cell;
                if (row.TryGetValue(column, out cell))
                {
                    yield return cell;
                }
            }
        }

        internal X.Worksheet ToOpenXml(List<CellStyle> styles)
        {
            var worksheet = new X.Worksheet();

            if (Columns.Widths.Count > 0)
            {
                var columns = new X.Columns();
                foreach (var width in Columns.Widths)
                {
                    var index = (uint)width.Key + 1;
                    columns.Append(new X.Column() { Min = index, Max = index, Width = width.Value / 256.0, CustomWidth = true });
                }

                worksheet.Append(columns);
            }

            var data = new X.SheetData();
            foreach (var row in Rows)
            {
                var line = new X.Row() { RowIndex = (uint)row.Key + 1 };
                foreach (var cell in row.Value)
                {
                    line.Append(cell.Value.ToOpenXml(CellReference(row.Key, cell.Key), styles));
                }

                data.Append(line);
            }

            worksheet.Append(data);

            return worksheet;
        }

        private static string CellReference(int row, int column)
        {
            var name = string.Empty;
            for (var c = column + 1; c > 0; c = (c - 1) / 26)
            {
                name = (char)('A' + (c - 1) % 26) + name;
            }

            return name + (row + 1).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The sheet's cells, made on first use.
    /// </summary>
    public class CellRange
    {
        private readonly ExcelWorksheet m_Worksheet;

        internal CellRange(ExcelWorksheet worksheet)
        {
            m_Worksheet = worksheet;
        }

        public ExcelCell this[int row, int column]
        {
            get
            {
                SortedDictionary<int, ExcelCell> cells;
                if (!m_Worksheet.Rows.TryGetValue(row, out cells))
                {
                    m_Worksheet.Rows[row] = cells = new SortedDictionary<int, ExcelCell>();
                }

                ExcelCell cell;
                if (!cells.TryGetValue(column, out cell))
                {
                    cells[column] = cell = new ExcelCell();
                }

                return cell;
            }
        }
    }

    /// <summary>
    /// The sheet's columns by index (from 0).
    /// </summary>
    public class ColumnCollection
    {
        private readonly ExcelWorksheet m_Worksheet;

        internal ColumnCollection(ExcelWorksheet worksheet)
        {
            m_Worksheet = worksheet;
        }

        internal SortedDictionary<int, int> Widths { get; } = new SortedDictionary<int, int>();

        public ExcelColumn this[int index]
        {
            get { return new ExcelColumn(m_Worksheet, this, index); }
        }
    }

    /// <summary>
    /// A column: its width in 1/256 of a character.
    /// </summary>
    public class ExcelColumn
    {
        /// <summary>
        /// A column nobody sized: 8.43 characters.
        /// </summary>
        private const int DefaultWidth = 2158;

        private readonly ExcelWorksheet m_Worksheet;
        private readonly ColumnCollection m_Columns;
        private readonly int m_Index;

        internal ExcelColumn(ExcelWorksheet worksheet, ColumnCollection columns, int index)
        {
            m_Worksheet = worksheet;
            m_Columns = columns;
            m_Index = index;
        }

        public int Width
        {
            get
            {
                int width;

                return m_Columns.Widths.TryGetValue(m_Index, out width) ? width : DefaultWidth;
            }
            set { m_Columns.Widths[m_Index] = value; }
        }

        /// <summary>
        /// Sizes the column to its longest text (one character plus a margin of two per character); an
        /// empty column keeps the default width.
        /// </summary>
        public void AutoFit()
        {
            var longest = m_Worksheet.ColumnCells(m_Index).Select(c => c.Text.Split('\n').Max(l => l.Length)).DefaultIfEmpty(0).Max();

            Width = longest == 0 ? DefaultWidth : (longest + 2) * 256;
        }
    }

    /// <summary>
    /// A cell: a value (text, number, date or flag) or a formula, and its style.
    /// </summary>
    public class ExcelCell
    {
        private object m_Value;
        private string m_Formula;

        public object Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                m_Formula = null;
            }
        }

        /// <summary>
        /// The formula as typed, starting with '='.
        /// </summary>
        public string Formula
        {
            get { return m_Formula; }
            set
            {
                m_Formula = value;
                m_Value = null;
            }
        }

        public CellStyle Style { get; } = new CellStyle();

        /// <summary>
        /// What the cell shows, for sizing its column.
        /// </summary>
        internal string Text
        {
            get
            {
                if (m_Formula != null)
                {
                    return m_Formula;
                }

                return m_Value is DateTime ? ((DateTime)m_Value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(m_Value, CultureInfo.InvariantCulture) ?? string.Empty;
            }
        }

        internal X.Cell ToOpenXml(string reference, List<CellStyle> styles)
        {
            var cell = new X.Cell() { CellReference = reference };
            var style = Style.Key(m_Value is DateTime);
            var index = styles.FindIndex(s => s.Key(s.IsDate) == style);
            if (index < 0)
            {
                index = styles.Count;
                styles.Add(Style.Copy(m_Value is DateTime));
            }

            if (index > 0)
            {
                cell.StyleIndex = (uint)index;
            }

            if (m_Formula != null)
            {
                cell.CellFormula = new X.CellFormula(m_Formula.TrimStart('='));
            }
            else if (m_Value is DateTime)
            {
                cell.CellValue = new X.CellValue(((DateTime)m_Value).ToOADate().ToString(CultureInfo.InvariantCulture));
            }
            else if (m_Value is bool)
            {
                cell.DataType = X.CellValues.Boolean;
                cell.CellValue = new X.CellValue((bool)m_Value ? "1" : "0");
            }
            else if (m_Value is int || m_Value is long || m_Value is double || m_Value is decimal || m_Value is float || m_Value is short)
            {
                cell.CellValue = new X.CellValue(Convert.ToString(m_Value, CultureInfo.InvariantCulture));
            }
            else if (m_Value != null)
            {
                cell.DataType = X.CellValues.InlineString;
                cell.InlineString = new X.InlineString(new X.Text(Text) { Space = SpaceProcessingModeValues.Preserve });
            }

            return cell;
        }
    }

    /// <summary>
    /// A cell's look: its font and its fill.
    /// </summary>
    public class CellStyle
    {
        public ExcelFont Font { get; } = new ExcelFont();

        public ExcelFillPattern FillPattern { get; } = new ExcelFillPattern();

        internal bool IsDate { get; private set; }

        internal string Key(bool isDate)
        {
            return $"{Font.Weight}|{Font.UnderlineStyle}|{Font.Color?.ToArgb()}|{FillPattern.Color?.ToArgb()}|{isDate}";
        }

        internal CellStyle Copy(bool isDate)
        {
            var copy = new CellStyle() { IsDate = isDate };
            copy.Font.Weight = Font.Weight;
            copy.Font.UnderlineStyle = Font.UnderlineStyle;
            copy.Font.Color = Font.Color;
            copy.FillPattern.Color = FillPattern.Color;

            return copy;
        }

        /// <summary>
        /// The workbook's style sheet: one font, fill and cell format per distinct style, in the order of
        /// the list (index 0 the default).
        /// </summary>
        internal static X.Stylesheet ToStylesheet(List<CellStyle> styles)
        {
            var fonts = new X.Fonts();
            var fills = new X.Fills(new X.Fill(new X.PatternFill() { PatternType = X.PatternValues.None }), new X.Fill(new X.PatternFill() { PatternType = X.PatternValues.Gray125 }));
            var formats = new X.CellFormats();

            foreach (var style in styles)
            {
                var font = new X.Font();
                if (style.Font.Weight >= ExcelFont.BoldWeight)
                {
                    font.Append(new X.Bold());
                }

                if (style.Font.UnderlineStyle == UnderlineStyle.Single)
                {
                    font.Append(new X.Underline());
                }

                font.Append(new X.FontSize() { Val = 11 });
                if (style.Font.Color.HasValue)
                {
                    font.Append(new X.Color() { Rgb = Argb(style.Font.Color.Value) });
                }

                font.Append(new X.FontName() { Val = "Calibri" });
                fonts.Append(font);

                uint fillId = 0;
                if (style.FillPattern.Color.HasValue)
                {
                    fillId = (uint)fills.ChildElements.Count;
                    fills.Append(new X.Fill(new X.PatternFill(new X.ForegroundColor() { Rgb = Argb(style.FillPattern.Color.Value) }) { PatternType = X.PatternValues.Solid }));
                }

                // Number format 22 is the built-in "m/d/yy h:mm".
                formats.Append(new X.CellFormat()
                {
                    FontId = (uint)fonts.ChildElements.Count - 1,
                    FillId = fillId,
                    BorderId = 0,
                    NumberFormatId = style.IsDate ? 22U : 0U,
                    ApplyFont = true,
                    ApplyFill = fillId != 0,
                    ApplyNumberFormat = style.IsDate
                });
            }

            return new X.Stylesheet(fonts, fills, new X.Borders(new X.Border()), formats);
        }

        private static HexBinaryValue Argb(Color color)
        {
            return new HexBinaryValue(color.ToArgb().ToString("X8"));
        }
    }

    /// <summary>
    /// A cell's font: weight (400 normal, 700 bold), underline and colour.
    /// </summary>
    public class ExcelFont
    {
        public const int NormalWeight = 400;

        public const int BoldWeight = 700;

        public int Weight { get; set; } = NormalWeight;

        public UnderlineStyle UnderlineStyle { get; set; }

        public Color? Color { get; set; }
    }

    /// <summary>
    /// A cell's fill.
    /// </summary>
    public class ExcelFillPattern
    {
        internal Color? Color { get; set; }

        /// <summary>
        /// Fills the cell with one colour.
        /// </summary>
        public void SetSolid(Color color)
        {
            Color = color;
        }
    }
}
