/*
 * Listens for TCP connections on the local address from ConnectionInfo and gives each accepted
 * socket its own ReceiveMessage reader. start blocks in its accept loop until the listener fails
 * or the thread is aborted, so it runs on the thread that SocketServerFactory creates. stop closes
 * every tracked client and then the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Client.util;
using System.Windows.Forms;

namespace Client.socket
{
    class SocketServer
    {
        /// <summary>
        /// Locked on each access, because start adds to the list on the listening thread while stop
        /// can run on another thread.
        /// </summary>
        private List<Socket> clientSockets = new List<Socket>();
        private Socket socket;
        public void start(int  port)
        {
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint ie = new IPEndPoint(IPAddress.Parse(ConnectionInfo.LOCALHOST_IP), port);

            try
            {
                socket.Bind(ie);
                socket.Listen(20);
                Console.WriteLine("Waiting connections...");
                while (true)
                {
                    Socket clientSocket = socket.Accept();
                    lock (clientSockets)
                    {
                        clientSockets.Add(clientSocket);
                    }
                    Console.WriteLine("Connected...");
                    ReceiveMessage rm = new ReceiveMessage();
                    rm.start(clientSocket);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show(ex.StackTrace);
            }
        }
        /// <summary>
        /// Clients are closed first, under the lock, so no socket is added while the list is being
        /// cleared.
        /// </summary>
        public void stop()
        { 
            lock (clientSockets)
            {
                foreach(Socket s in this.clientSockets){
                    s.Close();
                }
                this.clientSockets.Clear();
            }
            if (this.socket != null) 
            {
                this.socket.Close();
            }
        }
    }
}
