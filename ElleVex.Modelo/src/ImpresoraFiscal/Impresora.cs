/*
 * Sends fiscal receipts, non-fiscal slips, X and Z closures and audit reports to the point-of-sale
 * printer through one of four paths. The public entry points upper-case the connection's brand,
 * look at its model, and call a private method for the legacy Epson driver object, the Epson
 * interface reached through the P/Invoke exports, the legacy Hasar driver object, or the networked
 * Hasar RG3561 driver. Each private method connects, builds the document and then closes or
 * disconnects. Invoice and non-fiscal printing share the static printLock, while closures and
 * audits do not take it. Settings are read from Cache.Configuraciones, and some paths write
 * truncated text back into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using PuntoDeVenta.Hasar;
using FiscalNET;
using PuntoDeVenta.ImpresoraFiscal;
using ElleVex.Modelo.Entities.ValueObjects;
using hfl.argentina;
using Cache = ElleVex.Modelo.Cache;

namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Every member is static except the two transactional-memory download methods, which are
    /// instance methods, so a caller needs an Impresora instance only for those two. Nothing else
    /// in the class keeps per-instance state.
    /// </summary>
    public class Impresora
    {
        /// <summary>
        /// Static and shared by every caller. GetHasar overwrites it with each new ticket before
        /// that ticket's port is opened, including calls that come from the closure and audit
        /// paths, which run outside printLock.
        /// </summary>
        private static HasarTicket _hasarTicket;

        #region Métodos importados desde la DLL de Epson
        /// <summary>
        /// The exports below use stdcall with ANSI strings and return an int status. They take no
        /// connection handle, so the order of ConfigurarVelocidad, ConfigurarPuerto and Conectar
        /// before any document call matters. The callers in this file treat a positive status as an
        /// error code and pass it to ConsultarDescripcionDeError for a readable message.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConfigurarVelocidad(int velocidad);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConfigurarPuerto(string puerto);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Conectar();

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Desconectar();

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Cancelar();

        /// <summary>
        /// The two ref ints receive the major and minor version numbers. The string parameter is
        /// declared as a plain string, and it is not called anywhere in this file.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarVersionDll(string descripcion, int descripcion_largo_maximo, ref int mayor, ref int menor);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirCierreX();

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirCierreZ();

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EstablecerEncabezado(int numero_encabezado, string descripcion);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarEncabezado(int numero_encabezado, string respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EstablecerCola(int numero_cola, string descripcion);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarCola(int numero_cola, string respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EstablecerFechaHora(string fecha_hora);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarFechaHora(string respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirAuditoria(int id_modificador, string desde, string hasta);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Descargar(string desde, string hasta, string directorio_de_descarga);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarDatosCliente(
            string nombre_o_razon_social1, string nombre_o_razon_social2, string domicilio1,
            string domicilio2, string domicilio3, int id_tipo_documento, string numero_documento, 
            int id_responsabilidad_iva);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarComprobanteAsociado(string descripcion);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int AbrirComprobante(int id_tipo_documento);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarTextoExtra(string descripcion);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirItem(
            int id_modificador, string descripcion, 
            string cantidad, string precio, int id_tasa_iva,
            int ii_id, string ii_valor,
            int id_codigo, string codigo, string codigo_unidad_matrix,
            int codigo_unidad_medida);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirTextoLibre(string descripcion);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarAjuste(int id_modificador, string descripcion, string monto, int id_tasa_iva, string codigo_interno);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarOtrosTributos(int codigo_otros_tributos, string descripcion, string monto, 
                        int id_tasa_iva);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CargarPago(
            int id_modificador, int codigo_forma_pago, 
            int cantidad_cuotas, string monto, 
            string descripcion_de_cupones, 
            string descripcion, 
            string descripcion_extra1, 
            string descripcion_extra2
            );

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ImprimirSubtotal();

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CerrarComprobante();

        /// <summary>
        /// The query result comes back through the ref int. The meaning of id_consulta is defined
        /// by the native library, and no caller in this file uses this export.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarEstado(int id_consulta, ref int respuesta);

        /// <summary>
        /// Text results are written into a StringBuilder, and the caller passes the maximum length
        /// the native side may write. ImprimirFacturaEpson2G passes 50 with a buffer of capacity
        /// 50, and GetNroComprobanteAsociado passes 20 with a buffer of capacity 20.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarNumeroComprobanteUltimo(string tipo_de_comprobante, StringBuilder respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarNumeroComprobanteActual(StringBuilder respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarDescripcionDeError(int numero_de_error, StringBuilder respuesta_descripcion, int respuesta_largo_maximo);


        /// <summary>
        /// PruebaFiscalEpson2G starts the log with frame capture turned off and pairs it with
        /// DetenerLog on every exit it has. No other method in this file starts or stops the log.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ComenzarLog(bool incluir_tramas);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int DetenerLog();


        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarTipoComprobanteActual(StringBuilder respuesta, int respuesta_largo_maximo);

        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConsultarNumeroPuntoDeVenta(StringBuilder respuesta, int respuesta_largo_maximo);

        /// <summary>
        /// Sends a raw command string to the printer. DescargarReporteMemoriaTransaccionalEPSON
        /// builds one from pipe-separated fields and checks the int status the same way as the
        /// other exports.
        /// </summary>
        [DllImport("EpsonFiscalInterface.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EnviarComando(string comando);

        #endregion

        /// <summary>
        /// Opens an EpsonTicket on the configured port and speed, with tracing and event logging
        /// only in debug configuration. It throws when the port cannot be opened, and the caller
        /// must call IF_CLOSE.
        /// </summary>
        public static EpsonTicket GetEpson(ConexionImpresora conexionImpresora)
        {
            // A new driver object is created for each call, so no port state carries over between
            // calls. The caller owns the returned ticket and closes it with IF_CLOSE.
            EpsonTicket epson = new EpsonTicket();
            epson.SerialNumber = BaseUtil.SerialFiscal;
            epson.Printer = ConexionImpresora.GetModeloDriver(conexionImpresora.Modelo);
            // Any non-null ImpresoraFiscalDebug value turns on the event handlers and driver
            // tracing, whatever its text. When it is null, the ticket runs without handlers or
            // trace.
            if (Cache.Configuraciones.ImpresoraFiscalDebug != null)
            {
                epson.OnFiscalEvent += printer_OnFiscalEventEpson;
                epson.OnDriverEvent += printer_OnDriverEvent;
                epson.IF_TRACE(true);
            }
            int retorno;

            // IF_OPEN uses the port name and speed straight from the connection. Any nonzero
            // result leads to the exception below, so a caller never receives a ticket whose port
            // failed to open. The exception reaches the public entry point, which logs it and then
            // rethrows it or returns false, depending on the method.
            retorno = epson.IF_OPEN(conexionImpresora.Puerto, conexionImpresora.Velocidad);

            if (retorno != 0)
            {
                //Muestra mensaje indicando imposibilidad de abrir puerto de comunicación fiscal y termina ejecución.
                throw new Exception("No es posible abrir el puerto configurado para la impresora.");
            }
            // The ticket is returned already open. SINCRO, document commands and IF_CLOSE are left
            // to the caller.
            return epson;
        }

        /// <summary>
        /// These two handlers are attached only when debug mode is on. Each turns the printer and
        /// fiscal status words into text through the brand's own mapper, EstadoEpson or
        /// EstadoHasar, and writes that text to the log.
        /// </summary>
        static void printer_OnFiscalEventEpson(ushort PrintError, ushort FiscalError)
        {
            BaseUtil.LogText(EstadoEpson.GetEstado(PrintError, FiscalError), false);
        }
        static void printer_OnFiscalEventHasar(ushort PrintError, ushort FiscalError)
        {
            BaseUtil.LogText(EstadoHasar.GetEstado(PrintError, FiscalError), false);
        }

        /// <summary>
        /// Used by both brands. The DriverError value is written to the log in its default string
        /// form, inside a fixed prefix.
        /// </summary>
        private static void printer_OnDriverEvent(DriverError Error)
        {
            BaseUtil.LogText(string.Format("OnDriverEvent Error: {0}", Error), false);
        }

        /// <summary>
        /// Same as GetEpson for Hasar. The last ticket created is also kept in _hasarTicket.
        /// </summary>
        public static HasarTicket GetHasar(ConexionImpresora conexionImpresora)
        {
            // Follows the same steps as GetEpson, but for the Hasar driver object. The caller
            // closes it with IF_CLOSE.
            HasarTicket hasar = new HasarTicket();
            // The field is assigned before configuration and IF_OPEN, so it also holds a ticket
            // whose opening throws just below.
            _hasarTicket = hasar;
            hasar.SerialNumber = BaseUtil.SerialFiscal;
            hasar.Printer = ConexionImpresora.GetModeloDriver(conexionImpresora.Modelo);

            // The debug condition matches GetEpson. Only the fiscal event handler differs, because
            // it uses the Hasar status mapper.
            if (Cache.Configuraciones.ImpresoraFiscalDebug != null)
            {
                hasar.OnFiscalEvent += printer_OnFiscalEventHasar;
                hasar.OnDriverEvent += printer_OnDriverEvent;
                hasar.IF_TRACE(true);
            }
            int retorno;

            // A nonzero result throws the same message as the Epson path, so the log shows no
            // brand for a port failure.
            retorno = hasar.IF_OPEN(conexionImpresora.Puerto, conexionImpresora.Velocidad);

            if (retorno != 0)
            {
                //Muestra mensaje indicando imposibilidad de abrir puerto de comunicación fiscal y termina ejecución.
                throw new Exception("No es posible abrir el puerto configurado para la impresora.");
            }
            return hasar;
        }

        /// <summary>
        /// This lock object serializes printing of invoices and non-fiscal slips, because each
        /// printer handles one document at a time.
        /// </summary>
        private static object printLock = new object();

        /// <summary>
        /// Returns the printed receipt number as text, or null when the brand matches no case. Each
        /// fiscal path formats its number in its own way, and the Epson 2G path can also return
        /// null or "000ERROR". Exceptions from any path are logged here and rethrown with the
        /// original stack.
        /// </summary>
        public static string ImprimirFactura(ConexionImpresora conexionImpresora, FacturaVO fvo)
        {
            try
            {

                // The lock is held until the chosen path returns or throws, so a second invoice or
                // slip requested from another thread waits for this document to finish. Leaving
                // the block through an exception releases the lock before the catch runs.
                lock (printLock)
                {

                    // The brand is compared in upper case. Models "TM-T900FA" and "SMH/PT-…" use
                    // the newer drivers. An unknown brand returns null.
                    switch (conexionImpresora.Marca.ToUpper())
                    {
                        // Three brand strings share the Epson invoice paths here. CierreZ,
                        // CierreX, AuditoriaF and the non-fiscal methods match only "EPSON" and
                        // "HASAR", so the other brand strings reach their fallback result there.
                        case "EPSON":
                        case "SAMSUNG":
                        case "NCR (MODO EPSON)":
                            {
                                // The Epson 2G path is chosen by exact model equality, while the
                                // Hasar 2G path uses a substring test. The two Epson branches pass
                                // a different boolean to TicketEpson.GetTicketFromFactura.
                                if (conexionImpresora.Modelo == "TM-T900FA")
                                {
                                    return ImprimirFacturaEpson2G(conexionImpresora, TicketEpson.GetTicketFromFactura(fvo, true));
                                }
                                else
                                {
                                    return ImprimirFacturaEpson(conexionImpresora, TicketEpson.GetTicketFromFactura(fvo, false));

                                }
                            }
                        // Two brand strings share the Hasar invoice paths. Like the Epson aliases,
                        // the second one is recognised only here.
                        case "HASAR":
                        case "NCR (MODO HASAR)":
                            {
                                // Any model containing "SMH/PT-" goes through the RG3561 network
                                // driver. That driver takes its address from IPFiscal2G, not from
                                // the connection's port.
                                if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                                {
                                    return ImprimirFacturaHasar2G(conexionImpresora, TicketHasar2G.GetTicketFromFactura(fvo));
                                }
                                else
                                {
                                    return ImprimirFacturaHasar(conexionImpresora, TicketHasar.GetTicketFromFactura(fvo));
                                }
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw;
            }
            // Reached only when no case matched. Every matching branch returns from inside the
            // lock or throws.
            return null;
        }

        /// <summary>
        /// Returns the status from the chosen Z-closure path. Legacy drivers and the Epson 2G
        /// export pass their own int back, the Hasar 2G path returns 0 unless it throws, and any
        /// other brand returns -1. No printLock is taken, so a Z closure can run while a receipt is
        /// printing on another thread.
        /// </summary>
        public static int CierreZ(ConexionImpresora conexionImpresora)
        {
            try
            {
                // Only "EPSON" and "HASAR" are handled here. Any other brand returns -1.
                switch (conexionImpresora.Marca.ToUpper())
                {
                    case "EPSON":
                        {
                            if (conexionImpresora.Modelo == "TM-T900FA")
                            {
                                return CierreZEpson2G(conexionImpresora);
                            }
                            else
                            {
                                return CierreZEpson(conexionImpresora);
                            }
                        }
                    // Only the exact brand "HASAR" reaches the Hasar Z closures. The model test is
                    // the same substring check used for invoices.
                    case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            {
                                return CierreZHasar2G(conexionImpresora);
                            }
                            else
                            {
                                return CierreZHasar(conexionImpresora);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw;
            }

            // Reached for a brand with no case. Exceptions never get here, because the catch
            // rethrows them.
            return -1;
        }

        /// <summary>
        /// Prints the fiscal audit for a date range. Every Epson model, TM-T900FA included, goes
        /// through the legacy EpsonTicket driver here, while Hasar still splits on "SMH/PT-". Like
        /// the closures, it runs without printLock.
        /// </summary>
        public static int AuditoriaF(ConexionImpresora conexionImpresora, DateTime fechaInicio, DateTime fechaFin)
        {
            try
            {
                switch (conexionImpresora.Marca.ToUpper())
                {
                    // There is no model check in this case, unlike CierreZ and CierreX, which send
                    // TM-T900FA to the P/Invoke exports.
                    case "EPSON":
                        {
                            return AuditoriaFEpson(conexionImpresora, fechaInicio, fechaFin);
                        }
                    case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            {
                                return AuditoriaFHasar2G(conexionImpresora, fechaInicio, fechaFin);
                            }
                            else
                            {
                                return AuditoriaFHasar(conexionImpresora, fechaInicio, fechaFin);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw;
            }

            // -1 marks a brand with no audit path. Driver results from the matched paths are
            // passed back unchanged.
            return -1;
        }

        /// <summary>
        /// Follows the same dispatch and error handling as CierreZ, but calls the partial X report,
        /// and also returns -1 for an unlisted brand.
        /// </summary>
        public static int CierreX(ConexionImpresora conexionImpresora)
        {
            try
            {
                switch (conexionImpresora.Marca.ToUpper())
                {
                    case "EPSON":
                        {
                            if (conexionImpresora.Modelo == "TM-T900FA")
                            {
                                return CierreXEpson2G(conexionImpresora);
                            }
                            else
                            {
                                return CierreXEpson(conexionImpresora);
                            }
                        }
                    case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            {
                                return CierreXHasar2G(conexionImpresora);
                            }
                            else
                            {
                                return CierreXHasar(conexionImpresora);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw;
            }

            // As in CierreZ, this line is reached only when the brand matched no case.
            return -1;
        }

        /// <summary>
        /// Prints a gift ticket for a remito. Errors are logged and reported as false rather than
        /// thrown.
        /// </summary>
        public static bool ImprimirDocumentoNoFiscal(ConexionImpresora conexionImpresora, Entities.Remito remito)
        {
            // Errors never leave this method. Exceptions from opening the port, printing or
            // closing are logged, and the caller receives false.
            try
            {
                lock (printLock)
                {
                    // Only "EPSON" and "HASAR" match. Any other brand prints nothing and still
                    // reaches the return of true below.
                    switch (conexionImpresora.Marca.ToUpper())
                    {
                        case "EPSON":
                        {
                            if (conexionImpresora.Modelo == "TM-T900FA")
                            { ImprimirDocumentoNFEpson2G(conexionImpresora, remito);}
                            else ImprimirDocumentoNFEpson(conexionImpresora, remito);
                            break;
                        }
                        case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            { ImprimirDocumentoNFHasar2G(conexionImpresora, remito); }
                            else ImprimirDocumentoNFHasar(conexionImpresora, remito);
                            break;
                        }
                    }
                }
                // True means no exception reached the catch below. The int statuses returned by
                // the P/Invoke exports on the Epson 2G path do not affect this result.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged with BaseUtil.LogException. By then the lock has already
                // been released, because the exception left the lock block.
                BaseUtil.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Prints the petty-cash closing slip for a CajaVO under printLock. A missing nullable
        /// amount or any driver failure is logged, and the method returns false instead of
        /// throwing.
        /// </summary>
        public static bool ImprimirCierreNF(ConexionImpresora conexionImpresora, CajaVO cierreCaja)
        {
            try
            {
                // The same lock as invoices, so a closing slip cannot interleave with a receipt
                // printing on another thread.
                lock (printLock)
                {
                    switch (conexionImpresora.Marca.ToUpper())
                    {
                        case "EPSON":
                        {
                            if (conexionImpresora.Modelo == "TM-T900FA")
                            { ImprimirCierreNFEpson2G(conexionImpresora, cierreCaja); }
                            else ImprimirCierreNFEpson(conexionImpresora, cierreCaja);
                            break;
                        }
                        case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            { ImprimirCierreNFHasar2G(conexionImpresora, cierreCaja); }
                            else ImprimirCierreNFHasar(conexionImpresora, cierreCaja);
                            break;
                        }
                    }
                }
                // As with the gift ticket, an unmatched brand also reaches this true result
                // without printing.
                return true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// An overload that prints the gift ticket straight from a FacturaVO instead of
        /// remito.Factura. On the legacy paths it sends no sync, while the remito overload syncs on
        /// Epson every time and on Hasar when fiscalSINCRO is "true".
        /// </summary>
        public static bool ImprimirDocumentoNoFiscal(ConexionImpresora conexionImpresora, FacturaVO factura)
        {
            try
            {
                lock (printLock)
                {
                    // The brand and model dispatch is identical to the remito overload, and only
                    // the argument type picks the private method.
                    switch (conexionImpresora.Marca.ToUpper())
                    {
                        case "EPSON":
                        {
                            if (conexionImpresora.Modelo == "TM-T900FA")
                            { ImprimirDocumentoNFEpson2G(conexionImpresora, factura); }
                            else ImprimirDocumentoNFEpson(conexionImpresora, factura);
                            break;
                        }
                        case "HASAR":
                        {
                            if (conexionImpresora.Modelo.Contains("SMH/PT-"))
                            { ImprimirDocumentoNFHasar2G(conexionImpresora, factura); }
                            else ImprimirDocumentoNFHasar(conexionImpresora, factura);
                            break;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                return false;
            }
        }

        #region NO FISCAL

        #region EPSON
        /// <summary>
        /// Prints the gift ticket through the P/Invoke exports in a fixed order: speed, port,
        /// connect, open, free text, close, disconnect. The port name has "COM" removed, so "COM3"
        /// is passed as "3". No status is checked, and with no finally block, CerrarComprobante and
        /// Desconectar run only when every earlier step completes.
        /// </summary>
        static void ImprimirDocumentoNFEpson2G(ConexionImpresora conexionImpresora, Entities.Remito remito)
        {
            // Configurar Velocidad 
            ConfigurarVelocidad(conexionImpresora.Velocidad);

            // Configurar Puerto
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            //Conector
            Conectar();


            // Document type 21 is used here to open a non-fiscal document on this driver.
            AbrirComprobante(21);
            // The separator lines are 30 dashes, within the 40-character width used to cut item
            // lines below.
            ImprimirTextoLibre("------------------------------");
            ImprimirTextoLibre("TICKET REGALO");
            ImprimirTextoLibre("------------------------------");
            // remito.Factura is dereferenced after the document is already open, so a remito
            // without an invoice throws with the slip still open.
            ImprimirTextoLibre(string.Format("CORRESPONDE A: {0}", remito.Factura.numero));
            ImprimirTextoLibre("------------------------------");
            // Items print in the order of Detalles, one line each, and no totals or prices appear
            // on the gift ticket.
            foreach (var l in remito.Factura.Detalles)
            {
                // Each line joins quantity and description with one space. For example, quantity 2
                // and "REMERA" give "2 REMERA", and the quantity uses its default string form.
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                // Lines are cut to 40 characters, the width used for this printer.
                if (lineaItem.Length > 40)
                {
                    lineaItem = lineaItem.Substring(0, 40);
                }
                ImprimirTextoLibre(lineaItem);
            }
            ImprimirTextoLibre("------------------------------");
            // When the change text is null or empty, the whole block is skipped and the document
            // closes right after the item separator.
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    // The change text is cut to 80 characters and printed as at most two
                    // 40-character lines. The truncation is written back to the shared
                    // configuration.
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 80)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 80);

                    // For example, a 95-character text is cut to 80 and then printed as characters
                    // 0–39 and 40–79. A 30-character text prints as a single line.
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 40)
                    {
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto.Substring(0, 40));
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto.Substring(40));
                    }
                    else
                    {
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto);
                    }
                    ImprimirTextoLibre("------------------------------");
                }
                catch (Exception ex)
                {
                    // A failure while printing the change text is logged and swallowed, so the
                    // slip is still closed without it.
                    BaseUtil.LogException(ex);
                }
            }
            // The close result is not read, and the disconnect below follows without a check.
            CerrarComprobante();

            Desconectar();
        }

        /// <summary>
        /// Prints the same gift ticket through the legacy Epson driver. GetEpson throws before
        /// anything prints when the port cannot open. NOFISCIERRA and IF_CLOSE run only when every
        /// earlier line succeeds.
        /// </summary>
        static void ImprimirDocumentoNFEpson(ConexionImpresora conexionImpresora, Entities.Remito remito)
        {
            EpsonTicket epson = GetEpson(conexionImpresora);
            // Syncs with the printer before opening the slip, unlike the FacturaVO variant.
            epson.SINCRO();

            // Every NOFISITEM line below goes between this call and NOFISCIERRA at the end of the
            // method.
            epson.NOFISABRE();
            epson.NOFISITEM("------------------------------");
            epson.NOFISITEM("TICKET REGALO");
            epson.NOFISITEM("------------------------------");
            epson.NOFISITEM(string.Format("CORRESPONDE A: {0}", remito.Factura.numero));
            epson.NOFISITEM("------------------------------");
            foreach (var l in remito.Factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 40)
                {
                    lineaItem = lineaItem.Substring(0, 40);
                }
                epson.NOFISITEM(lineaItem);
            }
            epson.NOFISITEM("------------------------------");

            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    // The cut is stored in Cache.Configuraciones, so after the first gift ticket
                    // the text stays at most 80 characters for later prints in the process. A
                    // later Hasar print then cuts it again to 120, which changes nothing.
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 80)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 80);

                    if (Cache.Configuraciones.ticketCambioTexto.Length > 40)
                    {
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto.Substring(0, 40));
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto.Substring(40));
                    }
                    else
                    {
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto);
                    }
                    epson.NOFISITEM("------------------------------");
                }
                catch (Exception ex)
                {
                    // As in the 2G version, a change-text failure is only logged, and the slip
                    // closes normally.
                    BaseUtil.LogException(ex);
                }
            }

            // "T" closes the non-fiscal slip. The port is closed after it.
            epson.NOFISCIERRA("T");


            // IF_CLOSE releases the port that GetEpson opened. It is the last call, with no
            // try/finally around the body.
            epson.IF_CLOSE();
        }


        /// <summary>
        /// Same layout as the remito overload, with the number and lines read directly from the
        /// FacturaVO and no SINCRO before opening.
        /// </summary>
        static void ImprimirDocumentoNFEpson(ConexionImpresora conexionImpresora, FacturaVO factura)
        {
            // The port is opened here. A failure throws before NOFISABRE, and the caller turns it
            // into false.
            EpsonTicket epson = GetEpson(conexionImpresora);
            // NOFISABRE follows the open straight away, with no sync, unlike the remito overload.
            epson.NOFISABRE();
            epson.NOFISITEM("------------------------------");
            epson.NOFISITEM("TICKET REGALO");
            epson.NOFISITEM("------------------------------");
            epson.NOFISITEM(string.Format("CORRESPONDE A: {0}", factura.numero));
            epson.NOFISITEM("------------------------------");
            foreach (var l in factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 40)
                {
                    lineaItem = lineaItem.Substring(0, 40);
                }
                epson.NOFISITEM(lineaItem);
            }
            epson.NOFISITEM("------------------------------");

            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 80)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 80);

                    if (Cache.Configuraciones.ticketCambioTexto.Length > 40)
                    {
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto.Substring(0, 40));
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto.Substring(40));
                    }
                    else
                    {
                        epson.NOFISITEM(Cache.Configuraciones.ticketCambioTexto);
                    }
                    epson.NOFISITEM("------------------------------");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }

            // "T" is the same closing argument used by every legacy Epson non-fiscal slip in this
            // file.
            epson.NOFISCIERRA("T");


            epson.IF_CLOSE();
        }

        /// <summary>
        /// The 2G gift ticket for a FacturaVO, with the same connect, open, print, close and
        /// disconnect order as the remito version. It applies the same 40-character line cut and
        /// the 80/40 change-text split.
        /// </summary>
        static void ImprimirDocumentoNFEpson2G(ConexionImpresora conexionImpresora, FacturaVO factura)
        {
            // Configurar Velocidad 
            ConfigurarVelocidad(conexionImpresora.Velocidad);

            // Configurar Puerto
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            //Conector
            Conectar();

            // The same document type 21 as the remito version, and its status result is not read
            // either.
            AbrirComprobante(21);
            ImprimirTextoLibre("------------------------------");
            ImprimirTextoLibre("TICKET REGALO");
            ImprimirTextoLibre("------------------------------");
            ImprimirTextoLibre(string.Format("CORRESPONDE A: {0}", factura.numero));
            ImprimirTextoLibre("------------------------------");
            foreach (var l in factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 40)
                {
                    lineaItem = lineaItem.Substring(0, 40);
                }
                ImprimirTextoLibre(lineaItem);
            }
            ImprimirTextoLibre("------------------------------");
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 80)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 80);

                    if (Cache.Configuraciones.ticketCambioTexto.Length > 40)
                    {
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto.Substring(0, 40));
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto.Substring(40));
                    }
                    else
                    {
                        ImprimirTextoLibre(Cache.Configuraciones.ticketCambioTexto);
                    }
                    ImprimirTextoLibre("------------------------------");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            // As in the other 2G slips, no finally block guards CerrarComprobante or Desconectar.
            CerrarComprobante();

            Desconectar();
        }

        /// <summary>
        /// Unlike the gift tickets, this slip is wrapped in try/finally. Whatever fails while
        /// building the lines, NOFISCIERRA runs and then IF_CLOSE runs in a nested finally, even
        /// when closing the slip throws. The original exception still propagates to
        /// ImprimirCierreNF, which logs it and returns false.
        /// </summary>
        static void ImprimirCierreNFEpson(ConexionImpresora conexionImpresora, CajaVO cajaCierre)
        {
            // GetEpson is called outside the try, so a failed open throws before there is any slip
            // to close.
            EpsonTicket epson = GetEpson(conexionImpresora);
            try
            {
            epson.NOFISABRE();
            epson.NOFISITEM("------------------------------");
            epson.NOFISITEM("CIERRE CAJA CHICA");
            // The timestamp is the local clock at print time, with two-digit day and month, a
            // four-digit year and 24-hour time, separated as in the format string.
            epson.NOFISITEM(DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            // The branch line appears only when branches are enabled, so the slip is one line
            // shorter otherwise.
            if (Sucursales.Habilitado)
            {
                epson.NOFISITEM(string.Format("Sucursal {0}", Sucursales.ObtenerSucursalActualNombre()));
            }
            // The operator line reads Global.Usuario, so a session with no user throws here, after
            // the slip is open.
            epson.NOFISITEM(Global.Usuario.nombre);
            epson.NOFISITEM("------------------------------");

            // Sales and expense cash come from OrquestadorCaja for this turn's identifier, while
            // the following amounts come from the CajaVO. Each amount uses C2 in the current
            // culture, so the currency symbol and separators follow the machine's settings.
            epson.NOFISITEM(string.Format("Efectivo ventas: {0}", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            epson.NOFISITEM(string.Format("Efectivo egresos: {0}", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            // The cash, credit, debit and cheque amounts are nullable. .Value throws when any of
            // them is empty.
            epson.NOFISITEM(string.Format("Efectivo en caja: {0}", cajaCierre.MontoEfectivo.Value.ToString("C2")));
            epson.NOFISITEM(string.Format("Crédito: {0}", cajaCierre.MontoCredito.Value.ToString("C2")));
            epson.NOFISITEM(string.Format("Debito: {0}", cajaCierre.MontoDebito.Value.ToString("C2")));
            epson.NOFISITEM(string.Format("Cheque: {0}", cajaCierre.MontoCheque.Value.ToString("C2")));
            epson.NOFISITEM(string.Format("NCs cta.cte.: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            // GetTotal(false) supplies the balance line and Diferencia the difference. Both are
            // computed by CajaVO, not here.
            epson.NOFISITEM(string.Format("Saldo: {0}", cajaCierre.GetTotal(false).ToString("C2")));
            epson.NOFISITEM(string.Format("Diferencia: {0}", cajaCierre.Diferencia.ToString("C2")));
            epson.NOFISITEM("------------------------------");
            }
            finally
            {
                try
                {
                    epson.NOFISCIERRA("T");
                }
                finally
                {
                    // This finally runs even when NOFISCIERRA throws, so the port is always handed
                    // back to the next caller.
                    epson.IF_CLOSE();
                }
            }
        }

        /// <summary>
        /// Same content as the legacy closing slip, but with no try/finally. A throw while reading
        /// an amount skips CerrarComprobante and Desconectar, and the exception reaches
        /// ImprimirCierreNF.
        /// </summary>
        static void ImprimirCierreNFEpson2G(ConexionImpresora conexionImpresora, CajaVO cajaCierre)
        {
            // Configurar Velocidad 
            ConfigurarVelocidad(conexionImpresora.Velocidad);

            // Configurar Puerto
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            //Conector
            Conectar();

            // Document type 21 opens the slip as in the 2G gift tickets. Its status is not checked
            // before the text lines.
            AbrirComprobante(21);
            ImprimirTextoLibre("------------------------------");
            ImprimirTextoLibre("CIERRE CAJA CHICA");
            ImprimirTextoLibre(DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            if (Sucursales.Habilitado)
            {
                ImprimirTextoLibre(string.Format("Sucursal {0}", Sucursales.ObtenerSucursalActualNombre()));
            }
            ImprimirTextoLibre(Global.Usuario.nombre);
            ImprimirTextoLibre("------------------------------");

            ImprimirTextoLibre(string.Format("Efectivo ventas: {0}", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            ImprimirTextoLibre(string.Format("Efectivo egresos: {0}", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            ImprimirTextoLibre(string.Format("Efectivo en caja: {0}", cajaCierre.MontoEfectivo.Value.ToString("C2")));
            ImprimirTextoLibre(string.Format("Crédito: {0}", cajaCierre.MontoCredito.Value.ToString("C2")));
            ImprimirTextoLibre(string.Format("Debito: {0}", cajaCierre.MontoDebito.Value.ToString("C2")));
            ImprimirTextoLibre(string.Format("Cheque: {0}", cajaCierre.MontoCheque.Value.ToString("C2")));
            ImprimirTextoLibre(string.Format("NCs cta.cte.: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            ImprimirTextoLibre(string.Format("Saldo: {0}", cajaCierre.GetTotal(false).ToString("C2")));
            ImprimirTextoLibre(string.Format("Diferencia: {0}", cajaCierre.Diferencia.ToString("C2")));
            ImprimirTextoLibre("------------------------------");
            // The close and the disconnect below run only when every line above succeeded.
            CerrarComprobante();

            Desconectar();
        }
        #endregion

        #region HASAR
        /// <summary>
        /// Prints the closing slip on the networked Hasar driver. It connects to
        /// Cache.Configuraciones.IPFiscal2G, so the port and speed in conexionImpresora are not
        /// read here.
        /// </summary>
        static void ImprimirCierreNFHasar2G(ConexionImpresora conexionImpresora, CajaVO cajaCierre)
        {
            // A new driver instance is created for each call. No disconnect call on it appears in
            // this method.
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            // The connection comes first, and timeouts and logging are set only after it succeeds.
            // This order is the same in every RG3561 method in the file.
            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            // Connection timeout is 10 s, and read/write timeout is 25 s. Every call on this
            // driver in the file uses these values.
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            // Every RG3561 method in this file writes to the same "hasar.log" file name.
            dh_rg3561.archivoRegistro("hasar.log");

            dh_rg3561.AbrirDocumento(HasarImpresoraFiscalRG3561.TiposComprobante.ComprobanteNoFiscal);
            // One default AtributosDeTexto instance is reused for every line, so all lines print
            // with the same text attributes.
            var attss = new Hasar_Funcs.AtributosDeTexto();

            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            dh_rg3561.ImprimirTextoGenerico(attss, "CIERRE CAJA CHICA");
            dh_rg3561.ImprimirTextoGenerico(attss, DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            if (Sucursales.Habilitado)
            {
                dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Sucursal {0}", Sucursales.ObtenerSucursalActualNombre()));
            }
            dh_rg3561.ImprimirTextoGenerico(attss, Global.Usuario.nombre);
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");

            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Efectivo ventas: {0}", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Efectivo egresos: {0}", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Efectivo en caja: {0}", cajaCierre.MontoEfectivo.Value.ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Crédito: {0}", cajaCierre.MontoCredito.Value.ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Debito: {0}", cajaCierre.MontoDebito.Value.ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Cheque: {0}", cajaCierre.MontoCheque.Value.ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("NCs cta.cte.: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Saldo: {0}", cajaCierre.GetTotal(false).ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("Diferencia: {0}", cajaCierre.Diferencia.ToString("C2")));
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");


            // CerrarDocumento is reached only when every text line succeeded, because there is no
            // finally block here.
            dh_rg3561.CerrarDocumento();
        }
        /// <summary>
        /// The legacy Hasar closing slip, with the same lines and the same try/finally shape as the
        /// Epson legacy slip. CloseNonFiscalReceipt and IF_CLOSE run whatever fails while printing.
        /// </summary>
        static void ImprimirCierreNFHasar(ConexionImpresora conexionImpresora, CajaVO cajaCierre)
        {
            // The port is opened outside the try, so an open failure throws before any slip exists
            // to close.
            HasarTicket hasar = GetHasar(conexionImpresora);
            try
            {
            // The sync runs only when the setting is the text "true", in any case.
            if (!string.IsNullOrEmpty(Cache.Configuraciones.fiscalSINCRO) && Cache.Configuraciones.fiscalSINCRO.ToLower() == "true")
                hasar.Sincro();
            // With sync switched off, the receipt opens straight after GetHasar.
            hasar.OpenNonFiscalReceipt();
            // Every non-fiscal text line on the legacy Hasar driver passes "0" as the second
            // argument.
            hasar.PrintNonFiscalText("------------------------------", "0");
            hasar.PrintNonFiscalText("CIERRE CAJA CHICA", "0");
            hasar.PrintNonFiscalText(DateTime.Now.ToString("dd/MM/yyyy HH:mm"), "0");
            if (Sucursales.Habilitado)
            {
                hasar.PrintNonFiscalText(string.Format("Sucursal {0}", Sucursales.ObtenerSucursalActualNombre()), "0");
            }
            hasar.PrintNonFiscalText(Global.Usuario.nombre, "0");
            hasar.PrintNonFiscalText("------------------------------", "0");

            hasar.PrintNonFiscalText(string.Format("Efectivo ventas: {0}", OrquestadorCaja.ObtenerEfectivoVentasPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Efectivo egresos: {0}", OrquestadorCaja.ObtenerEfectivoEgresosPorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Efectivo en caja: {0}", cajaCierre.MontoEfectivo.Value.ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Crédito: {0}", cajaCierre.MontoCredito.Value.ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Debito: {0}", cajaCierre.MontoDebito.Value.ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Cheque: {0}", cajaCierre.MontoCheque.Value.ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("NCs cta.cte.: {0}", OrquestadorCaja.ObtenerNCCtaCtePorTurnoDeCaja(cajaCierre.Identificador).ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Saldo: {0}", cajaCierre.GetTotal(false).ToString("C2")), "0");
            hasar.PrintNonFiscalText(string.Format("Diferencia: {0}", cajaCierre.Diferencia.ToString("C2")), "0");
            hasar.PrintNonFiscalText("------------------------------", "0");
            }
            finally
            {
                try
                {
                    hasar.CloseNonFiscalReceipt();
                }
                finally
                {
                    hasar.IF_CLOSE();
                }
            }
        }

        /// <summary>
        /// The legacy Hasar gift ticket for a remito. Sync is optional here, and item and
        /// change-text lines are cut at 120 characters instead of Epson's 40 and 80. Without
        /// try/finally, CloseNonFiscalReceipt and IF_CLOSE run only when every line succeeds.
        /// </summary>
        static void ImprimirDocumentoNFHasar(ConexionImpresora conexionImpresora, Entities.Remito remito)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);
            if (!string.IsNullOrEmpty(Cache.Configuraciones.fiscalSINCRO) && Cache.Configuraciones.fiscalSINCRO.ToLower() == "true")
                hasar.Sincro();
            // The receipt opens after the optional sync and before any text, and everything below
            // stays inside it until CloseNonFiscalReceipt.
            hasar.OpenNonFiscalReceipt();
            hasar.PrintNonFiscalText("------------------------------", "0");
            hasar.PrintNonFiscalText("TICKET REGALO", "0");
            hasar.PrintNonFiscalText("------------------------------", "0");
            hasar.PrintNonFiscalText(string.Format("CORRESPONDE A: {0}", remito.Factura.numero), "0");
            hasar.PrintNonFiscalText("------------------------------", "0");
            // For example, a 130-character line keeps its first 120 characters. Shorter lines
            // print unchanged.
            foreach (var l in remito.Factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                // Hasar lines are cut to 120 characters, wider than Epson's 40.
                if (lineaItem.Length > 120)
                {
                    lineaItem = lineaItem.Substring(0, 120);
                }
                hasar.PrintNonFiscalText(lineaItem, "0");
            }
            hasar.PrintNonFiscalText("------------------------------", "0");
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    // The change text is cut to 120 characters and printed as a single line. The
                    // cut is stored back in the configuration.
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 120)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 120);

                    // The text is not split as on Epson, so up to 120 characters go out in one
                    // PrintNonFiscalText call.
                    hasar.PrintNonFiscalText(Cache.Configuraciones.ticketCambioTexto, "0");
                    hasar.PrintNonFiscalText("------------------------------", "0");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            // The close and the port release are the last two steps, in that order.
            hasar.CloseNonFiscalReceipt();
            hasar.IF_CLOSE();
        }

        /// <summary>
        /// Same layout as the remito overload, read straight from the FacturaVO. No sync is sent,
        /// even when fiscalSINCRO is "true".
        /// </summary>
        static void ImprimirDocumentoNFHasar(ConexionImpresora conexionImpresora, FacturaVO factura)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);
            // The receipt opens immediately after GetHasar, with no sync check.
            hasar.OpenNonFiscalReceipt();
            hasar.PrintNonFiscalText("------------------------------", "0");
            hasar.PrintNonFiscalText("TICKET REGALO", "0");
            hasar.PrintNonFiscalText("------------------------------", "0");
            hasar.PrintNonFiscalText(string.Format("CORRESPONDE A: {0}", factura.numero), "0");
            hasar.PrintNonFiscalText("------------------------------", "0");
            foreach (var l in factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 120)
                {
                    lineaItem = lineaItem.Substring(0, 120);
                }
                hasar.PrintNonFiscalText(lineaItem, "0");
            }
            hasar.PrintNonFiscalText("------------------------------", "0");
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 120)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 120);

                    hasar.PrintNonFiscalText(Cache.Configuraciones.ticketCambioTexto, "0");
                    hasar.PrintNonFiscalText("------------------------------", "0");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            hasar.CloseNonFiscalReceipt();
            hasar.IF_CLOSE();
        }

        /// <summary>
        /// The network Hasar gift ticket. The connection comes from IPFiscal2G, and the text limits
        /// are the same 120 characters as the legacy Hasar path. It prints the remito's invoice
        /// number and lines.
        /// </summary>
        static void ImprimirDocumentoNFHasar2G(ConexionImpresora conexionImpresora, Entities.Remito remito)
        {
            // A fresh driver instance, as in every RG3561 path, with timeouts and logging
            // configured right after connecting.
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            // The non-fiscal document opens before any text, and CerrarDocumento at the end closes
            // it with no try/finally between them.
            dh_rg3561.AbrirDocumento(HasarImpresoraFiscalRG3561.TiposComprobante.ComprobanteNoFiscal);
            var attss = new Hasar_Funcs.AtributosDeTexto();


            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            dh_rg3561.ImprimirTextoGenerico(attss, "TICKET REGALO");
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("CORRESPONDE A: {0}", remito.Factura.numero));
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            foreach (var l in remito.Factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 120)
                {
                    lineaItem = lineaItem.Substring(0, 120);
                }
                dh_rg3561.ImprimirTextoGenerico(attss, lineaItem);
            }
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 120)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 120);

                    dh_rg3561.ImprimirTextoGenerico(attss, Cache.Configuraciones.ticketCambioTexto);
                    dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            // Closing happens only when every line above succeeded.
            dh_rg3561.CerrarDocumento();
        }

        /// <summary>
        /// Same as the remito overload, but reads the number and details directly from the
        /// FacturaVO.
        /// </summary>
        static void ImprimirDocumentoNFHasar2G(ConexionImpresora conexionImpresora, FacturaVO factura)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            dh_rg3561.AbrirDocumento(HasarImpresoraFiscalRG3561.TiposComprobante.ComprobanteNoFiscal);
            var attss = new Hasar_Funcs.AtributosDeTexto();


            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            dh_rg3561.ImprimirTextoGenerico(attss, "TICKET REGALO");
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            dh_rg3561.ImprimirTextoGenerico(attss, string.Format("CORRESPONDE A: {0}", factura.numero));
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            foreach (var l in factura.Detalles)
            {
                string lineaItem = string.Format("{0} {1}", l.cantidad, l.descripcion);
                if (lineaItem.Length > 120)
                {
                    lineaItem = lineaItem.Substring(0, 120);
                }
                dh_rg3561.ImprimirTextoGenerico(attss, lineaItem);
            }
            dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
            if (!string.IsNullOrEmpty(Cache.Configuraciones.ticketCambioTexto))
            {
                try
                {
                    if (Cache.Configuraciones.ticketCambioTexto.Length > 120)
                        Cache.Configuraciones.ticketCambioTexto = Cache.Configuraciones.ticketCambioTexto.Substring(0, 120);

                    dh_rg3561.ImprimirTextoGenerico(attss, Cache.Configuraciones.ticketCambioTexto);
                    dh_rg3561.ImprimirTextoGenerico(attss, "------------------------------");
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                }
            }
            dh_rg3561.CerrarDocumento();
        }
        #endregion
        #endregion

        #region FISCAL
        /// <summary>
        /// Prints a fiscal receipt through the legacy Epson driver: sync, FACTABRE, items,
        /// perceptions, payments, trailer legend, FACTCIERRA, then reading the number. An exception
        /// inside the try is logged and cancels the receipt, and the method then returns an empty
        /// string, because the number is read only after the close.
        /// </summary>
        private static string ImprimirFacturaEpson(ConexionImpresora conexionImpresora, TicketEpson ticket)
        {
            EpsonTicket epson = GetEpson(conexionImpresora);
            // Starts empty and is filled from the printer's reply after FACTCIERRA, and it is what
            // ImprimirFactura returns.
            string retorno = string.Empty;

            // SINCRO runs before the try, so a failure there skips FACTCANCEL and IF_CLOSE and
            // propagates to ImprimirFactura.
            epson.SINCRO();

            try
            {
                // An empty buyer name or address line 1 is printed as "Consumidor Final", so those
                // printer fields are never blank.
                epson.FACTABRE(ticket.TipoDocFiscal.ToString(), ticket.TipoSalidaImpresora.ToString(), ticket.LetraDocFiscal.ToString(), ticket.CantidadCopias, ticket.TipoFormulario.ToString(), ticket.TamañoCaracteres.ToString(), ticket.TipoIvaEmisor.ToString(), ticket.TipoIvaComprador.ToString(),
                    string.IsNullOrEmpty(ticket.NombreCompradorL1) ? "Consumidor Final" : ticket.NombreCompradorL1, ticket.NombreCompradorL2,
                    ticket.TipoDocComprador.ToString(), ticket.NumDocComprador, "N",
                    string.IsNullOrEmpty(ticket.DomicilioCompradorL1) ? "Consumidor Final" : ticket.DomicilioCompradorL1, ticket.DomicilioCompradorL2, ticket.DomicilioCompradorL3,
                    ticket.TextovariableL1, ticket.TextovariableL2, "C");

                // Items go out in ticket order, each as one FACTITEM call carrying its rate as a
                // fraction.
                PonerItemsFactura(ticket.Items, epson, ticket.LetraDocFiscal);

                // All perceptions are summed and rounded to 2 decimals into one "PERCEP IIBB"
                // line. They are printed only when gross-income sales are enabled.
                if (Cache.Configuraciones.IngresosBrutosVentas && ticket.Percepciones.Count > 0)
                {
                    epson.FACTPERCEP("PERCEP IIBB", "I", Convert.ToDouble(Math.Round(ticket.Percepciones.Sum(p => p.Value), 2)));
                }

                // Payments follow the items and the optional perception line. Each one carries its
                // own operation code from Pago.Operacion.
                PonerPagosFactura(ticket.Pagos, epson);

                // The legend flags are tested in the order CABA, Buenos Aires, Mendoza. The first
                // one set wins, so with two enabled only the earlier region's lines are written.
                if (Cache.Configuraciones.UtilizarLeyendaFiscalCABA)
                {
                    PonerLeyendaDefensaConsumidor(epson);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalBA)
                {
                    PonerLeyendaDefensaConsumidorBA(epson);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalMendoza)
                {
                    PonerLeyendaDefensaConsumidorMendoza(epson);
                }
                else
                {
                    // Trailer lines 11–13 are cleared when no regional legend applies, so a legend
                    // left stored in the printer is not printed.
                    epson.PONEENCABEZADO(11, string.Empty);
                    epson.PONEENCABEZADO(12, string.Empty);
                    epson.PONEENCABEZADO(13, string.Empty);
                }
                // The close uses the same type and letter as FACTABRE, plus "FINAL".
                epson.FACTCIERRA(ticket.TipoDocFiscal.ToString(), ticket.LetraDocFiscal.ToString(), "FINAL");
                

                // Field 3 of the last reply is tried first. The status query runs only when that
                // field is empty.
                retorno = epson.IF_READ(3);

                // An empty field 3 is the only trigger for the status query below. Any non-empty
                // text, error text included, is returned as the number.
                if (retorno.Length == 0)
                {
                    try
                    {
                        // Which status field holds the receipt number depends on document type and
                        // letter. It is field 12 or 5, or 11 or 7 when there is no letter.
                        int retornar = ticket.TipoDocFiscal == TipoDocFiscalEpson.M ? 12 : 5;
                        if (ticket.LetraDocFiscal == TipoLetraDocFiscalEpson.X)
                        {
                            retornar = ticket.TipoDocFiscal == TipoDocFiscalEpson.M ? 11 : 7;
                        }
                        // ESTADO("A") requests a status reply, and the IF_READ calls that follow
                        // read fields from it instead of from the closing reply.
                        epson.ESTADO("A");
                        retorno = epson.IF_READ(retornar);
                        // A reply containing "ERROR" is read once more, from the same field. Any
                        // exception during this lookup is swallowed, and the receipt stays
                        // printed.
                        if (!string.IsNullOrEmpty(retorno) && retorno.ToUpper().Contains("ERROR"))
                        {
                            retorno = epson.IF_READ(retornar);
                        }
                        
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR EPSON - CANCELANDO COMPROBANTE", true);
                BaseUtil.LogException(ex);
                // The receipt is cancelled only for exceptions thrown by the driver calls above.
                // The port is closed afterwards in every case.
                epson.FACTCANCEL();
            }
            // IF_CLOSE runs after both the success path and the cancel path, but not when
            // FACTCANCEL or the logging itself throws.
            epson.IF_CLOSE();
            return retorno;
        }

        /// <summary>
        /// Prints a fiscal receipt through the P/Invoke exports and returns its number padded to 8
        /// digits. It returns null when the client data or the opening fails, and "000ERROR" after
        /// an exception. The order is speed, port, connect, cancel, client, associated voucher,
        /// open, items, discounts, tributes, subtotal, payments, legends, close, number query,
        /// disconnect.
        /// </summary>
        private static string ImprimirFacturaEpson2G(ConexionImpresora conexionImpresora, TicketEpson ticket)
        {
            // Configurar Velocidad 
            ConfigurarVelocidad(conexionImpresora.Velocidad);

            // Configurar Puerto
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            //Conector
            var retorno = Conectar();

            // The receipt number buffer. It is filled by ConsultarNumeroComprobanteActual and then
            // by the last-number query, both limited to 50 characters.
            StringBuilder resNro = new StringBuilder(50);

            // Cancelar runs before any client data is loaded. Its result goes into re and is not
            // inspected.
            var re = Cancelar();

            // Amounts and quantities below are formatted with this culture so the decimal
            // separator is always a dot, whatever the machine's regional settings are.
            var enUs = new System.Globalization.CultureInfo("en-US");
            try
            {

                // The buyer's IVA category is mapped to the 2G enum first, because the document
                // code below and the net-price rule for items both depend on it.
                TipoIVAEpson2G tipoIvaComprador = ticket.GetTipoIvaComprador2G(ticket.TipoIvaComprador);
                // The buyer's document type code sent to the printer: 0 when the buyer is a final
                // consumer with document number 20000000001, 3 for a CUIT, and 1 for anything
                // else.
                int cuit = tipoIvaComprador == TipoIVAEpson2G.ConsumidorFinal && ticket.NumDocComprador == "20000000001" ? 0 : ticket.TipoDocComprador == TipoDocumentoEpson.CUIT ? 3 : 1;
                retorno = CargarDatosCliente(
                    string.IsNullOrEmpty(ticket.NombreCompradorL1) ? "Consumidor Final" : ticket.NombreCompradorL1, "",
                    string.IsNullOrEmpty(ticket.DomicilioCompradorL1) ? "Consumidor Final" : ticket.DomicilioCompradorL1,
                    ticket.DomicilioCompradorL2 ?? "", ticket.DomicilioCompradorL3 ?? "",
                    cuit,
                    ticket.NumDocComprador != "20000000001" ? ticket.NumDocComprador : "",
                    (tipoIvaComprador.GetHashCode() )
                    );

                // A positive return from the DLL is an error code. The receipt is not opened, and
                // the method returns null without a number.
                if (retorno > 0)
                {
                    //error al cargar datos del cliente.
                    StringBuilder resDesc = new StringBuilder(500);

                    // The description buffer and its limit are both 500. This early return skips
                    // the Desconectar call at the end of the method.
                    ConsultarDescripcionDeError(retorno, resDesc, 500);
                    BaseUtil.LogText("Error EPSON fiscal: " + resDesc.ToString(), true);
                    return null;
                }

                // The 2G type code depends on the document code computed above, as well as the
                // ticket's type and letter. The same call is repeated for the final number query.
                var tipoDocFiscal2G = ticket.GetTipoDocFiscal2G(cuit, ticket.TipoDocFiscal, ticket.LetraDocFiscal);
                // Types "81" and "112" need an associated voucher loaded before AbrirComprobante.
                // The next number of the same type is used for it.
                if (tipoDocFiscal2G == "81" || tipoDocFiscal2G == "112")
                {
                    // GetNroComprobanteAsociado queries the printer's point of sale and last
                    // number, so it has to run after Conectar. The result of
                    // CargarComprobanteAsociado is not checked.
                    CargarComprobanteAsociado(GetNroComprobanteAsociado(tipoDocFiscal2G));
                }

                // Document type 3 is used for TipoDocFiscalEpson.M, and 2 for every other type.
                retorno = AbrirComprobante(ticket.TipoDocFiscal == TipoDocFiscalEpson.M ? 3 : 2);
                // A positive result from the opening starts the Z-closure check. Zero or a
                // negative value continues to the item loop.
                if (retorno > 0)
                {
                    //error al abrir comprobante
                    //verifico si es dia fiscal cerrado, si es asi hago el Cierre Z
                    StringBuilder resDesc = new StringBuilder(500);
                    ConsultarDescripcionDeError(retorno, resDesc, 500);
                    // The error text is searched for "cierre z", in lower case, to detect that the
                    // fiscal day has expired. Only then is a Z closure run and the opening retried
                    // once. Any other opening error is logged, and the method returns null.
                    if (resDesc.ToString().ToLower().Contains("cierre z"))//Se vencio al dia fiscal (24Hs)
                    {
                        BaseUtil.LogText("Error EPSON fiscal: " + resDesc.ToString(), true);

                        //Hago el cierre Z
                        ImprimirCierreZ();

                        //Luego intento nuevamente abrir el comprobante
                        retorno = AbrirComprobante(ticket.TipoDocFiscal == TipoDocFiscalEpson.M ? 3 : 2);
                        // If the retry also fails, the error is logged and null is returned. On
                        // success, the flow rejoins the normal path with the fiscal day already
                        // closed.
                        if (retorno > 0)
                        {
                            //No pude
                            resDesc = new StringBuilder(500);

                            ConsultarDescripcionDeError(retorno, resDesc, 500);
                            BaseUtil.LogText("Error EPSON fiscal: " + resDesc.ToString(), true);
                            return null;
                        }

                    }
                    else
                    {
                        // This branch disconnects before returning null.
                        BaseUtil.LogText("Error EPSON fiscal: " + resDesc.ToString(), true);
                        Desconectar();
                        return null;
                    }
                }

                // Reads the number of the receipt now open into resNro. The value is overwritten
                // at the end by the last-number query, or replaced with "ERROR" on an exception.
                ConsultarNumeroComprobanteActual(resNro, 50);

                // Maximum length of item descriptions. It defaults to 20 and is overridden by the
                // integer in fiscalDesc.txt when that file exists. int.Parse throws on non-numeric
                // content, and the catch below then cancels the receipt.
                int descLargo = 20;
                // The file is checked on every receipt, so a change to it takes effect on the next
                // print without a restart. int.Parse accepts leading and trailing whitespace, so a
                // trailing newline in the file still parses.
                if (System.IO.File.Exists(BaseUtil.ArchivoCarpetaCC("fiscalDesc.txt")))
                {
                    // DescripcionOverride receives this value for every item. For example, a file
                    // containing "30" lets descriptions run to 30 characters.
                    descLargo = int.Parse(System.IO.File.ReadAllText(BaseUtil.ArchivoCarpetaCC("fiscalDesc.txt")));
                }
                
                // Items are printed in ticket order, and product discounts are not printed between
                // them on this path.
                foreach (var item in ticket.Items)
                {
                    // Starts as the item's amount and is replaced by the net value below when the
                    // buyer rule applies. Surcharge items keep it unchanged.
                    double monto = item.Monto;
                    // IVA rate code for the DLL: 5 for any rate not matched below (including 21),
                    // 4 for 10.5, and 1 for 0. Rates are compared as exact doubles.
                    int alicuota = 5;

                    if (item.Iva == 10.5)
                        alicuota = 4;
                    else if (item.Iva == 0)
                        alicuota = 1;
                    

                    // Surcharge items always go with rate code 1 and keep their amount unchanged.
                    if (item.Recargo)
                    {
                        alicuota = 1;
                    }
                    else
                    {
                        // When the buyer is not Responsable Inscripto and has a real document
                        // number, the price is turned into a net amount. For example, Monto 121
                        // with Iva 21 becomes 121 / 1.21 = 100.
                        if (tipoIvaComprador != TipoIVAEpson2G.ResponsableInscripto && ticket.NumDocComprador != "20000000001")
                        {
                            monto = monto / (1 + item.Iva / 100);
                        }
                        
                    }
                    

                    // Items with no code are sent with "000".
                    var codigo = item.codigo ?? "000";

                    // Quantity is F4 padded to 10 characters, and price is F4 padded to 12. For
                    // example, 1.5 becomes "00001.5000", and 100 becomes "0000100.0000". The
                    // return value of each item is not checked.
                    retorno = ImprimirItem(200, item.DescripcionOverride(descLargo), item.Cantidad.ToString("F4", enUs).PadLeft(10, '0'),
                        monto.ToString("F4", enUs).PadLeft(12, '0'), alicuota,0, "", 1,
                        codigo, "", 7);
                }

                //Descuentos generales
                if (ticket.Descuentos != null && ticket.Descuentos.Count > 0)
                {
                    // General and product discounts are all sent after every item with
                    // CargarAjuste, unlike the Hasar paths, which print product discounts right
                    // after their item.
                    foreach (var d in ticket.Descuentos)
                    {
                        // Rate code 0 is kept for general discounts (idProducto 0), and for
                        // product discounts with no IVA or an unmatched rate.
                        int alicuota = 0;

                        // For example, a product discount with iva 10.5 uses code 4, one with iva
                        // 21 uses 5, and one with iva 27 keeps 0. The decimal comparison uses
                        // 10.5m, so only exact values match.
                        if (d.idProducto > 0)
                        {
                            if (d.iva.HasValue)
                            {
                                if (d.iva.Value == 21)
                                    alicuota = 5;
                                else if (d.iva.Value == 10.5m)
                                    alicuota = 4;
                                else if (d.iva.Value == 0)
                                    alicuota = 1;
                            }

                        }


                        // The discount amount is F2 padded to 13 characters. For example, 12.5
                        // becomes "0000000012.50".
                        CargarAjuste(400, d.descuento, d.importe.ToString("F2", enUs).PadLeft(13, '0'), alicuota, "000");
                        
                        
                    }
                }

                // Perceptions are sent only when gross-income sales are enabled. The sum of all
                // perception values goes out as a single tribute with code 7.
                if (Cache.Configuraciones.IngresosBrutosVentas && ticket.Percepciones.Count>0)
                {
                    CargarOtrosTributos(7,"PERCEP IIBB",ticket.Percepciones.Sum(p=>p.Value).ToString("F2", enUs).PadLeft(12, '0'),0);
                }

                // The subtotal has to be printed before any payment is loaded.
                retorno = ImprimirSubtotal();
                // IdTipoPago decides the form code. For example, IdTipoPago 3 sends 20, and
                // IdTipoPago 9 falls back to 8.
                foreach (var p in ticket.Pagos)
                {
                    // Payment code 8 is the default for any IdTipoPago not listed. Types 2, 3, 4
                    // and 5 map to 21, 20, 3 and 6.
                    int fp = 8;
                    switch (p.IdTipoPago)
                    {
                        case 2:
                            fp = 21;
                            break;
                        case 3:
                            fp = 20;
                            break;
                        case 4:
                            fp = 3;
                            break;
                        case 5:
                            fp = 6;
                            break;
                    }
                    // Amounts are F2 padded to 12, so 1500 becomes "000001500.00". Instalments go
                    // as 0, and the coupon and extra description fields are empty.
                    retorno = CargarPago(200, fp, 0, p.Monto.ToString("F2", enUs).PadLeft(12, '0'), string.Empty, p.Descripcion,
                       string.Empty, string.Empty);

                }



                // Trailer lines 11–13 are always rewritten, and cleared when no legend is enabled.
                // This keeps a previous receipt's legend from carrying over, because the printer
                // stores them.
                if (Cache.Configuraciones.UtilizarLeyendaFiscalCABA)
                {
                    EstablecerEncabezado(11, "147 TELEFONO GRATUITO  CABA");
                    EstablecerEncabezado(12, "AREA DE DEFENSA Y PROTECCION");
                    EstablecerEncabezado(13, "AL CONSUMIDOR");
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalBA)
                {
                    EstablecerEncabezado(11, "ORIENTACION AL CONSUMIDOR");
                    EstablecerEncabezado(12, "PROVINCIA DE BUENOS AIRES");
                    EstablecerEncabezado(13, "0800-222-9042");
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalMendoza)
                {
                    EstablecerEncabezado(11, "ORIENTACION AL CONSUMIDOR");
                    EstablecerEncabezado(12, "PROVINCIA DE MENDOZA");
                    EstablecerEncabezado(13, "0800-222-6678");
                }
                else
                {
                    EstablecerEncabezado(11, string.Empty);
                    EstablecerEncabezado(12, string.Empty);
                    EstablecerEncabezado(13, string.Empty);
                }
                // The close result replaces retorno but is not checked before the number query.
                retorno = CerrarComprobante();
                
                // The final number is asked for with the same type code used for the associated
                // voucher, computed again from the ticket.
                ConsultarNumeroComprobanteUltimo(ticket.GetTipoDocFiscal2G(cuit, ticket.TipoDocFiscal, ticket.LetraDocFiscal), resNro, 50);
            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR EPSON - CANCELANDO COMPROBANTE", true);
                BaseUtil.LogException(ex);
                // On any exception the open receipt is cancelled, and the result becomes "ERROR"
                // padded, which is "000ERROR".
                re = Cancelar();
                resNro = new StringBuilder("ERROR");
            }
            // Runs after both the success path and the catch, so the connection opened at the top
            // is released on those paths.
            Desconectar();


            // The result is left-padded with zeros to 8 characters. For example, "42" becomes
            // "00000042".
            return resNro.ToString().PadLeft(8, '0');
        }

        /// <summary>
        /// Sends each payment to the legacy Epson driver in enumeration order, with its
        /// description, its amount converted to double and its operation code as text.
        /// </summary>
        private static void PonerPagosFactura(IEnumerable<Pago> pagos, EpsonTicket epson)
        {
            foreach (var p in pagos)
            {
                epson.FACTPAGO(p.Descripcion, Convert.ToDouble(p.Monto),p.Operacion.ToString());
            }
        }

        /// <summary>
        /// Returns the single ASCII character for a byte value.
        /// </summary>
        private static string GetStrByte(byte value)
        {
            // Encoding.ASCII replaces any byte above 127 with "?", so the result is always a
            // single character.
            var cad = new byte[1];
            cad[0] = value;
            return Encoding.ASCII.GetString(cad);
        }
        /// <summary>
        /// Sends every item through FACTITEM using Descripcion20, the quantity, the amount and the
        /// rate as a fraction. The remaining per-item fields and the three null arguments are
        /// passed through unchanged.
        /// </summary>
        private static void PonerItemsFactura(IEnumerable<ItemTicket> items, EpsonTicket epson, TipoLetraDocFiscalEpson letraDocFiscal)
        {
            foreach (var item in items)
            {
                // The amount is passed as stored. Unlike the 2G Epson path, no net conversion is
                // done here for buyers who are not Responsable Inscripto.
                double montoIva = item.Monto;

                // The IVA rate is passed as a fraction. For example, 21 becomes 0.21.
                double alicIva = item.Iva / 100;

                // For example, an item with Iva 10.5 is sent with a rate of 0.105.
                epson.FACTITEM(item.Descripcion20, //descripcion
                                item.Cantidad, //cantidad
                                montoIva, //importe
                                alicIva,
                                item.Operacion.ToString(), item.NroBultos,
                                item.TasaAjusteVariable, null, null, null,
                                item.Acrecentamiento, item.ImpuestosInternos); //ImpuestosInternos
            }
        }
        /// <summary>
        /// Writes the four variable trailer lines into header slots 11–14.
        /// </summary>
        private static void PonerCola(TicketCola cola, EpsonTicket epson)
        {
            // This writes slot 14 as well, while the legend methods in this file write only 11–13.
            epson.PONEENCABEZADO(11, cola.TextoFiscalVariableL1);
            epson.PONEENCABEZADO(12, cola.TextoFiscalVariableL2);
            epson.PONEENCABEZADO(13, cola.TextoFiscalVariableL3);
            epson.PONEENCABEZADO(14, cola.TextoFiscalVariableL4);
        }

        /// <summary>
        /// Writes the fantasy name, addresses, tributes, start date and legends into the printer's
        /// numbered header slots.
        /// </summary>
        private static void PonerEncabezado(TicketEncabezado encabezado, EpsonTicket epson)
        {
            // The fantasy name fills slots 1–5, and the remaining fields fill 50–65. Slot 56 is
            // not written here.
            epson.PONEENCABEZADO(1, encabezado.NombreFantasiaL1);
            epson.PONEENCABEZADO(2, encabezado.NombreFantasiaL2);
            epson.PONEENCABEZADO(3, encabezado.NombreFantasiaL3);
            epson.PONEENCABEZADO(4, encabezado.NombreFantasiaL4);
            epson.PONEENCABEZADO(5, encabezado.NombreFantasiaL5);
            // The commercial address uses slots 50–52 and the fiscal address 53–55, each one line
            // per slot.
            epson.PONEENCABEZADO(50, encabezado.DomicilioComercialL1);
            epson.PONEENCABEZADO(51, encabezado.DomicilioComercialL2);
            epson.PONEENCABEZADO(52, encabezado.DomicilioComercialL3);
            epson.PONEENCABEZADO(53, encabezado.DomicilioFiscalL1);
            epson.PONEENCABEZADO(54, encabezado.DomicilioFiscalL2);
            epson.PONEENCABEZADO(55, encabezado.DomicilioFiscalL3);
            epson.PONEENCABEZADO(57, encabezado.TributosL1);
            epson.PONEENCABEZADO(58, encabezado.TributosL2);
            epson.PONEENCABEZADO(59, encabezado.TributosL3);
            epson.PONEENCABEZADO(60, encabezado.TributosL4);
            epson.PONEENCABEZADO(61, encabezado.TributosL5);
            epson.PONEENCABEZADO(62, encabezado.FechaInicioActividad);
            epson.PONEENCABEZADO(63, encabezado.LeyendaInteresComercialL1);
            epson.PONEENCABEZADO(64, encabezado.LeyendaInteresComercialL2);
            epson.PONEENCABEZADO(65, encabezado.LeyendaInteresComercialL3);

        }

        #region ReporteMemoriaTransaccional
        /// <summary>
        /// Connects through the P/Invoke exports and sends one raw download command for the date
        /// range. The result of Conectar is replaced by the command's status before any check, so
        /// only the command decides whether the method throws.
        /// </summary>
        public void DescargarReporteMemoriaTransaccionalEPSON(ConexionImpresora conexionImpresora, DateTime fechaDesde, DateTime fechaHasta)
        {
            // Configurar Velocidad 
            ConfigurarVelocidad(conexionImpresora.Velocidad);

            // Configurar Puerto
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            //Conector
            var retorno = Conectar();

            // The raw command takes both dates as ddMMyy. For example, 2 March 2024 becomes
            // "020324". A positive return is an error, and it is thrown with its description.
            retorno = EnviarComando(string.Format("0951|0000|{0}|{1}",
                fechaDesde.ToString("ddMMyy"),
                fechaHasta.ToString("ddMMyy")));
            // A positive status is turned into text through ConsultarDescripcionDeError and thrown
            // as an ApplicationException. Zero or a negative status ends the method normally, and
            // Desconectar is not called here.
            if (retorno > 0)
            {
                StringBuilder resDesc = new StringBuilder(500);
                ConsultarDescripcionDeError(retorno, resDesc, 500);
                throw new ApplicationException("No se pudo descargar el archivo: " + resDesc.ToString());
            }
        }

        /// <summary>
        /// Connects to the networked Hasar driver at IPFiscal2G, ignoring the connection's port,
        /// and requests the first report block for the date range.
        /// </summary>
        public void DescargarReporteMemoriaTransaccionalHASAR(ConexionImpresora conexionImpresora, DateTime fechaDesde, DateTime fechaHasta)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            // Only the first block of the electronic report is requested.
            dh_rg3561.ObtenerPrimerBloqueReporteElectronico(fechaDesde, fechaHasta);
        }


        #endregion

        /// <summary>
        /// Legacy Hasar payments go one TotalTender call each, in list order. ImprimirFacturaHasar
        /// calls this after the subtotal and the optional perception line.
        /// </summary>
        private static void PonerPagos(List<Pago> pagos, HasarTicket hasar)
        {
            foreach (var p in pagos)
            {
                // Each payment is sent with its description, amount and operation. The last
                // argument is always "0".
                hasar.TotalTender(p.Descripcion, Convert.ToDouble(p.Monto), p.Operacion.ToString(), "0");
            }
        }

        /// <summary>
        /// Each item is printed, and right after it any matching product discount, so a discount
        /// line always follows the item it belongs to.
        /// </summary>
        private static void PonerItemsFactura(TicketHasar ticket, HasarTicket hasar)
        {
            foreach (var item in ticket.Items)
            {
                // The unit amount is passed as stored, and the driver receives the quantity
                // separately.
                double monto = item.Monto;
                // The rate and internal taxes are formatted as N2 with en-US, so the decimal
                // separator is a dot.
                hasar.PrintLineItem(item.Descripcion20, item.Cantidad, monto
                                    , item.Iva.ToString("N2", new System.Globalization.CultureInfo("en-US"))
                                    , item.Operacion.ToString(),
                                    item.ImpuestosInternos.ToString("N2", new System.Globalization.CultureInfo("en-US")),
                                    "0", item.TipoPrecio.ToString());

                // Called once per item, so at most one product discount is printed for each item.
                PonerDescuentoPorProducto(hasar, ticket, item);
            }
        }

        private static void PonerDescuentoPorProducto(HasarTicket hasar,TicketHasar ticket, ItemTicket item)
        {
            // Items with an empty Guid have no product discount.
            if(ticket.Descuentos==null || item.UniqueDescuento == Guid.Empty)
            {
                return;
            }
            // Only the first discount not yet printed with the item's UniqueDescuento is used. It
            // is then flagged, so the same discount is never applied twice.
            var descuento = ticket.Descuentos.Where(d => d.UniqueDescuento == item.UniqueDescuento && !d.ImpresoEnFiscal).FirstOrDefault();
            
            if ( descuento != null)
            {
                // Math.Round uses midpoint-to-even rounding by default. For example, importe
                // 12.346 becomes 12.35 before the cap is checked.
                double montoDescuento=Math.Round(Convert.ToDouble(descuento.importe),2);
                // The discount is capped at quantity times the unit price rounded to 2 decimals.
                // For example, quantity 2 at 10.5 caps a 25 discount at 21.
                double montoTotal= (item.Cantidad*Math.Round(item.Monto,2));
                // The cap uses the item's rounded amount times its quantity. A discount larger
                // than that is cut, never rejected.
                if(montoDescuento>montoTotal)
                {
                    montoDescuento = montoTotal;
                }
                hasar.LastItemDiscount("Descuento producto", montoDescuento, "m", "0", item.TipoPrecio.ToString());
                // The flag is set on the shared discount object, so a second item with the same
                // UniqueDescuento gets no discount, and a later pass over the same ticket skips it
                // too.
                descuento.ImpresoEnFiscal = true;
            }
        }

        /// <summary>
        /// Prints general discounts and then surcharges after all items. Both use GeneralDiscount
        /// and are told apart by the mode letter. Both take the price type from the first item.
        /// </summary>
        private static void PonerDescuentosGralFactura(TicketHasar ticket, HasarTicket hasar)
        {
            // A null or empty discount list skips straight to the surcharges.
            if(ticket.Descuentos!=null && ticket.Descuentos.Count>0)
            {
                // Only general discounts (idProducto 0) go here. Product discounts were already
                // printed right after their items.
                foreach (var d in ticket.Descuentos.Where(d=>d.idProducto==0))
                {                   
                    var descripcion20=d.descuento;
                    // Descriptions are cut to 20 characters to fit the printer field.
                    if (descripcion20.Length > 20)
                    {
                        descripcion20 = descripcion20.Substring(0, 20);
                    }
                    // The price mode comes from the first item. This throws when the ticket has no
                    // items.
                    hasar.GeneralDiscount(descripcion20, Convert.ToDouble(d.importe), "m", "0",ticket.Items.FirstOrDefault().TipoPrecio.ToString());
                }
            }
            // Surcharges are sent whatever their total, zero included, while the 2G path keeps
            // only positive totals.
            if(ticket.Recargos!=null && ticket.Recargos.Count>0)
            {
                foreach (var r in ticket.Recargos)
                {
                    var descripcion20 = r.descripcion;
                    if (descripcion20.Length > 20)
                    {
                        descripcion20 = descripcion20.Substring(0, 20);
                    }
                    // A "Responsable" invoice takes the surcharge without IVA, and any other takes
                    // the total. Upper-case "M" is used, while discounts pass lower-case "m".
                    if (ticket.EsFacturaResponsable)
                    {
                        // For example, a surcharge with precioSinIva 100 and total 121 sends 100
                        // on a Responsable invoice and 121 otherwise.
                        hasar.GeneralDiscount(descripcion20, Convert.ToDouble(r.precioSinIva), "M", "0", ticket.Items.FirstOrDefault().TipoPrecio.ToString());
                    }
                    else
                    {
                        hasar.GeneralDiscount(descripcion20, Convert.ToDouble(r.total), "M", "0", ticket.Items.FirstOrDefault().TipoPrecio.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Console handlers for RG3561 driver events. They write plain status lines to standard
        /// output.
        /// </summary>
        private static void p_eventoComandoProcesado()
        {
            Console.Out.WriteLine("Comando procesado");
        }

        private static void p_eventoComandoEnProceso()
        {
            Console.Out.WriteLine("Comando en proceso");
        }
        /// <summary>
        /// Writes each printer status flag on its own line, with the labels padded to one column
        /// width.
        /// </summary>
        private static void p_eventoImpresora(Estados_Fiscales_RG3561.EstadoImpresora printer)
        {
            Console.Out.WriteLine("Cajon abierto:      " + printer.getCajonAbierto().ToString());
            Console.Out.WriteLine("Error impresora:    " + printer.getErrorImpresora().ToString());
            Console.Out.WriteLine("Papel Journal:      " + printer.getFaltaPapelJournal().ToString());
            Console.Out.WriteLine("Papel Receipt:      " + printer.getFaltaPapelReceipt().ToString());
            Console.Out.WriteLine("Impresora ocupada:  " + printer.getImpresoraOcupada().ToString());
            Console.Out.WriteLine("Impresora off line: " + printer.getImpresoraOffLine().ToString());
            Console.Out.WriteLine("Tapa abierta:       " + printer.getTapaAbierta().ToString());
            Console.Out.WriteLine("Or logico:          " + printer.getOrLogico().ToString());

        }
        #region "Impresora Fiscal 2G"
        /// <summary>
        /// Prints a fiscal receipt on the networked Hasar driver and returns its number padded to 8
        /// digits. The order is connect, client data, legends, open, items with their product
        /// discounts, general discounts, surcharges, subtotal, perceptions, payments, close. Any
        /// exception is logged with the driver's last error and rethrown. No cancel is sent.
        /// </summary>
        private static string ImprimirFacturaHasar2G(ConexionImpresora conexionImpresora, TicketHasar2G ticket)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();
            // Filled from the opening reply, or else from the closing reply, and returned as the
            // receipt number.
            string retorno = string.Empty;
            try
            {
                // If the first connection fails, the "Hasar HTTP2Packet" Windows service is
                // started and the connection is retried once. A second failure reaches the outer
                // catch and is rethrown.
                try
                {
                    dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
                }
                catch (Exception ex)
                {
                    BaseUtil.LogException(ex);
                    // Process.Start returns without waiting for sc.exe to finish, and the retry
                    // follows immediately.
                    System.Diagnostics.Process.Start("sc.exe", "start \"Hasar HTTP2Packet\"");
                    dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
                }
                
                // The timeouts and the log file are set only after a connection succeeds, as in
                // the other RG3561 methods.
                dh_rg3561.establecerTiempoDeEspera(10000);
                dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
                dh_rg3561.archivoRegistro("hasar.log");

                // For final consumers the document type is always DNI, and the monotributo
                // resolution goes as the first extra line.
                if (ticket.TipoIVA == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ConsumidorFinal)
                {
                    // The monotributo resolution is sent only for final consumers, as an empty
                    // string when it is unset. The last two extra lines are empty.
                    dh_rg3561.CargarDatosCliente(ticket.NombreCliente, ticket.DocumentoCliente, ticket.TipoIVA,
                        HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.DNI, //se envia siempre con DNI
                        ticket.DireccionCliente, ticket.ResolucionAFIPMonotributo??"","","");
                }
                else
                {
                    // Any other buyer with an 11-character document is sent as CUIT, and anything
                    // else as DNI.
                    var tipoDocCliente = ticket.DocumentoCliente.Length == 11 ? HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.CUIT : HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.DNI;
                    // For example, an 11-character document goes as CUIT and an 8-character one as
                    // DNI. No monotributo line is sent for these buyers.
                    dh_rg3561.CargarDatosCliente(ticket.NombreCliente, ticket.DocumentoCliente, ticket.TipoIVA,
                        tipoDocCliente,
                        ticket.DireccionCliente, "", "", "");
                }

                // Legends are set in the user zones before the document is opened. When none
                // applies, nothing is cleared here.
                if (Cache.Configuraciones.UtilizarLeyendaFiscalCABA)
                {
                    PonerLeyendaDefensaConsumidor(dh_rg3561);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalBA)
                {
                    PonerLeyendaDefensaConsumidorBA(dh_rg3561);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalMendoza)
                {
                    PonerLeyendaDefensaConsumidorMendoza(dh_rg3561);
                }

                // Declared outside the try so the number check below can see it after either the
                // first attempt or the retry.
                HasarImpresoraFiscalRG3561.RespuestaAbrirDocumento respuestaApertura = null;

                try
                {
                    // AbrirDocumento reports failure by throwing, so the Z check below reads the
                    // exception message rather than a status code.
                    respuestaApertura = dh_rg3561.AbrirDocumento(ticket.TipoDocFiscal);
                }
                catch (Exception ex)
                {
                    // Only an opening error containing "DEBE HACER Z" triggers a Z closure, a
                    // reload of customer data and a retry. Any other opening error is swallowed,
                    // and respuestaApertura stays null.
                    if (ex.Message.ToUpper().Contains("DEBE HACER Z"))
                    {
                        // After the Z closure, customer data is loaded again before the retry.
                        // This time no monotributo line is sent, and buyers who are not final
                        // consumers use the three-argument overload, with no document type.
                        dh_rg3561.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.Z_CierreFiscalDiario);
                        if (ticket.TipoIVA == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ConsumidorFinal)
                        {
                            dh_rg3561.CargarDatosCliente(ticket.NombreCliente, ticket.DocumentoCliente, ticket.TipoIVA,
                                HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.DNI, //se envia siempre con DNI
                                ticket.DireccionCliente, "", "", "");
                        }
                        else
                        {
                            dh_rg3561.CargarDatosCliente(ticket.NombreCliente, ticket.DocumentoCliente, ticket.TipoIVA);
                        }

                        // A second failure here is not caught locally. It reaches the outer catch,
                        // which logs it and rethrows.
                        respuestaApertura = dh_rg3561.AbrirDocumento(ticket.TipoDocFiscal);
                    }
                }
                
                // The number from the opening reply is preferred. The closing reply is used only
                // when opening gave none.
                if (respuestaApertura != null)
                {
                    // For example, opening number 42 becomes "00000042".
                    retorno = respuestaApertura.getNumeroComprobante().ToString().PadLeft(8, '0');
                }
                // Items print in ticket order, each followed at once by its product discount when
                // one applies.
                foreach (var item in ticket.Items)
                {
                    double monto = item.Monto;
                    
                    // Any nonzero rate is sent as taxed-and-registered, and a zero rate as exempt.
                    // The rate itself goes in the next argument.
                    HasarImpresoraFiscalRG3561.CondicionesIVA alicIva = item.Iva == 0 ? HasarImpresoraFiscalRG3561.CondicionesIVA.Exento : HasarImpresoraFiscalRG3561.CondicionesIVA.GravadoEInscripto;

                    // The item's rate goes as the numeric IVA argument together with its IVA
                    // condition. TipoPrecio 0 selects prices without taxes, and any other value
                    // prices with taxes and tributes.
                    dh_rg3561.ImprimirItem(
                            item.Descripcion20, item.Cantidad, 
                            monto,
                            alicIva,//Alicuota ANTES EL iva quedaba comentado y si te tocaba un comprobante EXENTO estaba en problemas
                            item.Iva, //Monto del iva
                            HasarImpresoraFiscalRG3561.ModosDeMonto.MontoTotalculoIva, 
                            HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.SinIvaDescripcion, 
                            0, 
                            HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion,
                            item.TipoPrecio == 0 ? HasarImpresoraFiscalRG3561.ModosDePrecio.SinImpuestosNiTributos : HasarImpresoraFiscalRG3561.ModosDePrecio.ConIvaYTributos,
                            item.codigo
                           );
                    if (ticket.Descuentos != null && !(item.UniqueDescuento == Guid.Empty))
                    {
                        // Product discounts follow their item directly. They are capped at the
                        // item's total and flagged as printed, as in PonerDescuentoPorProducto.
                        var descuento = ticket.Descuentos.Where(d => d.UniqueDescuento == item.UniqueDescuento && !d.ImpresoEnFiscal).FirstOrDefault();

                        if (descuento != null)
                        {
                            // Same rounding and cap as PonerDescuentoPorProducto. For example,
                            // quantity 2 at 10.5 caps a 25 discount at 21.
                            double montoDescuento = Math.Round(Convert.ToDouble(descuento.importe), 2);
                            double montoTotal = (item.Cantidad * Math.Round(item.Monto, 2));
                            if (montoDescuento > montoTotal)
                            {
                                montoDescuento = montoTotal;
                            }

                            dh_rg3561.ImprimirDescuentoItem("Descuento producto", montoDescuento, 
                                (HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion),
                            (item.TipoPrecio == 0 ? HasarImpresoraFiscalRG3561.ModosDePrecio.SinImpuestosNiTributos : HasarImpresoraFiscalRG3561.ModosDePrecio.ConIvaYTributos));
                            // Marking the shared discount object keeps a second item with the same
                            // UniqueDescuento from printing it again.
                            descuento.ImpresoEnFiscal = true;
                        }
                    }
                }


                if (ticket.Descuentos != null && ticket.Descuentos.Count > 0)
                {
                    // General discounts go out as Bonificacion adjustments, with descriptions cut
                    // to 20 characters as on the legacy path.
                    foreach (var d in ticket.Descuentos.Where(d => d.idProducto == 0))
                    {
                        var descripcion20 = d.descuento;
                        if (descripcion20.Length > 20)
                        {
                            descripcion20 = descripcion20.Substring(0, 20);
                        }
                        // The price mode of general discounts comes from the first item. This
                        // throws when the ticket has no items.
                        dh_rg3561.ImprimirAjuste(descripcion20,
                                            Convert.ToDouble(d.importe),
                                            (HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion),
                                            (ticket.Items.FirstOrDefault().TipoPrecio == 0 ? HasarImpresoraFiscalRG3561.ModosDePrecio.SinImpuestosNiTributos : HasarImpresoraFiscalRG3561.ModosDePrecio.ConIvaYTributos),
                                            "", HasarImpresoraFiscalRG3561.TiposDeAjustes.Bonificacion);
                    }
                }
                if (ticket.Recargos != null && ticket.Recargos.Count > 0)
                {
                    // Only surcharges with a positive total are printed. They go as a 21% taxed
                    // line, net of IVA for "Responsable" invoices.
                    foreach (var r in ticket.Recargos.Where(r=>r.total>0))
                    {
                        var descripcion20 = r.descripcion;
                        if (descripcion20.Length > 20)
                        {
                            descripcion20 = descripcion20.Substring(0, 20);
                        }
                        if (ticket.EsFacturaResponsable)
                        {
                            // Both branches pass rate 21 and the same modes. Only the amount and
                            // the code text differ, "REC" or "RECARGO".
                            dh_rg3561.ImprimirAnticipoBonificacionEnvases(descripcion20, Convert.ToDouble(r.precioSinIva),
                                                                                HasarImpresoraFiscalRG3561.CondicionesIVA.GravadoEInscripto,
                                                                                21,
                                                                                HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.SinIvaDescripcion,
                                                                                0,
                                                                                HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion,
                                                                                HasarImpresoraFiscalRG3561.ModosDePrecio.ConIvaYTributos,
                                                                                "REC",
                                                                                HasarImpresoraFiscalRG3561.TiposDeOperacionesGlobalesIVA.PercepcionRegimenGeneral);
                        }
                        else
                        {
                            dh_rg3561.ImprimirAnticipoBonificacionEnvases(descripcion20, Convert.ToDouble(r.total),
                                                                                HasarImpresoraFiscalRG3561.CondicionesIVA.GravadoEInscripto,
                                                                                21,
                                                                                HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.SinIvaDescripcion,
                                                                                0,
                                                                                HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion,
                                                                                HasarImpresoraFiscalRG3561.ModosDePrecio.ConIvaYTributos,
                                                                                "RECARGO",
                                                                                HasarImpresoraFiscalRG3561.TiposDeOperacionesGlobalesIVA.PercepcionRegimenGeneral);
                        }
                    }
                }

                // The subtotal is printed before the perception line and the payments.
                dh_rg3561.ConsultarSubtotal(HasarImpresoraFiscalRG3561.ImpresionSubtotal.Imprimir,HasarImpresoraFiscalRG3561.ModosDeDisplay.DisplayConfirmacion);
                if (Cache.Configuraciones.IngresosBrutosVentas && ticket.Percepciones.Count>0)
                {
                    // Perceptions are sent as one tribute line on the rounded subtotal, with the
                    // rounded sum of all perceptions as the amount.
                    dh_rg3561.ImprimirOtrosTributos(HasarImpresoraFiscalRG3561.TiposTributos.Tasa_Dcto_REnta_PERSONAL, "PERCEP IIBB", 
                        Convert.ToDouble(Math.Round(ticket.Subtotal,2)),
                        Convert.ToDouble(Math.Round(ticket.Percepciones.Sum(p => p.Value), 2))
                        );
                }

                // Each payment is sent against the document total, in list order, using the Pago's
                // description and amount.
                foreach (var p in ticket.Pagos)
                {
                    dh_rg3561.ImprimirPago(p.Descripcion, Convert.ToDouble(p.Monto), HasarImpresoraFiscalRG3561.ModosDePago.PagoContraLaTotalizaridelDocumento);
                }

                // The closing reply also carries the number, which is used below only when the
                // opening gave none.
                var respuesta = dh_rg3561.CerrarDocumento();

                if (string.IsNullOrEmpty(retorno))
                {
                    // For example, a closing number of 7 becomes "00000007".
                    retorno = respuesta.getNumeroComprobante().ToString().PadLeft(8, '0');
                }

                return retorno;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                // The driver's last error is logged with its context and parameter, and then the
                // original exception is rethrown to the caller.
                var ultimoError = dh_rg3561.ConsultarUltimoError();

                BaseUtil.LogText(string.Format("ERROR HASAR {0}: {1} - {2} - {3}",
                    ultimoError.getUltimoError(), ultimoError.getDescripcion(),
                    ultimoError.getContexto(), ultimoError.getNombreParametro()), false);
                // A throw without an argument keeps the original stack trace for ImprimirFactura,
                // which logs it again and rethrows it.
                throw;
            }


        }
        #endregion
        #region "Impresora Fiscal"
        /// <summary>
        /// Prints a fiscal receipt or a DNFH on the legacy Hasar driver and returns the number read
        /// from the printer, or an empty string when none was read. Failures inside the try cancel
        /// the document and are logged, not rethrown, so ImprimirFactura's catch does not see them.
        /// </summary>
        private static string ImprimirFacturaHasar(ConexionImpresora conexionImpresora, TicketHasar ticket)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);

            // EsFactura decides which pair of open and close commands is used, and which status
            // field holds the number.
            bool esFactura = EsFactura(ticket.TipoDocFiscal);

            string retorno = string.Empty;

            // Hasar fiscal receipts always sync first. Non-fiscal slips sync only when
            // fiscalSINCRO is "true".
            hasar.Sincro();
            try
            {
                // Header line 10 carries the monotributo resolution, or is cleared so that a
                // previous one is not reprinted.
                if (!string.IsNullOrEmpty(ticket.ResolucionAFIPMonotributo))
                {
                    hasar.SetHeaderTrailer(10, ticket.ResolucionAFIPMonotributo);
                }

                else
                {
                    hasar.SetHeaderTrailer(10, string.Empty);
                }

                if (Cache.Configuraciones.UtilizarLeyendaFiscalCABA)
                {
                    PonerLeyendaDefensaConsumidor(hasar);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalBA)
                {
                    PonerLeyendaDefensaConsumidorBA(hasar);
                }
                else if (Cache.Configuraciones.UtilizarLeyendaFiscalMendoza)
                {
                    PonerLeyendaDefensaConsumidorMendoza(hasar);
                }
                else
                {
                    hasar.SetHeaderTrailer(11, string.Empty);
                    hasar.SetHeaderTrailer(12, string.Empty);
                    hasar.SetHeaderTrailer(13, string.Empty);
                }
                

                // Customer data is sent only when both the name and the document are present.
                // Otherwise the printer keeps its default buyer.
                if (!string.IsNullOrEmpty(ticket.NombreCliente) && !string.IsNullOrEmpty(ticket.DocumentoCliente))
                    hasar.SetCustomerData(ticket.NombreCliente, ticket.DocumentoCliente, ticket.TipoIVA.ToString(), ticket.TipoDocumento, ticket.DireccionCliente);
                // Anything that is not an invoice type is opened as a DNFH, linked to the original
                // voucher through the embark number.
                if (!esFactura)
                {
                    // Embark slot "1" receives the original voucher before OpenDNFH, so the DNFH
                    // is linked to it.
                    hasar.SetEmbarkNumber("1", ticket.ComprobanteOriginal);
                    hasar.OpenDNFH(ticket.TipoDocFiscal.ToString(), "T", string.Empty);
                }
                else
                {
                    // Invoice types open with OpenFiscalReceipt and "T", and the same type string
                    // is reused for the status field choice below.
                    hasar.OpenFiscalReceipt(ticket.TipoDocFiscal.ToString(), "T");
                }
                // Field 3 of the reply to opening is kept as the receipt number. Later steps fall
                // back to the status query only when it is empty.
                retorno = hasar.IF_READ(3);
                // Items with their product discounts come first, then general discounts and
                // surcharges, so every adjustment precedes the subtotal.
                PonerItemsFactura(ticket, hasar);
                PonerDescuentosGralFactura(ticket, hasar);

                // The subtotal prints before perceptions and payments, as on the other fiscal
                // paths.
                hasar.Subtotal("P", "Subtotal", "0");

                if (Cache.Configuraciones.IngresosBrutosVentas && ticket.Percepciones.Count > 0)
                {
                    // Perceptions are summed, rounded to 2 decimals and sent as one line, with
                    // "**.**" as the first argument.
                    hasar.Perceptions("**.**", "PERCEP IIBB", Convert.ToDouble(Math.Round(ticket.Percepciones.Sum(p => p.Value), 2)));
                }

                PonerPagos(ticket.Pagos, hasar);
                // The close command matches the opening: CloseDNFH for DNFH types and
                // CloseFiscalReceipt for invoices.
                if (!esFactura)
                {
                    hasar.CloseDNFH();
                }
                else
                {
                    hasar.CloseFiscalReceipt();
                }
                if (retorno.Length == 0)
                {
                    try
                    {
                        // The status field holding the number is 3 for invoices and 7 for DNFHs.
                        // Types A and R override it with 5 and 8.
                        int retornar = !esFactura ? 7 : 3;
                        if (ticket.TipoDocFiscal == TipoDocFiscalHasar.A)
                        {
                            retornar = 5;
                        }
                        if (ticket.TipoDocFiscal == TipoDocFiscalHasar.R)
                        {
                            retornar = 8;
                        }
                        // StatusRequest makes the next IF_READ come from the status reply. A reply
                        // containing "ERROR" is read once more from the same field, and any
                        // exception is ignored.
                        hasar.StatusRequest();
                        retorno = hasar.IF_READ(retornar);
                        if (!string.IsNullOrEmpty(retorno) && retorno.ToUpper().Contains("ERROR"))
                        {
                            retorno = hasar.IF_READ(retornar);
                        }
                        
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText("ERROR HASAR - CANCELANDO COMPROBANTE", true);
                // On failure the receipt is cancelled, then the exception is logged but not
                // rethrown. The caller gets whatever number was read so far, possibly empty.
                if (hasar != null)
                    hasar.Cancel();
                BaseUtil.LogException(ex);
            }
            // IF_CLOSE runs after both the success path and the Cancel path, unless Cancel or the
            // logging throws.
            hasar.IF_CLOSE();
            return retorno;
        }

        private static void PonerLeyendaDefensaConsumidor(HasarTicket hasar)
        {
            hasar.SetHeaderTrailer(11, "147 TELEFONO GRATUITO  CABA");
            hasar.SetHeaderTrailer(12, "AREA DE DEFENSA Y PROTECCION");
            hasar.SetHeaderTrailer(13, "AL CONSUMIDOR");
        }

        /// <summary>
        /// A fresh default AtributosDeTexto is shared by all three lines, so they print with the
        /// same attributes.
        /// </summary>
        private static void PonerLeyendaDefensaConsumidor(HasarImpresoraFiscalRG3561 hasar)
        {
            var tto = new Hasar_Funcs.AtributosDeTexto();
            hasar.ConfigurarZona(
                        1,
                        tto, "147 TELEFONO GRATUITO  CABA",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        2,
                        tto, "AREA DE DEFENSA Y PROTECCION",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        3,
                        tto, "AL CONSUMIDOR",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);
        }

        /// <summary>
        /// Writes the same CABA lines as the other overloads, into Epson header slots 11–13.
        /// </summary>
        private static void PonerLeyendaDefensaConsumidor(EpsonTicket epson)
        {
            epson.PONEENCABEZADO(11, "147 TELEFONO GRATUITO  CABA");
            epson.PONEENCABEZADO(12, "AREA DE DEFENSA Y PROTECCION");
            epson.PONEENCABEZADO(13, "AL CONSUMIDOR");
        }

        //BA
        private static void PonerLeyendaDefensaConsumidorBA(HasarTicket hasar)
        {
            hasar.SetHeaderTrailer(11, "ORIENTACION AL CONSUMIDOR");
            hasar.SetHeaderTrailer(12, "PROVINCIA DE BUENOS AIRES");
            hasar.SetHeaderTrailer(13, "0800-222-9042");
        }

        private static void PonerLeyendaDefensaConsumidorBA(HasarImpresoraFiscalRG3561 hasar)
        {
            var tto = new Hasar_Funcs.AtributosDeTexto();
            hasar.ConfigurarZona(
                        1,
                        tto, "ORIENTACION AL CONSUMIDOR",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        2,
                        tto, "PROVINCIA DE BUENOS AIRES",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        3,
                        tto, "0800-222-9042",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);
        }

        private static void PonerLeyendaDefensaConsumidorBA(EpsonTicket epson)
        {
            epson.PONEENCABEZADO(11, "ORIENTACION AL CONSUMIDOR");
            epson.PONEENCABEZADO(12, "PROVINCIA DE BUENOS AIRES");
            epson.PONEENCABEZADO(13, "0800-222-9042");
        }

        private static void PonerLeyendaDefensaConsumidorMendoza(HasarImpresoraFiscalRG3561 hasar)
        {
            var tto = new Hasar_Funcs.AtributosDeTexto();
            hasar.ConfigurarZona(
                        1,
                        tto, "ORIENTACION AL CONSUMIDOR",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        2,
                        tto, "PROVINCIA DE MENDOZA",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);

            hasar.ConfigurarZona(
                        3,
                        tto, "0800-222-6678",
                        HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionFiscal,
                        HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.Zona1Cola);
        }

        //Mendoza
        private static void PonerLeyendaDefensaConsumidorMendoza(HasarTicket hasar)
        {
            hasar.SetHeaderTrailer(11, "ORIENTACION AL CONSUMIDOR");
            hasar.SetHeaderTrailer(12, "PROVINCIA DE MENDOZA");
            hasar.SetHeaderTrailer(13, "0800-222-6678");
        }

        private static void PonerLeyendaDefensaConsumidorMendoza(EpsonTicket epson)
        {
            epson.PONEENCABEZADO(11, "ORIENTACION AL CONSUMIDOR");
            epson.PONEENCABEZADO(12, "PROVINCIA DE MENDOZA");
            epson.PONEENCABEZADO(13, "0800-222-6678");
        }

        /// <summary>
        /// For example, types A and T return true, while R returns false and is opened as a DNFH,
        /// which ImprimirFacturaHasar reads from status field 8.
        /// </summary>
        private static bool EsFactura(TipoDocFiscalHasar tipoDocumento)
        {
            // Types A, B, D, E and T are opened as fiscal receipts. Every other type is treated as
            // a DNFH.
            return ((tipoDocumento == TipoDocFiscalHasar.A) || (tipoDocumento == TipoDocFiscalHasar.B) || (tipoDocumento == TipoDocFiscalHasar.D) || (tipoDocumento == TipoDocFiscalHasar.E) || (tipoDocumento == TipoDocFiscalHasar.T));
        }


        #endregion
        /// <summary>
        /// The legacy Hasar X report. The result of DailyClose is passed back unchanged, and
        /// IF_CLOSE is skipped if DailyClose throws.
        /// </summary>
        private static int CierreXHasar(ConexionImpresora conexionImpresora)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);
            // The "X" argument selects the partial report, while CierreZHasar passes "Z" to the
            // same call.
            var resultado = hasar.DailyClose("X");
            hasar.IF_CLOSE();
            return resultado;
        }

        /// <summary>
        /// Uses IPFiscal2G rather than the connection's port, like every RG3561 path, with the same
        /// timeouts and log file.
        /// </summary>
        private static int CierreXHasar2G(ConexionImpresora conexionImpresora)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            // The partial X report. Any driver error throws, so the caller sees either 0 or an
            // exception.
            dh_rg3561.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.X_CierreFiscalParcial);

            // Always returns 0. Driver failures surface as exceptions.
            return 0;
        }

        /// <summary>
        /// The legacy Hasar Z closure. GetHasar throws when the port cannot open, and
        /// ImprimirFactura is not involved.
        /// </summary>
        private static int CierreZHasar(ConexionImpresora conexionImpresora)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);
            var resultado = hasar.DailyClose("Z");
            hasar.IF_CLOSE();
            return resultado;
        }

        private static int CierreZHasar2G(ConexionImpresora conexionImpresora)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            // The daily Z report. The same call is used by ImprimirFacturaHasar2G when an opening
            // reports "DEBE HACER Z".
            dh_rg3561.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.Z_CierreFiscalDiario);

            return 0;
        }

        /// <summary>
        /// Passes the driver's audit result through unchanged, with "T" as the third argument, and
        /// closes the port when the call returns.
        /// </summary>
        private static int AuditoriaFHasar(ConexionImpresora conexionImpresora, DateTime fechaInicio, DateTime fechaFin)
        {
            HasarTicket hasar = GetHasar(conexionImpresora);
            // Dates are sent as yyMMdd. For example, 2 March 2024 becomes "240302".
            var resultado = hasar.DailyCloseByDate(fechaInicio.ToString("yyMMdd"), fechaFin.ToString("yyMMdd"), "T");
            hasar.IF_CLOSE();
            return resultado;
        }

        /// <summary>
        /// Connects to the network driver as the other RG3561 methods do. The result is 0 unless
        /// the report throws.
        /// </summary>
        private static int AuditoriaFHasar2G(ConexionImpresora conexionImpresora, DateTime fechaInicio, DateTime fechaFin)
        {
            HasarImpresoraFiscalRG3561 dh_rg3561 = new HasarImpresoraFiscalRG3561();

            dh_rg3561.conectar(Cache.Configuraciones.IPFiscal2G);
            dh_rg3561.establecerTiempoDeEspera(10000);
            dh_rg3561.establecerTiempoDeEsperaLecturaEscritura(25000);
            dh_rg3561.archivoRegistro("hasar.log");

            // The audit report is always requested with the Factura_A report type.
            dh_rg3561.ReportarZetasPorFecha(fechaInicio, fechaFin, HasarImpresoraFiscalRG3561.TipoReporteAuditoria.Factura_A);

            return 0;
        }

        #region "Auditoria Fiscal"
        /// <summary>
        /// Used for every Epson model, TM-T900FA included, because AuditoriaF does not check the
        /// model.
        /// </summary>
        private static int AuditoriaFEpson(ConexionImpresora conexionImpresora, DateTime fechaInicio, DateTime fechaFin)
        {
            // The port opens here. An open failure throws to AuditoriaF, which logs it and
            // rethrows.
            EpsonTicket epson = GetEpson(conexionImpresora);

            // Dates are sent as yyMMdd, and "T" is passed as the last argument.
            var retorno = epson.AUDITORIAF(fechaInicio.ToString("yyMMdd"), fechaFin.ToString("yyMMdd"), "T");
            epson.IF_CLOSE();

            return retorno;
        }
        #endregion
        #region "Cierre Z"
        /// <summary>
        /// Returns the driver's Z-closure result unchanged. IF_CLOSE is skipped when CIERREZ
        /// throws.
        /// </summary>
        private static int CierreZEpson(ConexionImpresora conexionImpresora)
        {
            EpsonTicket epson = GetEpson(conexionImpresora);

            var retorno = epson.CIERREZ();
            epson.IF_CLOSE();

            return retorno;
        }

        /// <summary>
        /// The Z closure through the P/Invoke exports, with the same "COM"-stripped port as the
        /// other 2G methods.
        /// </summary>
        private static int CierreZEpson2G(ConexionImpresora conexionImpresora)
        {
            ConfigurarVelocidad(conexionImpresora.Velocidad);
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            // The result of Conectar is kept in retorno but not checked. Only the status of the Z
            // closure is returned.
            var retorno = Conectar();

            // Returns the DLL's own result for the Z closure.
            var res = ImprimirCierreZ();
            Desconectar();
            return res;
        }
        #endregion
        #region "Cierre X"
        /// <summary>
        /// Returns the driver's X-report result unchanged, and releases the port afterwards.
        /// </summary>
        private static int CierreXEpson(ConexionImpresora conexionImpresora)
        {
            EpsonTicket epson = GetEpson(conexionImpresora);

            var retorno = epson.CIERREX();
            epson.IF_CLOSE();

            return retorno;
        }

        /// <summary>
        /// The X report through the P/Invoke exports. Connect, report and disconnect run in that
        /// fixed order.
        /// </summary>
        private static int CierreXEpson2G(ConexionImpresora conexionImpresora)
        {
            ConfigurarVelocidad(conexionImpresora.Velocidad);
            ConfigurarPuerto(conexionImpresora.Puerto.Replace("COM", string.Empty));

            var retorno = Conectar();

            // This status is the method's result, and the result of Conectar above is not checked.
            var res = ImprimirCierreX();
            Desconectar();
            return res;
        }
        #endregion
        #endregion

        /// <summary>
        /// Builds the associated voucher as type-POS-number, zero-padded to 3, 5 and 8 digits. For
        /// example, type "81", POS "2" and last "41" give "081-00002-00000042".
        /// </summary>
        public static string GetNroComprobanteAsociado(string tipoDocFiscal2G)
        {
            // Both queries need an active connection. The callers in this file reach this method
            // only after Conectar.
            StringBuilder resNro = new StringBuilder(20);
            StringBuilder resPos = new StringBuilder();
            // The printer's point of sale is read as text and padded later, so "2" becomes
            // "00002".
            ConsultarNumeroPuntoDeVenta(resPos, 10);
            ConsultarNumeroComprobanteUltimo(tipoDocFiscal2G, resNro, 20);
            // TryParse leaves lastId at 0 on failure, so unreadable text still gives a number one
            // above 0.
            var lastId = 0;
            // When the last number cannot be parsed, it counts as 0, so the associated number
            // becomes 1.
            int.TryParse(resNro.ToString(), out lastId);
            lastId++;

            // PadLeft never truncates, so a point-of-sale text longer than 5 characters is kept
            // whole.
            return string.Format("{0}-{1}-{2}", tipoDocFiscal2G.PadLeft(3, '0'), resPos.ToString().PadLeft(5, '0'), lastId.ToString().PadLeft(8, '0'));
        }

        /// <summary>
        /// Prints a one-item test receipt through the P/Invoke exports. It returns "OK", or text
        /// naming the failing step with its code and description. It connects and disconnects only
        /// when conectar is true. Letter "A" selects a responsible buyer with an associated
        /// voucher, and any other letter a final consumer.
        /// </summary>
        public static string PruebaFiscalEpson2G(string com, string letra, int tipoDoc, int velocidad, bool conectar = false)
        {
            // Holds each step's status in turn. A positive value makes the method stop and report
            // that step.
            var retorno = 0;
            if (conectar)
            {
                // Configurar Velocidad 
                ConfigurarVelocidad(velocidad);

                // Configurar Puerto
                ConfigurarPuerto(com.Replace("COM", string.Empty));
                //Conector
                retorno = Conectar();
            }
            // Logging starts before the first command. Every early return below stops it first, so
            // the log is never left open.
            ComenzarLog(false);


            // The buyer data switches on the letter only, so every non-"A" letter uses the same
            // final-consumer values.
            retorno = CargarDatosCliente(
                letra=="A"?"EPSON Argentina SRL":"Consumidor Final", "",
                "SAN MARTIN 344", "", "",
                letra=="A"?3:1,
                letra=="A"?"30614104712":"12345678",
                letra=="A"?1:5);

            // Each check below describes the code, stops the log and returns early, so later steps
            // never run after a failure.
            if (retorno > 0)
            {
                //error al cargar datos del cliente.
                StringBuilder resDesc = new StringBuilder(500);

                ConsultarDescripcionDeError(retorno, resDesc, 500);
                DetenerLog();
                return "Error " + retorno + " CargarDatosCliente: " + resDesc.ToString();
            }

            if(letra=="A")
            {
                // tipoDoc 3 selects type "112" for the associated voucher and the final query, and
                // any other tipoDoc selects "81".
                CargarComprobanteAsociado(GetNroComprobanteAsociado(tipoDoc == 3 ? "112" : "81"));
            }

                // tipoDoc goes straight to AbrirComprobante, unlike ImprimirFacturaEpson2G, which
                // derives 3 or 2 from the ticket.
                retorno = AbrirComprobante(tipoDoc);
            if (retorno > 0)
            {
                StringBuilder resDesc = new StringBuilder(500);

                ConsultarDescripcionDeError(retorno, resDesc, 500);
                DetenerLog();
                return "Error " + retorno + " AbrirComprobante: " + resDesc.ToString();
            }
            // The test item uses N4 with commas replaced by dots, so the decimal separator is a
            // dot. N4 also inserts group separators for values of 1000 and up, which the padding
            // does not remove.
            retorno = ImprimirItem(200, "item prueba", (1).ToString("N4").PadLeft(10, '0').Replace(",", "."), 
                (0.8264462809917356).ToString("N4").PadLeft(12, '0').Replace(",", "."), 5,0, "", 1,
                    "001", "", 7);
            if (retorno > 0)
            {
                StringBuilder resDesc = new StringBuilder(500);

                ConsultarDescripcionDeError(retorno, resDesc, 500);
                DetenerLog();
                return "Error " + retorno + " ImprimirItem: " + resDesc.ToString();
            }

            retorno= ImprimirSubtotal();
            if(retorno>0)
            {
                StringBuilder resDesc = new StringBuilder(500);

                ConsultarDescripcionDeError(retorno, resDesc, 500);
                DetenerLog();
                return "Error " + retorno + " ImprimirSubtotal: " + resDesc.ToString();
            }

            // The test payment uses code 8 and an amount of 1, matching the test item's price with
            // 21% IVA.
            retorno = CargarPago(200, 8, 0, (1).ToString("N2").PadLeft(12, '0').Replace(",", "."), string.Empty, "SU PAGO",
                      string.Empty, string.Empty);
            if(retorno>0)
            {
                StringBuilder resDesc = new StringBuilder(500);

                ConsultarDescripcionDeError(retorno, resDesc, 500);
                DetenerLog();
                return "Error " + retorno + " CargarPago: " + resDesc.ToString();
            }

            // The close status is not checked before the number query, and the number read into
            // resNro is not part of the returned text.
            CerrarComprobante();

            var resNro = new StringBuilder(50);
            // Uses the same "112" or "81" choice as the associated voucher above.
            ConsultarNumeroComprobanteUltimo(tipoDoc == 3 ? "112" : "81", resNro, 50);
            DetenerLog();
            // The port is disconnected only when this call connected it. Otherwise the caller
            // keeps ownership of the connection.
            if (conectar)
            {
                Desconectar();
            }
            // "OK" is returned after the log has stopped and, when this call connected, after
            // disconnecting.
            return "OK";
        }
    }
}
