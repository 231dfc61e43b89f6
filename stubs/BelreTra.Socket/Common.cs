// Stand-in for the HP-Socket-style socket library the service was written against;
// only the members the service calls are here.
namespace BelreTra.Socket
{
    public enum HandleResult
    {
        Ok,
        Ignore,
        Error
    }

    public enum SocketOperation
    {
        Unknown,
        Connect,
        Send,
        Receive,
        Close
    }

    public enum WSOpcode : byte
    {
        Cont = 0,
        Text = 1,
        Binary = 2,
        Close = 8,
        Ping = 9,
        Pong = 10
    }

    public class WSMessageState
    {
        public bool Final { get; set; }
        public WSOpcode OperationCode { get; set; }
        public ulong BodyLength { get; set; }
    }
}
