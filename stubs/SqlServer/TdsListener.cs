/*
 * Stand-in for SQL Server as 006 reaches it through System.Data.SqlClient: a TDS listener on 127.0.0.1
 * whose client connections (TdsSession) run their statements, one at a time, on one connection to the
 * host's SQLite file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public sealed class TdsListener
    {
        private readonly SqliteConnection connection;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>databaseFile: the host's SQLite file, opened as the host opens it.</summary>
        public TdsListener(string databaseFile)
        {
            connection = new SqliteConnection("Data Source=" + Path.GetFullPath(databaseFile) + ";Version=3;BinaryGUID=False");
        }

        /// <summary>The port listened on (the one chosen when Start was given 0).</summary>
        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1:port and serves each client on a background thread.</summary>
        public void Start(int port)
        {
            connection.Open();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "TdsListener" }.Start();
        }

        /// <summary>Stops listening and closes the open client connections.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
            lock (connection)
                connection.Close();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                lock (clients)
                    clients.Add(client);
                new Thread(() =>
                {
                    new TdsSession(client, connection).Run();
                    lock (clients)
                        clients.Remove(client);
                }) { IsBackground = true, Name = "TdsSession" }.Start();
            }
        }
    }
}
