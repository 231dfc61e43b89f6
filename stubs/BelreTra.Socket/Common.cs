// Stand-in for the HP-Socket-style socket library the service was written against;
// only the members the service calls are here.
namespace BelreTra.Socket
{
    public enum HandleResult
    {
        Ok
    }

    public enum SocketOperation
    {
        Send = 2,
        Receive = 3,
        Close = 4
    }

    public enum WSOpcode : byte
    {
        Text = 1,
        Binary = 2,
        Close = 8
    }

    public class WSMessageState
    {
        public bool Final { get; set; }
        public WSOpcode OperationCode { get; set; }
        public ulong BodyLength { get; set; }
    }
}
