/*
 * Settable property bag for one ticket record: header and footer text, account number, name,
 * operator id and time, pay type, integer rechAmt and giveAmt, and three balance fields.
 */
namespace BelreTra.ProxyService
{
    public class RechTicketEntity
    {
        public string headRow {set;get;}
        public string endRow {set;get;}
        public int accNo {set;get;}
        public string name {set;get;}
        public int operatorId {set;get;}
        public string operatorTime {set;get;}
        public string payType {set;get;}
        public int rechAmt {set;get;}
        public int giveAmt {set;get;}
        public int balanceP {set;get;}
        public int balanceB {set;get;}
        public int balanceG { set; get; }
    }
}
