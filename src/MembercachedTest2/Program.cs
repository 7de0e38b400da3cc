/*
 * Runs a memcached client demo against one local server: it configures and initializes a
 * connection pool, then performs set, replace, existence check, delete and timed expiry operations
 * in order, printing each result.
 */
using Memcached.ClientLibrary;
using System;

namespace MembercachedTest2
{
    class Program
    {
        static void Main(string[] args)
        {
            //配置初始化类
            SockIOPool pool = SockIOPool.GetInstance();
            // Each entry is one server as "host:port"; here only the default memcached port on
            // localhost.
            string[] serverlist = { "127.0.0.1:11211" };
            //设置memcache的MemcacheClient服务地址，一台机器上部署多个服务的话端口不能相同
            pool.SetServers(serverlist);
            // set some basic pool settings
            // 3 initial, 3 min, and 5 max conns
            // wait upto 5 seconds for a connection
            pool.MinConnections = 3;
            pool.MaxConnections = 5;
            pool.InitConnections = 3;
            pool.SocketConnectTimeout = 5000;
            // Called after every pool setting is assigned, before any client operation.
            pool.Initialize();
            MemcachedClient client = new MemcachedClient();
            //不使用压缩
            client.EnableCompression = false;

            //根据键值设置数据
            Console.WriteLine("----------------------------Set-----------");
            client.Set("key1", "value1");
            Console.WriteLine(client.Get("key1"));// outputs "value1"  

            //替换数据
            Console.WriteLine("---------------------------replay---------");
            client.Replace("key1", "Replay new Key1");
            Console.WriteLine(client.Get("key1"));

            //判断数据是否存在 
            Console.WriteLine("---------------------------键值是否存在----");
            // A missing key2 takes the else branch and stores it, so the delete below always has a
            // key to remove.
            if (client.KeyExists("key2"))
            {
                Console.WriteLine("key2存在");
            }
            else
            {
                Console.WriteLine("key2不存在，设置新值");
                client.Set("key2", "New key2");
            }

            //删除key
            Console.WriteLine("-------------------------删除数据--------");
            client.Delete("key2");
            Console.WriteLine("删除之后的数据: " + client.Get("key2"));

            //设置memcache对象的过期时间
            //设置data对象的过期时间，需要将时间转成DateTime对象
            Console.WriteLine("-------------------------数据过期--------");
            // Add stores only when key3 is absent; the entry expires 5000 ms from now.
            client.Add("key3", "新数据三内容",
                DateTime.Now.AddMilliseconds(5000));
            //输出结果
            Console.WriteLine(client.Get("key3"));
            // Sleeping 6000 ms, one second past expiry, so the next Get finds nothing.
            System.Threading.Thread.Sleep(6000); //停止几秒
            Console.WriteLine("过期: " + client.Get("key3"));
            //保持exe运行
            Console.ReadLine();
        }
    }
}
