/*
 * Embedded COM view of a workbook with two members: SaveCopyAs writes a copy to the given file
 * name, and Saved reports or sets whether Excel regards the workbook as unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   [Guid("000208DA-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   public interface _Workbook
   {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [LCIDConversion(1)]
      [DispId(175)]
      void SaveCopyAs([In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename);

      /// <summary>
      /// Setting Saved to true marks the workbook as unchanged, so Excel will not prompt to save it
      /// when it closes.
      /// </summary>
      [DispId(298)]
      bool Saved
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [LCIDConversion(0)]
         [DispId(298)]
         get;
         [DispId(298)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [LCIDConversion(0)]
         [param: In]
         set;
      }
   }
}
