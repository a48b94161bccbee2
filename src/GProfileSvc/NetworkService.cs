/*
 * Callback signatures for received command text, text read from a network client, and closed
 * client connections.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;

using Microsoft.Win32;

namespace GProfileSvc
{
    #region Delegates

    public delegate void CommandReceived(string text);
    public delegate void ConnectionRead(ANetworkClient ci, string text);
    public delegate void ConnectionClosed(ANetworkClient ci);

    #endregion
}
