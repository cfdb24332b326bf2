/*
 * Template kinds for Workbooks.Add. The values must equal Excel's own constants, because they
 * cross COM as plain integers.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlWBATemplate")]
   public enum XlWBATemplate
   {
      xlWBATChart = -4109,
      xlWBATExcel4IntlMacroSheet = 4,
      xlWBATExcel4MacroSheet = 3,
      xlWBATWorksheet = -4167
   }
}
