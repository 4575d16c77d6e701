/*
 * Named action with a free-text description, as a plain data holder.
 */
using System;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class Accion
    {
        public String Nombre { get; set; }
        public String Descripcion { get; set; }
    }
}
