/*
 * Embedded COM view of a worksheet with two ways to get a Range. Cells returns every cell for
 * row/column indexing, and the indexer exposed to COM as Range (DispId 197) resolves cell
 * references.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   [Guid("000208D8-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   public interface _Worksheet
   {
      [DispId(238)]
      Range Cells
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(238)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }

      /// <summary>
      /// Cell2 is optional. For example, "A1" alone selects one cell, while "A1" with "C3" spans
      /// the block between them.
      /// </summary>
      [IndexerName("Range")]
      [DispId(197)]
      Range this[[In][MarshalAs(UnmanagedType.Struct)] object Cell1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Cell2]
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(197)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }
   }
}
