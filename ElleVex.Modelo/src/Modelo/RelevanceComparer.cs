/*
 * Orders products by where a search phrase first appears, ignoring case, in their description and
 * then in their code, with earlier matches sorted first.
 */
using System.Collections.Generic;
using ElleVex.Entities;
using System;

namespace ElleVex.Modelo 
{
	public class RelevanceComparer : IComparer<Producto>
	{
		private string _phrase = string.Empty;
		public RelevanceComparer(string phrase)
		{
			_phrase = phrase;
		}


		public int Compare(Producto x, Producto y)
		{
			// An empty phrase, equal codes or a null description make the two products compare as
			// equal.
			if (_phrase.Length == 0 || x.codigo == y.codigo || x.descripcion == null || y.descripcion == null) return 0;

			var xIndexOf = x.descripcion.IndexOf(_phrase, StringComparison.InvariantCultureIgnoreCase);
		    var yIndexOf = y.descripcion.IndexOf(_phrase, StringComparison.InvariantCultureIgnoreCase);

		    // A null code counts as a match at position 0.
		    var xcIndexOf = x.codigo==null?0:x.codigo.IndexOf(_phrase, StringComparison.InvariantCultureIgnoreCase);
		    var ycIndexOf = y.codigo == null ? 0 : y.codigo.IndexOf(_phrase, StringComparison.InvariantCultureIgnoreCase);

		    if ((xIndexOf < 0 && yIndexOf < 0) || (xcIndexOf<0 && ycIndexOf < 0)) return 0;
		    if ((xIndexOf < 0 && yIndexOf >= 0) || (xcIndexOf<0 && ycIndexOf>=0)) return 1;
            if ((yIndexOf < 0 && xIndexOf >= 0) || (ycIndexOf < 0 && xcIndexOf >= 0)) return -1;
		    // With the phrase "ab", the descriptions "abc" (position 0) and "xab" (position 1)
		    // give -1, so the first product sorts ahead.
		    if (xIndexOf < yIndexOf || (xIndexOf == yIndexOf && xcIndexOf < ycIndexOf)) return -1;
		    if (yIndexOf < xIndexOf || (yIndexOf == xIndexOf && ycIndexOf < xcIndexOf)) return 1;
		    return 0;
		}
	}
}
