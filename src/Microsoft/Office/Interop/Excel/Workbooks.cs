/*
 * Embedded COM interface for the workbook collection. Add creates a new workbook, and its optional
 * Template VARIANT may hold an XlWBATemplate value. LCIDConversion(1) makes the runtime pass a
 * locale ID as the second unmanaged argument.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   [Guid("000208DB-0000-0000-C000-000000000046")]
   [DefaultMember("_Default")]
   [ComImport]
   [TypeIdentifier]
   public interface Workbooks : IEnumerable
   {
      [LCIDConversion(1)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(181)]
      [return: MarshalAs(UnmanagedType.Interface)]
      Workbook Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Template);
   }
}
