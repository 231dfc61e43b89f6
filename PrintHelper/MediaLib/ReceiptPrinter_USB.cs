/*
 * Sends ESC/POS receipt commands to a Windows printer through the winspool API as a RAW print job.
 * Calls must run in order. Open gets the printer handle. StartPrint starts a document and a page
 * and resets the printer. Formatting, text, cash-drawer and cut calls then write raw command
 * bytes. EndPrint closes the page and document, and Close releases the handle. All writes go
 * through Write, which passes bytes to WritePrinter unchanged and ignores its result. Apart from
 * Open, return values from the native calls are not checked. PrinterHelper separately looks up the
 * default printer's name with the usual two-call size query.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PrintHelper.MediaLib
    {
    /// <summary>
    /// 小票打印机(USB)：ESC/POS命令经Windows打印机以RAW方式发送
    /// </summary>
    public class ReceiptPrinter_USB
        {
        /// <summary>
        /// A class rather than a struct, so it is passed by reference. Its sequential Ansi layout
        /// and field order must match DOC_INFO_1A: document name, output file, data type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
            {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
            }

        /// <summary>
        /// The explicit "A" entry points match CharSet.Ansi, so strings are passed as ANSI.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFOA di);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// 打印机句柄
        /// </summary>
        private IntPtr m_handle = IntPtr.Zero;

        /// <summary>
        /// 打开打印机
        /// </summary>
        public bool Open(string printerName)
            {
            PRINTER_DEFAULTS pd = new PRINTER_DEFAULTS();
            if (!OpenPrinter(printerName, out m_handle, ref pd))
                {
                // Resets the handle so that a later Close does not call ClosePrinter on a failed
                // open.
                m_handle = IntPtr.Zero;
                return false;
                }
            return true;
            }

        /// <summary>
        /// 开始打印任务,并初始化打印机
        /// </summary>
        public void StartPrint()
            {
            DOCINFOA di = new DOCINFOA();
            di.pDocName = "Receipt";
            // The RAW data type makes the spooler pass bytes to the printer unchanged, which lets
            // the ESC/POS codes reach it.
            di.pDataType = "RAW";
            // Level 1 selects the DOC_INFO_1 layout; pOutputFile is left null, so output goes to
            // the printer rather than to a file.
            StartDocPrinter(m_handle, 1, di);
            StartPagePrinter(m_handle);
            // ESC @ resets the printer's modes at the start of each job, so settings do not carry
            // over from the previous receipt.
            Write(0x1B, 0x40);
            }

        /// <summary>
        /// 打开钱箱(脉冲开/关时间)
        /// </summary>
        public void OpenCashBox(int ontime, int offtime)
            {
            // ESC p with pin 0. The on and off times are sent as single bytes, so values above 255
            // keep only their low 8 bits.
            Write(0x1B, 0x70, 0x00, (byte)ontime, (byte)offtime);
            }

        /// <summary>
        /// 字体大小(倍数,1为正常)
        /// </summary>
        public void SetFontSize(int size)
            {
            // In GS !, the high nibble sets width and the low nibble sets height, each as a
            // multiplier minus 1. Size 2 gives n=1 and byte 0x11 (double width and height). Sizes
            // of 0 or below are treated as 1, giving 0x00.
            int n = Math.Max(size, 1) - 1;
            Write(0x1D, 0x21, (byte)((n << 4) | n));
            }

        /// <summary>
        /// 粗体
        /// </summary>
        public void SetBold(bool bold)
            {
            // ESC E with 1 turns emphasis on and 0 turns it off.
            Write(0x1B, 0x45, (byte)(bold ? 1 : 0));
            }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public void SetAlignMode(eTextAlignMode mode)
            {
            // ESC a takes the enum's numeric value as the alignment byte.
            Write(0x1B, 0x61, (byte)mode);
            }

        /// <summary>
        /// 打印文本
        /// </summary>
        public void PrintText(string text)
            {
            // The bytes depend on the encoding Encoding.Default gives on the running system; no
            // line feed is added, so callers must include their own.
            Write(Encoding.Default.GetBytes(text));
            }

        /// <summary>
        /// 走纸并切纸
        /// </summary>
        public void Cut()
            {
            // GS V function 66 feeds the paper to the cutting position plus n units, then cuts;
            // here n is 0.
            Write(0x1D, 0x56, 0x42, 0x00);
            }

        /// <summary>
        /// 结束打印任务
        /// </summary>
        public void EndPrint()
            {
            // The page is ended before the document, the reverse of the order used in StartPrint.
            EndPagePrinter(m_handle);
            EndDocPrinter(m_handle);
            }

        /// <summary>
        /// 关闭打印机
        /// </summary>
        public void Close()
            {
            if (m_handle != IntPtr.Zero)
                {
                ClosePrinter(m_handle);
                m_handle = IntPtr.Zero;
                }
            }

        private void Write(params byte[] data)
            {
            int written;
            WritePrinter(m_handle, data, data.Length, out written);
            }
        }

    /// <summary>
    /// 打印机辅助
    /// </summary>
    public class PrinterHelper
        {
        [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int size);

        /// <summary>
        /// 取得默认打印机名称,没有时返回""
        /// </summary>
        public static string GetDefaultPrinter()
            {
            int size = 0;
            // The first call passes no buffer so that size is filled with the required length; if
            // size stays below 1, there is no name to read.
            GetDefaultPrinter(null, ref size);
            if (size < 1)
                return "";
            // The buffer capacity comes from the size returned by the first call, so the second
            // call can fill it.
            StringBuilder name = new StringBuilder(size);
            return GetDefaultPrinter(name, ref size) ? name.ToString() : "";
            }
        }
    }
