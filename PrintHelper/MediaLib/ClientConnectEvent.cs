/*
 * Handler delegates for client connect and disconnect, both carrying SerialChangedEventArgs.
 */
namespace PrintHelper.MediaLib
    {
    public delegate void ClientConnectEventHandler(object sender, SerialChangedEventArgs e);
    public delegate void DisConnectEventHandler(object sender, SerialChangedEventArgs e);
    }
