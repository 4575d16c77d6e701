/*
 * Deep-copies an object by serializing it to JSON and deserializing into a new instance.
 */
using Newtonsoft.Json;

namespace BaseLibrary.MELI {
	public static class JSONClone {

		public static T Clone<T>(this T source) {
			// A null source returns default(T) without serializing.
			if (source == null) {
				return default(T);
			}

			var serialized = JsonConvert.SerializeObject(source);
			return JsonConvert.DeserializeObject<T>(serialized);
		}
	}
}
