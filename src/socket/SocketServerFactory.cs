/*
 * Keeps one shared SocketServer and runs its blocking listen loop on a separate thread.
 * stopListenThread closes the server's sockets and then aborts that thread, so it must come after
 * startListenThread, which is where t is set.
 */
using Client.util;
using System.Threading;

namespace Client.socket
{
    class SocketServerFactory
    {
        static private SocketServer ss = null;
        static private Thread t;
        static private ThreadStart o;

        static public SocketServer getSocketServer()
        {
            if (ss == null)
                ss = new SocketServer();

            return ss;
        }

        static public void startListenThread()
        {
                t = new Thread(delegate()
                {
                    getSocketServer().start(ConnectionInfo.SOCKET_SERVER_PORT);
                });
                t.Start();
        }

        static public void stopListenThread()
        {
            getSocketServer().stop();
            t.Abort();          
        }
    }
}
