/*
 * Plain data object with an ID and a Name; the Serializable attribute lets the client serialize it
 * when it is stored as a cache value.
 */
using System;

namespace MemcachedTest
{
    [Serializable]
    public class Student
    {
        private int id;
        private string name;

        public Student()
        { }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
