using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Colppy;
using Wpf.Library;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;

namespace PuntoDeVenta
{
    public sealed partial class ControlConfiguracionesGeneral : UserControl, IPopupChild, IPopupChildClose
    {
        private void btnEjecutar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The "as" cast yields null when nothing is selected or the item is not an Accion.
                // Reading accion.Descripcion on the next line then throws, and that exception
                // reaches the outer catch and Util.HandleException.
                var accion = (cmbAcciones.SelectedItem as ElleVex.Modelo.Entities.ValueObjects.Accion);
                // Declining the confirmation returns at once, so nothing is changed, reloaded or
                // reported.
                if (!Util.ShowQuestion("Aplicación de Acción", $"¿Está seguro de querer correr la acción '{accion.Descripcion}'?"))
                    return;

                // Starts true, so a case that does nothing visible, including a cancelled dialog
                // that only breaks, still ends with the success message. Cases set it to false to
                // hold back that message.
                var todoBien = true;
                // The match is exact and case-sensitive, and the labels mix casing styles, so each
                // name must be written exactly as the Accion carries it. A Nombre with no case
                // does no work but still reaches the reload and the success message.
                switch (accion.Nombre)
                {
                    case "Stock.ContrapartidaStock":
                        // Runs ContrapartidaStock, then refreshes the product cache so screens
                        // that read Cache.GetProductos see the changed stock.
                        var ys = new OrquestadorStock();
                        ys.ContrapartidaStock();
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "Estrategia.EliminarProveedoresDuplicados":
                        // After duplicate providers are removed, the provider cache is refreshed
                        // so removed entries are not served from memory.
                        var os = new OrquestadorEstrategias();
                        os.EliminarProveedoresDuplicados();
                        Cache.RefrescarCacheProveedores(false);
                        break;
                    case "Stock.EliminarStock.TodoExceptoPositivoAcero":
                        var os2 = new OrquestadorStock();
                        // Same call as the combined stock case further down, but with both
                        // arguments false. That case passes true and the user's answer about
                        // negative parameters instead.
                        os2.EliminarStock(false, false);
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "Stock.ExceptoPositivoTablet":
                        // Held at false while the stock reset runs and only set back to true after
                        // the loop finishes. A declined second question returns, so this value is
                        // not read on that path.
                        todoBien = false;
                        var os3 = new OrquestadorStock();
                        // The query is deferred, so it is evaluated twice: once by Count() for the
                        // question and again by foreach. Only products with stock above zero are
                        // included; for stocks 5, 0 and -2, the count is 1 and only the first
                        // product is reset.
                        var listado = Cache.GetProductos().Where(x => x.stock > 0);
                        // A second, count-based confirmation. Declining returns, so no stock
                        // changes, no cache refresh and no message.
                        if (!Util.ShowQuestion("Aplicación de Acción", $"Cantidad de productos afectados {listado.Count()}?"))
                            return;
                        foreach (var producto in listado)
                        {
                            // Each listed product goes through ControlStock with target 0, one
                            // call per product.
                            os3.ControlStock(producto, 0);
                        }
                        // Refreshed after the loop, once, so the cache reflects all the resets
                        // together.
                        Cache.RefrescarCacheProductos(false);
                        todoBien = true;
                        break;
                    case "Stock.EliminarStock.TodosExceptoPositivoAceroNegativoTablet":
                        // The yes or no answer becomes the second argument of EliminarStock, while
                        // the first is fixed to true for this action.
                        bool conNegativos = Util.ShowQuestion("Aplicación de Acción", "¿Limpiar parámetros Negatvios?");
                        var os4 = new OrquestadorStock();
                        os4.EliminarStock(true, conNegativos);
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "Base.GenerarPlantillaFiscalDefault":
                        // Opens a 750 by 600 modal popup hosting ControlFiscal. Nothing is saved
                        // here; whatever the popup does happens inside ShowDialog.
                        var w = Util.CrearPopup("Salida Fiscal de Facturación", 750, 600, new ControlFiscal());
                        w.ShowDialog();
                        break;
                    case "Base.CrearUpdateIndicesDB":
                        // An empty or whitespace-only SQLServerLocal selects the SDF index script,
                        // and any other value selects the SQL Server one.
                        if (string.IsNullOrWhiteSpace(BaseUtil.SQLServerLocal))
                            OrquestadorDB.CrearIndicesSDF();
                        else
                            OrquestadorDB.CrearIndicesSQLServer();
                        break;
                    case "Categorias.VerificarCategorias":
                        var oc = new OrquestadorCategorias();
                        // Category verification is followed by a category cache refresh, the same
                        // pattern as the stock and provider cases.
                        oc.VerificarCategorias();
                        Cache.RefrescarCacheCategorias(false);
                        break;
                    case "MELI.EliminarTributos":
                        var pw = new PasswordWindow("Ingrese password superadministrador:", "MELI.EliminarTributos");
                        if (pw.ShowDialog().Value)
                        {
                            if (BaseUtil.VerificarPassword(pw.GetInputField()))
                            {
                                OrquestadorMELI.HabilitarMELI();
                                Cache.RecargarConfiguraciones();
                            }
                            else
                            {
                                Util.ShowWarning("MELI.EliminarTributos", "Verifique password ingresado");
                                todoBien = false;
                            }
                        }
                        break;
                    // Each "Desactivar.Modificacion.Articulo" action writes "si" to a lowercase
                    // "desactivar.modif.articulo" key. Only the short-description key has a
                    // matching Activar action, which writes "no" to the same key.
                    case "Desactivar.Modificacion.Articulo.CodBarras":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.barcode", "si");
                        break;
                    case "Desactivar.Modificacion.Articulo.DescripcionResumida":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.desccorta", "si");
                        break;
                    case "Activar.Modificacion.Articulo.DescripcionResumida":
                        // Shares its key with the previous case, so these two actions toggle one
                        // setting.
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.desccorta", "no");
                        break;
                    case "Desactivar.Modificacion.Articulo.IVAAlicuota":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.ivaalicuota", "si");
                        break;
                    case "Desactivar.NC.Post.2904.Venta":
                        // SetProductosIVA21 always runs, while SetFacturasIVA21 runs only when the
                        // user answers yes. The product cache is refreshed either way.
                        var op = new OrquestadorFacturacion();
                        op.SetProductosIVA21();
                        var mostrarMensaje = Util.ShowQuestion("SetFacturasIVA21", "Setear facturas Templates");
                        if (mostrarMensaje)
                            op.SetFacturasIVA21();
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "SetProductoIVA0Nota.Venta":
                        var of = new OrquestadorFacturacion();
                        // Product and invoice IVA update, followed by a product cache refresh,
                        // with no extra question.
                        of.SetProductosFacturasIVA0();
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "UpdateGanancia":
                        var oe = new OrquestadorEstrategias();
                        // UpdateGanancia runs with no cache refresh in this case. Only the
                        // configuration reload after the switch follows.
                        oe.UpdateGanancia();
                        break;
                    case "Desactivar.Modificacion.Articulo.NombreCodEnvio":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.nomcodenvio", "si");
                        break;
                    case "Desactivar.Modificacion.Articulo.Precio":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.precio", "si");
                        break;
                    case "desactivar.modif.articulo.proveedor":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.proveedor", "si");
                        break;
                    case "Desactivar.Modificacion.Articulo.Rubro":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.rubro", "si");
                        break;
                    case "Desactivar.Modificacion.Articulo.Marca":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.marca", "si");
                        break;
                    case "desactivar.modif.articulo.unidad":
                        OrquestadorParametros.GuardarConfiguracion("desactivar.modif.articulo.unidad", "si");
                        break;
                    case "Activar.Productos.Para.Facturar":
                        var opp = new OrquestadorProductos();
                        // HabilitarTodosLosProductos is a single call with no confirmation beyond
                        // the initial one.
                        opp.HabilitarTodosLosProductos();
                        break;
                    case "Activar.Servicio.de.FacturacionTra":
                        var os5 = new OrquestadorParametros();
                        todoBien = ServicioAdd("Activa Facturación Tradicional", "BEGIN;", 3, null);
                        if (todoBien)
                            todoBien = ServicioAdd("Desactiva Facturación Tradicional", "BEGIN 2;", 3, null);
                        if (todoBien)
                            todoBien = ServicioAdd("Timer", "TIMER", 11, null);
                        if (todoBien)
                            todoBien = ServicioAdd("Activa Facturación por colas", "Activa Facturación por Colas", 1, "Vigente espera 20000");
                        if (todoBien)
                            todoBien = ServicioAdd("Desactiva Facturación por colas", "Desactiva Facturación por Colas");

                        // Reloaded before the flag question, so the services just added are
                        // already in the cached configuration.
                        Cache.RecargarConfiguraciones();
                        if (todoBien && Util.ShowQuestion("Servicio de Facturacion Tradicional", "¿Desea Activar los Servicios Flags?"))
                        {
                            OrquestadorParametros.GuardarConfiguracion("activafacturacionconretrytradicional", "si");
                        }
                        else
                        {
                            OrquestadorParametros.GuardarConfiguracion("activafacturacionconretrytradicional", "no");
                            Util.ShowWarning("Servicio de Facturacion Tradicional", "Verifique los datos ingresados antes de seguir.");
                            todoBien = false;
                        }
                        break;
                    case "Deactivar.Servicio.de.FacturacionTra":
                        // Deletes rows of the hermod table by name. The pattern has no wildcard,
                        // so LIKE matches that single name only.
                        OrquestadorDB.EjecutarScriptNoCatch("delete from hermod where nombre like 'activa.facturacion.con.retry';", null, true);
                        break;
                    case "facErrorSolution":
                        if (!Util.ShowQuestion("Servicio de Facturacion Tradicional", "¿Desea activar la validación de la facturación tradicional?"))
                            break;
                        // The flag is written before the table check, so it is "si" even if
                        // creating the table fails.
                        OrquestadorParametros.GuardarConfiguracion("facErrorSolution", "si");
                        // The table is created only when ExisteTabla reports it missing, so
                        // running the action twice keeps the existing table and its rows.
                        if (!OrquestadorDB.ExisteTabla("facErrorSolution"))
                        {
                            OrquestadorDB.EjecutarScriptNoCatch("CREATE TABLE facErrorSolution (ID  INT PRIMARY KEY, statuscode INT, errornumber INT, description TEXT, solution TEXT, link TEXT default null)", null, true);
                        }
                        // An optional second flag for instant validation, saved only on yes. A no
                        // leaves any earlier value untouched.
                        if (Util.ShowQuestion("Servicio de Facturacion Tradicional", "¿Desea Validar las Facturas Al Instante?"))
                        {
                            OrquestadorParametros.GuardarConfiguracion("facturacion.tra.instante", "si");
                        }
                        break;
                    case "Deactivar.Facturacion.Tr.Validacion":
                        // Same delete as the "Deactivar.Servicio.de.FacturacionTra" case, written
                        // without the trailing semicolon.
                        OrquestadorDB.EjecutarScriptNoCatch("delete from hermod where nombre like 'activa.facturacion.con.retry'", null, true);
                        break;
                    case "activafacturacionconcola":
                        // This and the next billing-mode cases each write one flag and reload the
                        // configuration right away, before the reload after the switch.
                        OrquestadorParametros.GuardarConfiguracion("activafacturacionconcola", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "Activar.Facturacion.Reintentos":
                        OrquestadorParametros.GuardarConfiguracion("facturacion.reintentos", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "activafacturacionconretry":
                        OrquestadorParametros.GuardarConfiguracion("activafacturacionconretry", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "Desactivar.Servicio.De.Facturacion":
                        // Writes "no" to the same key that "activafacturacionconretry" sets to
                        // "si", so the two actions switch that one setting.
                        OrquestadorParametros.GuardarConfiguracion("activafacturacionconretry", "no");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "activafacturacionasincronica":
                        OrquestadorParametros.GuardarConfiguracion("activafacturacionasincronica", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "activafacturacionporlotes":
                        OrquestadorParametros.GuardarConfiguracion("activafacturacionporlotes", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "Activar.Facturacion.Notificaciones":
                        OrquestadorParametros.GuardarConfiguracion("facturacion.notificaciones", "si");
                        Cache.RecargarConfiguraciones();
                        break;
                    case "Primer.Mensaje.Siguiente.SeguridadExtendida":
                        var pwo = new PasswordWindow("Ingrese Nuevo Mensaje", "Configuración de Mensaje");
                        if (pwo.ShowDialog().Value)
                        {
                            if (pwo.GetInputField() == "texto")
                            {
                                OrquestadorParametros.GuardarConfiguracion("primermensaje", "si");
                                Cache.RecargarConfiguraciones();
                            }
                            else
                            {
                                Util.ShowWarning("Configuración de Mensaje", "Verifique password ingresado");
                                todoBien = false;
                            }
                        }
                        break;
                    case "Activar.SeguridadExtendida.Con.Email":
                        // Writes "si" on yes and "no" on no, so this case can also turn the
                        // setting off.
                        if (Util.ShowQuestion("Configuración de Seguridad", "¿Desea activar la seguridad Extendida?"))
                        {
                            OrquestadorParametros.GuardarConfiguracion("seguridadextendida", "si");
                        }
                        else
                        {
                            OrquestadorParametros.GuardarConfiguracion("seguridadextendida", "no");
                        }

                        // When the cached flag reads true, the case returns. That skips the email
                        // prompts, the final reload and the success message.
                        if (Cache.Configuraciones.UsaSeguridadExtendida)
                        {
                            Util.ShowInfo("Seguridad Extendida", "Ingrese nuevamente los parámetros.");
                            return;
                        }

                        var pwo1 = new PasswordWindow("Email Cuenta Principal", "Seguridad Extendida");
                        bool? emailAceptado = pwo1.ShowDialog();
                        if (!emailAceptado.Value)
                            break;
                        var unEmail = pwo1.GetInputField();

                        var pwo2 = new PasswordWindow("Email Cuenta Principal", "Seguridad Extendida");
                        bool? emailRepetidoAceptado = pwo2.ShowDialog();
                        // Both entries must be accepted and equal under ordinary string equality,
                        // which is case-sensitive. Then the activation flag and
                        // "emailtransaccional" are written and the configuration reloads.
                        if (emailRepetidoAceptado.Value == true && unEmail == pwo2.GetInputField())
                        {
                            OrquestadorParametros.GuardarConfiguracion("Activar.SeguridadExtendida.Con.Email", "si");
                            OrquestadorParametros.GuardarConfiguracion("emailtransaccional", unEmail);
                            Cache.RecargarConfiguraciones();
                        }
                        else
                        {
                            Util.ShowWarning("Seguridad Extendida", "Verifique los emails, no coinciden");
                        }

                        break;
                    case "activa.pricecosto.password":
                        // Same double-entry pattern as the email case, for the cost-price
                        // password. The first entry is kept and compared with the second.
                        var pwo3 = new PasswordWindow("Password Precios de Costo", "Parámetro Precio Costo");
                        bool? passwordAceptado = pwo3.ShowDialog();
                        if (!passwordAceptado.Value)
                            break;
                        var unPasswordEmail = pwo3.GetInputField();

                        var pwo4 = new PasswordWindow("Password Precios de Costo", "Parámetro Precio Costo");
                        bool? passwordRepetidoAceptado = pwo4.ShowDialog();
                        // On a match, the flag is written along with "verprecioscosto", which
                        // holds the entered password as typed.
                        if (passwordRepetidoAceptado.Value == true && unPasswordEmail == pwo4.GetInputField())
                        {
                            OrquestadorParametros.GuardarConfiguracion("activa.pricecosto.password", "si");
                            OrquestadorParametros.GuardarConfiguracion("verprecioscosto", unPasswordEmail);
                            Cache.RecargarConfiguraciones();
                        }
                        else
                        {
                            Util.ShowWarning("Parámetro Precio Costo", "Verifique los passwords, no coinciden");
                        } 
                        break;
                    case "Desactivar.Password.Prices":
                        // Writes "si" to the flag and clears "verprecioscosto" to an empty string,
                        // then reloads.
                        OrquestadorParametros.GuardarConfiguracion("activa.pricecosto.password", "si");
                        OrquestadorParametros.GuardarConfiguracion("verprecioscosto", string.Empty);
                        Cache.RecargarConfiguraciones();
                        break;
                    case "Desactivar.SeguridadExtendida.Con.Email":
                        // Returns early when the cached flag is off, again skipping the reload and
                        // the success message.
                        if (!Cache.Configuraciones.UsaSeguridadExtendida)
                        {
                            Util.ShowWarning("Seguridad Extendida", "La seguridad extendida no está activa.");
                            return;
                        }
                        var pwoDesactivar = new PasswordWindow("Email Cuenta Principal", "Seguridad Extendida");
                        bool? flagDesactivar = pwoDesactivar.ShowDialog();
                        // The entered text must equal Cache.Configuraciones.sepassword exactly.
                        // Only then is the activation key set to "no" and the configuration
                        // reloaded.
                        if (flagDesactivar.Value && Cache.Configuraciones.sepassword == pwoDesactivar.GetInputField())
                        {
                            OrquestadorParametros.GuardarConfiguracion("Activar.SeguridadExtendida.Con.Email", "no");
                            Cache.RecargarConfiguraciones();
                        }
                        else
                        {
                            Util.ShowWarning("Seguridad Extendida", "El password ingresado es incorrecto");
                        }
                        break;

                    case "Unificar.ArticulosConCaracterEspecial":
                        // The filter lowercases codigo before testing for a trailing " clon", so
                        // any casing of the suffix selects a product. A product whose codigo is
                        // null makes ToLower throw, and that reaches the outer catch.
                        var productos = Cache.GetProductos().Where(x => x.codigo.ToLower().EndsWith(" clon"));
                        bool modifica = false;
                        foreach (var p in productos)
                        {
                            // Replace removes every " CLON" in the text, not only a trailing one,
                            // so "MESA CLON CLON" becomes "MESA". The same removal is applied to
                            // descripcion.
                            if (p.codigo != null)
                                p.codigo = p.codigo.Replace(" CLON", string.Empty);
                            if (p.descripcion != null)
                                p.descripcion = p.descripcion.Replace(" CLON", string.Empty);
                            modifica = true;
                        }
                        // When no product matched, there is nothing to save, so SaveChanges and
                        // the cache refresh are skipped.
                        if (!modifica)
                            break;
                        // One SaveChanges call persists all the edited products together, then the
                        // product cache is rebuilt.
                        GlobalEntities.SaveChanges();
                        Cache.RefrescarCacheProductos(false);
                        break;
                    case "Desactivar.Articulo.Clon.Post.Ya.Ingresado":
                        // The clone-related actions that follow each write "si" to one key. None
                        // of them writes "no" here.
                        OrquestadorParametros.GuardarConfiguracion("desactiva.clon.articulo", "si");
                        break;
                    case "Activa.Clon.Articulo.Post.Ya.Ingresado.Copy":
                        OrquestadorParametros.GuardarConfiguracion("activa.clon.articulo", "si");
                        break;
                    case "Activa.Clon.Articulo.Con.Precio":
                        OrquestadorParametros.GuardarConfiguracion("activa.clon.articulo.precio", "si");
                        break;
                    case "activa.clon.articulo.stock":
                        OrquestadorParametros.GuardarConfiguracion("activa.clon.articulo.stock", "si");
                        break;
                    case "activa.clon.articulo.codigo":
                        OrquestadorParametros.GuardarConfiguracion("activa.clon.articulo.codigo", "si");
                        break;
                    case "activa.clon.articulo.proveedor":
                        OrquestadorParametros.GuardarConfiguracion("activa.clon.articulo.proveedor", "si");
                        break;
                    case "activa.rangos.alicuotas.por.percepcion":
                        // The flag is written before the range dialog, so it stays "si" even when
                        // the dialog is cancelled or the value is rejected.
                        OrquestadorParametros.GuardarConfiguracion("activa.rangos.alicuotas.por.percepcion", "si");
                        var yo = new InputWindow("Ingrese 13 o 17", "Rango de Alicuotas Percepción", string.Empty, false);
                        // Set to false until tables are created, so cancelling shows neither the
                        // success message nor a warning.
                        todoBien = false;
                        bool? rangoAceptado = yo.ShowDialog();
                        if (rangoAceptado.Value)
                        {
                            // Util.ParseIntelligent turns the text into a decimal. Any value above
                            // zero is accepted and passed on, not only the two the prompt
                            // suggests.
                            decimal Rango = Util.ParseIntelligent(yo.GetInputField());
                            if (Rango > 0)
                            {
                                var o = new OrquestadorPercepciones();
                                o.CrearTablasPercepcionesVentas(Rango);
                                OrquestadorClientes.CrearTablaExtendida();
                                todoBien = true;
                            }
                            else
                                Util.ShowWarning("Rango de Alicuotas Percepción", "El valor de rango es incorrecto");
                        }
                        break;
                    case "RANGO.ALICUOTAS.ANTERIOR":
                        // Writes "no" to the key the previous case turns on.
                        OrquestadorParametros.GuardarConfiguracion("activa.rangos.alicuotas.por.percepcion", "no");
                        break;
                    case "Activa.DescuentosPoneralesCaba":
                        // Discount flags that follow each write "si" to one key. The multi-value
                        // pair uses two distinct keys rather than one key toggled.
                        OrquestadorParametros.GuardarConfiguracion("Activa.DescuentosPoneralesCaba", "si");
                        break;
                    case "Activa.DescuentosPoneralesCaba.Multi.Valor":
                        OrquestadorParametros.GuardarConfiguracion("activa.comparacion.multi.valor", "si");
                        break;
                    case "Desactivar.DescuentosPoneralesCaba.Multi.Valor":
                        OrquestadorParametros.GuardarConfiguracion("desactiva.comparacion.multi.valor", "si");
                        break;
                    case "activa.descuentos.por.cliente":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.cliente", "si");
                        break;
                    case "activa.descuentos.por.rubro":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.rubro", "si");
                        break;
                    case "activa.descuentos.por.marca":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.marca", "si");
                        break;
                    case "activa.descuentos.por.cantidad":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.cantidad", "si");
                        break;
                    case "activa.descuentos.por.medio.pago":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.medio.pago", "si");
                        break;
                    case "activa.descuentos.por.sucursal":
                        OrquestadorParametros.GuardarConfiguracion("activa.descuentos.por.sucursal", "si");
                        break;
                    case "activa.codigos.alternativos":
                        // Besides the flag, two cleanups run: alternate codes with NULL in enable
                        // become enabled (1), and ean rows with no datosStock_id are deleted.
                        OrquestadorParametros.GuardarConfiguracion("activa.codigos.alternativos", "si");
                        OrquestadorDB.EjecutarScriptNoCatch("UPDATE prod_cod_alt SET enable = 1 WHERE enable IS NULL;", null, true);
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM ean WHERE datosStock_id IS NULL;", null, true);
                        break;
                    case "path.copia.clientes":
                        var rutaReporte = new InputWindow("Ingrese ruta de salida de los reportes Cuenta Principal", "Unificador.Clientes", null, true);
                        todoBien = false;
                        bool? flagRuta = rutaReporte.ShowDialog();
                        if (!flagRuta.Value)
                            break;
                        var DireccionReporte1 = rutaReporte.GetInputField();
                        if (string.IsNullOrEmpty(DireccionReporte1))
                            break;
                        // The path is stored as typed, with no trimming or existence check.
                        OrquestadorParametros.GuardarConfiguracion("path.copia.clientes", DireccionReporte1);
                        todoBien = true;
                        break;
                    case "activa.actualizador.imagenes.ftp":
                        var usuarioFtp = new InputWindow("Ingrese el usuario del servidor FTP", "Actualizador de Imágenes FTP", null, true);
                        todoBien = false;
                        bool? flagUsuarioFtp = usuarioFtp.ShowDialog();
                        if (!flagUsuarioFtp.Value)
                            break;
                        var unUsuarioFtp = usuarioFtp.GetInputField();
                        if (string.IsNullOrEmpty(unUsuarioFtp))
                            break;
                        // The second prompt reuses PasswordWindow, with the super-administrator
                        // caption, to read the FTP password. It is not checked against anything,
                        // only required to be non-empty.
                        var pwFtp = new PasswordWindow("Ingrese password superadministrador:", "Actualizador de Imágenes FTP");
                        bool? flagPasswordFtp = pwFtp.ShowDialog();
                        if (!flagPasswordFtp.Value)
                            break;
                        var unPasswordFtp = pwFtp.GetInputField();
                        if (string.IsNullOrEmpty(unPasswordFtp))
                            break;
                        // All three keys are written only after both the user and password are
                        // present, so a cancelled prompt leaves every FTP setting unchanged.
                        OrquestadorParametros.GuardarConfiguracion("ftp.imagenes.usuario", unUsuarioFtp);
                        OrquestadorParametros.GuardarConfiguracion("ftp.imagenes.password", unPasswordFtp);
                        OrquestadorParametros.GuardarConfiguracion("activa.actualizador.imagenes.ftp", "si");
                        todoBien = true;
                        break;
                    case "Regenerar.Codigos.Productos":
                        var orc = new OrquestadorProductos();
                        // Code regeneration runs with no extra confirmation and no cache refresh
                        // in this case.
                        orc.RegenerarCodigos();
                        break;
                    case "activa.muestra.costo.listado":
                        OrquestadorParametros.GuardarConfiguracion("activa.muestra.costo.listado", "si");
                        break;
                    case "activa.muestra.stock.listado":
                        OrquestadorParametros.GuardarConfiguracion("activa.muestra.stock.listado", "si");
                        break;
                    case "fechactualizacioncambio":
                        // The flag is written first, then SetearFechaCambioPrecio runs on
                        // OrquestadorProductos.
                        OrquestadorParametros.GuardarConfiguracion("fechactualizacioncambio", "si");
                        var ofc = new OrquestadorProductos();
                        ofc.SetearFechaCambioPrecio();
                        break;
                    case "activa.fecha.vencimiento":
                        OrquestadorParametros.GuardarConfiguracion("activa.fecha.vencimiento", "si");
                        break;
                    case "activa.id.externo.formato.sucursal":
                        // This action and the next form an exclusive pair: each sets its own key
                        // to "si" and the other key to "no".
                        OrquestadorParametros.GuardarConfiguracion("activa.id.externo.formato.sucursal", "si");
                        OrquestadorParametros.GuardarConfiguracion("desactiva.id.interno", "no");
                        break;
                    case "desactiva.id.interno":
                        OrquestadorParametros.GuardarConfiguracion("desactiva.id.interno", "si");
                        OrquestadorParametros.GuardarConfiguracion("activa.id.externo.formato.sucursal", "no");
                        break;
                    case "activa.remito.a.consultar.pagar":
                        // The flags that follow each write "si" to a single key with no further
                        // input.
                        OrquestadorParametros.GuardarConfiguracion("activa.remito.a.consultar.pagar", "si");
                        break;
                    case "activa.cae.seleccion":
                        OrquestadorParametros.GuardarConfiguracion("activa.cae.seleccion", "si");
                        break;
                    case "Activa.Aplica.Bonificacion":
                        OrquestadorParametros.GuardarConfiguracion("activa.aplicar.bonificacion", "si");
                        break;
                    case "Desactiva.Aplica.Bonificacion":
                        OrquestadorParametros.GuardarConfiguracion("activa.aplicar.bonificacion", "no");
                        break;
                    case "pagosqr":
                        OrquestadorParametros.GuardarConfiguracion("pagosqr", "si");
                        break;
                    case "activa.sales.historico":
                        OrquestadorParametros.GuardarConfiguracion("activa.sales.historico", "si");
                        break;
                    case "activa.envia.transferencias":
                        var pwFile1 = new InputWindow("Ingrese Direccion de Servidor dropbox Cuenta Principal", "PQColdFusion", null, false);
                        bool? flagFile1 = pwFile1.ShowDialog();
                        if (!flagFile1.Value || string.IsNullOrEmpty(pwFile1.GetInputField()))
                            break;
                        // The address is trimmed before saving, and the activation flag is written
                        // only after it.
                        OrquestadorParametros.GuardarConfiguracion("direccion.dropbox", pwFile1.GetInputField().Trim());
                        OrquestadorParametros.GuardarConfiguracion("activa.envia.transferencias", "si");
                        break;
                    case "movstock.depositovideo":
                        OrquestadorParametros.GuardarConfiguracion("movstock.depositovideo", "si");
                        break;
                    case "activar.agrega.factura.colppy.rs":
                        // The window opens pre-filled with the cached razonSocialColppy, so
                        // confirming without edits keeps the current value.
                        var r = new InputWindow("Ingrese Razon Social de Colppy (textos tal cual se ingresó en Colppy)", "Seteo Razón Social de Colppy", Cache.Configuraciones.razonSocialColppy, true);
                        if (r.ShowDialog().Value && !string.IsNullOrEmpty(r.GetInputField()))
                        {
                            // The table is created before the settings are written.
                            ColppyAPI.CrearTabla();
                            OrquestadorParametros.GuardarConfiguracion("razon.social.colppy", r.GetInputField().Trim());
                            OrquestadorParametros.GuardarConfiguracion("activar.agrega.factura.colppy.rs", "si");
                            // The cache field is set directly with the same trimmed text, in
                            // addition to the reload after the switch.
                            Cache.Configuraciones.razonSocialColppy = r.GetInputField().Trim();
                        }
                        else {
                            // A cancelled dialog or an empty value both land here: warning shown,
                            // success message suppressed.
                            todoBien = false;
                            Util.ShowWarning("Seteo Razón Social de Colppy", "No hay valor");
                        }
                        break;
                    case "Activa.Vendedor.Historico":
                        try
                        {
                            // When notifications are already configured, the case returns,
                            // skipping the service check, the reload and the message.
                            if (Cache.Configuraciones.ServicioNotificaciones)
                                return;

                            var antes = DateTime.Now;
                            // Binds a WMI ManagementObject to the Win32_Service instance with that
                            // Name. Its State property is read as a string and lowercased for the
                            // comparison.
                            ManagementObject wmi =
                                new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", "Cerberus_Vendedor.Service.Email")));
                            // A service reported as running needs nothing more, so the case
                            // returns, again without the reload and the success message.
                            if (wmi["State"].ToString().ToLower() == "running")
                            {
                                var despues = DateTime.Now;
                                var result = despues.Subtract(antes);
                                var cuenta = result.TotalSeconds;
                                return;
                            }
                            else
                            {
                                // The executable is launched with argument "1", and only when no
                                // process named ElleVex.Email is already running. This
                                // avoids starting a second copy.
                                if (Process.GetProcessesByName("ElleVex.Email").Length == 0)
                                    Process.Start(@"C:\Program Files (x86)\SOLUCIONTECNOLOGICA\Cerberus.Service\ElleVex.Email.exe", "1");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the WMI query or the process start is logged here and
                            // the case ends with break. The reload and the success message still
                            // follow.
                            BaseUtil.LogException(ex);
                        }
                        break;
                    case "activar.ocultar.mensaje.driver.fiscal":
                        // An exclusive pair with the next case: each turns its own key on and the
                        // other off, and both create the extended client table.
                        OrquestadorParametros.GuardarConfiguracion("activar.oculta.mensaje.driver", "no");
                        OrquestadorParametros.GuardarConfiguracion("activar.ocultar.mensaje.driver.fiscal", "si");
                        OrquestadorClientes.CrearTablaExtendida();
                        break;
                    case "activar.oculta.mensaje.driver":
                        OrquestadorParametros.GuardarConfiguracion("activar.ocultar.mensaje.driver.fiscal", "no");
                        OrquestadorParametros.GuardarConfiguracion("activar.oculta.mensaje.driver", "si");
                        OrquestadorClientes.CrearTablaExtendida();
                        break;
                    case "Update.Costos.Detalles":
                        var ocd = new OrquestadorFacturacion();
                        // Cost details on invoices are updated in one call with no extra input.
                        ocd.UpdateCostosDetalles();
                        break;
                    case "activa.validar.saldocuentacorriente.disponible":
                        // This and the next cases write the key and also set the matching cache
                        // string to "si" at once. Code reading Cache.Configuraciones sees the
                        // change even before the reload.
                        OrquestadorParametros.GuardarConfiguracion("activa.validar.saldocuentacorriente.disponible", "si");
                        Cache.Configuraciones.validarSaldoCtaCteCliente = "si";
                        break;
                    case "activa.recargo.en.ctacte":
                        OrquestadorParametros.GuardarConfiguracion("activa.recargo.en.ctacte", "si");
                        Cache.Configuraciones.recargoCtaCte = "si";
                        break;
                    case "transferencias.en.transito":
                        OrquestadorParametros.GuardarConfiguracion("transferencias.en.transito", "si");
                        Cache.Configuraciones.transferenciasEnTransito = "si";
                        break;
                    case "remito.solo.duenio":
                        OrquestadorParametros.GuardarConfiguracion("remito.solo.duenio", "si");
                        Cache.Configuraciones.remitoSoloDuenio = "si";
                        break;
                    case "soloprodsconstock":
                        OrquestadorParametros.GuardarConfiguracion("soloprodsconstock", "si");
                        Cache.Configuraciones.soloProdsConStock = "si";
                        break;
                    case "Setea.Moto.Codigo.Barras":
                        var unoEnteroPrecio = new InputWindow("Codigo de Barras Moto", "1 a 99", null, false);
                        var dosEnteroPrecio = unoEnteroPrecio.ShowDialog();
                        int NroPrecio;
                        if (dosEnteroPrecio.Value && !string.IsNullOrEmpty(unoEnteroPrecio.GetInputField()))
                        {
                            if (int.TryParse(unoEnteroPrecio.GetInputField(), out NroPrecio))
                            {
                                OrquestadorParametros.GuardarConfiguracion("Setea.Moto.Codigo.Barras", "si");
                                OrquestadorParametros.GuardarConfiguracion("codprodsconstockconprecio", NroPrecio.ToString());
                                // After both keys are written, InsertarTarjetasShopping runs on
                                // OrquestadorTarjeta.
                                OrquestadorTarjeta.InsertarTarjetasShopping();
                            }
                            else
                                todoBien = false;
                        }
                        else
                            todoBien = false;
                        break;
                    case "calculadtoafinal":
                        // Flag and cache field are set together, as in the cases above.
                        OrquestadorParametros.GuardarConfiguracion("calculadtoafinal", "si");
                        Cache.Configuraciones.dtoAFinal = "si";
                        break;
                    case "zebra.fuente.codigo.chica":
                        OrquestadorParametros.GuardarConfiguracion("zebra.fuente.codigo.chica", "si");
                        Cache.Configuraciones.zebraFuenteChica = "si";
                        break;
                    case "Desactivar.Opciones.Impresora.Zebra.TGH263DPro":
                        // Turns the small-font Zebra setting off, in both the saved key and the
                        // cache.
                        OrquestadorParametros.GuardarConfiguracion("zebra.fuente.codigo.chica", "no");
                        Cache.Configuraciones.zebraFuenteChica = "no";
                        break;
                    case "activa.prodscompra.listado":
                        // Writes an empty string, not "si", to this key.
                        OrquestadorParametros.GuardarConfiguracion("activa.prodscompra.listado", string.Empty);
                        break;
                    case "activa.prodscompra.listado.cantidad":
                        var unoCantidad = new InputWindow("Ingrese Cantidad de Productos a Mostrar", "Cantidad de Productos", null, false);
                        var dosCantidad = unoCantidad.ShowDialog();
                        int cantidad;
                        if (dosCantidad.Value && !string.IsNullOrEmpty(unoCantidad.GetInputField()))
                        {
                            if (int.TryParse(unoCantidad.GetInputField(), out cantidad))
                            {
                                OrquestadorParametros.GuardarConfiguracion("activa.prodscompra.listado.cantidad", cantidad.ToString());
                            }
                            else
                                todoBien = false;
                        }
                        else
                            todoBien = false;
                        break;
                    case "observaciones.en.factura":
                        // Flag plus cache update, the same pattern as the other cache-backed
                        // settings.
                        OrquestadorParametros.GuardarConfiguracion("observaciones.en.factura", "si");
                        Cache.Configuraciones.observacionesEnFactura = "si";
                        break;
                    case "numero.factura.f5.abc":
                        OrquestadorParametros.GuardarConfiguracion("numero.factura.f5.abc", "si");
                        Cache.Configuraciones.numeroFacturaF5ABC = "si";
                        break;
                    case "Depurar.Codigos.Ean":
                        // Same cleanup of ean rows without a product that runs inside
                        // "activa.codigos.alternativos".
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM ean WHERE datosStock_id IS NULL;", null, true);
                        break;
                    case "Agregar.Columna.Sucursal.Comprobantes":
                        // Column text shared by every ALTER below: idSucursalOrigen INT.
                        var columna = "idSucursalOrigen INT";
                        // Header tables (facturas, remitos, presupuestos, notas_credito) get the
                        // column with DEFAULT 0. Detail, payment and tax tables get it without a
                        // default.
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE facturas ADD " + columna + " DEFAULT 0", null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE facturas_detalle ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE facturas_pagos ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE facturas_impuestos ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE remitos ADD " + columna + " DEFAULT 0", null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE remitos_detalle ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE remitos_pagos ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE remitos_impuestos ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE presupuestos ADD " + columna + " DEFAULT 0", null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE presupuestos_detalle ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE presupuestos_pagos ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE notas_credito ADD " + columna + " DEFAULT 0", null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE notas_credito_detalle ADD " + columna, null, true);
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("ALTER TABLE notas_credito_pagos ADD " + columna, null, true);
                        // Declining skips only the backfill; the columns added above stay.
                        if (!Util.ShowQuestion("Actualización de Comprobantes", "¿Desea actualizar los comprobantes existentes?"))
                            break;
                        // Only facturas rows with NULL in the new column are set to 0. The other
                        // tables are not backfilled here.
                        todoBien = OrquestadorDB.EjecutarScriptNoCatch("UPDATE facturas SET idSucursalOrigen = 0 WHERE idSucursalOrigen IS NULL", null, true);
                        break;
                    case "mantiene.precioventa.sucursales":
                        OrquestadorParametros.GuardarConfiguracion("mantiene.precioventa.sucursales", "si");
                        // Written through the fully qualified Cache name, the same static object
                        // used elsewhere in this method.
                        ElleVex.Modelo.Cache.Configuraciones.mantenerPrecioSucursales = "si";
                        break;
                    case "Configura.SearchAndBuy":
                        // Copies every enabled alternate code that has a product into ean. INSERT
                        // OR REPLACE overwrites a row that conflicts on a unique key instead of
                        // failing.
                        OrquestadorDB.EjecutarScriptNoCatch("insert or replace into ean(codigoBarra, datosStock_id) select codigoBarra, datosStock_id from prod_cod_alt pca where pca.datosStock_id NOT NULL AND pca.enable = 1;", null, true);
                        break;
                    case "activa.envia.fisico.comprobante":
                        OrquestadorParametros.GuardarConfiguracion("activa.envia.fisico.comprobante", "si");
                        // The flag sets the fechaEntrega cache field, whose name differs from the
                        // saved key.
                        ElleVex.Modelo.Cache.Configuraciones.fechaEntrega = "si";
                        // The folder is built under the configured dropbox path. A null base path
                        // makes Path.Combine throw, which reaches the outer catch.
                        string copy = Path.Combine(ElleVex.Modelo.Cache.Configuraciones.dropbox, "archivosAfip", "comprobantes");
                        // An existing folder ends the case early; otherwise CreateDirectory builds
                        // every missing level of the path.
                        if (Directory.Exists(copy))
                            break;
                        Directory.CreateDirectory(copy);
                        break;
                    case "activa.nc.por.fecha":
                        // Sets the note-by-date flag in both the saved key and the cache field
                        // fechaNC2904.
                        OrquestadorParametros.GuardarConfiguracion("activa.nc.por.fecha", "si");
                        ElleVex.Modelo.Cache.Configuraciones.fechaNC2904 = "si";
                        break;
                    case "Agregar.CodBarrasBulto.En.Producto":
                        // This action name writes "no" to the same note-by-date key and cache
                        // field.
                        OrquestadorParametros.GuardarConfiguracion("activa.nc.por.fecha", "no");
                        ElleVex.Modelo.Cache.Configuraciones.fechaNC2904 = "no";
                        break;
                    case "activa.pintureria":
                        OrquestadorParametros.GuardarConfiguracion("activa.pintureria", "si");
                        // Flag plus cache update for the pintureria setting.
                        ElleVex.Modelo.Cache.Configuraciones.pintureria = "si";
                        break;
                    case "retencion.por.monto":
                        // Both windows are built up front, but the percentage window is shown only
                        // after a valid amount.
                        var montoRetencion = new InputWindow("Determina el monto del producto", "Monto", null, false);
                        var porcentajeRetencion = new InputWindow("Determina el porcentaje de retención sobre producto", "Porcentaje", null, false);

                        bool? montoAceptado = montoRetencion.ShowDialog();
                        // A cancelled or empty amount dialog skips this block and reaches the last
                        // warning in the case, asking to enter the parameters again.
                        if (montoAceptado.Value && !string.IsNullOrEmpty(montoRetencion.GetInputField()))
                        {
                            decimal monto = Util.ParseIntelligent(montoRetencion.GetInputField());
                            // An amount of zero or below skips the percentage prompt and reaches
                            // the "monto no válido" warning.
                            if (monto > 0)
                            {
                                bool? porcentajeAceptado = porcentajeRetencion.ShowDialog();
                                // If the percentage dialog is cancelled or left empty, control
                                // falls out of both blocks to the same "monto no válido" warning,
                                // not a percentage warning.
                                if (porcentajeAceptado.Value && !string.IsNullOrEmpty(porcentajeRetencion.GetInputField()))
                                {
                                    decimal porcentaje = Util.ParseIntelligent(porcentajeRetencion.GetInputField());
                                    // Both bounds are exclusive: 0 and 100 are rejected, 0.5 and
                                    // 99.99 pass. Formatting gives 1500 as "1500.00" and 3.5 as
                                    // "3.50".
                                    if (porcentaje > 0 && porcentaje < 100)
                                    {
                                        // "##0.00" in the invariant culture writes a dot and no
                                        // comma, whatever the current culture.
                                        OrquestadorParametros.GuardarConfiguracion("retencion.por.monto.monto", monto.ToString("##0.00", CultureInfo.InvariantCulture).Replace(",", string.Empty));
                                        OrquestadorParametros.GuardarConfiguracion("retencion.por.monto.porcentaje", porcentaje.ToString("##0.00", CultureInfo.InvariantCulture).Replace(",", string.Empty));
                                        OrquestadorParametros.GuardarConfiguracion("retencion.por.monto", "si");

                                        // The cache fields get the same formatted strings as the
                                        // saved keys, so both hold identical text.
                                        Cache.Configuraciones.retencionMayorPorMonto = "si";
                                        Cache.Configuraciones.retencionMayorPorMontoMonto = monto.ToString("##0.00", CultureInfo.InvariantCulture).Replace(",", string.Empty);
                                        Cache.Configuraciones.retencionMayorPorMontoPorcentaje = porcentaje.ToString("##0.00", CultureInfo.InvariantCulture).Replace(",", string.Empty);

                                        break;
                                    }
                                    // Reached only when the percentage is outside the range.
                                    Util.ShowWarning("Determina el porcentaje de retención sobre producto", "El porcentaje se encuentra fuera de rango (0<X<100)");
                                    todoBien = false;
                                    break;
                                }
                            }
                            // Shared warning for a non-positive amount and for a cancelled or
                            // empty percentage dialog.
                            Util.ShowWarning("Determina el porcentaje de retención sobre producto", "El monto ingresado no es válido");
                            todoBien = false;
                            break;
                        }
                        // Reached only when the amount dialog was cancelled or left empty.
                        Util.ShowWarning("Determina el porcentaje de retención sobre producto", "Ingrese los parámetros nuevamente");
                        todoBien = false;
                        break;
                    case "activar.autenticacion.adminarea":
                        // The check reads SeguridadExtendidaStock. When it is true, the case
                        // returns before any prompt, skipping the reload and the message.
                        if (ElleVex.Modelo.Cache.Configuraciones.SeguridadExtendidaStock)
                        {
                            Util.ShowInfo("Activación Area Mayorista", "Seguridad Extendida Activa");
                            return;
                        }
                        // Two password windows must both be accepted and match exactly, the same
                        // pattern as the email and cost-price cases.
                        var pwAreaMayorista1 = new PasswordWindow("Ingrese Contraseña Primera Seguridad", "Activación Area Mayorista");
                        bool? flagAreaMayorista1 = pwAreaMayorista1.ShowDialog();
                        if (!flagAreaMayorista1.Value)
                            break;
                        var password = pwAreaMayorista1.GetInputField();

                        var pwAreaMayorista2 = new PasswordWindow("Ingrese Contraseña Segunda Seguridad", "Activación Area Mayorista");
                        bool? flagAreaMayorista2 = pwAreaMayorista2.ShowDialog();
                        if (flagAreaMayorista2.Value == true && password == pwAreaMayorista2.GetInputField())
                        {
                            OrquestadorParametros.GuardarConfiguracion("activar.autenticacion.adminarea", "si");
                            // The matching password is written as typed under "pwd.sespassword",
                            // then the configuration reloads.
                            OrquestadorParametros.GuardarConfiguracion("pwd.sespassword", password);
                            Cache.RecargarConfiguraciones();
                        }
                        else
                        {
                            Util.ShowWarning("Activación Area Mayorista", "Verifique los password no son coincidentes");
                        }
                        break;
                    case "Desactiva.Area.Mayorista.QA":
                        // This check reads UsaSeguridadExtendida, a different flag from the one
                        // the activation case checks.
                        if (!ElleVex.Modelo.Cache.Configuraciones.UsaSeguridadExtendida)
                        {
                            Util.ShowWarning("Activación Area Mayorista", "La seguridad extendida no está activa.");
                            return;
                        }
                        var pwAreaMayoristaDesactivar = new PasswordWindow("Ingrese Contraseña Primera Seguridad", "Activación Area Mayorista");
                        bool? flagAreaMayoristaDesactivar = pwAreaMayoristaDesactivar.ShowDialog();
                        // Deactivation needs the entered text to equal
                        // Cache.Configuraciones.sespassword. A wrong password or a cancel only
                        // warns.
                        if (flagAreaMayoristaDesactivar.Value && Cache.Configuraciones.sespassword == pwAreaMayoristaDesactivar.GetInputField())
                        {
                            OrquestadorParametros.GuardarConfiguracion("activar.autenticacion.adminarea", "no");
                            Cache.RecargarConfiguraciones();
                        }
                        else
                        {
                            Util.ShowWarning("Activación Area Mayorista", "El password ingresado es incorrecto");
                        }
                        break;
                    case "muestraduenioenlistado":
                        // Shows the owner in listings, with the key only and no cache field.
                        OrquestadorParametros.GuardarConfiguracion("muestraduenioenlistado", "si");
                        break;
                    case "duenio.franquicia.ocultar":
                        // Exclusive pair with the next case on one key, each also updating
                        // duenioFranquiciaOcultar in the cache.
                        OrquestadorParametros.GuardarConfiguracion("duenio.franquicia.ocultar", "si");
                        Cache.Configuraciones.duenioFranquiciaOcultar = "si";
                        break;
                    case "Desactivar.Duenio.Franquicia.Ocultar":
                        OrquestadorParametros.GuardarConfiguracion("duenio.franquicia.ocultar", "no");
                        Cache.Configuraciones.duenioFranquiciaOcultar = "no";
                        break;
                    case "Activa.Porcentaje.Utilidad.Reporte.Facturas":
                        // Profit percentage for the invoice report: same parse, exclusive 0 to 100
                        // range and invariant formatting as the retention percentage.
                        var unoPorcentajeFacturas = new InputWindow("Ingrese Porcentaje de utilidad a Inyectar en el reporte", "Porcentaje de Utilidad", null, false);
                        var dosPorcentajeFacturas = unoPorcentajeFacturas.ShowDialog();
                        if (dosPorcentajeFacturas.Value && !string.IsNullOrEmpty(unoPorcentajeFacturas.GetInputField()))
                        {
                            decimal poner = Util.ParseIntelligent(unoPorcentajeFacturas.GetInputField());
                            if (poner > 0 && poner < 100)
                            {
                                // The percentage is written before the activation flag, so the
                                // flag never points at a missing value.
                                OrquestadorParametros.GuardarConfiguracion("porcentaje.utilidad.reporte.facturas", poner.ToString("##0.00", CultureInfo.InvariantCulture).Replace(",", string.Empty));
                                OrquestadorParametros.GuardarConfiguracion("Activa.Porcentaje.Utilidad.Reporte.Facturas", "si");
                            }
                            else
                            {
                                Util.ShowWarning("Porcentaje de Utilidad", "El porcentaje se encuentra fuera de rango(0<X<100)");
                                todoBien = false;
                            }
                        }
                        else
                        {
                            Util.ShowWarning("Porcentaje de Utilidad", "Ingrese los parámetros nuevamente");
                            todoBien = false;
                        }
                        break;
                    case "Desactivar.Porcentaje.Utilidad.Reporte.Facturas":
                        // Turns the report percentage off but leaves the stored percentage value
                        // in place.
                        OrquestadorParametros.GuardarConfiguracion("Activa.Porcentaje.Utilidad.Reporte.Facturas", "no");
                        break;
                    case "activa.focus.en.grilla":
                        // Exclusive on/off pair on "activa.focus.en.grilla".
                        OrquestadorParametros.GuardarConfiguracion("activa.focus.en.grilla", "si");
                        break;
                    case "Desactiva.Parametro.Focus.EnGrilla.Despues.Incluir":
                        OrquestadorParametros.GuardarConfiguracion("activa.focus.en.grilla", "no");
                        break;
                    case "activar.autenticacion.adminpint":
                        // Single-key flags with no input or cache update.
                        OrquestadorParametros.GuardarConfiguracion("activar.autenticacion.adminpint", "si");
                        break;
                    case "activa.colppy.asientos":
                        OrquestadorParametros.GuardarConfiguracion("activa.colppy.asientos", "si");
                        break;
                    case "activa.percepretenciones":
                        OrquestadorParametros.GuardarConfiguracion("activa.percepretenciones", "si");
                        break;
                    case "Limpiar.Log.Sincronizacion":
                        if (!Util.ShowQuestion("Limpieza de Datos", "¿Está seguro? Esta acción no se puede deshacer."))
                            break;
                        // Both tables are emptied with unconditional DELETEs, one statement each.
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM log_sincronizacion;", null, true);
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM log_errores;", null, true);
                        break;
                    case "Limpiar.Log.Auditoria":
                        if (!Util.ShowQuestion("Limpieza de Datos", "¿Está seguro? Esta acción no se puede deshacer."))
                            break;
                        // Same pattern for the audit and sending logs.
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM log_auditoria;", null, true);
                        OrquestadorDB.EjecutarScriptNoCatch("DELETE FROM log_envios;", null, true);
                        break;
                    case "Activa.Validar.Max.Porc.Pago.Negativo":
                        var dlg = new InputWindow("Ingrese Porcentaje Negativo Máximo permitido", "Negativo Máximo", null, false);
                        var resultadoDlg = dlg.ShowDialog();
                        if (resultadoDlg.Value && !string.IsNullOrEmpty(dlg.GetInputField()))
                        {
                            // The parsed decimal is cast to int, which truncates toward zero, so
                            // "12.9" becomes 12. Values from 0 to 365 inclusive are saved.
                            int balance = (int)Util.ParseIntelligent(dlg.GetInputField());
                            if (balance >= 0 && balance <= 365)
                            {
                                OrquestadorParametros.GuardarConfiguracion("porc.maximo.negativo.pago.permitido", balance.ToString());
                                OrquestadorParametros.GuardarConfiguracion("Activa.Validar.Max.Porc.Pago.Negativo", "si");
                            }
                            else
                            {
                                Util.ShowWarning("Negativo Máximo", "El porcentaje se encuentra fuera de rango(0<X<100)");
                                todoBien = false;
                            }
                        }
                        else
                        {
                            Util.ShowWarning("Negativo Máximo", "Ingrese los parámetros nuevamente");
                            todoBien = false;
                        }
                        break;
                    case "activa.reporte.migra":
                        // Accepts 10 to 90 inclusive, for example 25 passes and 95 is rejected.
                        var unoPorcentaje = new InputWindow("Ingrese Porcentaje de Valorizados", "Porcentaje Vlz", null, false);
                        var dosPorcentaje = unoPorcentaje.ShowDialog();
                        if (dosPorcentaje.Value && !string.IsNullOrEmpty(unoPorcentaje.GetInputField()))
                        {
                            decimal poner = Util.ParseIntelligent(unoPorcentaje.GetInputField());
                            if (poner >= 10 && poner <= 90)
                            {
                                // Unlike the other percentages, this ToString uses the current
                                // culture, so 25 can be stored as "25.00" or "25,00" depending on
                                // the machine.
                                OrquestadorParametros.GuardarConfiguracion("archivo.migra.porcentaje", poner.ToString("##0.00"));
                                OrquestadorParametros.GuardarConfiguracion("activa.reporte.migra", "si");
                            }
                            else
                            {
                                Util.ShowWarning("Porcentaje Vlz", "Solo se permiten porcentajes de 10 a 90");
                                todoBien = false;
                            }
                        }
                        else
                        {
                            Util.ShowWarning("Porcentaje Vlz", "Ingrese los parámetros nuevamente");
                            todoBien = false;
                        }
                        break;
                    case "activa.transferencias.ingreso.manual":
                        // Turns the two automatic transfer-entry keys off and the manual one on,
                        // in that order.
                        OrquestadorParametros.GuardarConfiguracion("activa.envia.transferencias.ingreso", "no");
                        OrquestadorParametros.GuardarConfiguracion("activa.muestra.transferencias.ingreso", "no");
                        OrquestadorParametros.GuardarConfiguracion("activa.transferencias.ingreso.manual", "si");
                        break;
                    case "ruta.exportacion.reportes":
                        var rutaExportacion = new InputWindow("Ingrese la ruta de exportación de los reportes", "Ruta de Exportación", null, true);
                        var resultadoRuta = rutaExportacion.ShowDialog();
                        if (resultadoRuta.Value && !string.IsNullOrEmpty(rutaExportacion.GetInputField()))
                        {
                            // The export path is stored exactly as typed, with no trimming or
                            // check that it exists.
                            OrquestadorParametros.GuardarConfiguracion("ruta.exportacion.reportes", rutaExportacion.GetInputField());
                        }
                        else
                        {
                            Util.ShowWarning("Porcentaje Vlz", "Ingrese los parámetros nuevamente");
                            todoBien = false;
                        }
                        break;
                    case "nombre.comandera":
                        var nombreComandera = new InputWindow("Ingrese el nombre de la comandera", "Comandera", null, true);
                        var resultadoComandera = nombreComandera.ShowDialog();
                        if (resultadoComandera.Value && !string.IsNullOrEmpty(nombreComandera.GetInputField()))
                        {
                            // The name is written both to the key and to the cache field
                            // nombreComandera.
                            OrquestadorParametros.GuardarConfiguracion("nombre.comandera", nombreComandera.GetInputField());
                            Cache.Configuraciones.nombreComandera = nombreComandera.GetInputField();
                        }
                        else
                        {
                            Util.ShowWarning("Configuración", "Debe ingresar el nombre de la comandera");
                            todoBien = false;
                        }
                        break;
                    case "copias.comandera.f5":
                        var copiasComandera = new InputWindow("Ingrese la cantidad de copias", "Copias Comandera", null, false);
                        var resultadoCopias = copiasComandera.ShowDialog();
                        // Util.Parse must give a value above zero. The raw typed text is saved,
                        // not the parsed number, so "2" is stored as "2".
                        if (resultadoCopias.Value && !string.IsNullOrEmpty(copiasComandera.GetInputField()) && Util.Parse(copiasComandera.GetInputField()) > 0)
                        {
                            OrquestadorParametros.GuardarConfiguracion("copias.comandera.f5", copiasComandera.GetInputField());
                            Cache.Configuraciones.copiasComanderaF5 = copiasComandera.GetInputField();
                        }
                        else
                        {
                            Util.ShowWarning("Configuración", "Debe ingresar una cantidad mayor a cero");
                            todoBien = false;
                        }
                        break;
                    case "Agregar.Lp.Precios.Post.Ingreso":
                        // Adds products to price lists through OrquestadorDB in one call.
                        OrquestadorDB.AgregarProductosLP();
                        break;
                    case "zebra.codigo.barras.fino":
                        // Exclusive pair on the thin-barcode Zebra setting, updating key and cache
                        // together.
                        OrquestadorParametros.GuardarConfiguracion("zebra.codigo.barras.fino", "si");
                        Cache.Configuraciones.zebraCodigoFino = "si";
                        break;
                    case "Impresora.Deseleccionar.Zebra.GK420d":
                        OrquestadorParametros.GuardarConfiguracion("zebra.codigo.barras.fino", "no");
                        Cache.Configuraciones.zebraCodigoFino = "no";
                        break;
                    case "juki.remito":
                        // Printer choices for remitos, each a single "si" flag. None of them turns
                        // the others off.
                        OrquestadorParametros.GuardarConfiguracion("juki.remito", "si");
                        break;
                    case "epson.remito":
                        OrquestadorParametros.GuardarConfiguracion("epson.remito", "si");
                        break;
                    case "hasar.remito":
                        OrquestadorParametros.GuardarConfiguracion("hasar.remito", "si");
                        break;
                    case "Unificar.Tablas.Facturacion":
                        // Table unification runs on OrquestadorProveedores with no extra input.
                        OrquestadorProveedores.Unificar();
                        break;
                    case "activa.impresion.ticket.regalo":
                        // Gift-ticket flag followed by the receipt-banks on/off pair on one key.
                        OrquestadorParametros.GuardarConfiguracion("activa.impresion.ticket.regalo", "si");
                        break;
                    case "activa.bancos.receipts":
                        OrquestadorParametros.GuardarConfiguracion("activa.bancos.receipts", "si");
                        break;
                    case "Desactiva.Bancos.Por.Recibos":
                        OrquestadorParametros.GuardarConfiguracion("activa.bancos.receipts", "no");
                        break;
                    case "Generar.Cierre.Shopping":
                        // A yes runs the complete close and a no runs the partial one, so closing
                        // the question box still generates a close.
                        if (Util.ShowQuestion("Cierre Shopping", "¿Desea generar el cierre completo?"))
                            GenerarCierreCompleto();
                        else
                            GenerarCierreParcial();
                        break;
                    case "Reenviar.Cierre.Shopping":
                        // Resend and verify each call one method with no prompt.
                        ReenviarCierre();
                        break;
                    case "Verificar.Cierre.Shopping":
                        VerificarCierre();
                        break;
                    case "email.cierre.shopping":
                        var emailCierre = new InputWindow("Ingrese el email para el envío del cierre", "Email de Cierre", null, true);
                        var resultadoEmail = emailCierre.ShowDialog();
                        if (resultadoEmail.Value && !string.IsNullOrEmpty(emailCierre.GetInputField()))
                        {
                            OrquestadorParametros.GuardarConfiguracion("email.cierre.shopping", emailCierre.GetInputField());
                            Cache.Configuraciones.emailCierreIRSA = emailCierre.GetInputField();
                        }
                        else
                        {
                            Util.ShowWarning("Configuración", "Debe ingresar un email");
                            todoBien = false;
                        }
                        break;
                    case "muestra.rc.rango.fechas":
                        // On/off pair for showing the date range in RC listings.
                        OrquestadorParametros.GuardarConfiguracion("muestra.rc.rango.fechas", "si");
                        break;
                    case "Desactiva.Muestra.RC.RangoFechas":
                        OrquestadorParametros.GuardarConfiguracion("muestra.rc.rango.fechas", "no");
                        break;
                    case "activa.percepciones.iibb":
                        // Tax flags, each writing "si" to one key.
                        OrquestadorParametros.GuardarConfiguracion("activa.percepciones.iibb", "si");
                        break;
                    case "activa.retenciones.ganancias":
                        OrquestadorParametros.GuardarConfiguracion("activa.retenciones.ganancias", "si");
                        break;
                    case "activa.retenciones.iva":
                        OrquestadorParametros.GuardarConfiguracion("activa.retenciones.iva", "si");
                        break;
                    case "activa.retenciones.suss":
                        OrquestadorParametros.GuardarConfiguracion("activa.retenciones.suss", "si");
                        break;
                }
                // The saved keys reach their members (and "si" reads as "true") through the loader.
                Cache.RecargarConfiguraciones();
                if(todoBien)
                    Util.ShowInfo("Aplicación de Acción", "Aplicación exitosa");
            }
            catch (Exception ex)
            {
                // Any exception from a case lands here, after any changes already made. The
                // configuration reload and the success message do not run.
                Util.HandleException(ex);
            }
        }
    }
}
