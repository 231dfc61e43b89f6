/*
 * Integer constants: four device type codes, 1 to 4, and two message codes, 200 and 210.
 */
using System;

namespace BelreTra.UsbProtocol.Protocol
{
    public class DefineTermType
    {
        public const Int32 FA_DEV_TYPE = 0x01;      //人证
        public const Int32 FP_COLLECT_TYPE = 0x02;  //指纹
        public const Int32 ID_DEV_TYPE = 0x03;      //身份证
        public const Int32 CREAD_DEV_TYPE = 0x04;   //门禁

        /// <summary>
        /// Message codes sit well above the device type range, so the two sets never collide.
        /// </summary>
        public const Int32 MSG_POS_REAL = 200;      //消费机消息

        public const Int32 MSG_MJ_REAL = 210;       //门禁消息
    }
}
