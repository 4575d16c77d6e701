/*
 * Maps a status string to a nullable Status and defines a plain error record whose cause list
 * holds ErrorCause entries.
 */
using System;
using System.Collections.Generic;
using BaseLibrary.MELI;

namespace BaseLibrary.MELI {
	public sealed class Enums {
		public Enums() {
		}

		/// <summary>
		/// Compares the input with seven strings from EmbeddedStringTable in order, using
		/// case-sensitive ordinal equality, and returns the Status of the first match; input
		/// matching none yields null.
		/// </summary>
		public static Status? GetStatus(String status) {
			if (status == EmbeddedStringTable.GetString(958746255)) return Status.NotYetActive;
			if (status == EmbeddedStringTable.GetString(958746340)) return Status.PaymentRequired;
			if (status == EmbeddedStringTable.GetString(958746323)) return Status.Paused;
			if (status == EmbeddedStringTable.GetString(958746304)) return Status.Active;
			if (status == EmbeddedStringTable.GetString(958746421)) return Status.Closed;
			if (status == EmbeddedStringTable.GetString(958746426)) return Status.UnderReview;
			if (status == EmbeddedStringTable.GetString(958746389)) return Status.Inactive;
			return null;
		}
	}

	public class Error {
		private string _message;

		public string message {
			get { return _message; }
			set { _message = value; }
		}

		private string _error;

		public string error {
			get { return _error; }
			set { _error = value; }
		}

		private string _status;

		public string status {
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// Stays null until assigned, like every other field in Error.
		/// </summary>
		private List<ErrorCause> _cause;

		public List<ErrorCause> cause {
			get { return _cause; }
			set { _cause = value; }
		}
	}
}
