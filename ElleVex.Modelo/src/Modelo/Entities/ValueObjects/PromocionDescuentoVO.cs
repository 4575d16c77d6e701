/*
 * Discount action of a promotion, holding a product, a quantity, and both percentage and fixed
 * discounts at product and general level.
 */
using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class PromocionDescuentoVO : AccionPromo
    {
        public Int32 idProducto { get; set; }   
        public Decimal cantidad { get; set; }
        public decimal porcDtoProducto { get; set; }
        public decimal dtoProducto { get; set; }
        public decimal porcDtoGeneral { get; set; }
        public decimal dtoGeneral { get; set; }
    }
}
