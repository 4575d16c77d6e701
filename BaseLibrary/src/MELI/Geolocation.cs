/*
 * Stores latitude and longitude as strings, so callers must parse them before any numeric work.
 */
namespace BaseLibrary.MELI {
	public sealed class Geolocation {
		private string _latitude;

		public string latitude {
			get { return _latitude; }
			set { _latitude = value; }
		}

		private string _longitude;

		public string longitude {
			get { return _longitude; }
			set { _longitude = value; }
		}
	}
}
