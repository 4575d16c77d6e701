// Stand-in for hfl.argentina.HasarImpresoraFiscalRG3561 (the Hasar RG 3561 network fiscal
// printer library, not served by any registry): nothing is sent over the network; every command
// is recorded in Enviados and answered as a printer that accepts it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace hfl.argentina
{
    public class HasarImpresoraFiscalRG3561
    {
        public enum TiposComprobante { ComprobanteNoFiscal, DocumentoGenerico, Tique, FacturaA, FacturaB, FacturaC, NotaDeCreditoA, NotaDeCreditoB, NotaDeCreditoC }
        public enum TiposDeResponsabilidadesCliente { ResponsableInscripto, ResponsableMonotributo, Exento, ConsumidorFinal }
        public enum TiposDeDocumentoCliente { TipoCuit, CUIT, DNI }
        public enum TipoReporte { CierreZ, Z_CierreFiscalDiario, X_CierreFiscalParcial }
        public enum TipoReporteAuditoria { DetalladoItems, Factura_A }
        public enum CondicionesIVA { Gravado, GravadoEInscripto, Exento }
        public enum ModosDeMonto { ModoSumaMonto, MontoTotalculoIva }
        public enum ModosDeImpuestosInternos { IIVariablePorcentual, SinIvaDescripcion }
        public enum ModosDeDisplay { DisplayNo, DisplayConfirmacion }
        public enum ModosDePrecio { ModoPrecioBase, ModoPrecioTotal, SinImpuestosNiTributos, ConIvaYTributos }
        public enum ModosDePago { Pagar, PagoContraLaTotalizaridelDocumento }
        public enum ImpresionSubtotal { Imprimir, ImprimirSubtotal }
        public enum TiposDeAjustes { Bonificacion }
        public enum TiposDeOperacionesGlobalesIVA { PercepcionRegimenGeneral }
        public enum TiposTributos { Tasa_Dcto_REnta_PERSONAL }
        public enum TiposDeEstacion { EstacionPorDefecto, EstacionFiscal }
        public enum ZonasDeLineasDeUsuario { Zona1Encabezado, Zona1Cola }

        public class RespuestaComprobante
        {
            private readonly int numero;

            public RespuestaComprobante(int numero)
            {
                this.numero = numero;
            }

            public int getNumeroComprobante() { return numero; }
        }

        public class RespuestaAbrirDocumento : RespuestaComprobante
        {
            public RespuestaAbrirDocumento(int numero) : base(numero) { }
        }

        public class RespuestaCerrarDocumento : RespuestaComprobante
        {
            public RespuestaCerrarDocumento(int numero) : base(numero) { }
        }

        public class RespuestaConsultarUltimoError
        {
            public int getUltimoError() { return 0; }
            public string getDescripcion() { return string.Empty; }
            public string getContexto() { return string.Empty; }
            public string getNombreParametro() { return string.Empty; }
        }

        private static readonly List<string> enviados = new List<string>();
        private static int ultimoComprobante;
        private string direccion;

        /// <summary>Every command sent to any printer, in order, as "address: command|field...".</summary>
        public static IList<string> Enviados
        {
            get { lock (enviados) { return enviados.ToArray(); } }
        }

        private void Enviar(string comando, params object[] campos)
        {
            string texto = comando;
            foreach (object campo in campos)
            {
                texto += "|" + Convert.ToString(campo, CultureInfo.InvariantCulture);
            }
            lock (enviados)
            {
                enviados.Add(direccion + ": " + texto);
            }
        }

        public void conectar(string direccion)
        {
            this.direccion = direccion;
            Enviar("conectar", direccion);
        }

        public void establecerTiempoDeEspera(int milisegundos) { Enviar("establecerTiempoDeEspera", milisegundos); }

        public void establecerTiempoDeEsperaLecturaEscritura(int milisegundos) { Enviar("establecerTiempoDeEsperaLecturaEscritura", milisegundos); }

        public void archivoRegistro(string archivo) { Enviar("archivoRegistro", archivo); }

        public RespuestaAbrirDocumento AbrirDocumento(TiposComprobante tipo)
        {
            Enviar("AbrirDocumento", tipo);
            lock (enviados)
            {
                // Voucher numbers come from one counter shared by every instance in the process.
                // It starts at 1 and is raised by each AbrirDocumento, not read from any printer's
                // own numbering.
                return new RespuestaAbrirDocumento(++ultimoComprobante);
            }
        }

        public RespuestaCerrarDocumento CerrarDocumento()
        {
            Enviar("CerrarDocumento");
            lock (enviados)
            {
                // Returns the number of the latest document opened by any instance, even when this
                // instance opened none. It is 0 if no document has been opened yet in the process.
                return new RespuestaCerrarDocumento(ultimoComprobante);
            }
        }

        public void Cancelar() { Enviar("Cancelar"); }

        public void CargarDatosCliente(string nombre, string documento, TiposDeResponsabilidadesCliente responsabilidad,
            TiposDeDocumentoCliente tipoDocumento = TiposDeDocumentoCliente.DNI, string domicilio = "", string linea1 = "",
            string linea2 = "", string linea3 = "")
        {
            Enviar("CargarDatosCliente", nombre, documento, responsabilidad, tipoDocumento, domicilio, linea1, linea2, linea3);
        }

        /// <summary>
        /// The atributos argument is not recorded, here or in ImprimirTextoGenerico. Two calls that
        /// differ only in text attributes leave the same entry in Enviados.
        /// </summary>
        public void ConfigurarZona(int linea, Hasar_Funcs.AtributosDeTexto atributos, string texto, TiposDeEstacion estacion, ZonasDeLineasDeUsuario zona)
        {
            Enviar("ConfigurarZona", linea, texto, estacion, zona);
        }

        public void ImprimirTextoGenerico(Hasar_Funcs.AtributosDeTexto atributos, string texto) { Enviar("ImprimirTextoGenerico", texto); }

        public void ImprimirItem(string descripcion, double cantidad, double precio, CondicionesIVA condicion, double alicuotaIva,
            ModosDeMonto modoMonto, ModosDeImpuestosInternos modoImpuestosInternos, double impuestosInternos,
            ModosDeDisplay display, ModosDePrecio modoPrecio, string codigo)
        {
            Enviar("ImprimirItem", descripcion, cantidad, precio, condicion, alicuotaIva, modoMonto, modoImpuestosInternos,
                impuestosInternos, display, modoPrecio, codigo);
        }

        public void ImprimirDescuentoItem(string descripcion, double monto, ModosDeDisplay display, ModosDePrecio modoPrecio)
        {
            Enviar("ImprimirDescuentoItem", descripcion, monto, display, modoPrecio);
        }

        public void ImprimirAjuste(string descripcion, double monto, ModosDeDisplay display, ModosDePrecio modoPrecio, string codigo, TiposDeAjustes tipo)
        {
            Enviar("ImprimirAjuste", descripcion, monto, display, modoPrecio, codigo, tipo);
        }

        public void ImprimirAnticipoBonificacionEnvases(string descripcion, double monto, CondicionesIVA condicion, double alicuotaIva,
            ModosDeImpuestosInternos modoImpuestosInternos, double impuestosInternos, ModosDeDisplay display, ModosDePrecio modoPrecio,
            string codigo, TiposDeOperacionesGlobalesIVA operacion)
        {
            Enviar("ImprimirAnticipoBonificacionEnvases", descripcion, monto, condicion, alicuotaIva, modoImpuestosInternos,
                impuestosInternos, display, modoPrecio, codigo, operacion);
        }

        public void ConsultarSubtotal(ImpresionSubtotal impresion, ModosDeDisplay display) { Enviar("ConsultarSubtotal", impresion, display); }

        public void ImprimirOtrosTributos(TiposTributos tipo, string descripcion, double baseImponible, double monto)
        {
            Enviar("ImprimirOtrosTributos", tipo, descripcion, baseImponible, monto);
        }

        public void ImprimirPago(string descripcion, double monto, ModosDePago modo) { Enviar("ImprimirPago", descripcion, monto, modo); }

        public void CerrarJornadaFiscal(TipoReporte tipo) { Enviar("CerrarJornadaFiscal", tipo); }

        public void ReportarZetasPorFecha(DateTime desde, DateTime hasta, TipoReporteAuditoria tipo)
        {
            Enviar("ReportarZetasPorFecha", desde.ToString("yyyy-MM-dd"), hasta.ToString("yyyy-MM-dd"), tipo);
        }

        public void ReportarZetasPorNumeroZeta(int desde, int hasta, TipoReporteAuditoria tipo) { Enviar("ReportarZetasPorNumeroZeta", desde, hasta, tipo); }

        public void ObtenerPrimerBloqueReporteElectronico(DateTime desde, DateTime hasta)
        {
            Enviar("ObtenerPrimerBloqueReporteElectronico", desde.ToString("yyyy-MM-dd"), hasta.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Always answers with error 0 and an empty description, context and parameter name, and
        /// records no command. A failure can therefore never be read back from this stub.
        /// </summary>
        public RespuestaConsultarUltimoError ConsultarUltimoError() { return new RespuestaConsultarUltimoError(); }
    }
}
