/*
 * Pairs an integer retCode with a retMsg string as settable properties.
 */
namespace BelreTra.ProxyService
{
   public class RetCmdEntity
    {
       public int retCode{set;get;}
       public string retMsg{set;get;}
    }
}
