/*
 * Maintenance actions for the administration settings screen. One group reads categories,
 * suppliers, sizes (talles), colours and products through GlobalEntities and Cache and either
 * deletes them or writes them as SQL statements into a user-chosen .sql file; a full export keeps
 * ids, while an incremental export refers to rows by their SucId values. Another group reads and
 * stores settings through OrquestadorParametros: importing a size-limited file into the
 * application's folder, prompting for a value with per-key checks, and the shopping closing. The
 * closing's send path saves the closing text and its send time under two keys, which the resend
 * and check actions later read, so one closing must be sent before either has anything to show.
 * The remaining handlers open popups or run a strategy and route any exception to
 * Util.HandleException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Entities;
using ElleVex.Modelo;
using System.IO;
using Wpf.Library;
using System.Reflection;
using BaseLibrary;
using Dapper;

namespace PuntoDeVenta
{
    public sealed partial class ControlConfiguracionesGeneral : UserControl, IPopupChild, IPopupChildClose
    {        
        /// <summary>
        /// For every row returned by General_GetCategoriasVO, the category's SubCategoria rows are
        /// deleted before the Categoria row itself, so no sub-category is left pointing at a
        /// category id that is already gone.
        /// </summary>
        private void ClearCategoryTalles()
        {           
            using (var conn = GlobalEntities.Connection)
            {
                // Dapper's Query buffers its results by default, so the whole category list is
                // read before the deletes run on this same open connection.
                conn.Open();
                foreach (var item in conn.Query<CategoriaVO>("General_GetCategoriasVO"))
                {
                    // Dapper binds @id from the id property of the CategoriaVO item passed as the
                    // parameter object.
                    conn.Execute("DELETE FROM SubCategoria WHERE idCategoria = @id", item);
                    conn.Execute("DELETE FROM Categoria WHERE id = @id", item);                    
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Each line of the chosen file is sent to the database as its own script, so every
        /// statement must fit on a single line; a statement spread over several lines would be sent
        /// in fragments. Cancelling the dialog does nothing.
        /// </summary>
        private void RunSqlScriptFile()
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "Archivos de texto (*.sql)|*.sql";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (System.IO.StreamReader file = System.IO.File.OpenText(fileDialog.FileName))
                {
                    string s;
                    while ((s = file.ReadLine()) != null)
                    {
                        OrquestadorDB.EjecutarScriptNoCatch(s, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every exported row with its own id so the file rebuilds the same ids. Sections
        /// run in this order: a header line, suppliers, sizes, colours, categories with their size
        /// links, then products. Sizes and colours are limited by the name lists placed in
        /// FullBackupSettings.
        /// </summary>
        private void ExportFullBackup()
        {
            FullBackupSettings settings = new FullBackupSettings();
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.Filter = "Archivos de texto (*.sql)|*.sql";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // These two name lists are the same ones ExportIncrementalBackup gives its
                // CategoryTalleFilter, so both exports select the same sizes and colours.
                settings.ColorNamesToInclude = new string[] { StringTable.Lookup(-210821372), StringTable.Lookup(-210821364), StringTable.Lookup(-210821356), StringTable.Lookup(-210802061), StringTable.Lookup(-210821432), StringTable.Lookup(-210824638), StringTable.Lookup(-210787709), StringTable.Lookup(-210802037), StringTable.Lookup(-210787701), StringTable.Lookup(-210802045) };
                settings.TalleNamesToInclude = new string[] { StringTable.Lookup(-210787693), StringTable.Lookup(-210802053), StringTable.Lookup(-210787685), StringTable.Lookup(-210787677), StringTable.Lookup(-210787668), StringTable.Lookup(-210787658) };

                using (StreamWriter outputFile = System.IO.File.CreateText(fileDialog.FileName))
                {
                    outputFile.WriteLine(StringTable.Lookup(-210787649));

                    // Suppliers with id 9 or less are left out. ToList runs the database query,
                    // and the ordering by id then happens in memory.
                    foreach (var item in GlobalEntities.Modelo.Proveedor.Where(p => p.id > 9).ToList().OrderBy(o => o.id))
                    {                        
                        // Sixteen columns match the sixteen placeholders {0}..{15}. No id column
                        // is written, and idTipoProveedor is the constant 19 for every supplier
                        // whatever the source row holds. Ids go through NUL() and text goes
                        // through RC() before formatting, and the finished statement is then
                        // passed through the same Replace that the colour and product lines use.
                        outputFile.WriteLine(string.Format(@"INSERT INTO Proveedor (
[nombre], [razonSocial], [cuit],  [direccion], [telefono], [idTipoProveedor], [localidad], [idProvincia], [codigoPostal], [email], 
[web], [contacto],  [idCondicionFiscal], [idTipoPago], [observacion], provSucId)
VALUES({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15})",
    item.nombre.RC(), item.razonSocial.RC(), item.cuit.RC(), item.direccion.RC(), item.telefono.RC(), 19,
    item.localidad.RC(), item.idProvincia.NUL(), item.codigoPostal.RC(), item.email.RC(), item.web.RC(), item.contacto.RC(), item.idCondicionFiscal.NUL(),
    item.idTipoPago.NUL(), item.observaciones.RC(), item.provSucId.RC()).Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                    }

                    outputFile.WriteLine(StringTable.Lookup(-210781137));
                    outputFile.WriteLine(StringTable.Lookup(-210781096));
                    // Only sizes accepted by settings.Includes are written, ordered by id so the
                    // output order stays stable from one run to the next.
                    foreach (var item in Cache.GetTalles().Where(settings.Includes).OrderBy(t => t.id))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781060), item.id, item.descripcion, item.talleSucId));
                    }

                    outputFile.WriteLine(StringTable.Lookup(-210780980));
                    foreach (var item in Cache.GetColores().Where(settings.Includes).OrderBy(c => c.id))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210780943), item.id, item.descripcion, item.idColorPadre.RC(), item.colSucId)
                            .Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                    }

                    outputFile.WriteLine(StringTable.Lookup(-210780843));
                    foreach (var item in GlobalEntities.Modelo.Categoria.ToList().OrderBy(o => o.id))
                    {
                        // The CategoriaTalle collection is loaded only when it is not loaded
                        // already, so the link rows are present before they are enumerated below.
                        if (!item.CategoriaTalle.IsLoaded) item.CategoriaTalle.Load();
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210780803), item.id, item.descripcion, item.catSucId));
                        // Links whose Talle is null are skipped because the line needs Talle.id.
                        foreach (var subitem in item.CategoriaTalle.Where(ct => ct.Talle != null).OrderBy(ct => ct.Talle.id))
                        {
                            outputFile.WriteLine(string.Format(StringTable.Lookup(-210780721), item.id, subitem.Talle.id));
                        }
                    }

                    outputFile.WriteLine(StringTable.Lookup(-210780647));
                    // Products with id 9 or less are skipped, the same cut-off the suppliers use.
                    // A product with no category gets the same replacement string that the Replace
                    // calls insert, and not an id. esProductoPadre is written as 1 or 0.
                    foreach (var item in Cache.GetProductos().Where(p => p.id > 9).OrderBy(p => p.id))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210780606),
    item.codigo.RC(), item.descripcion.RC(), item.precio.NUL(), item.precioNeto.NUL(), item.iva.NUL(), item.costoPromedio.NUL(),
    item.Categoria == null ? StringTable.Lookup(-210781148) : item.Categoria.id.ToString(), item.idProductoPadre.NUL(), item.idTalle.NUL(), item.idColor.RC(),
    item.anio.NUL(), item.temporada.NUL(), item.idProveedor.NUL(), item.esProductoPadre ? 1 : 0, item.prodSucId).Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the full export, every row is identified by its SucId. Each entry is wrapped
        /// between a per-item opening line and closing lines, and products refer to their category,
        /// size, colour and supplier through those SucIds. Sections are written in dependency
        /// order: suppliers, sizes, colours and categories come before the products that reference
        /// them.
        /// </summary>
        private void ExportIncrementalBackup()
        {
            CategoryTalleFilter filter = new CategoryTalleFilter();
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.Filter = "Archivos de texto (*.sql)|*.sql";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filter.ColorNames = new string[] { StringTable.Lookup(-210821372), StringTable.Lookup(-210821364), StringTable.Lookup(-210821356), StringTable.Lookup(-210802061), StringTable.Lookup(-210821432), StringTable.Lookup(-210824638), StringTable.Lookup(-210787709), StringTable.Lookup(-210802037), StringTable.Lookup(-210787701), StringTable.Lookup(-210802045) };
                filter.TalleNames = new string[] { StringTable.Lookup(-210787693), StringTable.Lookup(-210802053), StringTable.Lookup(-210787685), StringTable.Lookup(-210787677), StringTable.Lookup(-210787668), StringTable.Lookup(-210787658) };
                OrquestadorDB.EjecutarScriptNoCatch(StringTable.Lookup(-210780314), null, true);

                using (StreamWriter outputFile = System.IO.File.CreateText(fileDialog.FileName))
                {
                    outputFile.WriteLine(StringTable.Lookup(-210780314));
                    outputFile.WriteLine(StringTable.Lookup(-210780241));

                    // Suppliers with id 9 or less are skipped, as in the full export, but here the
                    // rows are ordered by provSucId.
                    foreach (var item in GlobalEntities.Modelo.Proveedor.Where(p => p.id > 9).ToList().OrderBy(p => p.provSucId))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210780232), item.provSucId));
                        // This statement takes fifteen arguments. Unlike the full export it has no
                        // observaciones value, and idTipoProveedor is again fixed at 19.
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210782203),
    item.nombre.RC(), item.razonSocial.RC(), item.cuit.RC(), item.direccion.RC(), item.telefono.RC(), 19,
    item.localidad.RC(), item.idProvincia.NUL(), item.codigoPostal.RC(), item.email.RC(), item.web.RC(), item.contacto.RC(), item.idCondicionFiscal.NUL(),
    item.idTipoPago.NUL(), item.provSucId).Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                        outputFile.WriteLine(StringTable.Lookup(-210781917));
                        outputFile.WriteLine(StringTable.Lookup(-210780241));
                    }

                    // Sizes are ordered by talleSucId, while colours below are ordered by id.
                    foreach (var item in Cache.GetTalles().Where(filter.Includes).OrderBy(t => t.talleSucId))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781907), item.talleSucId));
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781833), item.descripcion, item.talleSucId));
                        outputFile.WriteLine(StringTable.Lookup(-210781917));
                        outputFile.WriteLine(StringTable.Lookup(-210780241));
                    }

                    foreach (var item in Cache.GetColores().Where(filter.Includes).OrderBy(c => c.id))
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781762), item.id));
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781696), item.id, item.descripcion, item.idColorPadre.RC(), item.colSucId)
                            .Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                        outputFile.WriteLine(StringTable.Lookup(-210781917));
                        outputFile.WriteLine(StringTable.Lookup(-210780241));
                    }

                    outputFile.WriteLine(StringTable.Lookup(-210781597));
                    // Categories are ordered by catSucId. Each category's size links are written
                    // inside its own block, between the lines written at 161 and 166.
                    foreach (var item in GlobalEntities.Modelo.Categoria.ToList().OrderBy(c => c.catSucId))
                    {
                        if (!item.CategoriaTalle.IsLoaded) item.CategoriaTalle.Load();
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781572), item.catSucId));
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781496), item.descripcion, item.catSucId));
                        outputFile.WriteLine(StringTable.Lookup(-210781422));
                        foreach (var subitem in item.CategoriaTalle.Where(ct => ct.Talle != null).OrderBy(ct => ct.Talle.id))
                        {
                            // The link line carries the size's id and not its talleSucId.
                            outputFile.WriteLine(string.Format(StringTable.Lookup(-210781377), subitem.Talle.id));
                        }
                        outputFile.WriteLine(StringTable.Lookup(-210781917));
                    }
                    outputFile.WriteLine(StringTable.Lookup(-210780241));

                    var productosAInsertar = Cache.GetProductos().Where(p => p.id > 9).OrderBy(p => p.prodSucId);

                    // When the script runs, this writes a row into SQLSCRIPT_DBVersion that
                    // records how many products the file carries. For example, 250 products give
                    // 'Productos a insertar: 250'.
                    outputFile.WriteLine(@"INSERT INTO SQLSCRIPT_DBVersion (DBVersion) VALUES('Productos a insertar: "+productosAInsertar.Count()+"');");

                    foreach (var item in productosAInsertar)
                    {
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210781271), item.prodSucId));
                        // The product's code and description are joined between fixed text pieces,
                        // without going through RC().
                        outputFile.WriteLine(StringTable.Lookup(-210781195) + item.codigo + StringTable.Lookup(-210814731) + item.descripcion + StringTable.Lookup(-210781279));
                        outputFile.WriteLine(StringTable.Lookup(-210783223));
                        outputFile.WriteLine(StringTable.Lookup(-210783192));
                        outputFile.WriteLine(StringTable.Lookup(-210783165));
                        outputFile.WriteLine(StringTable.Lookup(-210783128));
                        outputFile.WriteLine(StringTable.Lookup(-210783097));
                        // Each reference line is written only when the related entity exists, and
                        // it uses the SucId of that entity.
                        if (item.Categoria != null) outputFile.WriteLine(string.Format(StringTable.Lookup(-210783062), item.Categoria.catSucId));
                        if (item.Talle != null) outputFile.WriteLine(string.Format(StringTable.Lookup(-210782981), item.Talle.talleSucId));
                        if (item.Color != null) outputFile.WriteLine(string.Format(StringTable.Lookup(-210782906), item.Color.colSucId));
                        if (item.Proveedor != null) outputFile.WriteLine(string.Format(StringTable.Lookup(-210782833), item.Proveedor.provSucId));
                        // The three parent lines are written only when idProductoPadre has a
                        // value, and they use the raw parent id.
                        if (item.idProductoPadre.HasValue)
                        {
                            outputFile.WriteLine(StringTable.Lookup(-210782751));
                            outputFile.WriteLine(string.Format(StringTable.Lookup(-210782700), item.idProductoPadre));
                            outputFile.WriteLine(StringTable.Lookup(-210782610));
                        }
                        // Ten values are formatted here. Category, size, colour and supplier are
                        // not part of this statement, because the reference lines written above
                        // cover them.
                        outputFile.WriteLine(string.Format(StringTable.Lookup(-210782507),
    item.codigo.RC(), item.descripcion.RC(), item.precio.NUL(), item.precioNeto.NUL(), item.iva.NUL(), item.costoPromedio.NUL(),
    item.anio.NUL(), item.temporada.NUL(), item.esProductoPadre ? 1 : 0, item.prodSucId).Replace(StringTable.Lookup(-210781161), StringTable.Lookup(-210781148)));
                        outputFile.WriteLine(StringTable.Lookup(-210781917));
                        outputFile.WriteLine(StringTable.Lookup(-210780241));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only after the chosen file has been copied and its new path saved under
        /// configKey. Returns false on cancel or when the file is too large.
        /// </summary>
        private bool ImportConfigFile(string title, string configKey)
        {
            OrquestadorParametros.GetConfig(configKey);
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = StringTable.Lookup(-210782223);
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The limit is 512000 bytes, which is 500 × 1024, matching the 500 shown in the
                // warning. A file of exactly 512000 bytes still passes.
                if (new FileInfo(fileDialog.FileName).Length > 512000L)
                {
                    Wpf.Library.Util.ShowWarning(StringTable.Lookup(-210807371), string.Format(StringTable.Lookup(-210784238), 500));
                    return false;
                }
                DirectoryInfo appDirectory = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                // The copy goes into the parent of the folder holding the running assembly, under
                // a fixed name. For example, an assembly in A\bin puts the copy in A. Passing true
                // to File.Copy overwrites any earlier copy there.
                string destination = Path.Combine(appDirectory.Parent.FullName, StringTable.Lookup(-210784191));
                File.Copy(fileDialog.FileName, destination, true);
                OrquestadorParametros.GuardarConfiguracion(configKey, destination);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The input is pre-filled with the stored value, or with defaultValue when nothing is
        /// stored. The value is saved only if it passes the length check and any per-key check;
        /// every rejection shows a warning and returns false, and cancelling returns false with no
        /// warning.
        /// </summary>
        private bool PromptConfigValue(string label, string configKey, int minLength, string defaultValue)
        {
            string currentValue = OrquestadorParametros.GetConfig(configKey);
            if (currentValue == null) currentValue = defaultValue;
            if (currentValue != null) currentValue = currentValue.ToString();

            InputWindow inputWindow = new InputWindow(label + StringTable.Lookup(-210784176), StringTable.Lookup(-210821015), currentValue, false);
            // ShowDialog returns a nullable bool, and Value is true only when the window was
            // accepted.
            if (inputWindow.ShowDialog().Value)
            {
                string value = inputWindow.GetInputField();
                // The length is measured after trimming, but the untrimmed input is what gets
                // saved. With minLength 3, an input of "  ab " trims to length 2 and is rejected.
                if (!string.IsNullOrEmpty(value) && value.Trim().Length >= minLength)
                {
                    // Only one specific key gets the CUIT check, which goes through
                    // OrquestadorClientes.EsCUITValido.
                    if (configKey == StringTable.Lookup(-210825060) && !OrquestadorClientes.EsCUITValido(value))
                    {
                        Wpf.Library.Util.ShowWarning(StringTable.Lookup(-210822527), StringTable.Lookup(-210784168));
                        return false;
                    }
                    int number;
                    // Only one other key must parse as an int. The parsed number itself is not
                    // used, since the original text is what gets saved.
                    if (configKey == StringTable.Lookup(-210807390) && !int.TryParse(value, out number))
                    {
                        Wpf.Library.Util.ShowWarning(StringTable.Lookup(-210807411), StringTable.Lookup(-210784132));
                        return false;
                    }
                    OrquestadorParametros.GuardarConfiguracion(configKey, value);
                    return true;
                }
                Wpf.Library.Util.ShowWarning(StringTable.Lookup(-210821015), string.Format(StringTable.Lookup(-210784089), label, minLength));
            }
            return false;
        }

        private void ShowInvoiceNumbers(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a 500 × 660 modal popup that hosts ControlNumerosFactura. Any exception is
                // handed to Util.HandleException.
                Popup popup = Util.CrearPopup(StringTable.Lookup(-210784053), 500, 660, new ControlNumerosFactura(), false, false);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }        
       
        private void RemoveDuplicateSuppliers(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing runs unless the user confirms. The success message appears only if
                // EliminarProveedoresDuplicados returns without throwing.
                if (Util.ShowQuestion("Eliminar proveedores duplicados", "Eliminando duplicados (segun CUIT o nombre). Continuar?"))
                {
                    var estrategias = new OrquestadorEstrategias();
                    estrategias.EliminarProveedoresDuplicados();
                    Wpf.Library.Util.ShowInfo("Eliminar proveedores duplicados", "Operacion realizada con exito");
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #region Márgenes facturas
        private void ShowInvoiceMargins(object sender, RoutedEventArgs e)
        {
            try
            {
                // The false passed to ControlMargenesFactura is the only difference from
                // ShowInvoiceMarginsDetailed, apart from the title.
                Popup popup = Util.CrearPopup(StringTable.Lookup(-210783837), 400, 350, new ControlMargenesFactura(false), false, false);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ShowInvoiceMarginsDetailed(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same 400 × 350 popup as ShowInvoiceMargins, but the control is built with
                // true.
                Popup popup = Util.CrearPopup(StringTable.Lookup(-210783813), 400, 350, new ControlMargenesFactura(true), false, false);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        #endregion

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// The actions Ejecutar runs, one for each case of btnEjecutar_Click, shown by their name.
        /// </summary>
        private void InitializeOptions()
        {
            string[] acciones =
            {
                "Stock.ContrapartidaStock", "Estrategia.EliminarProveedoresDuplicados",
                "Stock.EliminarStock.TodoExceptoPositivoAcero", "Stock.ExceptoPositivoTablet",
                "Stock.EliminarStock.TodosExceptoPositivoAceroNegativoTablet", "Base.GenerarPlantillaFiscalDefault",
                "Base.CrearUpdateIndicesDB", "Categorias.VerificarCategorias", "MELI.EliminarTributos",
                "Desactivar.Modificacion.Articulo.CodBarras", "Desactivar.Modificacion.Articulo.DescripcionResumida",
                "Activar.Modificacion.Articulo.DescripcionResumida", "Desactivar.Modificacion.Articulo.IVAAlicuota",
                "Desactivar.NC.Post.2904.Venta", "SetProductoIVA0Nota.Venta", "UpdateGanancia",
                "Desactivar.Modificacion.Articulo.NombreCodEnvio", "Desactivar.Modificacion.Articulo.Precio",
                "desactivar.modif.articulo.proveedor", "Desactivar.Modificacion.Articulo.Rubro",
                "Desactivar.Modificacion.Articulo.Marca", "desactivar.modif.articulo.unidad",
                "Activar.Productos.Para.Facturar", "Activar.Servicio.de.FacturacionTra",
                "Deactivar.Servicio.de.FacturacionTra", "facErrorSolution", "Deactivar.Facturacion.Tr.Validacion",
                "activafacturacionconcola", "Activar.Facturacion.Reintentos", "activafacturacionconretry",
                "Desactivar.Servicio.De.Facturacion", "activafacturacionasincronica", "activafacturacionporlotes",
                "Activar.Facturacion.Notificaciones", "Primer.Mensaje.Siguiente.SeguridadExtendida",
                "Activar.SeguridadExtendida.Con.Email", "activa.pricecosto.password", "Desactivar.Password.Prices",
                "Desactivar.SeguridadExtendida.Con.Email", "Unificar.ArticulosConCaracterEspecial",
                "Desactivar.Articulo.Clon.Post.Ya.Ingresado", "Activa.Clon.Articulo.Post.Ya.Ingresado.Copy",
                "Activa.Clon.Articulo.Con.Precio", "activa.clon.articulo.stock", "activa.clon.articulo.codigo",
                "activa.clon.articulo.proveedor", "activa.rangos.alicuotas.por.percepcion", "RANGO.ALICUOTAS.ANTERIOR",
                "Activa.DescuentosPoneralesCaba", "Activa.DescuentosPoneralesCaba.Multi.Valor",
                "Desactivar.DescuentosPoneralesCaba.Multi.Valor", "activa.descuentos.por.cliente",
                "activa.descuentos.por.rubro", "activa.descuentos.por.marca", "activa.descuentos.por.cantidad",
                "activa.descuentos.por.medio.pago", "activa.descuentos.por.sucursal", "activa.codigos.alternativos",
                "path.copia.clientes", "activa.actualizador.imagenes.ftp", "Regenerar.Codigos.Productos",
                "activa.muestra.costo.listado", "activa.muestra.stock.listado", "fechactualizacioncambio",
                "activa.fecha.vencimiento", "activa.id.externo.formato.sucursal", "desactiva.id.interno",
                "activa.remito.a.consultar.pagar", "activa.cae.seleccion", "Activa.Aplica.Bonificacion",
                "Desactiva.Aplica.Bonificacion", "pagosqr", "activa.sales.historico", "activa.envia.transferencias",
                "movstock.depositovideo", "activar.agrega.factura.colppy.rs", "Activa.Vendedor.Historico",
                "activar.ocultar.mensaje.driver.fiscal", "activar.oculta.mensaje.driver", "Update.Costos.Detalles",
                "activa.validar.saldocuentacorriente.disponible", "activa.recargo.en.ctacte",
                "transferencias.en.transito", "remito.solo.duenio", "soloprodsconstock", "Setea.Moto.Codigo.Barras",
                "calculadtoafinal", "zebra.fuente.codigo.chica", "Desactivar.Opciones.Impresora.Zebra.TGH263DPro",
                "activa.prodscompra.listado", "activa.prodscompra.listado.cantidad", "observaciones.en.factura",
                "numero.factura.f5.abc", "Depurar.Codigos.Ean", "Agregar.Columna.Sucursal.Comprobantes",
                "mantiene.precioventa.sucursales", "Configura.SearchAndBuy", "activa.envia.fisico.comprobante",
                "activa.nc.por.fecha", "Agregar.CodBarrasBulto.En.Producto", "activa.pintureria",
                "retencion.por.monto", "activar.autenticacion.adminarea", "Desactiva.Area.Mayorista.QA",
                "muestraduenioenlistado", "duenio.franquicia.ocultar", "Desactivar.Duenio.Franquicia.Ocultar",
                "Activa.Porcentaje.Utilidad.Reporte.Facturas", "Desactivar.Porcentaje.Utilidad.Reporte.Facturas",
                "activa.focus.en.grilla", "Desactiva.Parametro.Focus.EnGrilla.Despues.Incluir",
                "activar.autenticacion.adminpint", "activa.colppy.asientos", "activa.percepretenciones",
                "Limpiar.Log.Sincronizacion", "Limpiar.Log.Auditoria", "Activa.Validar.Max.Porc.Pago.Negativo",
                "activa.reporte.migra", "activa.transferencias.ingreso.manual", "ruta.exportacion.reportes",
                "nombre.comandera", "copias.comandera.f5", "Agregar.Lp.Precios.Post.Ingreso",
                "zebra.codigo.barras.fino", "Impresora.Deseleccionar.Zebra.GK420d", "juki.remito", "epson.remito",
                "hasar.remito", "Unificar.Tablas.Facturacion", "activa.impresion.ticket.regalo",
                "activa.bancos.receipts", "Desactiva.Bancos.Por.Recibos", "Generar.Cierre.Shopping",
                "Reenviar.Cierre.Shopping", "Verificar.Cierre.Shopping", "email.cierre.shopping",
                "muestra.rc.rango.fechas", "Desactiva.Muestra.RC.RangoFechas", "activa.percepciones.iibb",
                "activa.retenciones.ganancias", "activa.retenciones.iva", "activa.retenciones.suss"
            };
            // Each action name is used as both Nombre and Descripcion. ToList gives the combo a
            // fixed list that does not re-run the projection.
            cmbAcciones.ItemsSource = acciones.Select(a => new ElleVex.Modelo.Entities.ValueObjects.Accion { Nombre = a, Descripcion = a }).ToList();
        }

        /// <summary>
        /// The stored settings are read again, so the screen and its actions see the current ones.
        /// </summary>
        private void LoadConfiguration()
        {
            Cache.RecargarConfiguraciones();
        }

        /// <summary>
        /// Registers a service in the services table (hermod). False when the database refuses it.
        /// </summary>
        private bool ServicioAdd(string nombre, string valor, int tipo = 0, string parametro = null)
        {
            // The anonymous object's property names match the @nombre, @valor, @tipo and
            // @parametro placeholders. tipo defaults to 0 and parametro defaults to null. The
            // result is whatever EjecutarScriptNoCatch returns.
            return OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO hermod (nombre, valor, tipo, parametro) VALUES (@nombre, @valor, @tipo, @parametro)",
                new { nombre, valor, tipo, parametro }, true);
        }

        #region Cierre shopping

        /// <summary>
        /// EnviarCierre writes these two setting keys, and ReenviarCierre and VerificarCierre read
        /// them.
        /// </summary>
        private const string ClaveUltimoCierre = "cierre.shopping.ultimo";
        private const string ClaveFechaUltimoCierre = "cierre.shopping.fecha";

        /// <summary>
        /// The whole day's sales, mailed to the shopping centre's closing address.
        /// </summary>
        private void GenerarCierreCompleto()
        {
            // Passes today's date as both the start and the end of the range.
            EnviarCierre(DateTime.Today, DateTime.Today, "Cierre completo");
        }

        /// <summary>
        /// The day's sales up to now.
        /// </summary>
        private void GenerarCierreParcial()
        {
            // The range runs from today's date to the current time.
            EnviarCierre(DateTime.Today, DateTime.Now, "Cierre parcial");
        }

        /// <summary>
        /// Sends the last closing again.
        /// </summary>
        private void ReenviarCierre()
        {
            // The stored text is sent again unchanged. Sales made after the original send are not
            // included, because nothing is recomputed.
            string ultimo = OrquestadorParametros.GetConfig(ClaveUltimoCierre);
            if (string.IsNullOrEmpty(ultimo))
                throw new ApplicationException("No hay un cierre enviado para reenviar.");
            EnviarEmailCierre(ultimo);
        }

        /// <summary>
        /// Tells when the last closing was sent.
        /// </summary>
        private void VerificarCierre()
        {
            string fecha = OrquestadorParametros.GetConfig(ClaveFechaUltimoCierre);
            // Shows the stored send time as saved, or a fixed message when no closing was ever
            // sent.
            Util.ShowInfo("Cierre Shopping", string.IsNullOrEmpty(fecha) ? "No se envió ningún cierre." : "Último cierre enviado: " + fecha);
        }

        /// <summary>
        /// Throws before doing anything when no closing email address is configured, and throws
        /// when ObtenerVentas reports an error. The closing and its time are saved only after the
        /// email call returns, so a failed send leaves the previous closing as the one to resend.
        /// </summary>
        private void EnviarCierre(DateTime desde, DateTime hasta, string titulo)
        {
            if (string.IsNullOrEmpty(Cache.Configuraciones.emailCierreIRSA))
                throw new ApplicationException("Configure el email del cierre (email.cierre.shopping).");

            var ventas = new OrquestadorEstrategias().ObtenerVentas(desde, hasta, false);
            if (ventas.HuboError)
                throw new ApplicationException(ventas.Mensaje, ventas.Excepcion);

            // Sum over an empty sales list gives 0, shown as 0.00. For example, "Cierre parcial"
            // sent at 18:30 with sales of 1200 and 345.5 gives "Cierre parcial del día <date>
            // (18:30): 1,545.50". The separators of N2 follow the current culture.
            string cierre = string.Format("{0} del día {1} ({2}): {3}", titulo, desde.ToString(BaseUtil.FormatoFecha), DateTime.Now.ToString("HH:mm"),
                ventas.Valores.Sum(v => v.Importe).ToString("N2"));
            EnviarEmailCierre(cierre);

            OrquestadorParametros.GuardarConfiguracion(ClaveUltimoCierre, cierre);
            OrquestadorParametros.GuardarConfiguracion(ClaveFechaUltimoCierre, DateTime.Now.ToString(BaseUtil.FormatoFecha + " HH:mm"));
        }

        private void EnviarEmailCierre(string cierre)
        {
            // The subject always carries today's date, so a resent closing shows the day it was
            // resent rather than the day it covers.
            EmailHelper.SendEmail(new Email
            {
                FriendlyFrom = Cache.Configuraciones.emailFriendlyFrom,
                AddressesTo = Cache.Configuraciones.emailCierreIRSA,
                HtmlMessage = cierre,
                Subject = EmailHelper.Subject("Cierre Shopping - " + DateTime.Today.ToString(BaseUtil.FormatoFecha))
            });
        }

        #endregion
    }
}
