using System;
using System.Runtime.InteropServices;

namespace BelreTra.UsbProtocol.Protocol
{
    /// <summary>
    /// 将设备类型用枚举来实现，
    /// </summary>
    public enum FCARD_TYPE
    {
        /// <summary>
        /// M1猫卡
        /// </summary>
        CT_M1 = 0,
        /// <summary>
        /// CPU猫卡
        /// </summary>
        CT_CPU = 1
    }

    /// <summary>
    /// 一. 基本结构体
    /// </summary>

    /// <summary>
    /// 系统卡的结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Sys_Card
    {
        //扇区0
        /// <summary>
        /// 存储密钥-0-15字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Card_IniKey;	

        //扇区1
        /// <summary>
        /// 系统密码-16-21字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]                  
        public Byte[] Card_Password;

        /// <summary>
        /// 特约商户代码-22-25字       
        /// </summary>
        public UInt32 Card_CpID;
        
        /// <summary>
        /// 用户卡密钥标志-26-26字
        /// </summary>
        public Byte uM1Sec;

        /// <summary>
        /// 用户卡密钥数据-27-42字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgUserCardKey;	

        /// <summary>
        /// 备注-43-45字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Byte[] rgMemo1_1;	
        
        /// <summary>
        /// 校验和-46-47字
        /// </summary>
        public UInt16 CRC;	


    };

    /// <summary>
    /// 存储数据文件，CRC校验码不在内
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BasiceFile
    {
        /// <summary>
        /// 特约商户代码-0-3字
        /// </summary>
        public UInt32 Card_CpID;        

        /// <summary>
        /// 持卡人帐号-4-7字
        /// </summary>
        public UInt32 Card_AccNo;       

        /// <summary>
        /// 备注-8-15字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] rgMemo1_0;

        /// <summary>
        /// 持卡人卡应用版本-16-16字
        /// </summary>
        public Byte Card_Ver;

        /// <summary>
        /// 持卡人卡等级-17-17字
        /// </summary>
        public Byte Card_Level;

        /// <summary>
        /// 持卡人卡有效期-18-21字
        /// </summary>
        public UInt32 Card_ExpDate;

        /// <summary>
        /// 挂失批次号-22-25字
        /// </summary>
        public UInt32 Card_LossBatch;

        /// <summary>
        /// 个人密码-26-31字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] Card_Password;

        /// <summary>
        /// 备注-32-45字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public Byte[] rgMemo1_2;

        /// <summary>
        /// 校验和-46-47字
        /// </summary>
        public UInt16 CRC;
    }

    /// <summary>
    /// M1卡交易存储结构，CRC校验码不在内
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TranFile
    {
        /// <summary>
        /// 脱机最后一笔交易批次-0-3字
        /// </summary>
        public UInt32 Card_OffLBatNo;

        /// <summary>
        /// 脱机当前批次交易笔数-4-7字
        /// </summary>
        public UInt32 Card_OffLBatCnt;

        /// <summary>
        /// 脱机当前批次交易累加金额-8-11字
        /// </summary>
        public UInt32 Card_OffLBatAmt;

        /// <summary>
        /// 备注-12-15字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] rgMemo2_0;

        /// <summary>
        /// 个人账户余额(分)-16-19字
        /// </summary>
        public UInt32 Card_OffAmount;

        /// <summary>
        /// 备注-20-31字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public Byte[] rgMemo2_1;

        /// <summary>
        /// 持卡人状态-32-32字
        /// </summary>
        public Byte Card_Status;

        /// <summary>
        /// 日累计交易笔数-33-33字
        /// </summary>
        public Byte Card_DayConsCnt;

        /// <summary>
        /// 日累计交易金额-34-37字
        /// </summary>
        public UInt32 Card_DayConsAmt;

        /// <summary>
        /// 上次交易日期-38-41字
        /// </summary>
        public UInt32 Card_LastConsTime;

        /// <summary>
        /// 卡最近交易设备号（上次刷卡设备号）-42-45字
        /// </summary>
        public UInt32 Card_LastConsDev;

        /// <summary>
        /// 校验和-46-47字
        /// </summary>
        public UInt16 CRC;
    };

