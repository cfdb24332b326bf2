using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   /// <summary>
   /// Excel's application interface with only the members the export calls; no Application coclass
   /// is declared, since it would clash with System.Windows.Forms.Application.
   /// </summary>
   [Guid("000208D5-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   public interface _Application
   {
      [DispId(572)]
      Workbooks Workbooks
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(572)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }

      /// <summary>
      /// The worksheets of the active workbook.
      /// </summary>
      [DispId(494)]
      Sheets Worksheets
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(494)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(302)]
      void Quit();
   }
}
