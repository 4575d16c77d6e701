/*
 * Pairs a control name with a user id.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class VideoInicioVO
    {
        public string NombreControl { get; set; }
        public Int32 IdUsuario { get; set; }
    }
}
