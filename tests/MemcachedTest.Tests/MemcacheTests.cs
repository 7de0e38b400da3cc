/*
 * Tests the cache singleton against a live memcached server, and runs two console programs through
 * their entry points to check selected output lines. xUnit builds a new class instance for each
 * test, so the constructor's Remove() clears every key before each test runs. Assertions such as
 * the missing "number" reading as 0 depend on that empty start. RunMain gives the program empty
 * stdin, captures its stdout and returns the printed lines.
 */
using MemcachedTest;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace MemcachedTest.Tests
{
    // One class: the tests share one memcached server and the console, so they run one at a time.
    public class MemcacheTests
    {
        private Memcache cache = Memcache.Instance();

        public MemcacheTests()
        {
            cache.Remove();
        }

        /// <summary>
        /// Stdout is restored in the finally block even when Main throws, and reflection wraps any
        /// such exception in a TargetInvocationException. Passing one args array means each entry
        /// point must take a string[] parameter.
        /// </summary>
        private static string[] RunMain(string assemblyName)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(""));
            Console.SetOut(output);
            try
            {
                Assembly.Load(assemblyName).EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }

            // Output that ends in a line break leaves an empty last element, so indexes count
            // printed lines from zero.
            return output.ToString().Split(Environment.NewLine);
        }

        [Fact]
        public void MembercachedTest2PrintsEachResult()
        {
            string[] lines = RunMain("MembercachedTest2");
            Assert.Equal(new[] { "value1", "Replay new Key1", "key2不存在，设置新值", "删除之后的数据: ", "新数据三内容", "过期: " },
                new[] { lines[1], lines[3], lines[5], lines[7], lines[9], lines[10] });
        }

        [Fact]
        public void MemcachedTestPrintsEachResult()
        {
            string[] lines = RunMain("MemcachedTest");
            Assert.Equal(new[] { "value1", "value2", "value1 value2" }, new[] { lines[1], lines[3], lines[4] });
        }

        [Fact]
        public void StudentAddedComesBackWithItsIdAndName()
        {
            Assert.True(cache.Add("student", new Student { ID = 7, Name = "张三" }));
            Student student = cache.Get<Student>("student");
            Assert.Equal(7, student.ID);
            Assert.Equal("张三", student.Name);
        }

        [Fact]
        public void SetOverwritesAKeyAndAnIntStaysAnInt()
        {
            Assert.Equal(0, cache.Get<int>("number"));
            Assert.True(cache.Set("number", 42));
            Assert.True(cache.Set("number", 43));
            Assert.Equal(43, cache.Get<int>("number"));
        }

        [Fact]
        public void AddKeepsATakenKeyAndReplaceNeedsOne()
        {
            Assert.False(cache.ContainKey("key"));
            Assert.True(cache.Add("key", "first"));
            Assert.False(cache.Add("key", "second"));
            Assert.True(cache.ContainKey("key"));
            Assert.True(cache.Replace("key", "third"));
            Assert.Equal("third", cache.Get("key"));
            Assert.False(cache.Replace("missing", "value"));
            Assert.Null(cache.Get("missing"));
        }

        [Fact]
        public void ExpiredAndRemovedKeysAreGone()
        {
            // The expiry is two seconds ahead and the sleep below lasts three seconds, which
            // leaves a one-second margin for both keys to lapse.
            cache.Add("expiring", "value", DateTime.Now.AddSeconds(2));
            cache.Add("removedLater", "value");
            cache.Add("removed", "value");
            // Removing with a date keeps the key readable until that date, as the reads before the
            // sleep assert; the key is gone only after the date passes.
            Assert.True(cache.Remove("removedLater", DateTime.Now.AddSeconds(2)));
            Assert.True(cache.Remove("removed"));
            Assert.False(cache.Remove("removed"));
            Assert.Equal("value", cache.Get("expiring"));
            Assert.Equal("value", cache.Get("removedLater"));
            Thread.Sleep(3000);
            Assert.Null(cache.Get("expiring"));
            Assert.Null(cache.Get("removedLater"));
        }

        [Fact]
        public void RemoveAllAndRemoveServersEmptyTheCache()
        {
            cache.Add("key", "value");
            Assert.True(cache.Remove());
            Assert.False(cache.ContainKey("key"));
            cache.Add("key", "value");
            // The assertion after this expects "key" to be gone, so the listed address must be the
            // server the cache writes to.
            Assert.True(cache.Remove(new ArrayList { "127.0.0.1:11211" }));
            Assert.False(cache.ContainKey("key"));
        }
    }
}
