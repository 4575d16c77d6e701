/*
 * Builds the DataTables behind several reports: stock movements, stock per branch, sales (for the
 * current branch or across all branches), grouped sales, product profit, sales cost, supplier
 * stock with year and season, and sales quantities per branch. The filters come from the partial
 * class's GetFechaDesde, GetFechaHasta, GetUiText and GetSelectedItem. Most date-based builders
 * show a warning and return null when both date bounds are missing. The builders that read every
 * branch either switch the selected branch with SeleccionarSucursal and restore the saved one
 * afterwards, or read each branch's stock directly, logging and skipping branches that fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using Wpf.Library;
using ElleVex.Entities;
using System.Windows.Threading;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using ElleVex.Entities.Archivos;
using System.Data;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
	/// <summary>
	/// Interaction logic for ControlReportes.xaml
	/// </summary>
	public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
	{
		/// <summary>
		/// Gives one row per stock movement for the date range and UI text; null means the date
		/// check or the result check failed.
		/// </summary>
		private DataTable BuildStockMovementsTable()
		{
			// Stops only when both bounds are missing; a single missing bound is passed on to the
			// query as null.
			if (GetFechaDesde() == null && GetFechaHasta() == null)
			{
				Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
				return null; ;
			}

			var dt = new DataTable("DetalleStock");
			dt.Columns.Add("Fecha", typeof(DateTime));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Tipo", typeof(string));
			dt.Columns.Add("StockInicial", typeof(decimal));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("StockActual", typeof(decimal));
			dt.Columns.Add("Usuario", typeof(string));
			var res = new OrquestadorStock().ListarMovimientosStock(GetFechaDesde(), GetFechaHasta(), GetUiText());
			// When the result check fails, the half-built table is discarded and null is returned.
			if (!Util.EvaluarResultadoOperacionSinOk(res, "Error obteniendo movimiento de stocks"))
				return null;

			foreach (var item in res.Valores)
			{
				// A movement without a product gets an empty Producto cell; otherwise the cell
				// reads "code - description", e.g. "A12 - Remera".
				dt.Rows.Add(item.fecha,
					item.Producto == null ? string.Empty : string.Format("{0} - {1}", item.Producto.codigo, item.Producto.descripcion),
					item.TipoStock.descripcion,
					item.cantidadAnterior,
					item.cantidad,
					item.stockActual,
					item.nombreUsuario);
			}
			return dt;
		}

		/// <summary>
		/// Pivots current stock into one row per product code, with Codigo, Descripcion, one
		/// decimal column per branch and a final Total.
		/// </summary>
		private DataTable BuildStockByBranchTable()
		{
			var listaProductos = new List<ProductoVO>();
			var dt = new DataTable("AllStock");
			dt.Columns.Add("Codigo", typeof(string));
			dt.Columns.Add("Descripcion", typeof(string));
			var lstDestino = ElleVex.Modelo.Sucursales.ObtenerSucursales();

			foreach (Sucursal suc in lstDestino)
			{
				try
				{
					// The branch column is added before its stock is read, so a branch whose read
					// fails keeps its column and rows show 0 there.
					dt.Columns.Add(suc.NombreSucursal, typeof(decimal));
					// Each entry is a string array read by position: id, code, quoted description,
					// stock, year, season and supplier id. Entries whose second field is exactly
					// the text "0.00" are dropped.
					var stocks = ElleVex.Modelo.Sucursales.GetStockCompletoSucursal(suc)
						.Where(w => w[1] != "0.00");
					foreach (var stock in stocks)
					{
						// The description loses its first and last characters, e.g. "\"Remera\""
						// becomes "Remera". An empty year or season becomes null. Any other value
						// goes through int.Parse, and a throw there ends this branch's loop,
						// keeping the entries already added.
						listaProductos.Add(new ProductoVO
						{
							Sucursal = suc.Id,
							SucursalNombre = suc.NombreSucursal,
							prodSucId = stock[0],
							codigo = stock[1],
							descripcion = stock[2].Substring(1, stock[2].Length - 2), //le quito las comillas
							stock = Util.ParseIntelligent(stock[3]),
							anio = string.IsNullOrEmpty(stock[4]) ? null : (int?)int.Parse(stock[4]),
							temporada = string.IsNullOrEmpty(stock[5]) ? null : (int?)int.Parse(stock[5]),
							provSucId = stock[6],
						});
					}
				}
				catch (Exception ex)
				{
					// The failing branch is logged and the loop moves on to the next one.
					BaseUtil.LogText(string.Format("No se pudo obtener el stock de la sucursal {0} Detalle: {1}", suc.NombreSucursal, ex.Message), true);
				}
			}

			// Added after the loop so Total is always the last column.
			dt.Columns.Add("Total", typeof(decimal));
			var proveedor = GetSelectedItem(null) as Proveedor;
			var prov = proveedor;
			var descripcion = GetUiText();

			// An empty supplier code keeps every product; otherwise codes must start with it, e.g.
			// "12" keeps "123" and "12A" but not "21". Distinct gives one row per code even when
			// several branches hold it.
			foreach (var codigo in listaProductos.Where(w => string.IsNullOrEmpty(prov.codigo) || w.codigo.StartsWith(prov.codigo)).Select(s => s.codigo).Distinct())
			{
				try
				{
					var lstProducto = listaProductos.Where(w => w.codigo == codigo).ToList();
					if (lstProducto.Count > 0)
					{
						// The Codigo cell gets an empty string and the Descripcion cell the first
						// entry's NombreCompleto. Branch values follow in lstDestino order so they
						// line up with the columns added earlier.
						var drProd = new List<object> { string.Empty };
						decimal totalProd = 0;
						drProd.Add(lstProducto.First().NombreCompleto);
						foreach (var suc in lstDestino)
						{
							// Only the first entry per branch counts. A missing branch or a null
							// stock writes 0, e.g. stocks 3, absent and null give cells 3, 0, 0
							// and a total of 3.
							var prod = lstProducto.Where(w => w.Sucursal == suc.Id).FirstOrDefault();
							drProd.Add(prod?.stock ?? 0);
							totalProd += prod == null || !prod.stock.HasValue ? 0 : prod.stock.Value;
						}
						drProd.Add(totalProd);
						dt.Rows.Add(drProd.ToArray());
					}
				}
				catch (Exception ex)
				{
					BaseUtil.LogText(string.Format("Error al armar la linea de stock de producto por sucursal. Detalle: {0}", ex.Message), true);
				}
			}
			return dt;
		}

		/// <summary>
		/// With conSucursales, adds a leading Sucursal column, gathers sales from every branch and
		/// orders them by FechaDate; without it, reads the current branch in the order returned.
		/// </summary>
		private DataTable BuildSalesTable(bool conSucursales)
		{
			if (GetFechaDesde() == null && GetFechaHasta() == null)
			{
				Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
				return null; ;
			}
			var dt = new DataTable("VentasSelectivas");
			if (conSucursales)
			{
				dt.Columns.Add("Sucursal", typeof(string));
			}
			dt.Columns.Add("Origen", typeof(string));
			dt.Columns.Add("Vendedor", typeof(string));
			dt.Columns.Add("Cliente", typeof(string));
			dt.Columns.Add("Numero", typeof(string));
			dt.Columns.Add("Tipo Comprobante", typeof(string));
			dt.Columns.Add("Fecha", typeof(string));
			dt.Columns.Add("Hora", typeof(string));
			dt.Columns.Add("Codigo", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Importe Unitario", typeof(decimal));
			dt.Columns.Add("Importe", typeof(decimal));

			List<Venta> listaVentas = new List<Venta>();
			if (conSucursales)
			{
				var sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
				// Saves the current branch so the selection can be put back after the loop.
				var sucEnUso = Configuraciones.SucursalEnUso.Clone().ToString();

				foreach (Sucursal sucursal in sucursales)
				{
					try
					{
						// ObtenerVentasHorario takes no branch argument, so each branch is chosen
						// first through SeleccionarSucursal.
						ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
						var ventas = new OrquestadorFacturacion().ObtenerVentasHorario(GetFechaDesde(), GetFechaHasta());
						// Tags each sale with its branch name for the Sucursal column.
						ventas.ForEach(f => f.Sucursal = sucursal.NombreSucursal);
						listaVentas.AddRange(ventas);
					}
					catch (Exception ex)
					{
						// A failing branch is logged and its sales are left out of the table.
						BaseUtil.LogException(ex);
					}
				}
				ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucEnUso); //originales
				foreach (var item in listaVentas.OrderBy(o => o.FechaDate))
				{
					// Values follow the column order; Fecha and Hora both come from FechaDate,
					// formatted separately.
					var dr = new List<object>
					{
						item.Sucursal,
						item.Origen,
						item.Vendedor,
						item.Nombre,
						item.numero,
						item.Descripcion,
						item.FechaDate.ToString(Consts.SQLiteDateFormat),
						item.FechaDate.ToString(Consts.HoraFormat),
						item.Codigo,
						item.Producto,
						item.Cantidad,
						item.ImporteProducto,
						item.Importe
					};
					dt.Rows.Add(dr.ToArray());
				}
			}
			else
			{
				// No Sucursal column here, so each row carries twelve values.
				listaVentas = new OrquestadorFacturacion().ObtenerVentasHorario(GetFechaDesde(), GetFechaHasta());
				foreach (var item in listaVentas)
				{
					var dr = new List<object>
					{
						item.Origen,
						item.Vendedor,
						item.Nombre,
						item.numero,
						item.Descripcion,
						item.FechaDate.ToString(Consts.SQLiteDateFormat),
						item.FechaDate.ToString(Consts.HoraFormat),
						item.Codigo,
						item.Producto,
						item.Cantidad,
						item.ImporteProducto,
						item.Importe
					};
					dt.Rows.Add(dr.ToArray());
				}
			}
			return dt;
		}

		/// <summary>
		/// Lists sales grouped by ObtenerVentasAgrupadasPadre, using the UI text as the supplier
		/// filter; the Sucursales column is left empty.
		/// </summary>
		private DataTable BuildGroupedSalesTable()
		{
			if (GetFechaDesde() == null && GetFechaHasta() == null)
			{
				Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
				return null; ;
			}
			var dt = new DataTable("VentasSelectivas");
			dt.Columns.Add("Sucursales", typeof(string));
			dt.Columns.Add("Codigo", typeof(string));
			dt.Columns.Add("Descripcion", typeof(string));
			dt.Columns.Add("Año", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Importe", typeof(decimal));

			var orq = new OrquestadorFacturacion();
			var proveedor = GetUiText();
			// Empty text is sent as null rather than as an empty filter.
			if (string.IsNullOrEmpty(proveedor))
				proveedor = null;
			var listaVentas = orq.ObtenerVentasAgrupadasPadre(GetFechaDesde(), GetFechaHasta(), proveedor);
			foreach (var item in listaVentas)
			{
				var dr = new List<object>
				{
					string.Empty,
					item.Codigo,
					item.Descripcion,
					item.Anio.ToString(),
					item.Cantidad,
					item.Importe
				};
				dt.Rows.Add(dr.ToArray());
			}
			return dt;
		}

		/// <summary>
		/// One row per profit entry, filtered by the selected category; a selection that is not a
		/// Categoria is passed on as null.
		/// </summary>
		private DataTable BuildProductProfitTable()
		{
			if (GetFechaDesde() == null && GetFechaHasta() == null)
			{
				Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
				return null;
			}
			var dt = new DataTable("Ganancia");
			dt.Columns.Add("Sucursal", typeof(string));
			dt.Columns.Add("Categoria", typeof(string));
			dt.Columns.Add("Proveedor", typeof(string));
			dt.Columns.Add("Producto Cat", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Total", typeof(decimal));
			dt.Columns.Add("Ganancia", typeof(decimal));


			var orq = new OrquestadorFacturacion();
			var categoria = GetSelectedItem(null) as Categoria;
			var listaGanancias = orq.ObtenerGananciaProductosCompleta(GetFechaDesde(), GetFechaHasta(), categoria);
			foreach (var item in listaGanancias)
			{
				// Producto Cat falls back to empty text without a parent product, and a null
				// Ganancia2 is written as 0.
				var dr = new List<object>
				{
					string.Empty,
					item.Categoria,
					item.Proveedor,
					item.ProductoPadre != null ? item.ProductoPadre.descripcion : string.Empty,
					item.Producto,
					item.Total,
					item.Ganancia2 ?? 0
				};
				dt.Rows.Add(dr.ToArray());
			}
			return dt;
		}

        /// <summary>
        /// One row per cost entry from ObtenerCostosVenta for the date range and selected category,
        /// with the Sucursal cell left empty.
        /// </summary>
        private DataTable BuildSalesCostTable()
        {
            if (GetFechaDesde() == null && GetFechaHasta() == null)
            {
                Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
                return null;
            }

            DataTable dt = new DataTable("Ganancia");
            dt.Columns.Add("Sucursal", typeof(string));
            dt.Columns.Add("Categoria", typeof(string));
            dt.Columns.Add("Producto", typeof(string));
            dt.Columns.Add("Cantidad", typeof(decimal));
            dt.Columns.Add("Costo", typeof(decimal));

            var orq = new OrquestadorFacturacion();
            var categoria = GetSelectedItem(null) as Categoria;
            var listaCostos = orq.ObtenerCostosVenta(GetFechaDesde(), GetFechaHasta(), categoria);
            foreach (var item in listaCostos.Valores)
            {
                var dr = new List<object>
                {
                    string.Empty,
                    item.Categoria,
                    item.NombreProducto,
                    item.Cantidad,
                    item.Costo
                };

                dt.Rows.Add(dr.ToArray());
            }

            return dt;
        }

		/// <summary>
		/// Same pivot as the stock-by-branch table, plus Año and Temporada columns. Branch reads
		/// have no try here, so an error reading one branch propagates to the caller.
		/// </summary>
		private DataTable BuildSupplierStockTable()
		{
			var listaProductos = new List<ProductoVO>();
			var dt = new DataTable("AllStock");
			dt.Columns.Add("Codigo", typeof(string));
			dt.Columns.Add("Descripcion", typeof(string));
			dt.Columns.Add("Año", typeof(string));
			dt.Columns.Add("Temporada", typeof(string));

			var lstDestino = ElleVex.Modelo.Sucursales.ObtenerSucursales();
			foreach (Sucursal suc in lstDestino)
			{
				dt.Columns.Add(suc.NombreSucursal, typeof(decimal));
				var stocks = ElleVex.Modelo.Sucursales.GetStockCompletoSucursal(suc)
					.Where(w => w[1] != "0.00");
				foreach (var stock in stocks)
				{
					// An empty season is sent to GetSeasonName as 0.
					listaProductos.Add(new ProductoVO
					{
						Sucursal = suc.Id,
						SucursalNombre = suc.NombreSucursal,
						prodSucId = stock[0],
						codigo = stock[1],
						descripcion = stock[2].Substring(1, stock[2].Length - 2), //le quito las comillas
						stock = Util.ParseIntelligent(stock[3]),
						anio = string.IsNullOrEmpty(stock[4]) ? null : (int?)int.Parse(stock[4]),
						temporada = string.IsNullOrEmpty(stock[5]) ? null : (int?)int.Parse(stock[5]),
						provSucId = stock[6],
						temporadaDesc = GetSeasonName(string.IsNullOrEmpty(stock[5]) ? 0 : int.Parse(stock[5]))
					});
				}
			}

			dt.Columns.Add("Total", typeof(decimal));
			var proveedor = GetSelectedItem(null) as Proveedor;
			var prov = proveedor;
			var descripcion = GetUiText();

			foreach (var codigo in listaProductos.Where(w => string.IsNullOrEmpty(prov.codigo) || w.codigo.StartsWith(prov.codigo)).Select(s => s.codigo).Distinct())
			{
				try
				{
					var lstProducto = listaProductos.Where(w => w.codigo == codigo).ToList();
					if (lstProducto.Count > 0)
					{
						var drProd = new List<object> { string.Empty };
						decimal totalProd = 0;
						drProd.Add(lstProducto.First().NombreCompleto);
						// Year and season are taken from the first entry for the code, i.e. the
						// first branch in lstDestino order that holds it.
						drProd.Add(lstProducto.First().anio);
						drProd.Add(lstProducto.First().temporadaDesc);
						foreach (var suc in lstDestino)
						{
							var prod = lstProducto.Where(w => w.Sucursal == suc.Id).FirstOrDefault();
							drProd.Add(prod?.stock ?? 0);
							totalProd += prod == null || !prod.stock.HasValue ? 0 : prod.stock.Value;
						}
						drProd.Add(totalProd);
						dt.Rows.Add(drProd.ToArray());
					}
				}
				catch (Exception ex)
				{
					// The error is wrapped with the product code, and the row is skipped.
					BaseUtil.LogException(new ApplicationException(string.Format("Error al armar la linea de stock de producto por sucursal {0}. Detalle: {1}", codigo, ex.Message), ex));
				}
			}
			return dt;
		}

		/// <summary>
		/// Pivots sold quantities: one decimal column per branch and one row per distinct code,
		/// description, date and origin.
		/// </summary>
		private DataTable BuildSummarizedSalesTable(DateTime? fechaInicio, DateTime? fechaFin)
		{
			if (fechaInicio == null && fechaFin == null)
			{
				Util.ShowWarning("Debe ingresar al menos un filtro de fecha", "Validación Campos");
				return null; ;
			}
			var listaVentas = new List<Venta>();
			var dt = new DataTable("VentasPorSucursal");
			dt.Columns.Add("Fecha", typeof(string));
			dt.Columns.Add("Producto", typeof(string));

			var sucEnUso = Configuraciones.SucursalEnUso.Clone().ToString();

			var lstDestino = ElleVex.Modelo.Sucursales.ObtenerSucursales();
			// The flag is set only while branches are queried and is cleared after the loop,
			// before the saved branch is restored.
			GlobalEntities.Sucursales = true;
			foreach (Sucursal suc in lstDestino)
			{
				try
				{
					dt.Columns.Add(suc.NombreSucursal, typeof(decimal));
					ElleVex.Modelo.Sucursales.SeleccionarSucursal(suc.Id.ToString());
					var resVentas = new OrquestadorEstrategias().ObtenerVentasSumarizadas(GetFechaDesde(), GetFechaHasta(), suc.Id);
					// A failed result skips the branch with continue. Its column stays and is
					// filled with zeros.
					if (!Util.EvaluarResultadoOperacionSinOk(resVentas, "Error obteniendo ventas por sucursal"))
						continue;
					listaVentas.AddRange(resVentas.Valores);
				}
				catch (Exception ex)
				{
					BaseUtil.LogText(string.Format("No se pudo obtener las ventas de la sucursal {0} Detalle: {1}", suc.NombreSucursal, ex.Message), true);
				}
			}
			GlobalEntities.Sucursales = false;
			ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucEnUso);

			// There is one row per distinct code, document type, date and origin, ordered by code
			// and then by date.
			foreach (var venta in listaVentas.Select(s => new { s.Codigo, s.Descripcion, s.Fecha, s.Origen }).Distinct().OrderBy(o => o.Codigo).ThenBy(o => o.Fecha))
			{
				try
				{
					var lstProducto = listaVentas.Where(w => w.Codigo == venta.Codigo && w.Descripcion == venta.Descripcion && w.Fecha == venta.Fecha && w.Origen == venta.Origen).ToList();
					if (lstProducto.Count > 0)
					{
						var drVenta = new List<object>();
						// Codigo is not written into the row; Producto reads "description -
						// origin", e.g. "Factura - Caja".
						drVenta.Add(lstProducto.First().Fecha);
						drVenta.Add(string.Format("{0} - {1}", lstProducto.First().Descripcion, lstProducto.First().Origen));
						foreach (var suc in lstDestino)
						{
							// Each cell takes the first matching sale's Cantidad and does not sum.
							// Two sales of 2 and 5 for one branch and key show 2, and a branch
							// without a sale shows 0.
							var prod = lstProducto.Where(w => w.IdSucursal == suc.Id).FirstOrDefault();
							drVenta.Add(prod == null ? decimal.Zero : prod.Cantidad);
						}
						dt.Rows.Add(drVenta.ToArray());
					}
				}
				catch (Exception ex)
				{
					BaseUtil.LogText(string.Format("Error al armar la linea de venta por sucursal. Detalle: {0}", ex.Message), true);
				}
			}
			return dt;
		}
	}
}
