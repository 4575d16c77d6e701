// Stand-in for mshtml's HTMLDocument (Microsoft.mshtml interop): the document's body held as HTML
// text, and a selection whose text range pastes HTML at the caret, which stays at the end of the
// body.
namespace mshtml
{
    public interface IHTMLElement
    {
        string innerHTML { get; set; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface DispHTMLDocument
    {
        IHTMLElement body { get; }

        IHTMLSelectionObject selection { get; }
    }

    public interface HTMLDocument : DispHTMLDocument
    {
    }

    public class HTMLDocumentClass : HTMLDocument
    {
        private readonly HTMLBody _body = new HTMLBody();

        public IHTMLElement body
        {
            get { return _body; }
        }

        public IHTMLSelectionObject selection
        {
            get { return new HTMLSelection(_body); }
        }

        private class HTMLBody : IHTMLElement
        {
            public string innerHTML { get; set; }
        }

        private class HTMLSelection : IHTMLSelectionObject
        {
            private readonly HTMLBody _body;

            public HTMLSelection(HTMLBody body)
            {
                _body = body;
            }

            public object createRange()
            {
                return new HTMLTxtRange(_body);
            }
        }

        private class HTMLTxtRange
        {
            private readonly IHTMLElement _body;

            internal HTMLTxtRange(IHTMLElement body)
            {
                _body = body;
            }

            public void pasteHTML(string html)
            {
                _body.innerHTML = (_body.innerHTML ?? string.Empty) + html;
            }
        }
    }
}
