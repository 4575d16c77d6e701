/*
 * Gathers sales, profit and cash figures for reports and indicators. Data is read either through
 * raw SQL run with Dapper on a connection opened per call, or through the shared entity model in
 * GlobalEntities.Modelo. The month indicators build their date windows from DateTime.Today and get
 * raw figures from ObtenerVentas and OrquestadorFacturacion, then sum them, average them per day
 * or scale them to the whole month. Every public method except ObtenerProductosPorCliente catches
 * all exceptions. The indicator methods then return a result flagged as failed, while the
 * petty-cash queries log the exception and return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;
using ElleVex.Entities;
using Dapper;

namespace ElleVex.Modelo
{
    public partial class OrquestadorEstrategias : OrquestadorBase
    {
        #region Atributos

        private string[] _facturasFicticias = new string[] { "CONSUMICION", "CONSUMICION COCINA", "DESCARTE", "DEGUSTACION", "DEVOLUCION" };

        #endregion

        #region Constructor

        public OrquestadorEstrategias()
        {
            // Copies the current global user into the inherited Usuario property when the object
            // is created, so a later change to Global.Usuario does not affect this instance.
            Usuario = Global.Usuario;
        }

        #endregion

        #region Metodos Publicos 

        public List<ClienteProductoVO> ObtenerProductosPorCliente(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            // Each date bound is optional. A null bound becomes a null SQL parameter, and the "@X
            // IS NULL OR" pattern then drops that side of the range.
            if (fechaHasta.HasValue)
                fechaHasta = fechaHasta.Value.DiaCompleto();

            using (var db = GlobalEntities.Connection)
            {
                db.Open();

                // Returns one row per client and product with summed quantity and amount. The
                // query skips annulled detail lines and lines whose description contains " -
                // SEÑA". HAVING keeps only groups whose total is greater than zero, so groups that
                // net to zero or below are left out.
                var res = db.Query<ClienteProductoVO>(
                    @"SELECT C.RAZONSOCIAL Cliente, P.CODIGO, P.DESCRIPCION, p.idusuarioanula, sum(f.cantidad) Cantidad, SUM(F.TOTAL) IMPORTE
                    FROM FACTURADETALLE F
                    INNER JOIN FACTURA FAC ON FAC.ID = F.IDFACTURA
                    INNER JOIN PRODUCTO P ON P.ID = F.IDPRODUCTO
                    INNER JOIN CLIENTE C ON C.ID = FAC.IDCLIENTE WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.descripcion NOT LIKE '% - SEÑA%'GROUP BY C.RAZONSOCIAL, P.CODIGO, P.DESCRIPCION, p.idusuarioanula
                    HAVING SUM(F.TOTAL) > 0",
                    new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();

                db.Close();

                return res;
            }
        }

        /// <summary>
        /// Checks whether any detail's product description starts with the same leading words as
        /// descripcion, ignoring case. descripcion must contain at least one non-blank word,
        /// because otherwise palabras[0] throws IndexOutOfRangeException.
        /// </summary>
        private bool ExistePalabra(List<FacturaDetalleVO> detalles, string descripcion)
        {
            var separador = new char[] { ' ' };
            var opt = StringSplitOptions.RemoveEmptyEntries;
            var palabras = descripcion.Trim().ToUpper().Split(separador, opt);

            // With one or two words only the first word is compared. With three or more, the first
            // two words are joined with no space and compared against details that also have more
            // than two words. For example, "COCA COLA LIGHT" gives "COCACOLA", which matches a
            // detail "Coca Cola 500".
            if (palabras.Length <= 2)
                return detalles
                    .Select(fd => fd.ProductoDescripcion.Split(new char[] { ' ' })[0].Trim().ToUpper())
                    .Contains(palabras[0]);
            else
                return palabras.Length > 2 &&
                    detalles
                        .Where(fdw => fdw.ProductoDescripcion.Split(separador, opt).Length > 2)
                        .Select(fd => (fd.ProductoDescripcion.Split(separador, opt)[0] + fd.ProductoDescripcion.Split(separador, opt)[1]).Trim().ToUpper())
                        .Contains(palabras[0] + palabras[1]);
        }

        private List<int> ObtenerFacturasDelProducto(int idProducto, DateTime fechaMinima)
        {
            // Yields one invoice id per matching detail line, so an invoice that has several lines
            // of the same product appears several times. Lines without a product and annulled
            // invoices are excluded.
            return GlobalEntities.Modelo.FacturaDetalle
                        .Where(fd => fd.Producto != null && fd.Producto.id == idProducto && fd.Factura.fecha >= fechaMinima && fd.Factura.idUsuarioAnulacion == null)
                        .Select(fd => fd.Factura.id).ToList();
        }

        public ResultadoOperacionGenerica<List<DiferenciaCajaVO>> ObtenerFaltanteCaja()
        {
            try
            {
                var res = new List<DiferenciaCajaVO>();
                var us = new OrquestadorUsuarios();
                // Takes only cash movements of the Diferencia type with a non-zero amount, newest
                // first.
                var movimientos = GlobalEntities.Modelo.Caja.Where(c => c.TipoCaja.id == (int)TipoCajaEnum.Diferencia && c.monto != 0).OrderByDescending(c => c.fecha).ToList();

                // Diferencia stores the absolute value, so a shortage and a surplus of the same
                // size look the same in the result. Each movement triggers its own user lookup to
                // fill in the name.
                foreach (var mov in movimientos)
                    res.Add(new DiferenciaCajaVO
                    {
                        Fecha = mov.fecha,
                        Diferencia = Math.Abs(mov.monto),
                        SaldoCaja = mov.saldo,
                        Usuario = us.ObtenerUsuario(mov.idUsuario).Valores.nombre
                    });

                return new ResultadoOperacionGenerica<List<DiferenciaCajaVO>>("El faltante de caja se ha calculado correctamente.", res);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<DiferenciaCajaVO>>(true, "El faltante de caja no ha podido ser calculado.", e);
            }
        }

        public ResultadoOperacion ObtenerProyeccionVentasMesActual()
        {
            try
            {
                // The window runs from the first day of the current month to fechaHasta, which
                // comes from DiaCompleto applied to today.
                var fechaDesde = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                var fechaHasta = DateTime.Today.DiaCompleto();

                var ventas = ObtenerVentas(fechaDesde, fechaHasta, true);

                decimal importePorDia;
                double diasAlDia;

                if (!ventas.Valores.Any())
                    importePorDia = decimal.Zero;
                else
                    importePorDia = ventas.Valores.Sum(v => v.Importe);

                // TotalDays can be fractional, so the daily average is taken over the exact
                // elapsed span. If the span were zero, the decimal division would throw and the
                // catch would report failure.
                diasAlDia = fechaHasta.Subtract(fechaDesde).TotalDays;

                var importeDia = importePorDia / (decimal)diasAlDia;

                var diasCantidades = DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month);
                // The daily average is scaled to every calendar day of the month. For example,
                // 10,000 in sales over 10 days gives 1,000 per day, and a 30-day month projects to
                // 30,000.
                var proyeccion = importeDia * diasCantidades;

                return new ResultadoOperacion("La proyección del mes corriente se ha calculado correctamente.", proyeccion);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La proyección del mes corriente no ha podido ser calculada.", e);
            }
        }

        /// <summary>
        /// Takes profit from the monthly summary and keeps only the previous month's entry. Both
        /// month and year are matched so that January correctly picks December of the prior year.
        /// The amount is subtotal minus discounts, a credit note's subtracting.
        /// </summary>
        public ResultadoOperacion ObtenerGananciaMesAnterior()
        {
            try
            {
                var hoy = DateTime.Today;
                var primerDiaMesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

                // AddMonths(-1) is applied to the first of the month, so the day number never
                // needs clamping. fechaInicio then supplies the month and year used in the filter
                // below.
                var mesAnterior = primerDiaMesActual.AddMonths(-1);
                var fechaInicio = new DateTime(mesAnterior.Year, mesAnterior.Month, 1);
                var fechaHasta = new DateTime(mesAnterior.Year, mesAnterior.Month, DateTime.DaysInMonth(mesAnterior.Year, mesAnterior.Month));

                var orq = new OrquestadorFacturacion();
                // The monthly figures come back for all months, and this method picks one month
                // from them. Sum over an empty Where also gives zero, so the Any check only skips
                // the filter.
                var ganancias = orq.ObtenerGananciaMensual(false);

                decimal ganancia;

                if (!ganancias.Any())
                    ganancia = decimal.Zero;
                else
                    ganancia = ganancias.Where(g => g.Mes == fechaInicio.Month && g.Anio == fechaInicio.Year).Sum(g => g.Importe);

                return new ResultadoOperacion("La proyección del mes anterior se ha calculado correctamente.", ganancia);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La proyección del mes anterior no ha podido ser calculada.", e);
            }
        }

        public ResultadoOperacion ObtenerGananciaMesActual()
        {
            try
            {
                var primerDiaMesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                var mes = DateTime.Today.Month;
                var anio = DateTime.Today.Year;

                var orq = new OrquestadorFacturacion();
                // Sums the daily profits returned between the first of the month and today. When
                // no days are returned, the result is zero.
                var gananciasDiarias = orq.ObtenerGananciaDiaria(primerDiaMesActual, DateTime.Today);

                decimal ganancia;

                if (!gananciasDiarias.Any())
                    ganancia = decimal.Zero;
                else
                    ganancia = gananciasDiarias.Sum(g => g.Ganancia);

                return new ResultadoOperacion("La ganancia del mes corriente se ha calculado correctamente.", ganancia);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La ganancia del mes corriente no ha podido ser calculada.", e);
            }
        }

        public ResultadoOperacion ObtenerGananciaProyectadaMesActual()
        {
            try
            {
                var primerDiaMesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                var fechaHasta = DateTime.Today.DiaCompleto();
                double diasAlDia;
                var mes = DateTime.Today.Month;
                var anio = DateTime.Today.Year;

                diasAlDia = fechaHasta.Subtract(primerDiaMesActual).TotalDays;
                var orq = new OrquestadorFacturacion();
                var gananciasDiarias = orq.ObtenerGananciaDiaria(primerDiaMesActual, fechaHasta);

                decimal importeDia;

                // The daily average is the profit so far divided by the fractional span since the
                // first of the month.
                if (!gananciasDiarias.Any())
                    importeDia = decimal.Zero;
                else
                    importeDia = gananciasDiarias.Sum(g => g.Ganancia) / (decimal)diasAlDia;

                // The projection counts only the days of the month that are not Sundays. For
                // example, a 31-day month starting on a Wednesday has Sundays on the 5th, 12th,
                // 19th and 26th, which leaves 27 days.
                var diasCantidades = DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month) - GetOccuranceOfWeekday(DateTime.Today.Year, DateTime.Today.Month, DayOfWeek.Sunday);
                var proyeccion = importeDia * diasCantidades;

                return new ResultadoOperacion("La ganancia del mes corriente se ha calculado correctamente.", proyeccion);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La ganancia del mes corriente no ha podido ser calculada.", e);
            }
        }

        /// <summary>
        /// Counts how many days in the month fall on Weekday by stepping seven days at a time from
        /// the first occurrence.
        /// </summary>
        private int GetOccuranceOfWeekday(int Year, int Month, DayOfWeek Weekday)
        {
            var cnt = 0;
            var d = new DateTime(Year, Month, 1);
            var day = 1;
            if (Weekday != d.DayOfWeek)
            {
                // day = Weekday − weekday of the 1st + 1, using the DayOfWeek numbering where
                // Sunday is 0. If Weekday comes later in the week, this is the date of the first
                // occurrence. Otherwise it is zero or negative, a point before the month starts.
                day = -(((int)d.DayOfWeek) - (int)Weekday - 1);
                if (day <= 0)
                {
                    // Starting at -1 cancels out the extra loop pass for that point before the
                    // month. For a month whose 1st is a Wednesday and Weekday is Sunday, day
                    // starts at -2, then steps to 5, 12, 19 and 26, and the result is 4.
                    cnt = -1;
                }
            }
            while (day <= DateTime.DaysInMonth(Year, Month))
            {
                cnt++;
                day += 7;
            }
            return cnt;
        }

        public ResultadoOperacion ObtenerVentasMesAnterior()
        {
            try
            {
                var hoy = DateTime.Today;
                var primerDiaMesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

                var mesAnterior = primerDiaMesActual.AddMonths(-1);
                var fechaInicio = new DateTime(mesAnterior.Year, mesAnterior.Month, 1);
                // The upper bound is the last day of the previous month at midnight. Whether sales
                // later on that day are included depends on how ObtenerVentas treats fechaHasta.
                var fechaHasta = new DateTime(mesAnterior.Year, mesAnterior.Month, DateTime.DaysInMonth(mesAnterior.Year, mesAnterior.Month));

                var ventas = ObtenerVentas(fechaInicio, fechaHasta, true);

                decimal importe;

                if (!ventas.Valores.Any())
                    importe = decimal.Zero;
                else
                    importe = ventas.Valores.Sum(v => v.Importe);

                return new ResultadoOperacion("La proyección del mes anterior se ha calculado correctamente.", importe);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "La proyección del mes anterior no ha podido ser calculada.", e);
            }
        }

        public ResultadoOperacion ObtenerVentasMesActual()
        {
            try
            {
                var fechaDesde = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

                // The upper bound is today at midnight, passed as is. By contrast,
                // ObtenerProyeccionVentasMesActual passes the bound through DiaCompleto first.
                var ventas = ObtenerVentas(fechaDesde, DateTime.Today, true);

                decimal importe;

                if (!ventas.Valores.Any())
                    importe = decimal.Zero;
                else
                    importe = ventas.Valores.Sum(v => v.Importe);

                return new ResultadoOperacion("Las ventas del mes actual se han calculado correctamente.", importe);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "Las ventas del mes anterior no se han podido calcular.", e);
            }
        }

        public List<Venta> ObtenerMovimientosCajaChica(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                using (var db = GlobalEntities.Connection)
                {
                    db.Open();

                    // Reads only petty-cash rows (CajaGrande = 0) that are not annulled. The left
                    // joins keep movements that have no invoice, and those rows get a null code
                    // and client. Importe adds the cash, debit, credit and cheque amounts,
                    // counting nulls as zero.
                    var res = db.Query<Venta>(
                        @"SELECT C.FECHA FechaDate, tf.codigo, C.DESCRIPCION, 
                    COALESCE(MONTO,0) + COALESCE(MONTODEBITO,0) + COALESCE(MONTOCREDITO,0) + COALESCE(MONTOCHEQUE,0) Importe, nombreUSUARIO Vendedor, SALDO, c.idfactura, c.idtipocaja,
                    c.monto, c.montoDebito, c.montoCredito, cli.razonSocial Nombre 
                    FROM CAJA C 
                    LEFT JOIN FACTURA F ON C.IDFACTURA = F.ID
                    LEFT JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA
                    LEFT JOIN CLIENTE CLI ON CLI.ID = F.IDCLIENTE 
                    WHERE CajaGrande = 0 AND c.fecha >= @FechaDesde AND c.fecha <= @FechaHasta AND c.anulado = 0
                    ORDER BY C.FECHA",
                    new { FechaDesde = fechaDesde, FechaHasta = fechaHasta.DiaCompleto() }).ToList();

                    db.Close();

                    return res;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and return an empty list, so callers cannot tell a failure
                // from a period with no movements.
                e.LogException();

                return new List<Venta>();
            }
        }

        public List<Venta> ObtenerMovimientosCajaChica(Guid identificador)
        {
            try
            {
                using (var db = GlobalEntities.Connection)
                {
                    db.Open();

                    // Selects the movements that share one identificador. The mapping differs from
                    // the date overload: here the caja user name goes to Nombre, and the seller
                    // from the invoice's sales user goes to Vendedor.
                    var res = db.Query<Venta>(
                        @"SELECT C.FECHA FechaDate, tf.codigo, C.DESCRIPCION, 
                    COALESCE(MONTO,0) + COALESCE(MONTODEBITO,0) + COALESCE(MONTOCREDITO,0) + COALESCE(MONTOCHEQUE,0) Importe, 
                    nombreUSUARIO Nombre, SALDO, c.idfactura, c.idtipocaja, U.NOMBRE VENDEDOR,
                    COALESCE(MONTODEBITO,0) montodebito, COALESCE(MONTOCREDITO,0) montocredito
                    FROM CAJA C 
                    LEFT JOIN FACTURA F ON C.IDFACTURA = F.ID
                    LEFT JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA 
                    LEFT JOIN USUARIO U ON U.ID = F.IDUSUARIOVENTA
                    WHERE CajaGrande = 0 AND identificador = @Identificador AND c.anulado = 0
                    ORDER BY C.FECHA",
                    new { Identificador = identificador }).ToList();

                    db.Close();

                    return res;
                }
            }
            catch (Exception e)
            {
                e.LogException();

                return new List<Venta>();
            }
        }

        public List<Venta> ObtenerMovimientosCajaChicaDetalles(List<int> ids)
        {
            try
            {
                // A configuration flag chooses whether the product name is put in front of the
                // line description. Dapper expands IN @IDs into one parameter per id.
                var consulta = Cache.Configuraciones.InformeCajaChicaCodigo ?

                    @"SELECT nombreProducto + ' ' + Descripcion Producto, Cantidad Unidades, Total ImporteProducto, ImporteIVA, FD.Idfactura, IdTipoFactura, fd.descuento,
                    COALESCE(case when fdto.idtipodescuento = 2 then 'DTO. $' + convert(nvarchar(10),fdto.valor) else 'DTO. ' + convert(nvarchar(10),fdto.valor) + '%' end,'') descuentoString
                    FROM FACTURADETALLE FD 
                    left join facturadescuento fdto on fdto.idFacturaDetalle = fd.id
                    WHERE FD.IDFACTURA IN @IDs" :

                    @"SELECT Descripcion Producto, Cantidad Unidades, Total ImporteProducto, ImporteIVA, FD.Idfactura, IdTipoFactura, fd.descuento,
                    COALESCE(case when fdto.idtipodescuento = 2 then 'DTO. $' + convert(nvarchar(10),fdto.valor) else 'DTO. ' + convert(nvarchar(10),fdto.valor) + '%' end,'') descuentoString
                    FROM FACTURADETALLE FD 
                    left join facturadescuento fdto on fdto.idFacturaDetalle = fd.id
                    WHERE FD.IDFACTURA IN @IDs";

                using (var db = GlobalEntities.Connection)
                {
                    db.Open();

                    var res = db.Query<Venta>(consulta, new { IDs = ids }).ToList();


                    db.Close();

                    return res;
                }
            }
            catch (Exception e)
            {
                e.LogException();

                return new List<Venta>();
            }
        }

        public ResultadoOperacionGenerica<List<Venta>> ObtenerVentasSumarizadas(DateTime? fechaDesde, DateTime? fechaHasta, int idSucursal)
        {
            try
            {
                if (fechaHasta != null)
                    fechaHasta = fechaHasta.Value.DiaCompleto();

                var res = new List<Venta>();

                // Loads the matching invoices with their TipoFactura into memory, keeping only
                // types in FacturasYNCs. The date bounds are optional, as in
                // ObtenerProductosPorCliente.
                var facturas = GlobalEntities.Modelo.Factura
                    .Include("TipoFactura")
                    .Where(f => f.fechaAnulacion == null && FacturasYNCs.Contains(f.TipoFactura.id)
                           && (fechaDesde == null || f.fecha >= fechaDesde) && (fechaHasta == null || f.fecha <= fechaHasta)).ToList();

                var cantidadFacturas = facturas.Count();

                // Groups in memory by date without time, origin and invoice type, and counts the
                // invoices in each group. If fechaSinHora is null, .Value throws and the catch
                // reports failure. Every row is stamped with the idSucursal that was passed in.
                res = facturas
                        .GroupBy(f => new { f.fechaSinHora, f.origen, f.TipoFactura })
                        .Select(g => new Venta
                        {
                            FechaDate = g.Key.fechaSinHora.Value,
                            Fecha = g.Key.fechaSinHora.Value.ToString(BaseUtil.FormatoFechaSinHora),
                            Cantidad = g.Count(),
                            Descripcion = g.Key.TipoFactura.descripcion,
                            Origen = g.Key.origen,
                            IdSucursal = idSucursal
                        })
                        .ToList();

                return new ResultadoOperacionGenerica<List<Venta>>("Las ventas se han calculado correctamente.", res.ToList());
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Venta>>(true, "Las ventas no se han podido calcular.", e);
            }
        }

        #endregion
    }
}
