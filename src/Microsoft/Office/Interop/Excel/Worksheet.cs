using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
   /// <summary>
   /// The coclass interface of a worksheet, so the item from Sheets can be cast to it; it shares
   /// _Worksheet's Guid and adds no members.
   /// </summary>
   [Guid("000208D8-0000-0000-C000-000000000046")]
   [ComImport]
   [TypeIdentifier]
   public interface Worksheet : _Worksheet
   {
   }
}
