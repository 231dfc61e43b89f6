/*
 * Enumerations for the media library: text alignment, gray conversion method and picture file
 * format. It also has copies of the print file type and printer state enumerations, which exist in
 * PrintHelper.CommonBLL with the same numbers, so an int cast converts between the two.
 */
namespace PrintHelper.MediaLib
    {
    /// <summary>
    /// 对齐模式
    /// </summary>
    public enum eTextAlignMode
        {
        Left = 0,
        Middle = 1,
        Right = 2
        };

    /// <summary>
    /// 饱和度计算方式
    /// </summary>
    public enum eGrayMode
        {
        /// <summary>
        /// (Max(R,G,B)+Min(R,G,B))/2
        /// </summary>
        ArithmeticAverage = 0,
        /// <summary>
        /// 0.299 * R + 0.587 * G + 0.114 * B
        /// </summary>
        WeightedAverage = 1,
        }

    /// <summary>
    /// 图片格式枚举
    /// </summary>
    public enum ePictureFileFormat
        {
        Bmp = 0,
        Gif = 1,
        Icon = 2,
        Jpeg = 3,
        Png = 4,
        }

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
        /// Same bit layout as the CommonBLL version: powers of two apart from -1 and 0. Waiting
        /// (8192) fills the gap between NotAvailable (4096) and Processing (16384) even though it
        /// is listed last.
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
    }
