// Stands in for the Memcached.ClientLibrary package, which no registry here serves:
// a client that speaks memcached's text protocol to the servers of the SockIOPool.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Memcached.ClientLibrary
{
    public class MemcachedClient
    {
        private SockIOPool pool = SockIOPool.GetInstance();

        /// <summary>
        /// Nothing in this stub reads this flag, so values are never compressed; the library
        /// compresses values above its compression threshold when the flag is set.
        /// </summary>
        public bool EnableCompression { get; set; }

        public bool Set(string key, object value)
        {
            return Store("set", key, value, 0);
        }

        public bool Set(string key, object value, DateTime expiry)
        {
            return Store("set", key, value, UnixTime(expiry));
        }

        public bool Add(string key, object value)
        {
            return Store("add", key, value, 0);
        }

        public bool Add(string key, object value, DateTime expiry)
        {
            return Store("add", key, value, UnixTime(expiry));
        }

        public bool Replace(string key, object value)
        {
            return Store("replace", key, value, 0);
        }

        public bool Replace(string key, object value, DateTime expiry)
        {
            return Store("replace", key, value, UnixTime(expiry));
        }

        public object Get(string key)
        {
            string server = pool.ServerFor(key);
            Stream stream = pool.Borrow(server);
            string[] reply = Send(stream, "get " + key, null).Split(' ');
            object value = null;
            if (reply[0] == "VALUE") {
                byte[] data = new byte[int.Parse(reply[3]) + 2];
                stream.ReadExactly(data);
                ReadLine(stream);
                value = Encoding.UTF8.GetString(data, 0, data.Length - 2);
                if (reply[2] == "1") {
                    // flags 1: the value's type name, a line break, then the value as JSON
                    string[] typeAndJson = ((string)value).Split('\n', 2);
                    value = JsonSerializer.Deserialize(typeAndJson[1], Type.GetType(typeAndJson[0]));
                }
            }

            pool.Return(server, stream);
            return value;
        }

        public bool KeyExists(string key)
        {
            return Command(pool.ServerFor(key), "mg " + key, null) == "HD";
        }

        public bool Delete(string key)
        {
            return Command(pool.ServerFor(key), "delete " + key, null) == "DELETED";
        }

        public bool Delete(string key, DateTime expiry)
        {
            return Command(pool.ServerFor(key), "touch " + key + " " + UnixTime(expiry), null) == "TOUCHED";
        }

        public bool FlushAll()
        {
            return FlushAll(new ArrayList(pool.Servers));
        }

        public bool FlushAll(ArrayList servers)
        {
            bool flushed = true;
            foreach (string server in servers)
            {
                flushed &= Command(server, "flush_all", null) == "OK";
            }

            return flushed;
        }

        private bool Store(string command, string key, object value, long expiry)
        {
            // This stub stores every non-string value as its type name plus JSON under flags 1;
            // the library instead stores primitives natively and other objects with .NET binary
            // serialization.
            int flags = value is string ? 0 : 1;
            string text = flags == 0 ? (string)value : value.GetType().AssemblyQualifiedName + "\n" + JsonSerializer.Serialize(value, value.GetType());
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Command(pool.ServerFor(key), command + " " + key + " " + flags + " " + expiry + " " + data.Length, data) == "STORED";
        }

        private static long UnixTime(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        private string Command(string server, string line, byte[] data)
        {
            Stream stream = pool.Borrow(server);
            string reply = Send(stream, line, data);
            pool.Return(server, stream);
            return reply;
        }

        private static string Send(Stream stream, string line, byte[] data)
        {
            stream.Write(Encoding.UTF8.GetBytes(line + "\r\n"));
            if (data != null) {
                stream.Write(data);
                stream.Write(Encoding.ASCII.GetBytes("\r\n"));
            }

            stream.Flush();
            return ReadLine(stream);
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0) {
                    throw new IOException("The memcached server closed the connection");
                }

                line.Append((char)b);
            }

            return line.ToString().TrimEnd('\r');
        }
    }
}
