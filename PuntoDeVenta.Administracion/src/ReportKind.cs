/*
 * Lists the areas and single reports that the report screens choose between. No member sets a
 * value, so each is numbered by its position, from Ninguno at 0 up to Reporte9 at 46.
 */
namespace PuntoDeVenta
{
    /// <summary>
    /// The area (module) whose reports ControlReportes lists, or the report a ControlInformes
    /// button opens. ControlReportes.ReportList.cs calls the same type Modulos.
    /// </summary>
    public enum ReportKind
    {
        /// <summary>
        /// As value 0, Ninguno is what an unset ReportKind field holds. Inserting a member above
        /// another renumbers every member below it.
        /// </summary>
        Ninguno,
        Articulos,
        Almacenes,
        Coleccion,
        ComprasPuntosDeVenta,
        Clientes,
        Combos,
        Cuentas,
        Obras,
        EncuestasServiciosPostVenta,
        OpcionesDeConfiguracion,
        ProduccionIndustrial,
        Proveedores,
        ServiciosPostVenta,
        Usuarios,
        FinanzasPersonales,
        Ventas,
        Facturas,
        Remitos,
        Presupuestos,
        NotasPedido,
        OrdenCompra,
        Ingreso,
        Estadisticas,
        Caja,
        Garantias,
        CuentaCorriente,
        OrdenService,
        Vendedores,
        RemitosProveedor,
        Fiscal,
        Cheques,
        InformeVentasDiario,
        VentasFamilia,
        VentasSubFamilia,
        VentasItem,
        Gastos,
        SaldoCtaCte,
        StockValorizado,
        AfipCitiIva,
        CitiIvaExportacion,
        Reporte4,
        Reporte5,
        Reporte6,
        Reporte7,
        Reporte8,
        Reporte9
    }
}
