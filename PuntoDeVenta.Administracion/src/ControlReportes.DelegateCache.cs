using System.Linq;

namespace PuntoDeVenta {
    public sealed partial class ControlReportes : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, Wpf.Library.IPopupChild, Wpf.Library.IProgressControl {
        [System.Serializable]
        private sealed partial class DelegateCache {
            /// <summary>
            /// The fields below hold delegates over this class's instance methods, all bound to the
            /// single Instance. Where this file fills a field, it does so on first use with "field
            /// ?? (field = Instance.Method)", so the delegate is built once and reused by every
            /// later query. If two threads race on that first use, each may build a delegate. Both
            /// point at the same method on the same instance, so whichever one is kept behaves the
            /// same.
            /// </summary>
            public static readonly ControlReportes.DelegateCache Instance;
            public static System.Predicate<ReporteItem> ItemHasTextFilter;
            public static System.Action WaitEndLoad;
            public static System.Action WaitEndSearch;
            public static System.Func<string, bool> SearchTextMatch;
            public static System.Func<string, bool> FilterTextMatch;
            public static System.Func<ElleVex.Entities.ValueObjects.TransferenciaProdVO, global::ReportGroupKey<string>> TransferTitleKeySelector;
            public static System.Func<System.Linq.IGrouping<global::ReportGroupKey<string>, ElleVex.Entities.ValueObjects.TransferenciaProdVO>, System.Linq.IGrouping<global::ReportGroupKey<string>, ElleVex.Entities.ValueObjects.TransferenciaProdVO>> TransferGroupPassThrough;
            public static System.Action WaitEndExport;
            public static System.Func<ElleVex.Entities.Precios_ListaPrecios, bool> NonParentPriceFilter;
            public static System.Func<ElleVex.Entities.Producto, bool> HasStockFilter;
            public static System.Func<ElleVex.Entities.Producto, string> ProductCodeSelector;
            public static System.Func<ElleVex.Entities.Producto, System.DateTime> LastSaleDateSelector;
            public static System.Func<ElleVex.Entities.Producto, System.DateTime> LastSaleDateForGroupSelector;
            public static System.Func<ElleVex.Entities.Producto, bool> NonParentProductFilter;
            public static System.Func<ElleVex.Entities.Producto, string> CategoryNameSelector;
            public static System.Func<ElleVex.Entities.Producto, string> ProductDescriptionSelector;
            public static System.Func<ElleVex.Entities.Producto, string> CategoryDisplaySelector;
            public static System.Func<ElleVex.Entities.Producto, bool> HasPositiveStockFilter;
            public static System.Func<ElleVex.Entities.Producto, string> SupplierNameSelector;
            public static System.Func<ElleVex.Entities.Producto, string> CategoryGroupLabelSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleAmountSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleAmountForTotalSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleAmountForSumSelector;
            public static System.Func<ElleVex.Entities.Venta, int> SaleYearSelector;
            public static System.Func<ElleVex.Entities.Venta, string> SaleSeasonSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleUnitsSelector;
            public static System.Func<ElleVex.Entities.Venta, string> SaleNameSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleAmountForSupplierSelector;
            public static System.Func<System.Linq.IGrouping<string, ElleVex.Entities.Venta>, global::KeyValueTotal<string, decimal>> SupplierSalesTotalSelector;
            public static System.Func<global::KeyValueTotal<string, decimal>, string> SupplierTotalNameSelector;
            public static System.Func<global::KeyValueTotal<string, decimal>, decimal> SupplierTotalAmountSelector;
            public static System.Func<ElleVex.Entities.Venta, System.DateTime> SaleDateSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> SaleAmountForGroupSelector;
            public static System.Func<ElleVex.Entities.Producto, int> ProductIdSelector;
            public static System.Func<ElleVex.Entities.Producto, string> ProductDescriptionForColorSelector;
            public static System.Func<ElleVex.Entities.Producto, global::GroupKey<string>> ColorKeySelector;
            public static System.Func<ElleVex.Entities.Producto, int> TalleIdSelector;
            public static System.Func<ElleVex.Entities.Producto, decimal> StockValueSelector;
            public static System.Func<System.Linq.IGrouping<global::GroupKey<string>, ElleVex.Entities.Producto>, ElleVex.Entities.ProductoVO> SizeGroupSelector;
            public static System.Func<ElleVex.Entities.Producto, string> ProductDescriptionForSizeSelector;
            public static System.Func<ElleVex.Entities.Producto, global::ColorGroupKey<ElleVex.Entities.Color>> ColorGroupKeySelector;
            public static System.Func<ElleVex.Entities.Producto, int> TalleIdForColorSelector;
            public static System.Func<ElleVex.Entities.Producto, decimal> StockValueForColorSelector;
            public static System.Func<System.Linq.IGrouping<global::ColorGroupKey<ElleVex.Entities.Color>, ElleVex.Entities.Producto>, ElleVex.Entities.ProductoVO> ColorGroupToVoSelector;
            public static System.Func<ElleVex.Entities.ProductoVO, int> TagDifferenceSelector;
            public static System.Func<ElleVex.Entities.ProductoVO, decimal> DifferenceAmountSelector;
            public static System.Func<ElleVex.Entities.ProductoVO, string> FullNameSelector;
            public static System.Func<ElleVex.Entities.Producto, string> FullNameForSearchSelector;
            public static System.Func<ElleVex.Entities.Producto, string> FullNameForExportSelector;
            public static System.Func<string[], bool> HasSecondFieldFilter;
            public static System.Func<ElleVex.Entities.ProductoVO, string> VoCodeSelector;
            public static System.Func<ElleVex.Entities.Venta, System.DateTime> SaleDateForFilterSelector;
            public static System.Func<string[], bool> HasSecondFieldAltFilter;
            public static System.Func<ElleVex.Entities.ProductoVO, string> ProductCodeOfVoSelector;
            public static System.Func<ElleVex.Entities.Venta, global::KeyTriple<string, string, string>> SaleLineSelector;
            public static System.Func<global::KeyTriple<string, string, string>, string> SaleLineDescriptionSelector;
            public static System.Func<global::KeyTriple<string, string, string>, string> SaleLineSourceSelector;
            public static System.Func<object[], object> RowCellSelector;
            public static System.Func<object[], System.DateTime> RowDateSelector;
            public static System.Func<object[], object> RowCellAtTwoSelector;
            public static System.Func<ElleVex.Entities.Venta, int> InvoiceIdSelector;
            public static System.Func<ElleVex.Entities.Venta, decimal> ProductAmountSelector;
            public static System.Func<ElleVex.Entities.Venta, int> InvoiceIdForGroupSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.FacturaVO, bool> PointOfSaleFilter;
            public static System.Func<ElleVex.Entities.ValueObjects.FacturaVO, bool> OnlineFilter;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, int> ProfitYearSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, int> ProfitMonthSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitSubtotalSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitSubtotalForGroupSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitDiscountsSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitSubtotalSumSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitSubtotalMinSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.GananciaVO, decimal> ProfitDiscountsTotalSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, global::GroupKey2<string, string>> IvaDateTypeKeySelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, string> IvaMinInvoiceSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, string> IvaMaxInvoiceSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaTotal21Selector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaAmount21Selector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaTotal105Selector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaAmount105Selector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaTotal0Selector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaSubTotalSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaGrandTotalSelector;
            public static System.Func<ElleVex.Entities.ValueObjects.IVAVenta, decimal> IvaPerceptionsSelector;
            public static System.Func<System.Linq.IGrouping<global::GroupKey2<string, string>, ElleVex.Entities.ValueObjects.IVAVenta>, global::SalesGroupRow<string, string, string, string, decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal>> IvaSummaryRowSelector;
            /// <summary>
            /// Runs before any static field is read, so Instance is never null when the lazy "??
            /// (field = Instance.Method)" assignments below dereference it.
            /// </summary>
            static DelegateCache() {
                global::PuntoDeVenta.ControlReportes.DelegateCache.Instance = new global::PuntoDeVenta.ControlReportes.DelegateCache();
            }
            public DelegateCache() {
            }
            internal bool ItemHasText(ReporteItem @as) {
                return string.IsNullOrEmpty(@as.GetValue());
            }
            internal void CompleteWaitAfterLoad() {
                Wpf.Library.Util.StopWait();
            }
            internal void CompleteWaitAfterSearch() {
                Wpf.Library.Util.StopWait();
            }
            /// <summary>
            /// A null string throws NullReferenceException. The search text is looked up again on
            /// every call rather than captured once.
            /// </summary>
            internal bool ContainsSearchText(string @as) {
                return @as.Contains(global::StringTable.Lookup(-210828408));
            }
            internal bool ContainsFilterText(string @as) {
                return @as.Contains(global::StringTable.Lookup(-210828408));
            }
            /// <summary>
            /// Transfers are grouped by their titulo text alone.
            /// </summary>
            internal global::ReportGroupKey<string> TransferTitleKey(ElleVex.Entities.ValueObjects.TransferenciaProdVO @as) {
                return new global::ReportGroupKey<string>(@as.titulo);
            }
            /// <summary>
            /// The group is returned unchanged, so a Select through this keeps each IGrouping with
            /// its key and elements as they are.
            /// </summary>
            internal System.Linq.IGrouping<global::ReportGroupKey<string>, ElleVex.Entities.ValueObjects.TransferenciaProdVO> PassTransferGroup(System.Linq.IGrouping<global::ReportGroupKey<string>, ElleVex.Entities.ValueObjects.TransferenciaProdVO> @as) {
                return @as;
            }
            internal void CompleteWaitAfterExport() {
                Wpf.Library.Util.StopWait();
            }
            /// <summary>
            /// Reads through the Producto navigation, so a price row whose Producto is null throws
            /// NullReferenceException.
            /// </summary>
            internal bool IsNonParentPrice(ElleVex.Entities.Precios_ListaPrecios @as) {
                return !@as.Producto.esProductoPadre;
            }
            /// <summary>
            /// Zero stock passes. Only parent products and rows whose stock has no value are
            /// dropped. HasPositiveStock differs: it keeps parents but drops zero and negative
            /// stock.
            /// </summary>
            internal bool HasStock(ElleVex.Entities.Producto @as) {
                return !@as.esProductoPadre && @as.stock.HasValue;
            }
            internal string ProductCode(ElleVex.Entities.Producto @as) {
                return @as.codigo;
            }
            /// <summary>
            /// Value throws InvalidOperationException when ultFechaVenta is null. Any sequence
            /// passed through this selector must hold only products that have a last sale date.
            /// </summary>
            internal System.DateTime LastSaleDate(ElleVex.Entities.Producto @as) {
                return @as.ultFechaVenta.Value;
            }
            /// <summary>
            /// Same precondition as LastSaleDate: a product without ultFechaVenta throws here.
            /// </summary>
            internal System.DateTime LastSaleDateForGroup(ElleVex.Entities.Producto @as) {
                return @as.ultFechaVenta.Value;
            }
            internal bool IsNonParentProduct(ElleVex.Entities.Producto @as) {
                return !@as.esProductoPadre;
            }
            internal string CategoryName(ElleVex.Entities.Producto @as) {
                return @as.CategoriaDescripcion;
            }
            internal string ProductDescription(ElleVex.Entities.Producto @as) {
                return @as.descripcion;
            }
            internal string CategoryDisplay(ElleVex.Entities.Producto @as) {
                return @as.CategoriaDescripcion;
            }
            /// <summary>
            /// Null, zero and negative stock all fail. Parent products are not excluded here.
            /// </summary>
            internal bool HasPositiveStock(ElleVex.Entities.Producto @as) {
                return @as.stock.HasValue && @as.stock.Value > 0m;
            }
            /// <summary>
            /// A product without a Proveedor yields string.Empty rather than null. A grouping or
            /// sort on this selector then puts all such products under one empty key instead of
            /// throwing.
            /// </summary>
            internal string SupplierName(ElleVex.Entities.Producto @as) {
                if (@as.Proveedor == null) {
                    return string.Empty;
                }
                return @as.Proveedor.razonSocial;
            }
            internal string CategoryGroupLabel(ElleVex.Entities.Producto @as) {
                return @as.CategoriaDescripcion;
            }
            internal decimal SaleAmount(ElleVex.Entities.Venta @as) {
                return @as.Importe;
            }
            internal decimal SaleAmountForTotal(ElleVex.Entities.Venta @as) {
                return @as.Importe;
            }
            internal decimal SaleAmountForSum(ElleVex.Entities.Venta @as) {
                return @as.Importe;
            }
            internal int SaleYear(ElleVex.Entities.Venta @as) {
                return @as.Anio;
            }
            internal string SaleSeason(ElleVex.Entities.Venta @as) {
                return @as.Temporada;
            }
            internal decimal SaleUnits(ElleVex.Entities.Venta @as) {
                return @as.Unidades;
            }
            internal string SaleName(ElleVex.Entities.Venta @as) {
                return @as.Nombre;
            }
            /// <summary>
            /// Sums Importe over one supplier group. A group produced by GroupBy is never empty, so
            /// the total always covers at least one row. Decimal addition throws OverflowException
            /// rather than wrapping if the sum leaves decimal range. Example: rows of 100.50 and
            /// 49.50 give 150.00 under the group's key.
            /// </summary>
            internal global::KeyValueTotal<string, decimal> SupplierSalesTotal(System.Linq.IGrouping<string, ElleVex.Entities.Venta> @as) {
                decimal total = @as.Sum(SaleAmountForSupplierSelector ?? (SaleAmountForSupplierSelector = Instance.SaleAmountForSupplier));
                return new global::KeyValueTotal<string, decimal>(@as.Key, total);
            }
            internal decimal SaleAmountForSupplier(ElleVex.Entities.Venta @as) {
                return @as.Importe;
            }
            internal string SupplierTotalName(global::KeyValueTotal<string, decimal> @as) {
                return @as.Proveedor;
            }
            internal decimal SupplierTotalAmount(global::KeyValueTotal<string, decimal> @as) {
                return @as.Importe;
            }
            internal System.DateTime SaleDate(ElleVex.Entities.Venta @as) {
                return @as.FechaDate;
            }
            internal decimal SaleAmountForGroup(ElleVex.Entities.Venta @as) {
                return @as.Importe;
            }
            internal int ProductId(ElleVex.Entities.Producto @as) {
                return @as.id;
            }
            internal string ProductDescriptionForColor(ElleVex.Entities.Producto @as) {
                return @as.descripcion;
            }
            /// <summary>
            /// The key is built from the color's description text, not from the Color object. A
            /// product with a null Color throws NullReferenceException here.
            /// </summary>
            internal global::GroupKey<string> ColorKeyOf(ElleVex.Entities.Producto @as) {
                return new global::GroupKey<string>(@as.Color.descripcion);
            }
            /// <summary>
            /// Both arrays come from the same group, enumerated twice in the same order, so
            /// idTalles[i] and stockTalles[i] always describe the same product. Example: products
            /// with talle ids 3 and 5 and stock 2 and null give idTalles {3, 5} and stockTalles {2,
            /// 0}. Every product in the group needs a non-null Talle.
            /// </summary>
            internal ElleVex.Entities.ProductoVO SizeGroup(System.Linq.IGrouping<global::GroupKey<string>, ElleVex.Entities.Producto> @as) {
                return new ElleVex.Entities.ProductoVO {
                    color = @as.Key.descripcion,
                    idTalles = @as.Select(TalleIdSelector ?? (TalleIdSelector = Instance.TalleId)).ToArray(),
                    stockTalles = @as.Select(StockValueSelector ?? (StockValueSelector = Instance.StockValue)).ToArray()
                };
            }
            internal int TalleId(ElleVex.Entities.Producto @as) {
                return @as.Talle.id;
            }
            /// <summary>
            /// A product with no stock value counts as 0 instead of being skipped, so this array
            /// always has the same length as the talle id array.
            /// </summary>
            internal decimal StockValue(ElleVex.Entities.Producto @as) {
                return @as.stock.GetValueOrDefault();
            }
            internal string ProductDescriptionForSize(ElleVex.Entities.Producto @as) {
                return @as.descripcion;
            }
            internal global::ColorGroupKey<ElleVex.Entities.Color> ColorGroupKey(ElleVex.Entities.Producto @as) {
                return new global::ColorGroupKey<ElleVex.Entities.Color>(@as.Color);
            }
            /// <summary>
            /// Same parallel-array rule as SizeGroup. The difference is that the key carries the
            /// Color object itself, read back through GetColor, rather than its description.
            /// </summary>
            internal ElleVex.Entities.ProductoVO ColorGroupToVo(System.Linq.IGrouping<global::ColorGroupKey<ElleVex.Entities.Color>, ElleVex.Entities.Producto> @as) {
                return new ElleVex.Entities.ProductoVO {
                    Color = @as.Key.GetColor(),
                    idTalles = @as.Select(TalleIdForColorSelector ?? (TalleIdForColorSelector = Instance.TalleIdForColor)).ToArray(),
                    stockTalles = @as.Select(StockValueForColorSelector ?? (StockValueForColorSelector = Instance.StockValueForColor)).ToArray()
                };
            }
            internal int TalleIdForColor(ElleVex.Entities.Producto @as) {
                return @as.Talle.id;
            }
            /// <summary>
            /// As in StockValue, a missing stock becomes 0 so both arrays keep the same length.
            /// </summary>
            internal decimal StockValueForColor(ElleVex.Entities.Producto @as) {
                return @as.stock.GetValueOrDefault();
            }
            internal int TagDifference(ElleVex.Entities.ProductoVO @as) {
                return @as.DiferenciaTags;
            }
            internal decimal DifferenceAmount(ElleVex.Entities.ProductoVO @as) {
                return @as.diferencia;
            }
            internal string FullName(ElleVex.Entities.ProductoVO @as) {
                return @as.NombreCompleto;
            }
            internal string FullNameForSearch(ElleVex.Entities.Producto @as) {
                return @as.NombreCompleto;
            }
            internal string FullNameForExport(ElleVex.Entities.Producto @as) {
                return @as.NombreCompleto;
            }
            /// <summary>
            /// The array needs at least two elements, or indexing throws IndexOutOfRangeException.
            /// Only null fails the check; an empty string counts as present.
            /// </summary>
            internal bool HasSecondField(string[] @as) {
                return @as[1] != null;
            }
            internal string ProductCodeOfVo(ElleVex.Entities.ProductoVO @as) {
                return @as.codigo;
            }
            internal System.DateTime SaleDateForFilter(ElleVex.Entities.Venta @as) {
                return @as.FechaDate;
            }
            /// <summary>
            /// Same rule as HasSecondField: at least two elements, and only a null second field
            /// fails.
            /// </summary>
            internal bool HasSecondFieldAlt(string[] @as) {
                return @as[1] != null;
            }
            internal string VoCode(ElleVex.Entities.ProductoVO @as) {
                return @as.codigo;
            }
            /// <summary>
            /// The triple keeps Fecha, Origen and Descripcion in that order. The two selectors
            /// below read back Descripcion and Origen from it.
            /// </summary>
            internal global::KeyTriple<string, string, string> SaleLineOf(ElleVex.Entities.Venta @as) {
                return new global::KeyTriple<string, string, string>(@as.Fecha, @as.Origen, @as.Descripcion);
            }
            internal string SaleLineDescription(global::KeyTriple<string, string, string> @as) {
                return @as.Descripcion;
            }
            internal string SaleLineSource(global::KeyTriple<string, string, string> @as) {
                return @as.Origen;
            }
            /// <summary>
            /// The row needs at least three elements.
            /// </summary>
            internal object RowCellAtTwo(object[] @as) {
                return @as[2];
            }
            /// <summary>
            /// The row needs at least five elements. Unboxing a null cell throws
            /// NullReferenceException, and a cell holding anything other than a boxed DateTime
            /// throws InvalidCastException.
            /// </summary>
            internal System.DateTime RowDate(object[] @as) {
                return (System.DateTime)@as[4];
            }
            internal object RowCellAtTwoAlt(object[] @as) {
                return @as[2];
            }
            internal int InvoiceId(ElleVex.Entities.Venta @as) {
                return @as.IdFactura;
            }
            internal decimal ProductAmount(ElleVex.Entities.Venta @as) {
                return @as.ImporteProducto;
            }
            internal int InvoiceIdForGroup(ElleVex.Entities.Venta @as) {
                return @as.IdFactura;
            }
            /// <summary>
            /// String == compares ordinally and case-sensitively, so origen must match a looked-up
            /// text exactly. A null origen matches neither text and returns false.
            /// </summary>
            internal bool IsFromPointOfSale(ElleVex.Entities.ValueObjects.FacturaVO @as) {
                return @as.origen == global::StringTable.Lookup(-210805244) || @as.origen == global::StringTable.Lookup(-210879438);
            }
            /// <summary>
            /// Same exact, case-sensitive match as the point-of-sale filter, against one text only.
            /// A null origen returns false.
            /// </summary>
            internal bool IsFromOnline(ElleVex.Entities.ValueObjects.FacturaVO @as) {
                return @as.origen == global::StringTable.Lookup(-210794794);
            }
            internal int ProfitYear(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Anio;
            }
            internal int ProfitMonth(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Mes;
            }
            internal decimal ProfitSubtotal(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Subtotal;
            }
            internal decimal ProfitSubtotalForGroup(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Subtotal;
            }
            internal decimal ProfitDiscounts(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Descuentos;
            }
            internal decimal ProfitSubtotalSum(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Subtotal;
            }
            internal decimal ProfitSubtotalMin(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Subtotal;
            }
            internal decimal ProfitDiscountsTotal(ElleVex.Entities.ValueObjects.GananciaVO @as) {
                return @as.Descuentos;
            }
            /// <summary>
            /// Groups by the date formatted as text together with TipoFactura. The format string
            /// therefore decides how coarse the date grouping is: entries whose dates format to the
            /// same text share one row. The formatting uses the current culture.
            /// </summary>
            internal global::GroupKey2<string, string> IvaDateTypeKey(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return new global::GroupKey2<string, string>(@as.Fecha.ToString(global::StringTable.Lookup(-210879425)), @as.TipoFactura);
            }
            /// <summary>
            /// Builds one summary row per date-and-type group. The first and last invoice come from
            /// string Min and Max, so they are ordered as text, not as numbers. For labels "9" and
            /// "10", Min gives "10" and Max gives "9". Min and Max skip null labels. Each decimal
            /// column is a plain sum over the group.
            /// </summary>
            internal global::SalesGroupRow<string, string, string, string, decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal> IvaSummaryRow(System.Linq.IGrouping<global::GroupKey2<string, string>, ElleVex.Entities.ValueObjects.IVAVenta> @as) {
                string firstInvoice = @as.Min(IvaMinInvoiceSelector ?? (IvaMinInvoiceSelector = Instance.IvaInvoiceName));
                string lastInvoice = @as.Max(IvaMaxInvoiceSelector ?? (IvaMaxInvoiceSelector = Instance.IvaInvoiceLabel));
                decimal total21 = @as.Sum(IvaTotal21Selector ?? (IvaTotal21Selector = Instance.IvaTotal21));
                decimal iva21 = @as.Sum(IvaAmount21Selector ?? (IvaAmount21Selector = Instance.IvaAmount21));
                decimal total105 = @as.Sum(IvaTotal105Selector ?? (IvaTotal105Selector = Instance.IvaTotal105));
                decimal iva105 = @as.Sum(IvaAmount105Selector ?? (IvaAmount105Selector = Instance.IvaAmount105));
                decimal total0 = @as.Sum(IvaTotal0Selector ?? (IvaTotal0Selector = Instance.IvaTotal0));
                decimal subTotal = @as.Sum(IvaSubTotalSelector ?? (IvaSubTotalSelector = Instance.IvaSubTotal));
                decimal total = @as.Sum(IvaGrandTotalSelector ?? (IvaGrandTotalSelector = Instance.IvaGrandTotal));
                decimal perceptions = @as.Sum(IvaPerceptionsSelector ?? (IvaPerceptionsSelector = Instance.IvaPerceptions));
                return new global::SalesGroupRow<string, string, string, string, decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal>(@as.Key.Fecha, @as.Key.GetTipoFactura(), firstInvoice, lastInvoice, total21, iva21, total105, iva105, total0, subTotal, total, perceptions);
            }
            internal string IvaInvoiceName(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Factura;
            }
            internal string IvaInvoiceLabel(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Factura;
            }
            internal decimal IvaTotal21(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Total21;
            }
            internal decimal IvaAmount21(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.IVA_21;
            }
            internal decimal IvaTotal105(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Total105;
            }
            internal decimal IvaAmount105(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.IVA_105;
            }
            internal decimal IvaTotal0(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Total0;
            }
            internal decimal IvaSubTotal(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.SubTotal;
            }
            internal decimal IvaGrandTotal(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Total;
            }
            internal decimal IvaPerceptions(ElleVex.Entities.ValueObjects.IVAVenta @as) {
                return @as.Percepciones;
            }
        }
    }
}
