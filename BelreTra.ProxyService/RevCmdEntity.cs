/*
 * Pairs a cmdKey string with a cmdData string as settable properties.
 */
namespace BelreTra.ProxyService
{
   public class RevCmdEntity
    {
       public string cmdKey{set;get;}
       public string cmdData{set;get;} 
    }
}
