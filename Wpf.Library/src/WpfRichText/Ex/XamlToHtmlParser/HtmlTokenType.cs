namespace WpfRichText.Ex.XamlToHtmlParser {
	/// <summary>
	/// Token/lexeme types
	/// </summary>
	enum HtmlTokenType {
		/// <summary>
		/// The zero value is OpeningTagStart, so an unset token type reads as '&lt;'.
		/// </summary>
		OpeningTagStart,	// <
		ClosingTagStart,	// </
		TagEnd,				// >
		EmptyTagEnd,		// />
		EqualSign,			// =
		Name,				// tag or attribute name
		Atom,				// any unquoted value that's not a name
		Text,				// any text between tags
		Comment,			// comment <!-- -->
		EOF					// end of file
	}
}
