/*
 * Builds three kinds of receipts as ordered lists of PrintFormat entries, each entry being one
 * line of text with its own font size, bold flag and alignment, and hands the finished list to
 * Print. Data rows are laid out by byte width: a label, a value, then spaces up to 32 bytes in the
 * default encoding, while footers get their spaces in front instead. Amounts arrive in fen and are
 * shown in yuan. Printer name, feed line count and copy count are read from static ProxyService
 * settings at print time, and each PrintHelper instance owns one printer object that Print opens,
 * starts, ends and closes in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using BelreTra.Loger;

namespace BelreTra.ProxyService
{
    /// <summary>
    /// 打印格式
    /// </summary>
    public class PrintFormat
    {
        /// <summary>
        /// 打印内容
        /// </summary>
        public string PrintTxt { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int FontSize { get; set; }
        /// <summary>
        /// 是否粗体
        /// </summary>
        public bool FontBold { get; set; }
        /// <summary>
        /// 布局
        /// </summary>
        public int AlignMode { get; set; }
    }

    /// <summary>
    /// Builds fixed-width receipt lines as PrintFormat lists and sends them to the USB receipt
    /// printer named in ProxyService.PRINT_NAME.
    /// </summary>
    public class PrintHelper
    {
        /// <summary>
        /// 流媒体打印
        /// </summary>
        private global::PrintHelper.MediaLib.ReceiptPrinter_USB m_printer = new global::PrintHelper.MediaLib.ReceiptPrinter_USB();

        /// <summary>
        /// Prints the whole list count times, with a cut after each copy. Returns false with msg
        /// set only if no printer is configured or it fails to open; once printing starts it
        /// returns true.
        /// </summary>
        public bool Print(List<PrintFormat> list, int count,ref string msg)
        {
            // An empty printer name is rejected before any device call is made.
            if (ProxyService.PRINT_NAME.Length == 0)
            {
                // The return value alone does not tell a missing configuration from a failed open,
                // so msg is the only place the caller learns which of the two happened.
                msg = "未配置打印机";
                // Nothing has been opened yet at this point, so returning early leaves no device
                // state behind.
                return false;
            }
            // If Open returns false, no other printer call is made, so there is no job to end and
            // no connection to close.
            if (!m_printer.Open(ProxyService.PRINT_NAME))
            {
                // The configured name is put into the message so the caller can see which printer
                // was tried.
                msg = string.Format("连接打印机({0})失败", ProxyService.PRINT_NAME);
                return false;
            }

            //开始打印任务
            m_printer.StartPrint();
            //打开钱箱
            m_printer.OpenCashBox(100, 100);

            // With count 0 nothing is printed or cut, but the print job is still started and ended
            // and the cash box is still opened.
            for (int i = 0; i < count; i++)
            {
                // Font size, bold and alignment are reset for every entry, so no style carries
                // over from the line before.
                foreach (PrintFormat pf in list)
                {
                    //设置字体大小
                    m_printer.SetFontSize(pf.FontSize);
                    //是否粗体
                    m_printer.SetBold(pf.FontBold);
                    //设置对齐布局
                    m_printer.SetAlignMode((global::PrintHelper.MediaLib.eTextAlignMode)pf.AlignMode);
                    //打印
                    m_printer.PrintText(pf.PrintTxt);
                }
                //切纸
                m_printer.Cut();
            }

            //结束打印任务
            m_printer.EndPrint();
            // Close is reached only on the normal path; an exception thrown during printing leaves
            // the printer open.
            m_printer.Close();
            // True means the job ran through to EndPrint and Close, not that paper came out: with
            // count 0 or an empty list it still returns true.
            return true;
        }

        /// <summary>
        /// 充值小票
        /// </summary>
        /// <param name="ticket"></param>
        /// <returns></returns>
        public bool PrintRechTicket(RechTicketEntity ticket,ref string msg)
        {
            // Entries are added in print order and Print walks the list front to back, so the
            // position of each Add is the position of that line on the paper.
            List<PrintFormat> listPrint = new List<PrintFormat>();
            // printTxt is reused for every data row; each row reassigns it first, then appends
            // padding and the newline.
            string printTxt = "";
            // nullTxt holds 34 spaces, but padding never takes more than 32 of them, because lines
            // are padded to a width of 32 bytes.
            string nullTxt = "                                  ";
            // The header row is the only bold, size-2 entry; every later entry uses size 1 and
            // regular weight. AlignMode 1 is passed to the printer by casting it to its alignment
            // enum.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = ticket.headRow + "\n",
                FontBold = true,
                FontSize = 2,
                AlignMode = 1
            });
            // The title is a fixed string with its own newline and gets no padding, unlike the
            // data rows below.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "一卡通充值小票\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The account number is left-padded with zeros to 10 digits; 42 prints as 0000000042.
            printTxt = "账户编号: " + ticket.accNo.ToString().PadLeft(10,'0');
            // Lines are padded to 32 bytes in the ANSI code page, not 32 characters, so a CJK
            // character counts as two. Example: "账户编号: " is 10 bytes, plus 10 digits makes 20, so
            // 12 spaces are added. Text already wider than 32 bytes gets no padding.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            // The newline is appended after padding, so it is not counted in the 32-byte width.
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // A long name can push the line past 32 bytes; it is then printed without padding.
            printTxt = "账户姓名: " + ticket.name;
            // Example when each CJK character takes two bytes: the label is 10 bytes, a
            // three-character name adds 6, making 16, so 16 spaces follow.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The inner spaces give this three-character label the same 10-byte width as the
            // four-character labels (6 + 2 + 1 + 1), so every value starts in the same column.
            printTxt = "操 作 员: " + ticket.operatorId;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // operatorTime is appended in whatever string form its type gives; the date layout
            // comes from the ticket, not from this method.
            printTxt = "操作时间: " + ticket.operatorTime;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The dashed rule is exactly 32 characters, matching the padded width of the data
            // rows.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // payType is printed as text, and the padding is measured on the final line.
            printTxt = "支付方式: " + ticket.payType;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Amounts are stored in fen and shown in yuan with two decimals; 12345 prints as
            // 123.45.
            printTxt = String.Format("充值金额: RMB {0} 元" ,(((double)ticket.rechAmt) / 100).ToString("0.00"));
            // Example: for 12345 the line is "充值金额: " (10 bytes) + "RMB " (4) + "123.45" (6) + "
            // 元" (3), 23 bytes in all, so 9 spaces are added. Casting to double before dividing
            // keeps the fraction, so 5 fen prints 0.05.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The bonus amount goes through the same fen-to-yuan conversion; the "0.00" format
            // rounds to two places and uses the current culture's decimal separator.
            printTxt = String.Format("赠送金额: RMB {0} 元", (((double)ticket.giveAmt) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // This second rule divides the amounts of the top-up itself from the wallet balances
            // printed after it.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Each wallet balance is printed separately in the same fen-to-yuan format before the
            // total row.
            printTxt = String.Format("自助钱包: RMB {0} 元", (((double)ticket.balanceP) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = String.Format("补助钱包: RMB {0} 元", (((double)ticket.balanceB) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = String.Format("赠送钱包: RMB {0} 元", (((double)ticket.balanceG) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The total is the sum of the three wallets, added before the division by 100; 100 +
            // 250 + 0 prints 3.50.
            printTxt = String.Format("账户余额: RMB {0} 元", (((double)(ticket.balanceP + ticket.balanceB + ticket.balanceG)) / 100).ToString("0.00"));
            // The padding is measured on the formatted total, so a longer total gets fewer
            // trailing spaces.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The footer is right-aligned: the spaces go in front, so the text ends at the 32-byte
            // edge.
            printTxt = ticket.endRow;
            // Example: a footer 12 bytes long gets 20 spaces in front; with a 40-byte footer
            // Math.Max gives 0, so it is printed with no spaces.
            printTxt = nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length)) + printTxt;
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // PRINT_NULLROW blank lines are appended for paper feed after the footer; a value of 0
            // or less adds none.
            for(int i = 0; i < ProxyService.PRINT_NULLROW; i++)
            {
                // Each feed entry is the same 14-space blank line used for the spacer rows above.
                listPrint.Add(new PrintFormat()
                {
                    PrintTxt = "              \n",
                    FontBold = false,
                    FontSize = 1,
                    AlignMode = 1
                });
            }

            // The settings are logged before Print is called, so they show up in the log even when
            // the printer is missing or fails to open.
            LogHelper.WriteLogInfo("打印机名称: "+ProxyService.PRINT_NAME);
            LogHelper.WriteLogInfo("走纸行数: " + ProxyService.PRINT_NULLROW);
            LogHelper.WriteLogInfo("打印联数: " + ProxyService.PRINT_COUNT);
            // The copy count comes from PRINT_COUNT, which is logged above together with the
            // printer settings.
            return Print(listPrint, ProxyService.PRINT_COUNT, ref msg);
        }


        /// <summary>
        /// 取款小票
        /// </summary>
        /// <param name="ticket"></param>
        /// <returns></returns>
        public bool PrintWithTicket(WithTicketEntity ticket, ref string msg)
        {
            // Builds the withdrawal receipt with the same header, spacer and footer structure as
            // the top-up receipt; only the title and the amount rows differ.
            List<PrintFormat> listPrint = new List<PrintFormat>();
            string printTxt = "";
            // The same 34-space source is used for padding; at most 32 of its spaces are ever
            // taken.
            string nullTxt = "                                  ";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = ticket.headRow + "\n",
                FontBold = true,
                FontSize = 2,
                AlignMode = 1
            });
            // The title line names the withdrawal receipt and, like the other fixed lines, is not
            // padded.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "一卡通取款小票\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Same 32-byte layout as the top-up receipt; the account number is zero-padded to 10
            // digits.
            printTxt = "账户编号: " + ticket.accNo.ToString().PadLeft(10, '0');
            // As on the top-up receipt, "账户编号: " plus 10 digits is 20 bytes, leaving 12 spaces of
            // padding.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The name, operator and time rows repeat the top-up receipt layout, so values line up
            // in the same column on both receipts.
            printTxt = "账户姓名: " + ticket.name;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = "操 作 员: " + ticket.operatorId;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = "操作时间: " + ticket.operatorTime;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Amounts are in fen; withAmt 5000 prints as 50.00.
            printTxt = String.Format("取款金额: RMB {0} 元", (((double)ticket.withAmt) / 100).ToString("0.00"));
            // Example: "取款金额: RMB 50.00 元" is 10 + 4 + 5 + 3 = 22 bytes, so 10 spaces follow.
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The cleared bonus amount is shown with the same fen-to-yuan conversion as the
            // withdrawn amount.
            printTxt = String.Format("赠送清零: RMB {0} 元", (((double)ticket.giveClearAmt) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // This rule divides the withdrawal amounts from the wallet balances below.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The three wallet rows and the summed balance row are built the same way as on the
            // top-up receipt.
            printTxt = String.Format("自助钱包: RMB {0} 元", (((double)ticket.balanceP) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = String.Format("补助钱包: RMB {0} 元", (((double)ticket.balanceB) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            printTxt = String.Format("赠送钱包: RMB {0} 元", (((double)ticket.balanceG) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The balance is the sum of the three wallet fields, in fen, divided by 100 only once.
            printTxt = String.Format("账户余额: RMB {0} 元", (((double)(ticket.balanceP + ticket.balanceB + ticket.balanceG)) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The footer is right-aligned to 32 bytes; a footer longer than 32 bytes is printed
            // as it is.
            printTxt = ticket.endRow;
            // The spaces go before the footer, so it ends at the 32-byte edge; when the footer is
            // 32 bytes or wider, no spaces are added.
            printTxt = nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length)) + printTxt;
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Extra blank lines for paper feed after the footer, so the cut falls below the
            // printed text.
            for (int i = 0; i < ProxyService.PRINT_NULLROW; i++)
            {
                // The feed line count is read from ProxyService each time, so a changed setting
                // applies to the next receipt.
                listPrint.Add(new PrintFormat()
                {
                    PrintTxt = "              \n",
                    FontBold = false,
                    FontSize = 1,
                    AlignMode = 1
                });
            }

            // The same three settings are logged before every print, whichever receipt is being
            // printed.
            LogHelper.WriteLogInfo("打印机名称: " + ProxyService.PRINT_NAME);
            LogHelper.WriteLogInfo("走纸行数: " + ProxyService.PRINT_NULLROW);
            LogHelper.WriteLogInfo("打印联数: " + ProxyService.PRINT_COUNT);
            // The result and msg come straight from Print; msg is changed only when Print returns
            // false.
            return Print(listPrint, ProxyService.PRINT_COUNT, ref msg);
        }

        /// <summary>
        /// 消费小票
        /// </summary>
        /// <param name="ticket"></param>
        /// <returns></returns>
        public bool PrintConsTicket(ConsTicketEntity ticket, ref string msg)
        {
            // Builds the consumption receipt: it adds device, type and time rows, prints one
            // payment amount, and shows one balance field in place of the wallet breakdown.
            List<PrintFormat> listPrint = new List<PrintFormat>();
            string printTxt = "";
            // As in the other receipts, these padding spaces are enough for any line because rows
            // are padded to at most 32 bytes.
            string nullTxt = "                                  ";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = ticket.headRow + "\n",
                FontBold = true,
                FontSize = 2,
                AlignMode = 1
            });
            // The title names the consumption receipt; the header above it still comes from
            // ticket.headRow.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "一卡通消费小票\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Same layout rules as the other receipts: 32-byte lines, with the account number
            // zero-padded to 10 digits.
            printTxt = "账户编号: " + ticket.accNo.ToString().PadLeft(10, '0');
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The name row has the same 10-byte label width as the account row, so both values
            // start at the same column.
            printTxt = "账户姓名: " + ticket.name;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Device, type and time values are printed as given; any of them wider than the
            // remaining bytes gets no padding.
            printTxt = "交易设备: " + ticket.devNo;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The transaction type is printed as given by the ticket and padded like every other
            // data row.
            printTxt = "交易类型: " + ticket.type;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // This row uses ticket.dateTime, not the operator time field used on the other two
            // receipts.
            printTxt = "交易时间: " + ticket.dateTime;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The first rule separates the transaction details from the payment rows.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The payment method row has no amount in it; the amount follows on its own row.
            printTxt = "支付方式: " + ticket.payType;
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // Example: payAmt 99 prints "0.99"; the double cast keeps the fraction that integer
            // division by 100 would lose.
            printTxt = String.Format("支付金额: RMB {0} 元", (((double)ticket.payAmt) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The second rule separates the payment rows from the balance row.
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "--------------------------------\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // This receipt prints the single balance field, in fen, rather than a sum of wallets.
            printTxt = String.Format("账户余额: RMB {0} 元", (((double)ticket.balance) / 100).ToString("0.00"));
            printTxt += nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length));
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充一空行
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "              \n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            //填充分隔符
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = "********************************\n",
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // The footer is right-aligned by putting the spaces in front of it.
            printTxt = ticket.endRow;
            // Example: a 20-byte footer gets 12 leading spaces, so its last character lands at
            // byte 32.
            printTxt = nullTxt.Substring(0, Math.Max(0, 32 - Encoding.Default.GetBytes(printTxt).Length)) + printTxt;
            printTxt += "\n";
            listPrint.Add(new PrintFormat()
            {
                PrintTxt = printTxt,
                FontBold = false,
                FontSize = 1,
                AlignMode = 1
            });
            // PRINT_NULLROW is checked again on each pass of the loop; a value of 0 or less adds
            // no feed lines.
            for (int i = 0; i < ProxyService.PRINT_NULLROW; i++)
            {
                listPrint.Add(new PrintFormat()
                {
                    PrintTxt = "              \n",
                    FontBold = false,
                    FontSize = 1,
                    AlignMode = 1
                });
            }

            // Logging the copy count here shows how many times Print will repeat the whole list,
            // with a cut after each copy.
            LogHelper.WriteLogInfo("打印机名称: " + ProxyService.PRINT_NAME);
            LogHelper.WriteLogInfo("走纸行数: " + ProxyService.PRINT_NULLROW);
            LogHelper.WriteLogInfo("打印联数: " + ProxyService.PRINT_COUNT);
            // The whole list is printed PRINT_COUNT times by Print, and msg is filled only if the
            // printer is not configured or does not open.
            return Print(listPrint, ProxyService.PRINT_COUNT, ref msg);
        }
    }
}
