/*
 * Static helpers that each open the USB card reader, run one operation, close the handle and
 * return the driver's integer status code. Each method runs FC_UsbInit first and returns ERR_FAIL
 * at once on a non-positive handle. Otherwise it runs its operation and calls FC_UsbExit before
 * returning, so no handle is held between calls.
 */
using System;
using System.Text;
using BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo;
using System.Runtime.InteropServices;
using BelreTra.Util;
using BelreTra.UsbProtocol.Protocol;

namespace BelreTra.ProxyService
{
    /// <summary>
    /// 读卡器操作
    /// </summary>
    public class CardOpterHelp
    {
        /// <summary>
        /// 启动读卡器
        /// </summary>
        /// <returns></returns>
        public static int CardRing()
        {
            int intHandle = FCBusiness.FC_UsbInit();
            // ERR_FAIL (65535) is the result when the reader cannot be opened.
            int iResult = (int)FCOMM_ERROR.ERR_FAIL;
            // A handle of zero or below means the reader was not opened, so the method returns
            // before FC_UsbExit because there is nothing to release.
            if (intHandle <= 0)
            {
                return iResult;
            }
            iResult = FCBusiness.FC_Ring(intHandle, 50);
            FCBusiness.FC_UsbExit(intHandle);
            return iResult;
        }

        /// <summary>
        /// 读订户卡物理卡号
        /// </summary>
        /// <param name="qwCardSN"></param>
        /// <returns></returns>
        public static int CardReadPhy(ref long qwCardSN)
        {
            uint uiSerialNo = 0;
            int intHandle = FCBusiness.FC_UsbInit();
            int iResult = (int)FCOMM_ERROR.ERR_FAIL;

            if (intHandle <= 0)
            {
                return iResult;
            }

            iResult = FCBusiness.FC_Card(intHandle, 0x52, ref uiSerialNo);
            // qwCardSN is written only when the status is zero, so on failure the caller keeps its
            // previous value.
            if (iResult == 0)
            {
                qwCardSN = uiSerialNo;
            }
            FCBusiness.FC_UsbExit(intHandle);
            return iResult;
        }

        /// <summary>
        /// 读银行号
        /// </summary>
        /// <param name="strBankNo"></param>
        /// <returns></returns>
        public static int CardBankNo(ref string strBankNo)
        {
            int intHandle = FCBusiness.FC_UsbInit();
            int iResult = (int)FCOMM_ERROR.ERR_FAIL;

            if (intHandle <= 0)
            {
                return iResult;
            }
            byte[] inData = null;
            byte[] outData = null;
            //设置指令内容值
            FCProtocol.SetPackedData(4111, 0, null, ref inData);
            iResult = FCProtocol.SendPackUsbAck(intHandle, inData, ref outData);
            if (iResult == 0)
            {
                FC_RespHeader stHeader = (FC_RespHeader)ConvertObject.BytesToStruct(outData, typeof(FC_RespHeader));
                // The bank-number structure starts right after the response header, at an offset
                // equal to the header's marshalled size.
                S_BankNo stBankNo = (S_BankNo)ConvertObject.BytesToStruct(outData, Marshal.SizeOf(stHeader), typeof(S_BankNo));
                // The fixed-size byte array is decoded with the system default code page, and its
                // trailing NUL padding is trimmed.
                strBankNo = Encoding.Default.GetString(stBankNo.rgBankNo).TrimEnd('\0');
            }
            FCBusiness.FC_UsbExit(intHandle);
            return iResult;
        }

    }
}
