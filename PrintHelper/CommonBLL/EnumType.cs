/*
 * Shared enumerations for the print helper: compression algorithm, system sound, message box kind,
 * print file type, printer state and date format. Also declares the delegate type used to show a
 * message box from an owner window, kind, text and title.
 */
namespace PrintHelper.CommonBLL
    {
    /// <summary>
    /// 压缩算法
    /// </summary>
    public enum eCompressType
        {
        GZip,
        Deflate
        }

    /// <summary>
    /// 声音类型
    /// </summary>
    public enum eSystemSoundType
        {
        Asterisk,
        Beep,
        Exclamation,
        Hand,
        Question
        }

    /// <summary>
    /// MsgBox信息类型
    /// </summary>
    public enum eMessageBoxType
        {
        /// <summary>
        /// The values equal those of the System.Windows.Forms.MessageBoxIcon members Question,
        /// Warning and Information, so a cast between the two keeps the meaning.
        /// </summary>
        Question = 32,
        Warning = 48,
        Information = 64,
        }

    public delegate System.Windows.Forms.DialogResult DisplayMessageHandler(System.Windows.Forms.IWin32Window owner, eMessageBoxType msgboxtype, string msg, string title);

    /// <summary>
    /// 打印文件类型
    /// </summary>
    public enum ePrintFileType
        {
        Invalid = -1,
        TextFile = 0,
        Word = 1,
        Excel = 2,
        }

    /// <summary>
    /// 打印机状态
    /// </summary>
    public enum ePrinterState
        {
        /// <summary>
        /// Every state other than -1 and 0 is a distinct power of two, so several can be combined
        /// in one value. UnknownStatus = -1 has all bits set and would pass any bit test, and Ready
        /// = 0 must be compared with ==.
        /// </summary>
        UnknownStatus = -1,
        Ready = 0,
        Paused = 1,
        Error = 2,
        PendingDeletion = 4,
        PaperJam = 8,
        NoPaper = 16,
        ManualFeedPaper = 32,
        PaperProblem = 64,
        OffLine = 128,
        Transmitting = 256,
        Busy = 512,
        Printing = 1024,
        OutputBinFull = 2048,
        NotAvailable = 4096,
        Processing = 16384,
        Initializing = 32768,
        WarmingUp = 65536,
        TonerLow = 131072,
        NoToner = 262144,
        PagePunt = 524288,
        UserIntervention = 1048576,
        OutOfMemory = 2097152,
        DoorIsOpen = 4194304,
        Waiting = 8192,
        }

    /// <summary>
    /// 日期类型
    /// </summary>
    public enum eDateFormat
        {
        System = 0,
        yyyy_MM_dd = 1,
        MM_dd_yyyy = 2,
        dd_MM_yyyy = 3,
        }
    }
