using System;
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
    /// <summary>
    /// An attribute of a marketplace category (size, colour...), or the value a listing gives it.
    /// </summary>
    [Serializable()]
    public class Attribute
    {
        public string id { get; set; }
        public string type { get; set; }
        public string value_id { get; set; }
        public Tag tags { get; set; }
        public List<Value> values { get; set; }
    }
}
