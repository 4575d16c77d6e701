/*
 * Holds a city's id, name and neighborhood list as plain properties. Country.GetAllStatesAndCities
 * deserializes City from the cities endpoint and collects its neighborhoods.
 */
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
    public sealed class City
    {
        private string _id;

        private string _name;

        /// <summary>
        /// Country.GetAllStatesAndCities passes this list straight to List.AddRange, which throws
        /// ArgumentNullException if it is null.
        /// </summary>
        private List<Neighborhood> _neighborhoods;

        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public List<Neighborhood> neighborhoods
        {
            get
            {
                return this._neighborhoods;
            }
            set
            {
                this._neighborhoods = value;
            }
        }

        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public City()
        {
        }
    }
}
