/*
 * Makes backups and restores of the point-of-sale database and runs small schema and maintenance
 * helpers against it. RealizarBackup puts the backup in a Backups folder next to the application.
 * With a SQL Server configured, the server first writes a .bak file into
 * Cache.Configuraciones.backup, and that file is then copied or zipped into the Backups folder.
 * Otherwise the data file is copied. RestoreSQLServerDatabase replaces the PuntoDeVentaTemp
 * database from a .bak file. The static helpers open a fresh connection for each call, and most of
 * them log failures and report them as a bool instead of throwing. State is shared only through
 * BaseUtil, Cache.Configuraciones, GlobalEntities and the zip library's static code page.
 */
using BaseLibrary;
using ElleVex.Entities;
using Dapper;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Has no fields, so every instance behaves the same. The static and instance members share
    /// state only through the globals named above.
    /// </summary>
    public class OrquestadorDB
    {
        #region Funciones publicas

                /// <summary>
                /// Returns the path of the backup written, or null when the SQL Server backup
                /// folder is not configured. compressSQL applies only to the SQL Server branch.
                /// </summary>
                public string RealizarBackup(bool compressSQL = true)
        {
            string carpetaBackups;
            //carpeta backups
            var dir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // The Backups folder is a sibling of the folder holding the running assembly. For
            // example, an assembly in C:\App\bin gives C:\App\Backups. Parent is null when the
            // assembly sits at a drive root, and then this line throws.
            carpetaBackups = Path.Combine(dir.Parent.FullName, "Backups");
            // hh is the 12-hour hour and no AM/PM marker is added. At 14:05 the time part reads
            // "02-05".
            var nombre_backup = string.Format("QualaTix {0}.bak", DateTime.Now.ToString("yyyy-MM-dd hh-mm"));
            if (!Directory.Exists(carpetaBackups))
            {
                Directory.CreateDirectory(carpetaBackups);
            }
            // A non-empty SQLServer setting selects the server branch. Otherwise the database is a
            // local data file.
            if (!string.IsNullOrEmpty(BaseUtil.SQLServer))
            {
                return BackupSQLServerDatabase(carpetaBackups, nombre_backup, compressSQL);
            }
            else
            {
                // compress keeps its default of false here, so the SDF branch always returns the
                // path of a plain .sdf copy, whose name is derived from the .bak name.
                return BackupSDFDatabase(carpetaBackups, nombre_backup);
            }
        }



        /// <summary>
        /// Hace un backup de la base de datos SDF y lo devuelve en la carpeta que se le pasa
        /// </summary>
        /// <param name="carpetaBackups"></param>
        /// <param name="fileName"></param>
        /// <param name="compress">Si es true comprime el archivo resultado</param>
        /// <returns></returns>
        public string BackupSDFDatabase(string carpetaBackups, string fileName, bool compress = false)
        {
            //Determino origen: el archivo de la conexión
            string origen = BaseUtil.ArchivoDatos;
            //compongo destino
            string destino = Path.Combine(carpetaBackups, Path.ChangeExtension(fileName, ".sdf"));
            //Si tengo que comprimir
            if (compress)
            {
                // The zip is named after fileName with its extension changed to .zip, for example
                // "QualaTix 2020-01-01 10-00.zip". The zip entry keeps the database file's name.
                return CompressFile(origen, Path.ChangeExtension(Path.Combine(carpetaBackups, fileName), ".zip"));
            }
            //No comprimo, realizo la copia
            File.Copy(origen, destino, true);

            return destino;

        }

        /// <summary>
        /// Links the database user qualatix to the server login of the same name in the
        /// restored database. A restore from another server leaves that user without a login. Each
        /// statement is tried on its own, and a failure is logged without stopping the other.
        /// </summary>
        public static void FixOrphanedUserPuntoDeVentaTemp()
        {
            // BaseTemp stays set to this name after the method returns. RestoreSQLServerDatabase
            // sets it to master instead.
            BaseUtil.BaseTemp = "PuntoDeVentaTemp";
            // With a local server configured, both statements run over the integrated-security
            // connection. Otherwise they use GlobalEntities.Connection.
            if (!string.IsNullOrWhiteSpace(BaseUtil.SQLServerLocal))
            {
                // Both the older procedure and the newer ALTER USER form are tried. One of them
                // may fail on a given server version while the other still relinks the user.
                EjecutarScriptNoCatchSSPI(@"EXEC sp_change_users_login 'UPDATE_ONE', 'qualatix', 'qualatix'");
                EjecutarScriptNoCatchSSPI(@"ALTER USER qualatix WITH LOGIN = qualatix");
            }
            else
            {
                EjecutarScriptNoCatch(@"EXEC sp_change_users_login 'UPDATE_ONE', 'qualatix', 'qualatix'", log: true);
                EjecutarScriptNoCatch(@"ALTER USER qualatix WITH LOGIN = qualatix", log: true);
            }
        }

        /// <summary>
        /// Restores fileName into the fixed database PuntoDeVentaTemp, dropping any existing copy
        /// first. dbName is used only to take a database offline and back online before that drop.
        /// </summary>
        public void RestoreSQLServerDatabase(string fileName, string sucursalSeleccionada, string dbName)
        {
            // Set before the connection opens, so that code reading BaseTemp sees master while the
            // temporary database is dropped and restored.
            BaseUtil.BaseTemp = "master";
            using (var conn = new SqlConnection(BaseUtil.ConnectionStringOriginal))
            {
                conn.Open();
                // A row comes back only when PuntoDeVentaTemp already exists. The same count later
                // decides whether a failed restore is retried.
                var existeTempCount = conn.Query<int>("SELECT database_id FROM sys.databases where name = 'PuntoDeVentaTemp'").ToList();
                if (existeTempCount.Count > 0)
                {
                   

                    //La base de datos temporal existe, luego la borro
                    try
                    {
                        //Fuerzo el drop de la DB
                        conn.Execute(string.Format("ALTER DATABASE [{0}] SET offline with rollback immediate", dbName.Replace("]", "]]")));
                        // Going offline with rollback immediate ends open sessions. Bringing the
                        // database online again lets DROP DATABASE remove its files, because
                        // dropping an offline database leaves them on disk.
                        conn.Execute(string.Format("ALTER DATABASE [{0}] SET online", dbName.Replace("]", "]]")));
                        // If the first drop fails, the catch block tries the drop once more
                        // without disconnecting sessions. An error there leaves the method
                        // uncaught.
                        conn.Execute(@"DROP DATABASE PuntoDeVentaTemp");
                    }
                    catch
                    {
                        //No reintento
                        conn.Execute(@"DROP DATABASE PuntoDeVentaTemp");
                    }

                }

                
                // This name is the fallback logical data-file name, kept when RESTORE FILELISTONLY
                // fails or lists no data file.
                var defaultDbName = "PuntoDeVenta";
                try
                {
                    // The configured backup folder is the default target for the restored files.
                    var destDir = Cache.Configuraciones.backup;
                    if (!File.Exists(Cache.Configuraciones.backup))
                    {
                        // The text of backup.txt is used as the target folder only when nothing
                        // exists at the configured path and a local server is set.
                        if (!string.IsNullOrWhiteSpace(BaseUtil.SQLServerLocal))
                        {
                            var file = BaseUtil.ArchivoCarpetaCC("backup.txt");
                            if (File.Exists(file))
                            {
                                destDir = File.ReadAllText(file);
                            }
                        }
                    }
                    try
                    {
                       // FILELISTONLY returns one row per file in the backup, and Type "D" marks a
                       // data file. With no such row, FirstOrDefault gives null. The resulting
                       // exception is logged here and the default name is kept.
                       defaultDbName = conn.Query<SQLFileList>(@"RESTORE FILELISTONLY FROM DISK = @fileName", new { fileName })
                                        .Where(f => f.Type == "D")
                                        .FirstOrDefault()
                                        .LogicalName;

                    }
                    catch(Exception ex)
                    {
                        BaseUtil.LogException(ex);
                    }
                    // MOVE puts the data and log files into destDir under fixed names. The log's
                    // logical name is taken as the data name plus "_log", for example
                    // "PuntoDeVenta_log". A timeout of 0 lets the restore run without a time
                    // limit.
                    conn.Execute(@"RESTORE DATABASE PuntoDeVentaTemp FROM DISK = @fileName WITH REPLACE,
                                                MOVE @logicalName TO @mdf,
                                                MOVE @logicalLog TO @ldf", new { fileName, logicalName = defaultDbName, logicalLog = defaultDbName + "_log", mdf = Path.Combine(destDir, "PuntoDeVentaTemp.mdf"), ldf = Path.Combine(destDir, "PuntoDeVentaTemp_log.ldf") }, commandTimeout: 0);
                }
                catch (Exception ex)
                {
                    // The second attempt runs only when PuntoDeVentaTemp existed before this call.
                    // It drops the database and restores again, always into the configured backup
                    // folder. Any error here is logged and rethrown to the caller. An error from
                    // the first attempt when no temporary database existed is logged and rethrown.
                    try
                    {
                        BaseUtil.LogException(ex);
                        //Hubo error lo doy vuelta
                        if (existeTempCount.Count > 0)
                        {
                            // The retry drops the database without taking it offline first. It
                            // uses the configured backup folder even when destDir came from
                            // backup.txt.
                            conn.Execute(@"DROP DATABASE PuntoDeVentaTemp");
                            conn.Execute(@"RESTORE DATABASE PuntoDeVentaTemp FROM DISK = @fileName WITH REPLACE,
                                                MOVE @logicalName TO @mdf,
                                                MOVE @logicalLog TO @ldf", new { fileName, logicalName = defaultDbName, logicalLog = defaultDbName + "_log", mdf = Path.Combine(Cache.Configuraciones.backup, "PuntoDeVentaTemp.mdf"), ldf = Path.Combine(Cache.Configuraciones.backup, "PuntoDeVentaTemp_log.ldf") }, commandTimeout: 0);
                        }
                    }
                    catch (Exception ex1) { BaseUtil.LogException(ex1); throw; }
                    // Rethrows the first-attempt exception. When the retry ran and succeeded, that
                    // exception is only logged.
                    if (existeTempCount.Count == 0)
                    {
                        throw;
                    }
                }
                
            }
        }


        /// <summary>
        /// The server process writes the .bak file, so Cache.Configuraciones.backup must be a
        /// folder that both this program and the server can reach. Returns the final path, or null
        /// after logging when the folder is missing.
        /// </summary>
        public string BackupSQLServerDatabase(string carpetaBackups, string fileName, bool compress = false)
        {

            if (!Directory.Exists(Cache.Configuraciones.backup))
            {
                BaseUtil.LogText("DEBE CONFIGURAR PARAMETRO 'backup' CON LA CARPETA DE BACKUP DE SQL SERVER", true);
                return null;
            }
            using (var conn = new SqlConnection(BaseUtil.ConnectionStringOriginal))
            {
                conn.Open();

                // For example, with a configured folder D:\SQLBackups and the name from
                // RealizarBackup, the server writes D:\SQLBackups\QualaTix ... .bak.
                string backupFile = Path.Combine(Cache.Configuraciones.backup, fileName);
                if (File.Exists(backupFile))
                {
                    // An old file is deleted first because BACKUP TO DISK without INIT appends a
                    // new backup set to an existing file instead of replacing it.
                    File.Delete(backupFile);
                }
                // The source database name is fixed to PuntoDeVenta whatever the connection points
                // at. A timeout of 0 places no limit on long backups.
                var cmdBackup = new SqlCommand(@"BACKUP DATABASE PuntoDeVenta TO DISK = @backupFile", conn) { CommandTimeout = 0 };
                cmdBackup.Parameters.AddWithValue("@backupFile", backupFile);
                cmdBackup.ExecuteNonQuery();
                
                //Si tengo que comprimir
                //Muevo el archivo a la ruta origen sobreescribiendo si existe
                if (compress)
                {
                    // The zip is written directly into carpetaBackups. On this path the
                    // server-side .bak file is left in the configured folder.
                    return CompressFile(backupFile, Path.ChangeExtension(Path.Combine(carpetaBackups, fileName), ".zip"));
                }
                
                var destino = Path.Combine(carpetaBackups, fileName);
                // A copy with overwrite followed by a delete acts as a move that also works across
                // drives and replaces an earlier backup of the same name.
                File.Copy(backupFile, destino, true);
                File.Delete(backupFile);
                return destino;
            }
            
        }

        /// <summary>
        /// Extracts every entry into destinationFolder, then reads the archive a second time only
        /// to collect entry names. Returns the first entry's name when entryFileNameOnly is true,
        /// the last entry's name otherwise, and an empty string for an archive with no entries.
        /// </summary>
        public string UncompressFile(string sourceFile, string destinationFolder, bool entryFileNameOnly = false)
        {
            string entryFilename = string.Empty;
            // Switches the library's code page for entry names to 850 only while it still holds 1.
            // The setting is static and lasts for the process, so all later zip work uses it.
            if (ZipConstants.DefaultCodePage == 1)
            {
                ZipConstants.DefaultCodePage = 850;
            }

            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }
            var fz = new FastZip();
            // The null filter extracts all entries. Extraction finishes before the names are read,
            // so entryFileNameOnly does not limit what is written to disk.
            fz.ExtractZip(sourceFile, destinationFolder, null);

            using (FileStream fs = new FileStream(sourceFile,
            FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (ZipInputStream zis = new ZipInputStream(fs))
                {
                    ZipEntry entry = zis.GetNextEntry();
                    while (entry != null)
                    {
                        entryFilename = entry.Name;
                        if (entryFileNameOnly)
                        {
                            return entryFilename;
                        }
                        
                        entry = zis.GetNextEntry();
                    }
                }
            }

            return entryFilename;
        }

        /// <summary>
        /// Comprime un archivo en formato zip
        /// </summary>
        /// <param name="sourceFile">Ruta a archivo original</param>
        /// <param name="destinationFile">Archivo de destino</param>
        public string CompressFile(string sourceFile, string destinationFile)
        {
            //Solo la primera vez 
            if (ZipConstants.DefaultCodePage == 1)
            {
                ZipConstants.DefaultCodePage = 850;
            }

            // FileMode.Create overwrites an existing zip. The archive holds a single entry named
            // after the source file without its folder, and the source is streamed in, so it is
            // never fully held in memory.
            using (var destinationFileStream = new FileStream(destinationFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var zipFileOutputStream = new ZipOutputStream(destinationFileStream))
            {
                // Level 9 is the library's strongest and slowest compression, which matters for
                // large .bak and .sdf files.
                zipFileOutputStream.SetLevel(9);
                using (var sourceFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var fzt = new ZipEntry(Path.GetFileName(sourceFile));
                    fzt.DateTime = DateTime.Now;
                    // The size is set before PutNextEntry so that the library knows the entry
                    // length when it writes the entry header.
                    fzt.Size = sourceFileStream.Length;
                    zipFileOutputStream.PutNextEntry(fzt);
                    sourceFileStream.CopyTo(zipFileOutputStream);
                    sourceFileStream.Close();
                }
                zipFileOutputStream.Finish();
                zipFileOutputStream.Flush();
                zipFileOutputStream.Close();
            }
            return destinationFile;
        }

        /// <summary>
        /// Writes one entry per source file, named by file name only. Two sources with the same
        /// name in different folders therefore give duplicate entry names. An empty sequence yields
        /// a zip with no entries.
        /// </summary>
        public string CompressFiles(IEnumerable<string> sourceFiles, string destinationFile)
        {
            //Solo la primera vez 
            if (ZipConstants.DefaultCodePage == 1)
            {
                ZipConstants.DefaultCodePage = 850;
            }

            using (var destinationFileStream = new FileStream(destinationFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var zipFileOutputStream = new ZipOutputStream(destinationFileStream))
            {
                zipFileOutputStream.SetLevel(9);
                foreach (var source in sourceFiles)
                {
                    using (var sourceFileStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Each file is read whole into a buffer before it is written. Memory use
                        // therefore grows with the largest single file, not with the total of all
                        // files.
                        byte[] buffer = new byte[sourceFileStream.Length];
                        sourceFileStream.Read(buffer, 0, buffer.Length);
                        
                        var fzt = new ZipEntry(Path.GetFileName(source));
                        fzt.DateTime = DateTime.Now;
                        fzt.Size = sourceFileStream.Length;
                        sourceFileStream.Close();
                        zipFileOutputStream.PutNextEntry(fzt);
                        zipFileOutputStream.Write(buffer, 0, buffer.Length);
                        buffer = null;
                    }
                }
                zipFileOutputStream.Finish();
                zipFileOutputStream.Flush();
                zipFileOutputStream.Close();
            }
            return destinationFile;
        }

        /// <summary>
        /// Crea los indices más adecuados para cada tabla
        /// </summary>
        public static void CrearIndicesSDF()
        {
            //Indices en FacturaDescuento
            if (!ExisteIndiceSDF("idxFacturaDescuento"))
            {
                // Each index is created only when ExisteIndiceSDF finds no index of that name.
                // Every check and every CREATE opens its own connection. A failed CREATE is logged
                // and the remaining indexes are still attempted, so the method can be run again
                // safely.
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaDescuento] ON [FacturaDescuento] ([idFactura] ASC)");
            }
            if (!ExisteIndiceSDF("idxFacturaDescuentoDet"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaDescuentoDet] ON [FacturaDescuento] ([idFacturaDetalle] ASC)");
            }

            //Indice de facturaFecha
            if (!ExisteIndiceSDF("idxFacturaFecha"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaFecha] ON [Factura] ([fecha] ASC)");
            }
            if (!ExisteIndiceSDF("idxFacturaOrigen"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaOrigen] ON [Factura] ([origen] ASC)");
            }
            if (!ExisteIndiceSDF("idxFacturaTipo"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaTipo] ON [Factura] ([IDTIPOFACTURA] ASC)");
            }

            if (!ExisteIndiceSDF("idxFacturaNro"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxFacturaNro] ON [Factura] ([numero] ASC)");
            }

            if (!ExisteIndiceSDF("idxProductoCategoria"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxProductoCategoria] ON [Producto]([idCategoria] ASC)");
            }

            if (!ExisteIndiceSDF("idxProductoProveedor"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxProductoProveedor] ON [Producto]([idProveedor] ASC)");
            }

            if (!ExisteIndiceSDF("idxProductoTalle"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxProductoTalle] ON [Producto]([idTalle] ASC)");
            }
            if (!ExisteIndiceSDF("idxProductoColor"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [idxProductoColor] ON [Producto]([idColor] ASC)");
            }


            //Indice para IVA
            if (!ExisteIndiceSDF("IX_IVA"))
            {
                // Index names are looked up regardless of table, so a same-named index on another
                // table also skips creation.
                EjecutarScriptNoCatch("CREATE NONCLUSTERED INDEX IX_IVA ON [FacturaDetalle]([idFactura],[cantidad],[precio],[total],[iva])");
            }

            //Indice para informe Stock
            if (!ExisteIndiceSDF("IX_Stock_fecha"))
            {
                EjecutarScriptNoCatch("CREATE INDEX [IX_Stock_fecha] ON [Stock] ([fecha] ASC, [idTipoStock] ASC)");
            }

            //Indice para GetAperturaCajaEnCurso
            if (!ExisteIndiceSDF("idx_caja"))
            {
                EjecutarScriptNoCatch("CREATE NONCLUSTERED INDEX idx_caja ON Caja ([idFactura])");
            }
            if (!ExisteIndiceSDF("idx_factura"))
            {
                EjecutarScriptNoCatch("CREATE NONCLUSTERED INDEX idx_factura ON Factura ([fecha],[idTipoFactura])");
            }
            if (!ExisteIndiceSDF("idx_pago"))
            {
                EjecutarScriptNoCatch("CREATE NONCLUSTERED INDEX idx_pago ON Pago ([IdFactura])");
            }

            //Creo índices para FacturaDetalle por lentitud en la busqueda
            if (!ExisteIndiceSDF("IX_FD"))
            {
                // Here every column is part of the index key. The SQL Server version keeps only
                // idFactura as key and carries the other columns with INCLUDE.
                EjecutarScriptNoCatch(@"CREATE NONCLUSTERED INDEX IX_FD ON [FacturaDetalle]([idFactura],[cantidad],[idProducto],[precio],[total],[descuento],[iva],[precioSenia])");
            }

            //Creo nuevos indices para mejorar las busquedas
            if (!ExisteIndiceSDF("IX_AperturaCaja"))
            {
                EjecutarScriptNoCatch(@"CREATE NONCLUSTERED INDEX IX_AperturaCaja ON [Caja]([idTipoCaja],[idUsuario],[anulado],[cajaGrande])");
            }
        }

        /// <summary>
        /// Each statement checks sys.indexes by name inside the batch, so rerunning creates only
        /// the missing indexes. Each statement has its own connection, and a failed statement is
        /// logged without stopping the rest.
        /// </summary>
        public static void CrearIndicesSQLServer()
        {
            

            //Indices en FacturaDescuento
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaDescuento') BEGIN CREATE INDEX [idxFacturaDescuento] ON [FacturaDescuento] ([idFactura] ASC) END END");
            // The sys.indexes lookup matches the name on any table in the current database, not
            // just on FacturaDescuento.
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaDescuentoDet') BEGIN CREATE INDEX [idxFacturaDescuentoDet] ON [FacturaDescuento] ([idFacturaDetalle] ASC) END END");


            //Indice de facturaFecha            
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaFecha') BEGIN CREATE INDEX [idxFacturaFecha] ON [Factura] ([fecha] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaOrigen') BEGIN CREATE INDEX [idxFacturaOrigen] ON [Factura] ([origen] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaTipo') BEGIN CREATE INDEX [idxFacturaTipo] ON [Factura] ([IDTIPOFACTURA] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxFacturaNro') BEGIN CREATE INDEX [idxFacturaNro] ON [Factura] ([numero] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxProductoCategoria') BEGIN CREATE INDEX [idxProductoCategoria] ON [Producto]([idCategoria] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxProductoProveedor') BEGIN CREATE INDEX [idxProductoProveedor] ON [Producto]([idProveedor] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxProductoTalle') BEGIN CREATE INDEX [idxProductoTalle] ON [Producto]([idTalle] ASC) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idxProductoColor') BEGIN CREATE INDEX [idxProductoColor] ON [Producto]([idColor] ASC) END END");


            //Indice para IVA
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='IX_IVA') BEGIN CREATE NONCLUSTERED INDEX IX_IVA ON [FacturaDetalle]([idFactura],[cantidad],[precio],[total],[iva]) END END");

            //Indice para informe Stock
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='IX_Stock_fecha') BEGIN CREATE INDEX [IX_Stock_fecha] ON [Stock] ([fecha] ASC, [idTipoStock] ASC) END END");

            //Indice para GetAperturaCajaEnCurso
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idx_caja') BEGIN CREATE NONCLUSTERED INDEX idx_caja ON Caja ([idFactura]) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idx_factura') BEGIN CREATE NONCLUSTERED INDEX idx_factura ON Factura ([fecha],[idTipoFactura]) END END");
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='idx_pago') BEGIN CREATE NONCLUSTERED INDEX idx_pago ON Pago ([IdFactura]) END END");

            //Creo índices para FacturaDetalle por lentitud en la busqueda
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='IX_FD') BEGIN CREATE NONCLUSTERED INDEX IX_FD ON [FacturaDetalle]([idFactura]) INCLUDE([cantidad],[idProducto],[precio],[total],[descuento],[iva],[precioSenia]) END END");

            //Creo nuevos indices para mejorar las busquedas
            EjecutarScriptNoCatch(@"BEGIN IF NOT EXISTS (SELECT *  FROM sys.indexes  WHERE name='IX_AperturaCaja') BEGIN CREATE NONCLUSTERED INDEX IX_AperturaCaja ON [Caja]([idTipoCaja],[idUsuario],[anulado],[cajaGrande]) END END");

        }

        /// <summary>
        /// Each line of sql runs as its own separate statement on a fresh connection, so every line
        /// must be a complete statement. Failures, including those from blank lines, are silently
        /// ignored and the next line still runs.
        /// </summary>
        public static void EjecutarScriptNoCatchMultiline(string sql)
        {
            using (StringReader sr = new StringReader(sql) )
            {
                string tag; 
                while ((tag = sr.ReadLine()) != null)
	            {
                    try
                    {
		                using (IDbConnection conn = GlobalEntities.Connection)
	                    {
	                        conn.Open();
	                        GlobalEntities.Execute(conn, tag);
	                        conn.Close();
	                    }
                    }
                    catch
                    {                    	
                    }
	            }
            }
        }

        /// <summary>
        /// Queries the INFORMATION_SCHEMA.INDEXES view of the data-file engine. Any row means the
        /// name exists. No exception is caught here, so a failed query propagates to
        /// CrearIndicesSDF.
        /// </summary>
        public static bool ExisteIndiceSDF(string nombre)
        {
            bool resultado = false;

            var sql = "SELECT INDEX_NAME FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_Name = @nombre";
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                resultado = conn.Query<string>(sql, new { nombre }).Any();
                conn.Close();
            }
            return resultado;

        }

        /// <summary>
        /// Catches every exception and returns false instead of throwing, logging it unless log is
        /// false. param is passed through to GlobalEntities.Execute as the statement's parameters.
        /// </summary>
        public static bool EjecutarScriptNoCatch(string sql, object param = null, bool log = true)
        {
            try
            {
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    conn.Open();
                    GlobalEntities.Execute(conn, sql, param);
                    conn.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                if (log)
                {
                    BaseUtil.LogException(e);
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the local integrated-security connection string instead of
        /// GlobalEntities.Connection. It always logs failures.
        /// </summary>
        public static bool EjecutarScriptNoCatchSSPI(string sql, object param = null)
        {
            try
            {
                using (IDbConnection conn = new SqlConnection(BaseUtil.ConnectionStringSQLServerLocalSSPI))
                {
                    conn.Open();
                    GlobalEntities.Execute(conn, sql, param);
                    conn.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                BaseUtil.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Probes for the table by selecting from it. Only DbException counts as absent, so a
        /// permission or syntax error also returns false, and other exceptions propagate. The query
        /// reads the table's rows into memory.
        /// </summary>
        public static bool ExisteTabla(string tabla)
        {
            try
            {
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    conn.Open();
                    conn.Query(string.Format("SELECT * FROM {0}", tabla));
                    conn.Close();
                }
                return true;
            }
            catch (System.Data.Common.DbException)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Same probe as ExisteTabla, restricted to one column. Both names are inserted into the
        /// SQL text as given.
        /// </summary>
        public static bool ExisteColumna(string columna, string tabla)
        {
            try
            {
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    conn.Open();
                    conn.Query(string.Format("SELECT {0} FROM {1}", columna, tabla));
                    conn.Close();
                }
                return true;
            }
            catch (System.Data.Common.DbException)
            {
                return false;
            }
        }

        /// <summary>
        /// For example, ("descuento", "decimal(18,2)", "Factura") runs "ALTER TABLE Factura ADD
        /// descuento decimal(18,2)". A failed ALTER is logged and ignored.
        /// </summary>
        public static void AgregarColumnaSiNoExiste(string columna, string type,  string tabla)
        {
            if (!OrquestadorDB.ExisteColumna(columna, tabla))
            {
                OrquestadorDB.EjecutarScriptNoCatch(string.Format("ALTER TABLE {0} ADD {1} {2}", tabla, columna, type));
            }
        }

        /// <summary>
        /// Only database errors give false after logging. Any other exception, such as a bad
        /// connection string format, propagates.
        /// </summary>
        public static bool ConectaOK()
        {
            try
            {
                //Compruebo que me pueda logear en la BD
                using (IDbConnection conn = GlobalEntities.Connection)
                {
                    conn.Open();
                    conn.Close();
                }
                return true;
            }
            catch (System.Data.Common.DbException ex)
            {
                BaseUtil.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Selects each non-annulled product that has no row in Precios_ListaPrecios and adds it to
        /// the price lists one at a time.
        /// </summary>
        public static void AgregarProductosLP()
        {
            IEnumerable<int> ids = null;
            OrquestadorListaPrecios orqLP = new OrquestadorListaPrecios();
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // The query's buffered result is fully read before the connection closes, which is
                // why the ids can be used after the using block.
                ids = conn.Query<int>("select id from producto where id not in (select idproducto from Precios_ListaPrecios) and idUsuarioAnula is null");
                conn.Close();
            }
            if (ids != null)
            {
                foreach (var id in ids)
                {
                    orqLP.AgregarProductoAListasDePrecios(id, false);
                    
                }
            }

            
        }
        #endregion
    }

    /// <summary>
    /// Dapper fills this type by column name from RESTORE FILELISTONLY. Only these three columns
    /// are mapped and the rest of the result is ignored.
    /// </summary>
    public class SQLFileList
    {
        public string LogicalName { get; set; }
        public string PhysicalName { get; set; }
        public string Type { get; set; }
    }
}
