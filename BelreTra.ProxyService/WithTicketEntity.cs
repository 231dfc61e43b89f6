/*
 * Settable property bag for one ticket record: header and footer text, account number, name,
 * operator id and time, integer withAmt and giveClearAmt, and three balance fields.
 */
namespace BelreTra.ProxyService
{
    public class WithTicketEntity
    {
        public string headRow {set;get;}
        public string endRow {set;get;}
        public int accNo {set;get;}
        public string name {set;get;}
        public int operatorId {set;get;}
        public string operatorTime {set;get;}
        public int withAmt {set;get;}
        public int giveClearAmt {set;get;}
        public int balanceP {set;get;}
        public int balanceB {set;get;}
        public int balanceG { set; get; }
    }
}
