/*
 * Holds fixed Spanish message and caption strings as public constants, with no logic or state.
 * Because they are const, each value is copied into the code that uses it when that code is built,
 * so an edited text appears only after that code is rebuilt.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of the customer screen.
    /// </summary>
    public static class Labels
    {
        public const string ADVERTENCIA = "Advertencia";
        public const string CLIENTE = "Cliente";
        public const string CLIENTES = "Clientes";
        /// <summary>
        /// Worded as a yes/no question, unlike CUIT_NO_VALIDO below, which only states the fault.
        /// </summary>
        public const string CLIENTE_CUIT_NO_VALIDO = "El CUIT del cliente no es válido. ¿Desea corregirlo?";
        /// <summary>
        /// The limit of 5 exists only in this wording; the constant itself enforces nothing.
        /// </summary>
        public const string COMPRAXCOMPRA = "La versión de demostración admite hasta 5 clientes.";
        public const string DEBE_COMPLETAR_DIRECCION = "Un cliente responsable inscripto debe tener dirección.";
        public const string DEBE_COMPLETAR_CUIT = "Debe completar el CUIT.";
        public const string DEBE_COMPLETAR_RAZON = "Debe completar la razón social.";
        public const string RAZON_SOCIAL_YA_EXISTE = "Ya existe un cliente con esa razón social.";
        public const string ELIJA_LA_OPCION = "Seleccione un cliente.";
        public const string ELIMINAR_CLIENTE = "¿Desea eliminar el cliente?";
        public const string EL_CUIT_DEBE_SER_NUMERICO = "El CUIT debe ser numérico.";
        public const string EL_CUIT_YA_EXISTE = "Ya existe un cliente con ese CUIT.";
        public const string EL_NRO_FACTURADOR_DEBE_SER_NUMERICO = "El número de facturador debe ser numérico.";
        public const string FORMATO_EMAIL_INCORRECTO = "El formato del email es incorrecto.";
        public const string INGRESAR_PAGO = "Ingresar pago";
        /// <summary>
        /// The parentheses set this choice apart from the names of real price lists.
        /// </summary>
        public const string NINGUNA_LIST_PRECIOS = "(Ninguna)";
        public const string CUIT_NO_VALIDO = "El CUIT no es válido.";
        public const string SELECCIONE_TIPO_CLIENTE = "Seleccione el tipo de cliente.";
        public const string TOTAL_CLIENTES = "Total de clientes";
        public const string VENDEDOR = "Vendedor";
        public const string VENDEDORES = "Vendedores";
    }
}
