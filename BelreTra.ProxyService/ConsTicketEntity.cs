/*
 * Settable property bag for one ticket record: header and footer text, account and device numbers,
 * name, type, date-time and pay-type strings, and integer payAmt and balance.
 */
namespace BelreTra.ProxyService
{
   public class ConsTicketEntity
    {
       public string headRow { set; get; }
       public string endRow { set; get; }
       public int accNo { set; get; }
       public string name { set; get; }
       public int devNo { set; get; }
       public string type { set; get; }
       public string dateTime { set; get; }
       public string payType { set; get; }
       public int payAmt { set; get; }
       public int balance { set; get; }
    }
}
