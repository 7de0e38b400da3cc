// Stands in for the Memcached.ClientLibrary package, which no registry here serves:
// the pool of sockets to the memcached servers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Memcached.ClientLibrary
{
    public class SockIOPool
    {
        private static SockIOPool instance = new SockIOPool();
        private Dictionary<string, Stack<Stream>> free = new Dictionary<string, Stack<Stream>>();
        internal string[] Servers = new string[0];

        /// <summary>
        /// Nothing in this stub reads MinConnections and no maintenance thread runs, whereas the
        /// library's pool keeps at least this many sockets per server open.
        /// </summary>
        public int MinConnections { get; set; }
        public int MaxConnections { get; set; }
        public int InitConnections { get; set; }
        public int SocketConnectTimeout { get; set; }

        public static SockIOPool GetInstance()
        {
            return instance;
        }

        public void SetServers(string[] servers)
        {
            Servers = servers;
        }

        public void Initialize()
        {
            foreach (string server in Servers)
            {
                for (int i = 0; i < InitConnections; i++)
                {
                    Return(server, Connect(server));
                }
            }
        }

        internal string ServerFor(string key)
        {
            uint hash = BitConverter.ToUInt32(MD5.HashData(Encoding.UTF8.GetBytes(key)), 0);
            return Servers[hash % (uint)Servers.Length];
        }

        internal Stream Borrow(string server)
        {
            lock (free)
            {
                if (free.TryGetValue(server, out Stack<Stream> sockets) && sockets.Count > 0) {
                    return sockets.Pop();
                }
            }

            return Connect(server);
        }

        internal void Return(string server, Stream socket)
        {
            lock (free)
            {
                if (!free.ContainsKey(server)) {
                    free[server] = new Stack<Stream>();
                }

                if (free[server].Count < MaxConnections) {
                    free[server].Push(socket);
                    return;
                }
            }

            socket.Dispose();
        }

        private Stream Connect(string server)
        {
            string[] hostPort = server.Split(':');
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            if (!socket.ConnectAsync(hostPort[0], int.Parse(hostPort[1])).Wait(SocketConnectTimeout)) {
                socket.Dispose();
                throw new IOException("No connection to " + server + " within " + SocketConnectTimeout + " ms");
            }

            return new BufferedStream(new NetworkStream(socket, true));
        }
    }
}
