namespace PuntoDeVenta
{
    public static class NameConstant
    {
        /// <summary>
        /// Property the customer list is sorted by.
        /// </summary>
        public const string RAZON_SOCIAL = "razonSocial";
    }
}
