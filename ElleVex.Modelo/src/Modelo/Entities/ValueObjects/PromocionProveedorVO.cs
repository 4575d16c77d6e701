/*
 * Promotion condition tied to a supplier by id.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PromocionProveedorVO : CondicionPromo
    {
        public Int32 idProveedor { get; set; }
    }
}
