/*
 * Manages supplier records: saving and soft-deleting them through the shared entity model, looking
 * them up mostly from an in-memory cache, and merging duplicates directly in the database. Saves
 * and deletes go through GlobalEntities.SaveChanges. When Sucursales.Habilitado is on, they also
 * build an XML fragment that is returned in ResultadoOperacion.XmlSucursales. Most lookups skip
 * rows whose fechaAnulado is set, so a deleted supplier stays stored but is hidden from them.
 * Unificar works on a raw connection and ends by refreshing the supplier cache, so later cached
 * reads see the merged state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVex.Entities;
using BaseLibrary;
using Dapper;
using System.Data;
using System.Data.Objects;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Modelo
{
	public class OrquestadorProveedores : OrquestadorBase
	{
		public OrquestadorProveedores()
			: base()
		{
			// The user is captured once here, and Guardar stamps its id on new suppliers, so
			// Global.Usuario must be set before an instance is built.
			this.Usuario = Global.Usuario;
		}

		/// <summary>
		/// An id of 0 marks a new supplier, which is checked, completed and added to the context.
		/// Any other id adds nothing, so saving relies on the context already tracking that
		/// entity's changes.
		/// </summary>
		public ResultadoOperacion Guardar(Proveedor p)
		{
			try
			{
				// Chooses Agregar for a new supplier or Modificar for an existing one in the XML.
				bool esAlta = false;

				StringBuilder sbXMLSucursal = new StringBuilder();

				if (p.id == 0)
				{
                    if (p.nombre == "Propietario")
                    {
                        // The comparison is exact and case-sensitive, so "propietario" or
                        // "Propietario " passes; the exception ends up as a failed result through
                        // the catch below.
                        throw new ApplicationException("No se puede agregar otro proveedor llamado 'Propietario'");
                    }

                    if (string.IsNullOrEmpty(p.provSucId))
                    {
                        // A supplier that comes with a provSucId keeps it;
                        // ObtenerProveedor(string) looks suppliers up by this key.
                        p.provSucId = Guid.NewGuid().ToString();
                    }

					p.idUsuario = this.Usuario.id;
                    
					GlobalEntities.Modelo.AddToProveedor(p);
					esAlta = true;
				}

                // Saving comes before the XML and the result, so both are built from the stored
                // entity and its id.
                GlobalEntities.SaveChanges();

                if (Sucursales.Habilitado)
                {
                    sbXMLSucursal.AppendLine(Sucursales.GenerarXML(p, esAlta ? AccionSucursales.Agregar : AccionSucursales.Modificar, true));
                }

                return new ResultadoOperacion("El proveedor ha sido guardado correctamente.", p.id) { XmlSucursales = sbXMLSucursal.ToString() };
			}
			catch (Exception ex)
			{
				return new ResultadoOperacion(true, "No se ha podido guardar el proveedor.", ex);
			}
		}

		public ResultadoOperacionGenerica<Proveedor> ObtenerProveedor(int id)
		{
			try
			{
				// Reads the database rather than the cache and does not filter on fechaAnulado, so
				// deleted suppliers are returned too; an unknown id gives a successful result
				// holding null.
				Proveedor proveedor = GlobalEntities.Modelo.Proveedor.Include("Provincia").Include("CondicionFiscal").Where(p => p.id == id).FirstOrDefault();

				return new ResultadoOperacionGenerica<Proveedor>("El proveedor se ha obtenido correctamente", proveedor);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<Proveedor>(true, "No se ha podido obtener el proveedor.", ex);
			}
		}
        
        public Proveedor ObtenerProveedorByCUIT(string cuit)
        {
            // Compares trimmed values exactly and ignores deleted suppliers; there is no
            // try/catch, so a null cuit throws from Trim to the caller.
            return Cache.GetProveedores().Where(p => p.cuit != null && p.cuit.Trim() == cuit.Trim() && p.fechaAnulado == null).FirstOrDefault();
        }

        public Proveedor ObtenerProveedorByNombre(string nombre, string razonSocial)
        {
            // A supplier matches if either its nombre or its razonSocial equals the argument,
            // ignoring case and outer spaces; the first match in cache order wins.
            return Cache.GetProveedores().Where(p => ((p.nombre != null && p.nombre.Trim().ToLower() == nombre.Trim().ToLower()) || (p.razonSocial != null && p.razonSocial.Trim().ToLower() == razonSocial.Trim().ToLower())) && p.fechaAnulado == null).FirstOrDefault();
        }

        public ResultadoOperacionGenerica<Proveedor> ObtenerProveedor(string provSucId)
		{
			try
			{
				// Exact comparison without trimming or case folding.
				Proveedor proveedor = Cache.GetProveedores().Where(p => p.provSucId == provSucId && p.fechaAnulado == null).FirstOrDefault();

				return new ResultadoOperacionGenerica<Proveedor>("El proveedor se ha obtenido correctamente", proveedor);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<Proveedor>(true, "No se ha podido obtener el proveedor.", ex);
			}
		}

		public ResultadoOperacionGenerica<List<Proveedor>> ObtenerProveedores(string filtro)
		{
			try
			{
				// Finds the "sin proveedor" placeholder so that it can be kept out of the list.
				Proveedor sinProveedor = new OrquestadorProveedores().ObtenerSinProveedor();
				var proveedores = Cache.GetProveedores().Where(p => p.fechaAnulado == null && (sinProveedor == null || p.id != sinProveedor.id));

				if (!string.IsNullOrEmpty(filtro))
				{
					// Names match by case-insensitive substring and CUIT by plain substring; for
					// example filtro "ab" matches nombre "LAB SA".
					proveedores = proveedores.Where(p => (p.razonSocial != null && p.razonSocial.ToLower().Contains(filtro.ToLower())) || p.nombre.ToLower().Contains(filtro.ToLower()) || (p.cuit != null && p.cuit.Contains(filtro)));
				}

				// StoreWins overwrites the cached entities with database values. The lazy query
				// then runs again in the ToList below, so the filters apply to the refreshed
				// values.
				GlobalEntities.Modelo.Refresh(RefreshMode.StoreWins, proveedores.ToList());

				return new ResultadoOperacionGenerica<List<Proveedor>>("Los proveedores se han obtenido correctamente", proveedores.ToList());
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<List<Proveedor>>(true, "No se han podido obtener los proveedores.", ex);
			}
		}

		public ResultadoOperacionGenerica<List<Proveedor>> ObtenerProveedoresConDeuda()
		{
			try
			{
				// Sorted ascending, so the most negative balances come first; balances -500, 300
				// and -20 are listed as -500, -20, 300.
				List<Proveedor> proveedores = Cache.GetProveedores().Where(p => p.fechaAnulado == null && p.saldoCtaCte != null && p.saldoCtaCte != 0).OrderBy(p => p.saldoCtaCte).ToList();

				return new ResultadoOperacionGenerica<List<Proveedor>>("Los proveedores se han obtenido correctamente", proveedores);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<List<Proveedor>>(true, "No se han podido obtener los proveedores.", ex);
			}
		}

		public ResultadoOperacionGenerica<List<Proveedor>> ListarProveedoresComboOrderRazonSocial()
		{
			try
			{
				// Only suppliers with a razonSocial are listed, deleted ones included. The
				// inserted entry is never saved and keeps the default id 0.
				List<Proveedor> clientes = Cache.GetProveedores().Where(p => !string.IsNullOrEmpty(p.razonSocial)).OrderBy(p => p.razonSocial).ToList();
				clientes.Insert(0, new Proveedor() { razonSocial = "(Todos los proveedores)", nombre = "(Todos los proveedores)"});
				return new ResultadoOperacionGenerica<List<Proveedor>>("Los proveedores se han obtenido correctamente", clientes);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<List<Proveedor>>(true, "No se han podido obtener los proveedores.", ex);
			}
		}

		public ResultadoOperacionGenerica<List<Proveedor>> ListarProveedoresCombo()
		{
			try
			{
				// Same list as above, but ordered by nombre while still requiring razonSocial.
				List<Proveedor> clientes = Cache.GetProveedores().Where(p => !string.IsNullOrEmpty(p.razonSocial)).OrderBy(p => p.nombre).ToList();
				clientes.Insert(0, new Proveedor() { razonSocial = "(Todos los proveedores)", nombre = "(Todos los proveedores)" });
				return new ResultadoOperacionGenerica<List<Proveedor>>("Los proveedores se han obtenido correctamente", clientes);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<List<Proveedor>>(true, "No se han podido obtener los proveedores.", ex);
			}
		}

		public ResultadoOperacionGenerica<bool> ExisteCUITProveedor(string cuit)
		{
			try
			{
				// Queried against the database rather than the cache, with an exact match on the
				// CUIT.
				bool existe = GlobalEntities.Modelo.Proveedor.Where(p => p.cuit == cuit && p.fechaAnulado == null).Any();

				return new ResultadoOperacionGenerica<bool>("La evaluación de CUIT proveedor se han obtenido correctamente", existe);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<bool>(true, "No se han podido obtener el CUIT proveedor.", ex);
			}
		}

		public ResultadoOperacionGenerica<bool> ExisteRazonSocialProveedor(string razonSocial)
		{
			try
			{
				bool existe = GlobalEntities.Modelo.Proveedor.Where(p => p.razonSocial == razonSocial && p.fechaAnulado == null ).Any();

				return new ResultadoOperacionGenerica<bool>("La evaluación de Razón Social proveedor se han obtenido correctamente", existe);
			}
			catch (Exception ex)
			{
				return new ResultadoOperacionGenerica<bool>(true, "No se han podido obtener la Razón Social proveedor.", ex);
			}
		}

		public ResultadoOperacion EliminarProveedor(Proveedor p)
		{
			try
			{
				// A soft delete that only stamps fechaAnulado. The row stays, and lookups that
				// filter on that field stop returning it.
				p.fechaAnulado = DateTime.Now;
				GlobalEntities.SaveChanges();

				StringBuilder sbXMLSucursal = new StringBuilder();

				if (Sucursales.Habilitado)
				{
					sbXMLSucursal.AppendLine(Sucursales.GenerarXML(p, AccionSucursales.Eliminar, true));
				}

				return new ResultadoOperacion("El proveedor ha sido eliminado correctamente.", p.id) { XmlSucursales = sbXMLSucursal.ToString() };
			}
			catch (Exception ex)
			{
				return new ResultadoOperacion(true, "No se ha podido eliminar el proveedor.", ex);
			}
		}

        public Proveedor ObtenerProveedorPropietario()
        {
            // The owner is the supplier with id 1, the same id EsProveedorPropietario tests.
            return Cache.GetProveedor(1);
        }

        public Proveedor ObtenerSinProveedor()
        {
            // Found by name compared in lower case; returns null when no such supplier exists.
            return Cache.GetProveedores().Where(p => p.nombre != null && p.nombre.ToLower() == "sin proveedor").FirstOrDefault();
        }

        public bool EsProveedorPropietario(Proveedor p)
        {
            return p.id == 1;
        }

        public IEnumerable<Proveedor> ObtenerProveedores()
        {
            // Returns the cache unfiltered, deleted suppliers included.
            return Cache.GetProveedores();
        }

        public decimal ObtenerFacturacionMesCorriente(int idProveedor)
        {
            // The period runs from the first day of the current month up to now.
            DateTime primerDia = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            IEnumerable<FacturaPercepcionVO> percepciones = new OrquestadorPercepciones().ObtenerPercepcionesFacturas(primerDia, DateTime.Now, idProveedor);

            decimal totalPercepciones = percepciones.Sum(p => p.monto);

            // Nets each invoice of VAT and other taxes; ?? 0 gives zero when the sum has no value,
            // such as a month without invoices.
            return GlobalEntities.Modelo.FacturaCompra.Where(fc => fc.Proveedor != null && fc.Proveedor.id == idProveedor && fc.fecha >= primerDia).Sum(fc => fc.total - fc.importeIva - fc.otrosImpuestos - totalPercepciones) ?? 0;            
        }

        public static void Unificar()
        {
            // Finds every razonsocial shared by more than one supplier row; each group is then
            // merged into one survivor.
            string querySinCUIT = @"select razonsocial
                          from proveedor
                          group by razonsocial
                          having count(id) > 1";

            using (IDbConnection cone = GlobalEntities.Connection)
            {
                cone.Open();

                foreach (ProveedorVO p in cone.Query<ProveedorVO>(querySinCUIT))
                {
                    // Loads every supplier row of the group; only razonSocial is used by the
                    // query.
                    var conRazonSocial = cone.Query<ProveedorVO>("select * from proveedor where razonSocial = @razonSocial", new { p.nombre, p.razonSocial, p.cuit });
                    List<int> ids = conRazonSocial.Select(pr => pr.id).ToList();

                    // The first row is the default survivor; the query has no ORDER BY, so that
                    // row follows database order.
                    int idPrincipal = ids.First();
                    // A row with a CUIT whose razonSocial differs from its nombre is preferred.
                    // Example: rows 7, 9 and 12 where only 9 qualifies give survivor 9 and ids {7,
                    // 12}.
                    var pConCUIT = conRazonSocial.Where(pr => pr.razonSocial != pr.nombre && pr.cuit != null).FirstOrDefault();

                    if (pConCUIT != null)
                    {
                        idPrincipal = pConCUIT.id;
                    }
                    // After this, ids holds only the rows to be merged away.
                    ids.Remove(idPrincipal);

                    // Products, account entries, purchases and purchase invoices are moved to the
                    // survivor before the old rows are deleted.
                    cone.Execute("update producto set idProveedor = @id where idProveedor in @ids", new { id = idPrincipal, ids = ids });
                    cone.Execute("update ctacteProveedor set idProveedor = @id where idProveedor in @ids", new { id = idPrincipal, ids = ids });
                    cone.Execute("update compra set idProveedor = @id where idProveedor in @ids", new { id = idPrincipal, ids = ids });
                    cone.Execute("update facturacompra set idProveedor = @id where idProveedor in @ids", new { id = idPrincipal, ids = ids });

                    try
                    {
                        // If the delete throws for any reason, the rows are voided with
                        // fechaanulado instead, so they drop out of the cached lookups either way.
                        cone.Execute("delete from proveedor where id in @ids", new { ids = ids });
                    }
                    catch
                    {
                        cone.Execute("update proveedor set fechaanulado = getdate() where id in @ids", new { ids = ids });
                    }
                    
                    // The survivor's account now mixes entries from several suppliers, so running
                    // balances are rebuilt in id order from zero, over the rows not voided (as
                    // ObtenerSaldoCtaCteProveedor reads them). Example: importes 100, -40, 25
                    // give saldos 100, 60, 85, each saldoAnterior being the previous saldo; the last
                    // one becomes the survivor's balance.
                    var ctactes = cone.Query<CtaCteProveedorVO>("select * from ctacteproveedor where idProveedor = @id and idUsuarioAnula is null order by id", new { id = idPrincipal });

                    decimal saldoActual = 0;
                    foreach (CtaCteProveedorVO ctacte in ctactes)
                    {
                        ctacte.saldoAnterior = saldoActual;
                        ctacte.saldo = saldoActual + ctacte.importe;
                        cone.Execute("update ctacteproveedor set saldoAnterior = @saldoAnterior, saldo = @saldo where id = @id", ctacte);

                        saldoActual += ctacte.importe;
                    }
                    // The final running total becomes the survivor's balance, or 0 when it has no
                    // unvoided entries.
                    cone.Execute("update proveedor set saldoCtaCte = @saldo where id = @id", new { saldo = saldoActual, id = idPrincipal });
                }

                cone.Close();
            }
            // Runs once after all groups are merged, so the cache reflects the new supplier set
            // and balances.
            Cache.RefrescarCacheProveedores(false);
        }
	}
}
