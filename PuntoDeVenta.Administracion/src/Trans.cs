/*
 * Holds the Spanish texts as compile-time constants, so every value is fixed when the assembly is
 * built. Three of them are composite format strings: CambieEstadoCheque, IngresoDesde and
 * PagoProveedorPregunta. Their numbered placeholders must be filled by string.Format with a
 * matching number of arguments, or formatting throws a FormatException.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// Texts of the running-account and cash-book screens.
    /// </summary>
    internal static class Trans
    {
        public const string CajaCerrada = "Caja cerrada";
        /// <summary>
        /// Takes one argument, the cheque number. For example, string.Format(CambieEstadoCheque,
        /// 123) gives "Se emitió el cheque 123. Recuerde cambiar su estado en Cheques."
        /// </summary>
        public const string CambieEstadoCheque = "Se emitió el cheque {0}. Recuerde cambiar su estado en Cheques.";
        public const string ChequeEmitido = "Cheque emitido";
        public const string Cliente = "Cliente";
        public const string Comprobante = "Comprobante";
        public const string CuentaCorriente = "Cuenta corriente";
        public const string Debe_ = "Debe";
        /// <summary>
        /// Lowercase, like Efectivo, so the word reads correctly when placed inside a sentence.
        /// </summary>
        public const string Deposito = "depósito";
        public const string DeseaAbrir = "La caja grande está cerrada. ¿Desea abrirla?";
        public const string DeshacerUltimoMovimiento = "Deshacer último movimiento";
        public const string Efectivo = "efectivo";
        public const string Eliminado = "Eliminado";
        public const string Eliminar = "Eliminar";
        public const string ErrorFormatoImporteCtaCte = "El importe ingresado no es válido.";
        public const string ErrorSoloRecibo = "El movimiento se registró, pero no se pudo generar el recibo.";
        public const string Factura = "Factura";
        /// <summary>
        /// Ends in the preposition "del", so it reads as a complete heading only once a name is
        /// appended after it.
        /// </summary>
        public const string GestionEmp_ = "Cuenta corriente del";
        public const string Haber_ = "Haber";
        public const string Importe = "Importe";
        public const string ImprimirRecibo = "¿Desea imprimir el recibo?";
        public const string InfoMontoPagar = "Ingrese el monto a pagar.";
        public const string InfoMovimientoEliminado = "Se eliminó el último movimiento.";
        public const string IngresarCajaGrande = "Ingresar en caja grande";
        public const string IngresarCtaCte = "Ingresar en cuenta corriente";
        public const string IngreseImporte = "Ingrese un importe.";
        /// <summary>
        /// Takes two arguments in order. With "Pago" and "500" it yields "Pago de cuenta corriente:
        /// 500".
        /// </summary>
        public const string IngresoDesde = "{0} de cuenta corriente: {1}";
        public const string IngresoEgreso = "Ingreso/Egreso";
        public const string LeerCuentaCorriente = "Leer cuenta corriente";
        public const string ModificacionReciboNoDisponibleInfo = "Los recibos no se pueden modificar.";
        public const string ModificarFactura = "Modificar factura";
        public const string MontoPagar = "Monto a pagar";
        public const string MovimientoDetallado = "Movimiento detallado";
        public const string NotaCredito_ = "Nota de crédito";
        public const string Pago = "Pago";
        public const string PagoProveedor = "Pago a proveedor";
        /// <summary>
        /// Takes one argument. Passing Efectivo gives "¿Desea registrar el pago en caja grande como
        /// efectivo?".
        /// </summary>
        public const string PagoProveedorPregunta = "¿Desea registrar el pago en caja grande como {0}?";
        public const string PreguntaContinuar = "¿Desea continuar?";
        /// <summary>
        /// All upper case, unlike the other labels in this class.
        /// </summary>
        public const string Recibo = "RECIBO";
        public const string tCredito = "Crédito";
        public const string tDebito = "Débito";
        public const string tPagoProveedor_ = "Cuenta corriente del proveedor";
    }
}
