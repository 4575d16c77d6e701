/*
 * Pairs an id with a display name; both are plain strings that stay null until set.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public class Value
    {
        private string _id;
        private string _name;

        public string id { get { return _id; } set { _id = value; } }
        public string name { get { return _name; } set { _name = value; } }
    }
}
