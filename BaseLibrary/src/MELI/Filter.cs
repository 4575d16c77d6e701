/*
 * Holds a filter id with its list of FilterValue entries; values stays null until assigned.
 */
using System.Collections.Generic;

namespace BaseLibrary.MELI {
	public class Filter {
		private string _id;

		public string id {
			get { return _id; }
			set { _id = value; }
		}

		private List<FilterValue> _values;

		public List<FilterValue> values {
			get { return _values; }
			set { _values = value; }
		}
	}
}
