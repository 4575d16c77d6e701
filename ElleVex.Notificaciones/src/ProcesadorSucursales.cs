using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Notificaciones;

/// <summary>
/// Hands each entity read from a branch file to the orchestrator that applies it. The number the
/// line carries is the branch action (AccionSucursales: 0 add, 1 modify, 2 delete, 3 add if
/// missing, 4 unlink).
/// </summary>
public sealed partial class ProcesadorSucursales
{
  public void Procesar(Categoria categoria, int accion, string prodSuc)
  {
    new Orquestadores().ProcCategoria(categoria, accion, prodSuc);
  }

  public void Procesar(Producto producto, int accion, string prodSuc, StatusSucursalesProductos status)
  {
    new Orquestadores().ProcProducto(producto, accion, prodSuc, status);
  }

  public void Procesar(Talle talle, int accion)
  {
    new Orquestadores().ProcTalle(talle, accion);
  }

  public void Procesar(Color color, int accion)
  {
    new Orquestadores().ProcColor(color, accion);
  }

  public void Procesar(Material material, int accion)
  {
    new Orquestadores().ProcMaterial(material, accion);
  }

  public void Procesar(Proveedor proveedor, int accion)
  {
    new Orquestadores().ProcProveedor(proveedor, accion);
  }

  public void Procesar(Cliente cliente, int accion)
  {
    new Orquestadores().ProcCliente(cliente, accion);
  }

  /// <summary>
  /// An invoice whose block ended with the file instead of "FinDefinicion" may have lost
  /// products, so it is logged and not applied.
  /// </summary>
  public void Procesar(FacturaCompraVO factura, int accion, string fin)
  {
    if (fin != "FinDefinicion")
    {
      BaseUtil.LogText(string.Format("La factura de compra {0} no termina en FinDefinicion y no se procesó.", factura.NumeroFactura), true);
      return;
    }
    new Orquestadores().ProcFacturaCompra(factura, accion);
  }

  public void Procesar(TransferenciaProdVO transferencia, string carpetaSucursal, string etiquetaLog)
  {
    new Orquestadores().ProcTransferenciaStock(transferencia, carpetaSucursal, etiquetaLog);
  }

  public void ProcesarCoordinada(TransferenciaProdVO transferencia, string carpetaSucursal, string etiquetaLog)
  {
    new Orquestadores().ProcTransferenciaStockCoordinada(transferencia, carpetaSucursal, etiquetaLog);
  }

  public void Procesar(Precios_ListaPrecios lista)
  {
    new Orquestadores().ProcListaDePrecios(lista);
  }

  public void Procesar(Caja caja)
  {
    new Orquestadores().ProcCajaGrande(caja);
  }

  /// <summary>A branch's invoice goes on to the web shop when web synchronisation is on.</summary>
  public void Procesar(FacturaVO factura)
  {
    if (Cache.Configuraciones.SincronizacionWeb)
      new SincronizadorWeb().UploadFactura(factura);
  }
}
