/*
 * Runs a console demo that uses MemcachedClient directly instead of the shared Memcache object. It
 * repeats the same pool setup, then writes and reads two string keys.
 */
using Memcached.ClientLibrary;
using System;

namespace MemcachedTest
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            SockIOPool mPool = SockIOPool.GetInstance();
            string[] serverlist = new string[] { "127.0.0.1:11211" };
            mPool.SetServers(serverlist);
            mPool.MinConnections = 3;
            mPool.MaxConnections = 5;
            mPool.InitConnections = 3;
            mPool.SocketConnectTimeout = 5000;
            mPool.Initialize();
            MemcachedClient mClient = new MemcachedClient();

            // 解决传入参数为int类型报：Cannot get the result for request 'vpy7m0ks' because the request was cancelled错误
            mClient.EnableCompression = false;
            Console.WriteLine("-----------------------Memcached Set 设置值--------------------------");
            mClient.Set("key1", "value1");
            Console.WriteLine(mClient.Get("key1"));
            Console.WriteLine("-----------------------Memcached Add 设置值--------------------------");
            mClient.Add("key2", "value2");
            Console.WriteLine(mClient.Get("key2"));
            // Set overwrites key2 even though Add already stored it, so the next line prints the
            // new combined string; a second Add here would fail because the key exists.
            mClient.Set("key2", "value1 value2");
            Console.WriteLine(mClient.Get("key2"));
        }
    }
}
