using System;
using System.Net.Sockets;
using System.Text;

namespace GProfileSvc
{
    /// <summary>
    /// One accepted connection of ANetworkServer. The sender writes one UTF-8 command ending in a
    /// newline and does not close, so the command is raised at its newline (or at the end of the
    /// stream); a peer that goes without a command is reported to the server.
    /// </summary>
    public class ANetworkClient
    {
        Socket s;
        byte[] buffer = new byte[1024];
        StringBuilder text = new StringBuilder();

        public ANetworkServer server;

        public event ConnectionRead OnRead;

        public ANetworkClient(Socket s)
        {
            this.s = s;
        }

        public void BeginReceive()
        {
            try
            {
                s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch
            {
                Closed();
            }
        }

        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int n = s.EndReceive(ar);
                if (n > 0)
                    text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                if (n > 0 && text.ToString().IndexOf('\n') < 0)
                {
                    BeginReceive();
                    return;
                }
                if (text.Length == 0)
                {
                    Closed();
                    return;
                }
                if (OnRead != null)
                    OnRead(this, text.ToString());
            }
            catch
            {
                Closed();
            }
        }

        void Closed()
        {
            Close();
            if (server != null)
                server.ClientClosed(this);
        }

        public void Close()
        {
            try
            {
                s.Close();
            }
            catch
            {
            }
        }
    }
}
