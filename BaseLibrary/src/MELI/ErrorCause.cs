/*
 * Holds one code-and-message pair, the element type of Error.cause.
 */
namespace BaseLibrary.MELI {
	public class ErrorCause {
		private string _code;

		public string code {
			get { return _code; }
			set { _code = value; }
		}

		private string _message;

		public string message {
			get { return _message; }
			set { _message = value; }
		}
	}
}
