/*
 * Embedded COM interface for a workbook's sheet collection. Its default indexer returns a sheet as
 * a late-bound IDispatch object, which callers cast to a worksheet interface before using it.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208D7-0000-0000-C000-000000000046")]
    [ComImport]
    [TypeIdentifier]
    public interface Sheets : IEnumerable
    {
        [IndexerName("_Default")]
        [DispId(0)]
        object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
