/*
 * Describes a color with an optional parent color id. A color whose IdColorPadre is null or empty
 * is reported as not editable.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
    public class ColorVO
    {
        public string IdColor { get; set; }
        public string IdColorPadre { get; set; }
        public string Descripcion { get; set; }
        public string colSucId { get; set; }
        public bool EsEditable
        {
            get
            {
                return !String.IsNullOrEmpty(IdColorPadre);
            }
            private set
            {
            }
        }
    }
}
