/*
 * Describes a state by id and name along with a list of its City objects; cities stays null until
 * set.
 */
using System;
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public sealed class State
    {
        private string _id;
        private string _name;
        private List<City> _cities;
        
        public string id { get { return _id; } set { _id = value; } }
        public string name { get { return _name; } set { _name = value; } }
        public List<City> cities { get { return _cities; } set { _cities = value; } }
    }
}
