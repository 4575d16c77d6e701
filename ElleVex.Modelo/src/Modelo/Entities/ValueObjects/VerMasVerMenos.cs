/*
 * Stores a width for a named control for one user id.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class VerMasVerMenos
    {
        public string NombreControl { get; set; }
        public Double Width { get; set; }
        public Int32 IdUsuario { get; set; }
    }
}
