/*
 * Describes a listing's shipping settings: a profile id, two flags, a mode, accepted methods,
 * dimensions and a list of costs. The flags start as false, and every other field stays null until
 * set.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public sealed class Shipping
    {
        private string _profile_id;
        private bool _local_pick_up;
        private bool _free_shipping;
        private string _mode;
        /// <summary>
        /// methods and costs are arrays that stay null until assigned, so callers must null-check
        /// them before iterating.
        /// </summary>
        private string[] _methods;
        private string _dimensions;
        private Cost[] _costs;

        public string profile_id { get { return _profile_id; } set { _profile_id = value; } }
        public bool local_pick_up { get { return _local_pick_up; } set { _local_pick_up = value; } }
        public bool free_shipping { get { return _free_shipping; } set { _free_shipping = value; } }
        public string mode { get { return _mode; } set { _mode = value; } }
        public string[] methods { get { return _methods; } set { _methods = value; } }
        public string dimensions { get { return _dimensions; } set { _dimensions = value; } }
        public Cost[] costs { get { return _costs; } set { _costs = value; } }
    }
}
