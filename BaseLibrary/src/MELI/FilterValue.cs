/*
 * Pairs a value id with an integer results count that defaults to zero.
 */
namespace BaseLibrary.MELI {
	public class FilterValue {
		private string _id;

		public string id {
			get { return _id; }
			set { _id = value; }
		}

		private int _results;

		public int results {
			get { return _results; }
			set { _results = value; }
		}
	}
}
