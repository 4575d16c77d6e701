/*
 * Holds one seller address as get/set properties over private fields, with the location nested as
 * City, State and Country objects rather than ids. [Serializable] marks it for runtime
 * serialization, which also requires those nested types to be serializable.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public sealed class SellerAddress
    {
        private string _id;
        private string _comment;
        private string _address_line;
        private string _zip_code;
        private City _city;
        private State _state;
        private Country _country;

        public string id { get { return _id; } set { _id = value; } }
        public string comment { get { return _comment; } set { _comment = value; } }
        public string address_line { get { return _address_line; } set { _address_line = value; } }
        public string zip_code { get { return _zip_code; } set { _zip_code = value; } }
        /// <summary>
        /// State carries its own cities list, so the state object here may hold more cities than
        /// this address's one.
        /// </summary>
        public City city { get { return _city; } set { _city = value; } }
        public State state { get { return _state; } set { _state = value; } }
        public Country country { get { return _country; } set { _country = value; } }
    }
}
