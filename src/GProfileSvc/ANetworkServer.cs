/*
 * A TCP server listening on the loopback address accepts connections asynchronously and keeps each
 * one, as an ANetworkClient, in a synchronized list. It passes the client's text to
 * OnCommandReceived subscribers in lowercase with line breaks removed. The constructor binds the
 * socket and starts the first accept. Each AcceptCallback queues the next accept before it sets up
 * the new client. When c_OnRead gets text, it removes and closes that client before raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Windows.Forms;

namespace GProfileSvc
{
    public class ANetworkServer
    {
        Socket ss;

        public event CommandReceived OnCommandReceived;

        /// <summary>
        /// Add and Remove are called from asynchronous socket callbacks, which can run on different
        /// threads.
        /// </summary>
        ArrayList clients = ArrayList.Synchronized(new ArrayList());

        public ANetworkServer(int port)
        {
            bool loop = false;
            int errorcount = 0;
            // A failed attempt is retried every 50 ms, for up to 101 attempts. After that the user
            // is told to restart, and the constructor returns with ss closed.
            while (!loop)
            {
                try
                {
                    ss = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // Because the socket is bound to the loopback address, only processes on the
                    // same machine can connect.
                    IPEndPoint iep = new IPEndPoint(IPAddress.Loopback, port);
                    
                    ss.Bind(iep);

                    ss.Listen(100);
                    ss.BeginAccept(new AsyncCallback(AcceptCallback), ss);

                    loop = true;
                }
                catch
                {
                    if (ss != null) ss.Close();
                    errorcount++;
                    if (errorcount > 100)
                    {
                        System.Windows.Forms.MessageBox.Show("An error occured - ANetworkServer. Please restart G-Profile", "G-Profile");
                        break;
                    }
                    Thread.Sleep(50);
                }

            }
        }

        void AcceptCallback(IAsyncResult ar)
        {
            // Once Close disposes the listener, EndAccept throws ObjectDisposedException, which
            // the outer catch swallows; this ends the accept chain.
            try
            {
                Socket listener = (Socket)ar.AsyncState;
                Socket ssNew;
                try
                {
                    ssNew = listener.EndAccept(ar);
                }
                catch (SocketException)
                {
                    // A client that went away before it was accepted is dropped, and the server
                    // listens on.
                    listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
                    return;
                }

                #region [listener.BeginAccept]
                // The next accept is queued first, so new connections keep being served, with the
                // same 101-try limit.
                bool loop = false;
                int errorcnt = 0;
                while (!loop)
                {
                    try
                    {
                        listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);

                        loop = true;
                    }
                    catch
                    {
                        errorcnt++;
                        if (errorcnt > 100)
                        {
                            System.Windows.Forms.MessageBox.Show("An error occured - ANetworkServer. Please restart G-Profile", "G-Profile");
                            return;
                        }
                        Thread.Sleep(50);
                    }

                }
                #endregion

                ANetworkClient ci = new ANetworkClient(ssNew);
                ci.server = this;
                ci.OnRead += new ConnectionRead(c_OnRead);
                clients.Add(ci);

                ci.BeginReceive();
            }
            catch (System.ObjectDisposedException)
            { }
        }

        void c_OnRead(ANetworkClient ci, string text)
        {
            // For example, "Show\r\n" reaches subscribers as "show".
            clients.Remove(ci);
            ci.Close();
            if (OnCommandReceived != null)
                OnCommandReceived(text.ToLower().Replace("\n", "").Replace("\r", ""));
        }

        ~ANetworkServer()
        {
            Close();
        }

        public void Close()
        {
            ss.Close();
        }

        /// <summary>
        /// Removing a client that is not in the list does nothing.
        /// </summary>
        internal void ClientClosed(ANetworkClient ci)
        {
            clients.Remove(ci);
        }
    }
}
