/*
 * Mirrors the native SYSTEMTIME structure with eight ushort fields; sequential layout keeps their
 * declared order, so reordering them would break interop.
 */
using System.Runtime.InteropServices;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// .NET Structure of native API structure SYSTEMTIME
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SystemTime
    {
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    };
}
