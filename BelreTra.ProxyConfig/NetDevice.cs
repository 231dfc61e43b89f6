/*
 * A plain record of one networked device's settings: its ID, terminal, door and connection codes,
 * IP addressing, server endpoint, Wi-Fi credentials, company ID and signing key.
 */
using System;

namespace BelreTra.ProxyConfig
{
    public class NetDevice
    {
        public String F_DevId;
        public int F_TermType;
        public int F_DoorType;
        public int F_TermId;
        public int F_OnlineWay;
        public int F_EnableDhcp;
        public String F_IP;
        public String F_Subnet;
        public String F_Gateway;
        public String F_SerIP;
        public int F_SerPort;
        public String F_WifiName;
        public String F_WifiPWD;
        public int F_EnableGprsNet;
        public int F_CompanyId;
        public String F_CommSignKey;
    }
}
