/*
 * Holds an item's id, title and variation attributes; Attribute binds to a BaseLibrary.MELI type
 * if one exists, otherwise to System.Attribute.
 */
using System;

namespace BaseLibrary.MELI {
	public class Item {
		private string _id;

		public string id {
			get { return _id; }
			set { _id = value; }
		}

		private string _title;

		public string title {
			get { return _title; }
			set { _title = value; }
		}

		private Attribute[] _variation_attributes;

		public Attribute[] variation_attributes {
			get { return _variation_attributes; }
			set { _variation_attributes = value; }
		}
	}
}
