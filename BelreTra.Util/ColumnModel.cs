using System.Drawing;

namespace BelreTra.Util
{
    /// <summary>
    /// One column of a spreadsheet export: the source field, the target sheet column, the width,
    /// colours, font and alignment for its cells.
    /// </summary>
    public class ColumnModel
    {
        /// <summary>
        /// 字典表
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Excel表格列
        /// </summary>
        public string ExcelColumn { get; set; }

        /// <summary>
        /// 列单元格宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public System.Drawing.Color ForeColor { get; set; }

        /// <summary>
        /// 单元格颜色
        /// </summary>
        public System.Drawing.Color Background { get; set; }

        /// <summary>
        /// 字体
        /// </summary>
        public string Font { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        public short Point { get; set; }

        /// <summary>
        /// Free text, so the accepted values depend on whatever reads this model.
        /// </summary>
        public string Alignment { get; set; }
    }
}
