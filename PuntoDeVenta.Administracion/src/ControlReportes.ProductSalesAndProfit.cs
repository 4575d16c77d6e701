/*
 * Builds the DataTables behind the reports of the ControlReportes control, covering product sales,
 * profit, product listings, delivery dates and stock. Each builder first defines its columns and
 * then fills one row per value returned by an orchestrator (OrquestadorEstrategias,
 * OrquestadorFacturacion, OrquestadorProductos or OrquestadorStock). The queries read the
 * control's date range, include flag and selected item through GetFechaDesde, GetFechaHasta,
 * GetIncludeFlag and GetSelectedItem. Each object array must follow its table's column order,
 * including the optional clothing columns chosen by Cache.EsIndumentaria. Several builders show a
 * message and return null when a date or operation result check fails. The branch report switches
 * the globally selected branch while it runs and restores it at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Library;
using System.Data;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System.IO;

namespace PuntoDeVenta {
    /// <summary>
    /// Interaction logic for ControlReportes.xaml
    /// </summary>
    public sealed partial class ControlReportes : UserControl ,  IPopupChild,  IProgressControl {

		/// <summary>
		/// Units sold per product. The two parameters are only tested for presence, and the warning
		/// appears only when both are missing. The query reads the dates again through
		/// GetFechaDesde and GetFechaHasta.
		/// </summary>
		private DataTable BuildSalesByProductReport(DateTime? desde, DateTime? hasta) {
			if (!desde.HasValue && !hasta.HasValue) {
				Util.ShowWarning("Seleccione desde y hasta las fechas", "Error en reportes");
				return null;
			}

			DataTable dt = new DataTable("VentasPorProducto");
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Categoria", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));

			var rop = new OrquestadorEstrategias().ObtenerVentasProductoUnidades(this.GetFechaDesde(), this.GetFechaHasta(), this.GetIncludeFlag(), null);
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error al obtener los productos vendidos")) {
				return null;
			}
			// Rows are sorted by units, highest first. Inactive products keep their row with "
			// (ELIMINADO)" appended to the name. The Nombre column is always filled with an empty
			// string.
			foreach (var item in rop.Valores.OrderByDescending(p => p.Unidades)) {
				dt.Rows.Add(new object[]{
					string.Empty, item.Categoria, item.EsProductoActivo?item.Producto:string.Format("{0} (ELIMINADO)",item.Producto), item.Codigo, item.Unidades
				});
			}

			return dt;
		}

		/// <summary>
		/// Same date check and query as the per-product report, but rows keep the order the query
		/// returned and the product column joins code and name into one text.
		/// </summary>
		private DataTable BuildSalesByYearSeasonReport(DateTime? desde, DateTime? hasta) {
			if (!desde.HasValue && !hasta.HasValue) {
				Util.ShowWarning("Seleccione desde y hasta las fechas", "Error en reportes");
				return null;
			}

			DataTable dt = new DataTable("VentasPorProducto");
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Año", typeof(string));
			dt.Columns.Add("Temporada", typeof(string));			
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));

			var rop = new OrquestadorEstrategias().ObtenerVentasProductoUnidades(this.GetFechaDesde(), this.GetFechaHasta(), this.GetIncludeFlag(), null);
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error al obtener los productos vendidos")) {
				return null;
			}
			foreach (var item in rop.Valores) {
				// A year of 0 is shown as "SIN AÑO" instead of the number.
				dt.Rows.Add(new object[]{
					string.Empty, item.Anio==0?"SIN AÑO":item.Anio.ToString(), item.Temporada, string.Format("Código: {0} , Producto: {1}",item.Codigo,item.Producto), item.Unidades
				});
			}

			return dt;
		}

		/// <summary>
		/// Sales detail grouped by provider and filtered by the selected provider, if any.
		/// conCostosMonto inserts FechaDevengada between Proveedor and Código, so the two row
		/// shapes below must stay aligned with this column list.
		/// </summary>
		private DataTable BuildSalesDetailReport(bool ordenarPorCantidad, bool conCostosMonto,bool conDetalles) {
			DataTable dt = new DataTable("VentasPorProducto");
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Proveedor", typeof(string));
			if (conCostosMonto) {
				dt.Columns.Add("FechaDevengada", typeof(string));
			}
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Costo", typeof(decimal));
			dt.Columns.Add("Total Costo", typeof(decimal));
			dt.Columns.Add("Precio", typeof(decimal));
			dt.Columns.Add("Stock", typeof(decimal));

			var proveedorSeleccionado = this.GetSelectedItem(null) as Proveedor;

			var rop = new OrquestadorEstrategias().ObtenerVentasProductoProveedor(this.GetFechaDesde(), this.GetFechaHasta(), this.GetIncludeFlag(), proveedorSeleccionado == null ? null : (int?)proveedorSeleccionado.id, conCostosMonto, conDetalles);
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error al obtener los productos vendidos")) {
				return null;
			}

			// Totals Importe per provider and sorts the groups by provider key. Enumerable
			// ordering is stable, so when ordenarPorCantidad re-sorts by total, tied providers
			// keep their key order. For example, A=50, B=80, C=50 yields B, A, C.
			var ventasAgrupadas = (from v in rop.Valores group v by v.Proveedor into g select new { key = g.Key, monto = g.Sum(p => p.Importe) }).OrderBy(p => p.key);

			if (ordenarPorCantidad) {
				ventasAgrupadas = ventasAgrupadas.OrderByDescending(p => p.monto);
			}
            foreach (var item in ventasAgrupadas) {
				// Each group rescans every sale for rows with its provider and orders them by
				// date. With ordenarPorCantidad they are re-sorted by Importe descending, and ties
				// stay in date order.
				var items = (from v in rop.Valores where v.Proveedor == item.key select v).OrderBy(p => p.Fecha);
				if (ordenarPorCantidad) {
					items = items.OrderByDescending(p => p.Importe);
				}
				foreach (var i in items) {
					if (conCostosMonto) {
						// Total Costo is Cantidad × costo, for example 3 × 12.50 = 37.50. The
						// Precio column receives Importe rounded to two decimals, and the date is
						// written with time to the minute.
						dt.Rows.Add(new object[]{
					string.Empty, i.Nombre, i.FechaDate.ToString("dd/MM/yyyy HH:mm"), i.Codigo, i.Producto, i.Cantidad, i.costo,(i.Cantidad*i.costo),Math.Round(i.Importe,2) , i.stock
				});
					} else {
						
						// Same values as the branch above, minus the date, which matches the table
						// when FechaDevengada was not added.
						dt.Rows.Add(new object[]{
					string.Empty, i.Nombre, i.Codigo, i.Producto, i.Cantidad,i.costo, (i.Cantidad*i.costo),Math.Round(i.Importe,2), i.stock
				});
					}



				}
			}



			
          
			return dt;
		}

		

		/// <summary>
		/// Rank# is the 1-based position in the order ProductosVendidosPorUnidades returns. No
		/// result check is made, so the table contains whatever the list holds.
		/// </summary>
		private DataTable BuildUnitsSoldReport() {
			DataTable dt = new DataTable("ProductosUnidades");
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Rank#", typeof(int));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Descripción", typeof(string));
			dt.Columns.Add("Año", typeof(string));			
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Proveedor", typeof(string));
			dt.Columns.Add("Stock", typeof(decimal));

			
			var fact = new OrquestadorFacturacion();
			var lista = fact.ProductosVendidosPorUnidades(this.GetFechaDesde(),this.GetFechaHasta());
			
			int i = 1;
			foreach (var item in lista) {
				dt.Rows.Add(new object[] {
					string.Empty,i,item.Codigo,item.Descripcion,item.Anio,item.Cantidad,item.Proveedor,item.stock
				});
				i++;
			}

			return dt;
		} 
		/// <summary>
		/// Builds one ranking per branch by switching the active branch before each query.
		/// FactorParticipacion is each product's percentage of that branch's total.
		/// </summary>
		private DataTable BuildBranchSalesReport() {
			DataTable dt = new DataTable("ProductosUnidades");
			dt.Columns.Add("Sucursal", typeof(string));
			dt.Columns.Add("Rank#", typeof(int));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Descripción", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("FactorParticipacion", typeof(decimal));
			dt.Columns.Add("Proveedor", typeof(string));

			// Keeps the current branch as a string so it can be passed back to SeleccionarSucursal
			// after the loop.
			var originalSucursal = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
			var sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
			// The global Sucursales flag stays true only while branches are being iterated and is
			// cleared again before the original branch is reselected.
			ElleVex.Entities.GlobalEntities.Sucursales = true;
			foreach (var s in sucursales) {
				// A failure in one branch is logged and skipped so the remaining branches are
				// still reported. Rows added for that branch before the failure stay in the table.
				try {
					ElleVex.Modelo.Sucursales.SeleccionarSucursal(s.Id.ToString());

					// The participation column is item.Cantidad / ventaTotal × 100. For example,
					// 15 units out of a branch total of 60 gives 25.
					var ventaTotal = new OrquestadorFacturacion().ProductosVendidosPorUnidadesTotal(this.GetFechaDesde(), this.GetFechaHasta());
					var lista = new OrquestadorFacturacion().ProductosVendidosPorUnidades(this.GetFechaDesde(), this.GetFechaHasta());

					// The rank restarts at 1 for every branch.
					int i = 1;
					foreach (var item in lista) {
						dt.Rows.Add(new object[] {s.NombreSucursal,
					i,item.Codigo,item.Descripcion,item.Cantidad,((item.Cantidad/ventaTotal)*100),item.Proveedor
				});
						i++;
					}
				} catch (Exception ex) {
					BaseUtil.LogText(string.Format("Error en sucursal: {0}, mensaje: {1}", s.NombreSucursal,ex.Message),true);
				}
			}
			ElleVex.Entities.GlobalEntities.Sucursales = false;
			// Runs after the loop because exceptions inside it are caught, so the originally
			// selected branch is restored once all branches are processed.
			ElleVex.Modelo.Sucursales.SeleccionarSucursal(originalSucursal);
			return dt;
		}

		/// <summary>
		/// Profit per product. Unlike most builders here, a failed result returns an empty table
		/// instead of null.
		/// </summary>
		private DataTable BuildProfitByProductReport() {
			DataTable dt = new DataTable("GananciaPorProducto");
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Categoria", typeof(string));
			dt.Columns.Add("Proveedor", typeof(string));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Ganancia", typeof(decimal));
			dt.Columns.Add("Total", typeof(decimal));


			var rop = new OrquestadorFacturacion().ObtenerGanaciaPorProducto(this.GetFechaDesde(), this.GetFechaHasta());
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error al obtener los costos")) {
				return new DataTable();
			}
			foreach (var item in rop.Valores) {
				dt.Rows.Add(new object[]{
					string.Empty, item.Categoria, item.Proveedor, item.Codigo,item.Producto,item.Cantidad, item.Ganancia, item.Total
				});
			}

			return dt;
		}

		/// <summary>
		/// Profit per provider. Ganancia is written to the Renta column, and the list is used
		/// without a result check.
		/// </summary>
		private DataTable BuildProfitByProviderReport() {
			DataTable dt = new DataTable("GananciaPorProducto");
			dt.Columns.Add("Proveedor", typeof(string));
		
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Renta", typeof(decimal));


			var lista = new OrquestadorFacturacion().ObtenerGanaciaPorProveedor(this.GetFechaDesde(), this.GetFechaHasta());
			
			foreach (var item in lista) {
				dt.Rows.Add(new object[]{
					item.Proveedor,item.Cantidad, item.Ganancia
				});
			}

			return dt;
		}

		/// <summary>
		/// Same layout as the provider profit report, keyed by category, with Ganancia written to
		/// Renta.
		/// </summary>
		private DataTable BuildProfitByCategoryReport() {
			DataTable dt = new DataTable("GananciaPorProducto");
			dt.Columns.Add("Categoria", typeof(string));
			dt.Columns.Add("Cantidad", typeof(decimal));
			dt.Columns.Add("Renta", typeof(decimal));


			var lista = new OrquestadorFacturacion().ObtenerGanaciaPorCategoria(this.GetFechaDesde(), this.GetFechaHasta());
			
			foreach (var item in lista) {
				dt.Rows.Add(new object[]{
					item.Categoria,item.Cantidad, item.Ganancia
				});
			}

			return dt;
		}

		/// <summary>
		/// In clothing mode the table gets year, season, size and color columns, and the row branch
		/// below must add exactly those four extra values.
		/// </summary>
		private DataTable BuildProductListReport() {
			DataTable dt = new DataTable("ListadoProductos");
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Descripción", typeof(string));
			if (Cache.EsIndumentaria) {
				dt.Columns.Add("Año", typeof(int));
				dt.Columns.Add("Temporada", typeof(string));
				dt.Columns.Add(GetTalleColumnName(), typeof(string));
				dt.Columns.Add("Color", typeof(string));
			}
			
			var rop = new OrquestadorProductos().ObtenerProductos(string.Empty);
			// Products are listed newest id first. The operation result is read without a check.
			var productos = rop.Valores.OrderByDescending(p => p.id);
			foreach (var producto in productos) {
				if (Cache.EsIndumentaria) {
					dt.Rows.Add(new object[] { producto.codigo, producto.descripcion,
					producto.anio,producto.temporada,producto.Talle == null ? string.Empty : producto.Talle.descripcion,producto.Color == null ? string.Empty : producto.Color.descripcion});
				} else {
					dt.Rows.Add(new object[] { producto.codigo, producto.descripcion });
				}
			}
			return dt;
		}

		/// <summary>
		/// Delivery schedule read from per-product files under the configured dropbox folder. Only
		/// products that have a file with a FechaEntrega appear, and those must fall within the
		/// selected range.
		/// </summary>
		private DataTable BuildDeliveryScheduleReport() {
			DataTable dt = new DataTable("ListadoProductos");
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Descripción", typeof(string));
			if (Cache.EsIndumentaria) {
				dt.Columns.Add("Año", typeof(int));
				dt.Columns.Add("Temporada", typeof(string));
				dt.Columns.Add(GetTalleColumnName(), typeof(string));
				dt.Columns.Add("Color", typeof(string));
			}
			dt.Columns.Add("Precio", typeof(decimal));
			dt.Columns.Add("FechaEntrega", typeof(string));
			dt.Columns.Add("Observación", typeof(string));

			var desde = this.GetFechaDesde();
			var hasta = this.GetFechaHasta();

			// With both dates missing it returns null without showing a message.
			if (!desde.HasValue && !hasta.HasValue) {
				return null;
			}
			

			var productos = Cache.GetProductos();
			foreach (var producto in productos) {
				var fecha = string.Empty;
				var observacion = string.Empty;
				var path = System.IO.Path.Combine(Cache.Configuraciones.dropbox, "Produtos", "bak", string.Format("{0}.txt", producto.id));
				if (File.Exists(path)) {
					// Each file holds a decrypted JSON ProductoVOExtended with the delivery date
					// and observations. A null result skips the product.
					var productoExtended = BaseUtil.GetJSONDecryptedValueFromFile<ProductoVOExtended>(path);
					if (productoExtended != null) {
						if (productoExtended.FechaEntrega.HasValue) {
							if (productoExtended.FechaEntrega.HasValue) {
								fecha = productoExtended.FechaEntrega.Value.ToString("dd/MM/yyyy HH:mm");
							}
							observacion = productoExtended.Observaciones;

							// Both bounds are inclusive and compared with the time of day. A
							// delivery at 09:00 on the hasta day is excluded when hasta is that
							// day at 00:00, and either bound may be absent.
							if (desde.HasValue) {
								if (productoExtended.FechaEntrega.Value < desde.Value) {
									continue;
								}
							}
							if (hasta.HasValue) {
								if (productoExtended.FechaEntrega.Value > hasta.Value) {
									continue;
								}
							}

							if (Cache.EsIndumentaria) {
								dt.Rows.Add(new object[] { producto.codigo, producto.descripcion,
					producto.anio,producto.temporada,producto.Talle == null ? string.Empty : producto.Talle.descripcion,
					producto.Color == null ? string.Empty : producto.Color.descripcion,
					producto.precio,fecha,observacion});
							} else {
								dt.Rows.Add(new object[] { producto.codigo, producto.descripcion,producto.precio,fecha,observacion });
							}

						}

					}
				}
				
			}
			
			return dt;
		}

		/// <summary>
		/// Products of the selected category, or with a null id when none is selected. Each
		/// returned product must have anio, temporada and Categoria set, because .Value on a null
		/// year or season throws.
		/// </summary>
		private DataTable BuildCategoryProductsReport() {
			DataTable dt = new DataTable("ListadoProductos");
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Año", typeof(int));
			dt.Columns.Add("Temporada", typeof(string));
			dt.Columns.Add("Descripción", typeof(string));
			dt.Columns.Add("Precio", typeof(decimal));			

			var categoria = this.GetSelectedItem(null) as Categoria;

			var rop = new OrquestadorProductos().ObtenerProductosConCategoriaAnioTemporada(categoria == null ? null : (int?)categoria.id);
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error en la operacion")) {
				return null;
			}
			foreach (var producto in rop.Valores) {

				// NombreCompleto fills the Código column, and the category description fills
				// Descripción.
				dt.Rows.Add(new object[] { producto.NombreCompleto, producto.anio.Value,GetSeasonName(producto.temporada.Value), 			
					producto.Categoria.descripcion, producto.precio});
			}

			return dt;
		}
		/// <summary>
		/// Only 1 and 2 map to named seasons. Any other value, including 0, yields "WILL-DECIDE".
		/// </summary>
		private string GetSeasonName(int temporada) {
			if (temporada == 1) {
				return "PRIMAVERA-VERANO";
			}
			if (temporada == 2) {
				return "OTOÑO-INVIERNO";
			}
			return "WILL-DECIDE";			
		}

		/// <summary>
		/// Ranks follow the order ObtenerGanaciaPorProducto returns, without re-sorting by
		/// Ganancia. The rank is stored as text.
		/// </summary>
		private DataTable BuildRankingByProductReport() {
			DataTable dt = new DataTable("ListadoProductos");
			dt.Columns.Add("Ranking", typeof(string));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			dt.Columns.Add("Ganancia", typeof(decimal));
			dt.Columns.Add("Proveedor", typeof(string));


			var rop = new OrquestadorFacturacion().ObtenerGanaciaPorProducto(this.GetFechaDesde(), this.GetFechaHasta());
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error al obtener los costos")) {
				return null;
			}
			int i = 1;
			foreach (var item in rop.Valores) {
				dt.Rows.Add(new object[]{
					i.ToString(), item.Codigo,item.Producto, item.Ganancia, item.Proveedor
				});
				i++;
			}

			return dt;
		}


		/// <summary>
		/// Stock valued per product, filtered by the selected provider when there is one. Clothing
		/// mode adds size and color columns, which the first row branch fills.
		/// </summary>
		private DataTable BuildStockBySupplierReport() {
			DataTable dt = new DataTable("ListadoProductosXProveedor");	
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			if (Cache.EsIndumentaria) {
				dt.Columns.Add(GetTalleColumnName(), typeof(string));
				dt.Columns.Add("Color", typeof(string));
			}
			dt.Columns.Add("Proveedor", typeof(string));
			dt.Columns.Add("Categoria", typeof(string));
			
			
			dt.Columns.Add("Stock", typeof(decimal));
			dt.Columns.Add("CostoPromedio", typeof(decimal));
			dt.Columns.Add("CostoTotal", typeof(decimal));


			var proveedorSeleccionado = this.GetSelectedItem(null) as Proveedor;

			var rop = new OrquestadorProductos().ListarStockPorProveedor(proveedorSeleccionado == null ? null : (int?)proveedorSeleccionado.id);
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error en la operacion")) {
				return null;
			}
			foreach (var producto in rop.Valores) {

				if(Cache.EsIndumentaria){
					// A missing size or color is shown as "(SIN STOCK)". The provider label
					// prefers razonSocial, falls back to nombre when razonSocial is empty, and
					// shows "(SIN PROVEEDOR)" when there is no provider.
					dt.Rows.Add(new object[] {string.Empty
					,producto.codigo
					, producto.descripcion
					,producto.Talle==null?"(SIN STOCK)":producto.Talle.descripcion
					,producto.Color==null?"(SIN STOCK)":producto.Color.descripcion
					,producto.Proveedor == null ? "(SIN PROVEEDOR)" : string.IsNullOrEmpty(producto.Proveedor.razonSocial) ? producto.Proveedor.nombre : producto.Proveedor.razonSocial
					,producto.Categoria==null?string.Empty : producto.Categoria.descripcion
					,producto.stock.GetValueOrDefault(),producto.costoPromedio.GetValueOrDefault()
					,producto.stock.GetValueOrDefault() * producto.costoPromedio.GetValueOrDefault()
				});
				}else{
					dt.Rows.Add(new object[] {
						string.Empty, producto.codigo, producto.descripcion,
					producto.Proveedor == null ? "(SIN PROVEEDOR)" : string.IsNullOrEmpty(producto.Proveedor.razonSocial) ? producto.Proveedor.nombre : producto.Proveedor.razonSocial
					,producto.Categoria==null?string.Empty : producto.Categoria.descripcion
					,producto.stock.GetValueOrDefault(),producto.costoPromedio.GetValueOrDefault()
					,producto.stock.GetValueOrDefault() * producto.costoPromedio.GetValueOrDefault()
				});
				}
				
			}

			return dt;
		}
		/// <summary>
		/// Stock per size and color. Every returned product must have Talle and Color set, since
		/// both are dereferenced directly.
		/// </summary>
		private DataTable BuildStockBySizeColorReport() {
			DataTable dt = new DataTable("ProductosXTalleXColor");
			dt.Columns.Add("Descripción", typeof(string));			
			dt.Columns.Add(GetTalleColumnName(), typeof(string));
			dt.Columns.Add("Color", typeof(string));						
			dt.Columns.Add("Stock", typeof(decimal));

			var rop = new OrquestadorProductos().ListarStockTalleColor();
			if (!Util.EvaluarResultadoOperacionSinOk(rop, "Error en la operacion")) {
				return null;
			}
			foreach (var producto in rop.Valores) {
				dt.Rows.Add(new object[] {producto.NombreCompleto,producto.Talle.descripcion,producto.Color.descripcion,producto.stock});
			}

			return dt;
		}

		private DataTable BuildZeroStockReport() {
			DataTable dt = new DataTable("ListadoProductoCero");	
			dt.Columns.Add("Código", typeof(string));
			dt.Columns.Add("Producto", typeof(string));
			
			// Lists whatever ObtenerStockProductosCero returns for the date range, without a
			// result check.
			var productosStockCero = new OrquestadorStock().ObtenerStockProductosCero(this.GetFechaDesde(), this.GetFechaHasta());
			foreach (var producto in productosStockCero) {
				dt.Rows.Add(new object[] {producto.codigo,producto.descripcion});
			}

			return dt;
		}
		/// <summary>
		/// Stock as of a single date, which is taken only from GetFechaHasta. A null stock is shown
		/// as 0.
		/// </summary>
		private DataTable BuildStockOnDateReport() {
			DataTable dt = new DataTable("ListadoProductoCero");			
			dt.Columns.Add("Nombre", typeof(string));
			dt.Columns.Add("Codigo", typeof(string));
			dt.Columns.Add("Descripcion", typeof(string));
			dt.Columns.Add("Stock", typeof(decimal));

			var stockAFecha = new OrquestadorStock().ObtenerStockAFecha(this.GetFechaHasta());
			foreach (var producto in stockAFecha) {
				dt.Rows.Add(new object[] { string.Empty,producto.codigo, producto.descripcion, producto.stock.GetValueOrDefault() });
			}

			return dt;
		}
    }
}
