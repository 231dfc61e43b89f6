/*
 * Sequential-layout structures for native calls: an overlapped-I/O record whose fields are private
 * and so stay zero, and a printer-defaults record of data type, device mode and desired access,
 * each held as a 32-bit int.
 */
using System.Runtime.InteropServices;

namespace PrintHelper.MediaLib
    {
    [StructLayout(LayoutKind.Sequential)]
    public struct OVERLAPPED
        {
        private int Internal;
        private int InternalHigh;
        private int Offset;
        private int OffSetHigh;
        private int hEvent;
        }

    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_DEFAULTS
        {
        public int pDatatype;
        public int pDevMode;
        public int DesiredAccess;
        }
    }