    /// <summary>
    /// 用户卡结构 CRC校验码不在内
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct User_Card
    {
        /// <summary>
        /// 猫IC卡物理号
        /// </summary>
        public UInt32 dwPhyNo;  

        /// <summary>
        /// [1、2]卡片类型：0-M1；1-CPU
        /// </summary>
        public Byte uType;

        /// <summary>
        /// 卡片基本信息文件 基本数据 48字
        /// </summary>
        public BasiceFile sBasice;

        /// <summary>
        /// 卡片交易信息文件 基本数据 48字
        /// </summary>
        public TranFile sTran;

        /// <summary>
        /// 卡片扣次交易信息文件 基本数据 48字
        /// </summary>
        public SKTranFile sSkTran;
    };

    /// <summary>
    /// 2010-3-22 此结构添加于M1卡0扇区1块
    /// 该结构可存放于无线猫卡之中。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Wifi_Card
    {
        /// <summary>
        /// 16字 wifi名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Wifi_Name;

        /// <summary>
        /// 16字 wifi密码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Wifi_Pwd;

        /// <summary>
        /// 备注-32-47字
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgMemo1_1;
    }

    /// <summary>
    /// 二. PROT通讯相关结构体
    /// </summary>

    /// <summary>
    /// 2010-4-6调试确认了此结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Prot_SysCard
    {
        /// <summary>
        /// MIfare系统密码
        ///[存储密钥]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgKey;

        /// <summary>
        /// 系统密码[1扇块密码]及相关字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] rgFileData;
    }

    /// <summary>
    /// 2010-4-6调试确认了此结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Prot_UserCard
    {
        /// <summary>
        /// MIfareA密钥
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgKey;

        /// <summary>
        /// 端口输出标志 = 1输出卡信息 = 2读取卡信息 =3写卡信息 least = 0;
        ///10进制数是1， 8进制数为 1 2 3  读卡是在 HID-PC模式之中的
        /// </summary>
        public Byte uFlag;      

        /// <summary>
        /// M1卡密钥A起始块号
        /// </summary>
        public Byte uBegSec;

        /// <summary>
        /// 是否是M1卡的标志 =0 CPU卡  !=0 表示M1卡 
        /// </summary>
        public Byte uType;

        /// <summary>
        /// IC物理序列号(M1卡  全为 0)
        /// </summary>
        public UInt32 dwPhyNo;  

        /// <summary>
        /// 持卡人基保信息文件-他存在于用户卡之中
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] rgBasiceFile;

        /// <summary>
        /// 持卡人信息交易文件(M1银联IC扣款)-他存在于用户卡之中
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public Byte[] rgXFTranFile;

        /// <summary>
        /// 持卡人扣次信息文件-他存在于用户卡之中
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgSKTranFile;

        /// <summary>
        /// 持卡人信息计时信息文件(M1计时)-他存在于用户卡之中
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] rgMJTranFile;
    }


    /// <summary>
    /// 2010-3-22 该结构于M1卡之中只存在于 2块 位置
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SKTranFile
    {
        /// <summary>
        /// 偏移量(次数)-0-1字
        /// </summary>
        public UInt16 Card_OffAmount;

        /// <summary>
        /// 次数累计减小量[CPU的电子钱包 此量为股 负值的绝对值]-2-5字
        /// </summary>
        public UInt32 Card_CntSize;

        /// <summary>
        /// 上次交易日期-6-9字
        /// 2010-4-12 为CPU卡设计
        /// </summary>
        public UInt32 Card_LastConsTime;

        /// <summary>
        /// CPU卡电子钱包累减时,此量存放为负值的绝对值-10-13字
        /// 2010-3-22  如是 核心区消费模式  此值保存的是 CPU卡递增消费的次数
        /// </summary>
        public UInt32 Card_CntStepSize;

        /// <summary>
        /// 校验和-14-15字
        /// </summary>
        public UInt16 CRC;
    }

    /// <summary>
    /// 此结构用于扣次消费 输入和输出
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct S_BankNo
    {
        /// <summary>
        /// IC物理序列号
        /// </summary>
        public UInt32 dwPhyNo;		

        /// <summary>
        /// MIC序列号长度
        /// </summary>
        public Byte uLen;

        /// <summary>
        /// MIC序列号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public Byte[] rgBankNo;		
    };

}
