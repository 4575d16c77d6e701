/*
 * Status row for a product across branches: id, code, name, date, origin branch, log, line and
 * state, with every field held as text, including the date.
 */
using System;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class StatusSucursalesProductos
    {
        public String ProdSucId { get; set; }
        public String Codigo { get; set; }
        public String Producto { get; set; }
        public String Fecha { get; set; }
        public String SucursalOrigen { get; set; }
        public String Log { get; set; }
        public String Linea { get; set; }
        public String Estado { get; set; }
    }
}
