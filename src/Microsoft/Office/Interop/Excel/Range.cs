/*
 * Declares a COM dual interface for a cell range in a running Excel instance. Calls are dispatched
 * by the GUID and the DispId numbers, so both must match Excel's registered type library. Values
 * cross the boundary as VARIANTs (UnmanagedType.Struct), which is why most members are typed as
 * object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
   [Guid("00020846-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [InterfaceType(ComInterfaceType.InterfaceIsDual)]
   [ComImport]
   public interface Range : IEnumerable
   {
      /// <summary>
      /// Default member (DispId 0). Both indexes are optional VARIANTs, so a caller may pass a row
      /// and a column, or only one of them. The getter returns whatever VARIANT Excel hands back.
      /// </summary>
      [IndexerName("_Default")]
      [DispId(0)]
      object this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object RowIndex, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
      {
         [DispId(0)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Struct)]
         get;
         [DispId(0)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [param: In]
         [param: Optional]
         [param: MarshalAs(UnmanagedType.Struct)]
         set;
      }

      [DispId(237)]
      [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
      [return: MarshalAs(UnmanagedType.Struct)]
      object AutoFit();
      /// <summary>
      /// Returns another Range interface pointer, so range members such as AutoFit can be called on
      /// the column set it yields.
      /// </summary>
      [DispId(241)]
      Range Columns
      {
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [DispId(241)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }
      /// <summary>
      /// Reads and writes the range contents as one VARIANT. For a multi-cell range, this is a
      /// two-dimensional array rather than a single value.
      /// </summary>
      [DispId(1388)]
      object Value2
      {
         [DispId(1388)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Struct)]
         get;
         [DispId(1388)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [param: In]
         [param: MarshalAs(UnmanagedType.Struct)]
         set;
      }
      /// <summary>
      /// Uses the number format string in the user's locale. Assigning a format string through this
      /// VARIANT changes how the cells display.
      /// </summary>
      [DispId(1097)]
      object NumberFormatLocal
      {
         [DispId(1097)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Struct)]
         get;
         [DispId(1097)]
         [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
         [param: In]
         [param: MarshalAs(UnmanagedType.Struct)]
         set;
      }
   }
}
