// Excel 的替身（stand-in for Excel）：这里没有 COM 也没有 Excel，CreateObject("Excel.Application")
// 在 Mono 下创建本文件中带 ProgId 的类。只实现导出调用的成员，单元格按行列保存，SaveCopyAs 用 MiniExcel 写出真实的 .xlsx。
// 只在非 Windows 上编入程序（见 便携固件升级工具.csproj）。
using MiniExcelLibs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ProgId("Excel.Application")]
    public class excel_application : _Application
    {
        private excel_workbooks books = new excel_workbooks();
        public Workbooks Workbooks { get { return books; } }
        // 当前工作簿（最后新建的）的工作表
        public Sheets Worksheets { get { return books.list.Last().sheets; } }
        /// <summary>
        /// Does nothing in this stub, while Excel's Quit closes the application.
        /// </summary>
        public void Quit() { }
    }

    class excel_workbooks : Workbooks
    {
        public List<excel_workbook> list = new List<excel_workbook>();
        /// <summary>
        /// Template is ignored and each workbook gets one sheet, which matches Excel only for
        /// xlWBATWorksheet.
        /// </summary>
        public Workbook Add(object Template)
        {
            list.Add(new excel_workbook());
            return list.Last();
        }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    class excel_workbook : Workbook
    {
        public excel_sheets sheets = new excel_sheets();
        public bool Saved { get; set; }
        /// <summary>
        /// Writes only the first sheet and ignores Saved; Excel's SaveCopyAs saves every sheet.
        /// </summary>
        public void SaveCopyAs(object Filename)
        {
            excel_worksheet sheet = sheets.list[0];
            int rows = sheet.values.Keys.Select(k => k.Item1).DefaultIfEmpty(0).Max();
            int cols = sheet.values.Keys.Select(k => k.Item2).DefaultIfEmpty(0).Max();
            var data = new List<Dictionary<string, object>>();
            for (int r = 1; r <= rows; r++)
            {
                var line = new Dictionary<string, object>();
                for (int c = 1; c <= cols; c++)
                {
                    object value;
                    sheet.values.TryGetValue(Tuple.Create(r, c), out value);
                    line[excel_worksheet.column_name(c)] = value;
                }
                data.Add(line);
            }
            MiniExcel.SaveAs((string)Filename, data, printHeader: false, overwriteFile: true);
        }
    }

    class excel_sheets : Sheets
    {
        public List<excel_worksheet> list = new List<excel_worksheet> { new excel_worksheet() };
        /// <summary>
        /// Accepts only a numeric index, while Excel also takes a sheet name.
        /// </summary>
        public object this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    class excel_worksheet : Worksheet
    {
        public Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();
        public Dictionary<Tuple<int, int>, object> formats = new Dictionary<Tuple<int, int>, object>();

        public Range Cells { get { return new excel_range(this, 1, 1, 1048576, 16384); } }

        // "A1" 式地址；有 Cell2 时取两者之间的块
        public Range this[object Cell1, object Cell2]
        {
            get
            {
                excel_range first = at(Cell1);
                excel_range last = (Cell2 == null || Cell2 == Type.Missing) ? first : at(Cell2);
                return new excel_range(this, first.row, first.col, last.row - first.row + 1, last.col - first.col + 1);
            }
        }

        /// <summary>
        /// Parses only upper-case addresses such as "B12"; Excel also accepts lower case and "$"
        /// references.
        /// </summary>
        private excel_range at(object cell)
        {
            string address = (string)cell;
            string letters = new string(address.TakeWhile(char.IsLetter).ToArray());
            int col = letters.Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            return new excel_range(this, int.Parse(address.Substring(letters.Length)), col, 1, 1);
        }

        public static string column_name(int col)
        {
            return col == 0 ? "" : column_name((col - 1) / 26) + (char)('A' + (col - 1) % 26);
        }
    }

    class excel_range : Range
    {
        private excel_worksheet sheet;
        public int row, col, rows, cols;

        public excel_range(excel_worksheet sheet, int row, int col, int rows, int cols)
        {
            this.sheet = sheet;
            this.row = row;
            this.col = col;
            this.rows = rows;
            this.cols = cols;
        }

        private IEnumerable<Tuple<int, int>> cells()
        {
            for (int r = row; r < row + rows; r++)
                for (int c = col; c < col + cols; c++)
                    yield return Tuple.Create(r, c);
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new excel_range(sheet, row + Convert.ToInt32(RowIndex) - 1, col + Convert.ToInt32(ColumnIndex) - 1, 1, 1); }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        // 单元格格式为文本 "@" 时字符串原样保存，否则像 Excel 一样把数字文本转为数值
        public object Value2
        {
            get { object value; sheet.values.TryGetValue(Tuple.Create(row, col), out value); return value; }
            set
            {
                foreach (var cell in cells())
                {
                    object format, stored = value;
                    double number;
                    sheet.formats.TryGetValue(cell, out format);
                    if (value is string && !"@".Equals(format) && double.TryParse((string)value, out number))
                    {
                        stored = number;
                    }
                    sheet.values[cell] = stored;
                }
            }
        }

        public object NumberFormatLocal
        {
            get { object format; sheet.formats.TryGetValue(Tuple.Create(row, col), out format); return format; }
            set { foreach (var cell in cells()) sheet.formats[cell] = value; }
        }

        public Range Columns { get { return this; } }
        // 替身没有显示，列宽无处可用
        public object AutoFit() { return true; }
        public IEnumerator GetEnumerator() { return cells().GetEnumerator(); }
    }
}
