/*
 * Settings are kept as loose text and turned into flags, numbers or a path only when read. Derived
 * flags come in three kinds: those in the booleans region trim and lowercase before comparing with
 * "true", most flags after the region lowercase without trimming, and three are on for any
 * non-empty text. Margins go through ObtenerNro into fixed-order int arrays, and the cash discount
 * goes through a culture-aware decimal parse. The branch in use falls back to nroSucursal, and
 * SucursalHabilitada compares the argument against both. RutaReportes is the one member that
 * builds a file location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ElleVex.Modelo.Validation;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Every setting is kept as raw text, and the typed properties below work it out again on each
    /// read. Changing a text value therefore changes its flag or number straight away, with no
    /// refresh step. None of the typed properties has a setter, so a setting can only be changed
    /// through its text property. None of them throws on a null or badly formed value: a flag reads
    /// as false and a number reads as 0. condicionFiscal is the one setting with validation
    /// attributes; under the Required rule an empty or whitespace-only value fails with the message
    /// "Requerido".
    /// </summary>
    public class ConfiguracionesVO : ValidationViewModelBase
    {
        /// <summary>
        /// Text settings with no typed reader are passed on as stored. Case, surrounding spaces and
        /// format are left to the code that reads them.
        /// </summary>
        public string emailCierreCajaVendedores { get; set; }

        /// <summary>
        /// No flag in this class reads this value, so "TRUE", " true" and "1" mean only what the
        /// code reading the text decides.
        /// </summary>
        public string NoActualizarListasPrecios { get; set; }

        /// <summary>
        /// Holds only an explicit override. The getter never writes to it, so the fallback to
        /// nroSucursal is worked out again on each read and follows later changes to nroSucursal.
        /// </summary>
        private string _sucursalEnUso;
        /// <summary>
        /// The branch the program is working as. Unless it has been set explicitly, it is the
        /// shop's own branch number.
        /// </summary>
        public string SucursalEnUso
        {
            get
            {
                // Null and empty both fall back to nroSucursal, so assigning "" undoes an earlier
                // override. The result is empty only when nroSucursal is null or empty as well.
                return string.IsNullOrEmpty(_sucursalEnUso) ? nroSucursal : _sucursalEnUso;
            }
            set
            {
                // Stored as given, with no trimming. A whitespace-only value is not empty, so it
                // is returned as the branch in use instead of falling back to nroSucursal.
                _sucursalEnUso = value;
            }
        }

        /// <summary>
        /// Returns false only when no other branch is in use and the argument equals the shop's own
        /// branch number. Otherwise it returns true. For example, with nroSucursal "1" and no
        /// override, checking "1" gives false and checking "2" gives true. Once SucursalEnUso is
        /// set to "3", every argument gives true.
        /// </summary>
        public bool SucursalHabilitada(string nroSucursalCheck)
        {
            // The comparisons are exact and ordinal, so "01" and "1" count as different branches.
            // With nroSucursal and the override both null, a null argument returns false.
            return !(SucursalEnUso == nroSucursal && nroSucursal == nroSucursalCheck);
        }
        
        /// <summary>
        /// The cash discount as a number. Null, empty or unparseable text reads as 0, never as an
        /// error.
        /// </summary>
        public decimal DtoEfectivo
        { 
            get
            {
                // Without a style argument the parse allows surrounding spaces, a sign and
                // thousands separators. Under a culture with a comma for decimals and a dot for
                // thousands, "10.5" reads as 105 and "10,5" reads as 10.5.
                decimal t;
                // The parse follows the machine's current culture, so the decimal and thousands
                // separators depend on its regional settings. The same stored text can yield
                // different values on machines set up differently. When the parse fails, t is left
                // at 0.
                decimal.TryParse(dtoEfectivo, out t);
                // There is no range check, so a negative value or a very large one is returned as
                // parsed. Any bound has to be applied by callers.
                return t;
            }
        } 

        //Start Configuraciones
        [NotifyPropertyChanged]
        [Required(ErrorMessage = "Requerido")]
        public virtual string condicionFiscal { get; set; }

        /// <summary>
        /// Kept as text only. RutaReportes does not read carpetaInstalacion; it takes its folder
        /// from the base path instead.
        /// </summary>
        public string backup { get; set; }
        public string carpetaInstalacion { get; set; }
        /// <summary>
        /// Also used as the fallback for SucursalEnUso and as the reference in SucursalHabilitada.
        /// Changing its format changes the result of both.
        /// </summary>
        public string nroSucursal { get; set; }
        /// <summary>
        /// These settings have no flag in this class, so the code that reads them decides what
        /// counts as on.
        /// </summary>
        public string preguntarRemitoEnFactura { get; set; }
        public string preguntarReciboEnFactura { get; set; }
        public string sumarIVAPresupuesto { get; set; }
        public string verRemito { get; set; }
        public string verRecibo { get; set; }
        public string verPresupuesto { get; set; }
        public string talonarioFacturacion { get; set; }
        public string talonarioFacturacionImpresoraFiscal { get; set; }
        /// <summary>
        /// The copy counts from here down are text. Nothing in this class converts them, so "2", "
        /// 2" and "two" all reach callers unchanged.
        /// </summary>
        public string presupuestoCopias { get; set; }
        public string remitoCopias { get; set; }
        public string reciboCopias { get; set; }
        public string manejarTicketCambio { get; set; }
        public string ticketCambioCopias { get; set; }
        /// <summary>
        /// The port and speed below are text, and nothing here parses or checks them. A speed that
        /// is not a number is handed on as it is.
        /// </summary>
        public string ImpresoraFiscal { get; set; }
        public string ImpresoraFiscalMarca { get; set; }
        public string ImpresoraFiscalModelo { get; set; }
        public string ImpresoraFiscalPuerto { get; set; }
        public string ImpresoraFiscalVelocidad { get; set; }
        public string indumentaria { get; set; }
        /// <summary>
        /// The label printer settings are plain text with no flags, so their allowed values are set
        /// by whoever reads them.
        /// </summary>
        public string impresoraEtiquetasTipo { get; set; }
        public string impresoraEtiquetasMarca { get; set; }
        public string impresoraEtiquetasModoImpresion { get; set; }
        public string impresoraEtiquetasModo { get; set; }
        public string impresoraEtiquetaPrecioEnEtiqueta { get; set; }
        public string segundoPrecioEtiqueta { get; set; }
        /// <summary>
        /// Neither of these two text settings has a flag here, and nothing stops both from being
        /// set at once.
        /// </summary>
        public string impresoraSATO { get; set; }
        public string impresoraZebra { get; set; }
        public string imprimirOtroComprobante { get; set; }
        /// <summary>
        /// These first-run markers are only stored. This class never sets or clears them.
        /// </summary>
        public string esPrimeraEjecucionFacturacion { get; set; }
        public string esPrimeraEjecucionAdministracion { get; set; }
        public string ImprimirDevolucionF5 { get; set; }
        /// <summary>
        /// Stored as entered, with no format check. condicionFiscal is the only property that
        /// carries validation attributes.
        /// </summary>
        public string cuit { get; set; }
        public string PuntoDeVenta { get; set; }
        /// <summary>
        /// FEWeb and FEComandera read feweb and feComandera, not this value, so setting this one
        /// leaves both unchanged.
        /// </summary>
        public string FacturaElectronica { get; set; }
        public string ListasCostoIVAIncluido { get; set; }
        public string recargoCtaCte { get; set; }
        public string verProveedorBusquedaProductos { get; set; }
        public string remitoSoloDuenio { get; set; }
        public string mantenerPrecioSucursales { get; set; }
        public string limitesCtaCteMigrados { get; set; }
        /// <summary>
        /// FechaNC2904 reads this as an on/off value. Any text other than "true" after trimming and
        /// lowercasing gives false, and that includes a date.
        /// </summary>
        public string fechaNC2904 { get; set; }
        public string pintureria { get; set; }
        /// <summary>
        /// Only this on/off value is exposed as a flag. The amount and percentage that go with it
        /// stay as text and are never parsed here, so callers must handle empty or malformed values
        /// themselves.
        /// </summary>
        public string retencionMayorPorMonto { get; set; }
        public string retencionMayorPorMontoMonto { get; set; }
        public string retencionMayorPorMontoPorcentaje { get; set; }
        public string seguridadExtendidaStock { get; set; }
        /// <summary>
        /// sespassword and sepassword are separate properties, and nothing here keeps them in step.
        /// Neither is compared or transformed in this class.
        /// </summary>
        public string sespassword { get; set; }
        public string cierreCajaNF { get; set; }
        public string duenioFranquiciaOcultar { get; set; }
        /// <summary>
        /// The percentage in markupAutomaticoCostosPorc is not parsed here. Only the on/off value
        /// has a flag.
        /// </summary>
        public string markupAutomaticoCostos { get; set; }
        public string markupAutomaticoCostosPorc { get; set; }
        /// <summary>
        /// The day count is never parsed here. Only the on/off value becomes a flag, so
        /// BloqueoCtaCteSaldoDeudor can be true while the day count is empty.
        /// </summary>
        public string bloqueoCtaCteSaldoDeudor { get; set; }
        public string bloqueoCtaCteSaldoDeudorDias { get; set; }
        public string epsonNoMandaPagoCtaCte { get; set; }
        public string comandera62 { get; set; }
        /// <summary>
        /// The 5 and 10 rounding flags are read independently. Nothing here stops both from being
        /// true at once.
        /// </summary>
        public string redondeo5Pesos { get; set; }
        public string redondeo10Pesos { get; set; }
        /// <summary>
        /// LVInforme reads only LVinforme. The minutes value below is never parsed here, so an
        /// empty or non-numeric value goes unnoticed by this class.
        /// </summary>
        public string LVinforme { get; set; }
        public string LVinformeMinutos { get; set; }
        /// <summary>
        /// A list whose format this class does not define or split. SucursalHabilitada does not
        /// consult it, and it does not consult sucursales either.
        /// </summary>
        public string sucursalePermitidasStockVer { get; set; }
        public string imprimirCantidadItemsFactura { get; set; }

        /// <summary>
        /// Stored as text, with no address format checked.
        /// </summary>
        public string IPFiscal2G { get; set; }

        public string IIBBARBA { get; set; }
        /// <summary>
        /// OcultarColFact and OcultarColFactFoto read these two values separately, so either can be
        /// on without the other.
        /// </summary>
        public string ocultarColFact { get; set; }
        public string ocultarColFactFoto { get; set; }
        public string feweb { get; set; }
        public string setransfpassword { get; set; }
        public string feComandera { get; set; }
        public string emailCierreIRSA { get; set; }
        public string fotosDropbox { get; set; }
        public string etiquetaPrecioSinDecimales { get; set; }
        public string noPermiteIVADistinto21 { get; set; }
        public string etiquetasFacturacion { get; set; }
        /// <summary>
        /// ComanderaComoTicket trims this value, while UtilizarComandera reads comandera without
        /// trimming. The same stored " true" therefore behaves differently in each.
        /// </summary>
        public string comanderaComoTicket { get; set; }

        #region booleans

        /// <summary>
        /// Flags from here to the end of the region trim and lowercase before comparing. So " TRUE
        /// " counts as on, while "1", "yes" or "si" count as off.
        /// </summary>
        public bool ComanderaComoTicket
        {
            get
            {
                // Whitespace-only text passes the IsNullOrEmpty check but trims to "", so it reads
                // as false. Lowercasing follows the current culture, but none of the letters in
                // "true" lowercases differently by culture, so the result is the same on any
                // machine.
                return !string.IsNullOrEmpty(comanderaComoTicket) && comanderaComoTicket.ToLower().Trim() == "true";
            }
        }

        public bool EtiquetasFacturacion
        {
            get
            {
                return !string.IsNullOrEmpty(etiquetasFacturacion) && etiquetasFacturacion.ToLower().Trim() == "true";
            }
        }

        public bool NoPermiteIVADistinto21
        {
            get
            {
                return !string.IsNullOrEmpty(noPermiteIVADistinto21) && noPermiteIVADistinto21.ToLower().Trim() == "true";
            }
        }

        public bool EtiquetaPrecioSinDecimales
        {
            get
            {
                return !string.IsNullOrEmpty(etiquetaPrecioSinDecimales) && etiquetaPrecioSinDecimales.ToLower().Trim() == "true";
            }
        }

        public bool FotosDropbox
        {
            get
            {
                return !string.IsNullOrEmpty(fotosDropbox) && fotosDropbox.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// FEComandera and UtilizarComandera read different settings, so turning on comandera does
        /// not turn this on.
        /// </summary>
        public bool FEComandera
        {
            get
            {
                return !string.IsNullOrEmpty(feComandera) && feComandera.ToLower().Trim() == "true";
            }
        }

        public bool FEWeb
        {
            get
            {
                return !string.IsNullOrEmpty(feweb) && feweb.ToLower().Trim() == "true";
            }
        }

        public bool OcultarColFact
        {
            get
            {
                return !string.IsNullOrEmpty(ocultarColFact) && ocultarColFact.ToLower().Trim() == "true";
            }
        }

        public bool OcultarColFactFoto
        {
            get
            {
                return !string.IsNullOrEmpty(ocultarColFactFoto) && ocultarColFactFoto.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// Backed by IIBBARBA. The other gross-income settings (iibbjujuy, iibbmisiones,
        /// ingresosBrutosVentas) have their own flags and are not combined with this one.
        /// </summary>
        public bool IIBBSoloARBA
        {
            get
            {
                return !string.IsNullOrEmpty(IIBBARBA) && IIBBARBA.ToLower().Trim() == "true";
            }
        }

        public bool ImprimirCantidadItemsFactura
        {
            get
            {
                return !string.IsNullOrEmpty(imprimirCantidadItemsFactura) && imprimirCantidadItemsFactura.ToLower().Trim() == "true";
            }
        }

        public bool LVInforme
        {
            get
            {
                return !string.IsNullOrEmpty(LVinforme) && LVinforme.ToLower().Trim() == "true";
            }
        }

        public bool Redondeo5Pesos
        {
            get
            {
                return !string.IsNullOrEmpty(redondeo5Pesos) && redondeo5Pesos.ToLower().Trim() == "true";
            }
        }

        public bool Redondeo10Pesos
        {
            get
            {
                return !string.IsNullOrEmpty(redondeo10Pesos) && redondeo10Pesos.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// Reads comandera62 only. UtilizarComandera, which reads comandera, can be off while this
        /// is on.
        /// </summary>
        public bool Comandera62
        {
            get
            {
                return !string.IsNullOrEmpty(comandera62) && comandera62.ToLower().Trim() == "true";
            }
        }

        public bool EpsonNoMandaPagoCtaCte
        {
            get
            {
                return !string.IsNullOrEmpty(epsonNoMandaPagoCtaCte) && epsonNoMandaPagoCtaCte.ToLower().Trim() == "true";
            }
        }

        public bool BloqueoCtaCteSaldoDeudor
        {
            get
            {
                return !string.IsNullOrEmpty(bloqueoCtaCteSaldoDeudor) && bloqueoCtaCteSaldoDeudor.ToLower().Trim() == "true";
            }
        }

        public bool MarkupAutomaticoCostos
        {
            get
            {
                return !string.IsNullOrEmpty(markupAutomaticoCostos) && markupAutomaticoCostos.ToLower().Trim() == "true";
            }
        }

        public bool DuenioFranquiciaOcultar
        {
            get
            {
                return !string.IsNullOrEmpty(duenioFranquiciaOcultar) && duenioFranquiciaOcultar.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// CierreCajaNF trims its text, while CierreX further down does not. A stored " true" turns
        /// this flag on but would leave CierreX off.
        /// </summary>
        public bool CierreCajaNF
        {
            get
            {
                return !string.IsNullOrEmpty(cierreCajaNF) && cierreCajaNF.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// Reads seguridadExtendidaStock. It has no link to UsaSeguridadExtendida, which reads
        /// SeguridadExtendidaSucursales.
        /// </summary>
        public bool SeguridadExtendidaStock
        {
            get
            {
                return !string.IsNullOrEmpty(seguridadExtendidaStock) && seguridadExtendidaStock.ToLower().Trim() == "true";
            }
        }
        public bool RetencionMayorPorMonto
        {
            get
            {
                return !string.IsNullOrEmpty(retencionMayorPorMonto) && retencionMayorPorMonto.ToLower().Trim() == "true";
            }
        }
        public bool Pintureria
        {
            get
            {
                return !string.IsNullOrEmpty(pintureria) && pintureria.ToLower().Trim() == "true";
            }
        }

        public bool FechaNC2904
        {
            get
            {
                return !string.IsNullOrEmpty(fechaNC2904) && fechaNC2904.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// Nothing in this class sets limitesCtaCteMigrados, so this flag changes only when a
        /// caller assigns the text.
        /// </summary>
        public bool LimitesCtaCteMigrados
        {
            get
            {
                return !string.IsNullOrEmpty(limitesCtaCteMigrados) && limitesCtaCteMigrados.ToLower().Trim() == "true";
            }
        }

        public bool MantenerPrecioSucursales
        {
            get
            {
                return !string.IsNullOrEmpty(mantenerPrecioSucursales) && mantenerPrecioSucursales.ToLower().Trim() == "true";
            }
        }

        public bool RemitoSoloDuenio
        {
            get
            {
                return !string.IsNullOrEmpty(remitoSoloDuenio) && remitoSoloDuenio.ToLower().Trim() == "true";
            }
        }

        public bool RecargoCtaCte
        {
            get
            {
                return !string.IsNullOrEmpty(recargoCtaCte) && recargoCtaCte.ToLower().Trim() == "true";
            }
        }

        /// <summary>
        /// Backed by ListasCostoIVAIncluido, whose name differs from this property's.
        /// </summary>
        public bool UsaListasCostoIVAIncluido
        {
            get
            {
                return !string.IsNullOrEmpty(ListasCostoIVAIncluido) && ListasCostoIVAIncluido.ToLower().Trim() == "true";
            }
        }
        #endregion

        /// <summary>
        /// Nothing in this class assigns it, so it stays null until a caller sets it.
        /// </summary>
        public Dictionary<string, DateTime?> fechasCache { get; set; }

        /// <summary>
        /// A reference with no default, so it is null until assigned and reads through it need a
        /// null check.
        /// </summary>
        public ConfiguracionEmailVO emails { get; set; }

        /// <summary>
        /// From here to nroPedido most settings have no flag. Those that do are read further down
        /// with the untrimmed comparison.
        /// </summary>
        public string utilizarStockMinimo  {get;set;}
        /// <summary>
        /// Neither sucursales nor habilitarSucursales is read by SucursalEnUso or
        /// SucursalHabilitada. Both only hold text.
        /// </summary>
        public string sucursales  {get;set;}
        public string dropbox  {get;set;}
        public string emailFriendlyFrom  {get;set;}
        public string MPCierreCaja { get; set; }
        public string manejaCodigoProductoPadre  {get;set;}
        public string permiteEditarCodigo  {get;set;}
        public string ImpresoraFiscalDebug  {get;set;}
        public string FacturaTipoIva  {get;set;}
        /// <summary>
        /// FacturasCantidadCopias and facturaCopias are separate text properties. Nothing here
        /// keeps them in step or picks one over the other.
        /// </summary>
        public string FacturasCantidadCopias  {get;set;}
        public string TipoSalidaImpresora  {get;set;}
        /// <summary>
        /// UtilizarRFID turns only utilizarRFID into a flag. The port here and potenciaRFID are
        /// never parsed, so the flag can be on while both are empty.
        /// </summary>
        public string RFIDpuerto  {get;set;}
        public string eliminarRemitoSubirStock  {get;set;}
        public string facturaCopias  {get;set;}
        /// <summary>
        /// presupuesto, remito and recibo have no flags. RemitoGrande reads remitoGrande, which is
        /// a separate setting from remito.
        /// </summary>
        public string presupuesto  {get;set;}
        public string remito  {get;set;}
        public string remitoGrande  { get; set; }
        public string remitoDescuentaStock  {get;set;}
        public string recibo  {get;set;}
        /// <summary>
        /// manejarTicketCambio, ticketCambio and ticketCambioTexto have no flags here. The text is
        /// passed on exactly as stored.
        /// </summary>
        public string ticketCambio  {get;set;}
        public string ticketCambioTexto  {get;set;}
        public string vendedorEnFactura  {get;set;}
        /// <summary>
        /// vendedorEnFactura and vendedorObligatorio are independent text values with no flags, so
        /// one can read "true" while the other is empty.
        /// </summary>
        public string vendedorObligatorio  {get;set;}
        public string disminucionStock  {get;set;}
        /// <summary>
        /// These totals are kept only as text. Unlike dtoEfectivo, no number is derived from them
        /// here.
        /// </summary>
        public string TotalTarjetasCreditoAceptadas  {get;set;}
        public string TotalTarjetasDebitoAceptadas  {get;set;}
        public string TotalChequesAceptados  {get;set;}
        public string TotalCtaCteAceptadas  {get;set;}
        public string imprimirConF5  {get;set;}
        public string manejaTalleColorProducto  {get;set;}
        public string habilitarSucursales  {get;set;}
        public string cambioPrecioFacturacion  {get;set;}
        public string descripcionSucursal  {get;set;}
        public string utilizarRFID  {get;set;}
        /// <summary>
        /// Of f5TicketCambio and f5TicketCambioFiscal, only the second has a flag. Callers read the
        /// first as text.
        /// </summary>
        public string f5SinIVA  {get;set;}
        public string f5TicketCambio  {get;set;}
        public string f5TicketCambioFiscal {get;set;}
        /// <summary>
        /// No flag reads this value, and comercio and direccion below are plain text with no link
        /// to it in this class.
        /// </summary>
        public string imprimirDatosComercioEnFactura  {get;set;}
        public string comercio  {get;set;}
        public string direccion  {get;set;}
        public string potenciaRFID  {get;set;}
        /// <summary>
        /// The text behind UsaSeguridadExtendida. Only "true", in any case and with no surrounding
        /// spaces, turns it on.
        /// </summary>
        public string SeguridadExtendidaSucursales  {get;set;}
        public string sepassword  {get;set;}
        public string sesucursalesok  {get;set;}
        /// <summary>
        /// redondeoListaPrecios has no flag and is not combined with Redondeo5Pesos or
        /// Redondeo10Pesos.
        /// </summary>
        public string redondeoListaPrecios  {get;set;}
        /// <summary>
        /// Not parsed here, so a page size stored as text reaches callers unconverted.
        /// </summary>
        public string paginacion  {get;set;}
        /// <summary>
        /// The source for DtoEfectivo. Assigning new text changes DtoEfectivo on the next read.
        /// </summary>
        public string dtoEfectivo  {get;set;}
        public string LeyendaFiscalCABA  {get;set;}
        public string LeyendaFiscalBA  {get;set;}
        public string LeyendaFiscalMendoza  {get;set;}
        public string ActualizacionesMasivas  {get;set;}
        public string ComprasSucursales  {get;set;}
        public string AgregarTalleColorCodigo  {get;set;}
        public string comandera  {get;set;}
        public string comanderaSoloTexto  {get;set;}
        public string remitoMuestraNumero  {get;set;}
        /// <summary>
        /// Dates are kept as text and never parsed here, so their format is whatever was stored.
        /// fechasCache is a separate dictionary and is not filled from them.
        /// </summary>
        public string fechaUltimoReporteGenerado  {get;set;}
        public string fechaInstalacion  {get;set;}
        public string emailInstalacion  {get;set;}
        public string nombreRegistry  {get;set;}
        public string pais  {get;set;}
        public string moneda  {get;set;}
        /// <summary>
        /// Separate from condicionFiscal. Only condicionFiscal carries the Required rule, so this
        /// can be empty while validation passes.
        /// </summary>
        public string condicionFiscalNombre  {get;set;}
        public string fiscalSINCRO  {get;set;}
        public string facturaAlineada  {get;set;}
        public string facturaJB  {get;set;}
        /// <summary>
        /// The document counters from here to nroPedido are text. This class never increments,
        /// parses or compares them, so any numbering rule lives with their callers.
        /// </summary>
        public string nroFacturaA  {get;set;}
        public string nroFacturaB  {get;set;}
        public string nroFacturaC  {get;set;}
        public string nroFacturaNCA  {get;set;}
        public string nroFacturaNCB  {get;set;}
        public string nroFacturaNCC  {get;set;}
        /// <summary>
        /// The fiscal printer counters are separate properties from the ones above, so the same
        /// letter has two independent numbers.
        /// </summary>
        public string nroFacturaImpresoraFiscalA  {get;set;}
        public string nroFacturaImpresoraFiscalB  {get;set;}
        public string nroFacturaImpresoraFiscalC  {get;set;}
        public string nroFacturaImpresoraFiscalNCA  {get;set;}
        public string nroFacturaImpresoraFiscalNCB  {get;set;}
        public string nroFacturaImpresoraFiscalNCC  {get;set;}
        public string nroReciboA  {get;set;}
        public string nroReciboB  {get;set;}
        public string nroReciboC  {get;set;}
        public string nroFactura  {get;set;}
        public string nroRemito  {get;set;}
        public string nroPresupuesto  {get;set;}
        public string nroPedido  {get;set;}

        /// <summary>
        /// From here on the flags lowercase but do not trim. "true" and "TRUE" count as on, but "
        /// true" or "true " count as off, unlike the flags in the region above.
        /// </summary>
        public bool VerProveedorBusquedaProductos
        {
            get
            {
                return !string.IsNullOrEmpty(verProveedorBusquedaProductos) && verProveedorBusquedaProductos.ToLower() == "true";
            }
        }

        public string comprobanteLoteObligatorios  {get;set;}
        public string meli  {get;set;}
        public string usarMeli  {get;set;}
        public string confirmacionFactura  {get;set;}
        /// <summary>
        /// Sources for MargenesFactura, in array positions 0 to 3 as listed. Editing one changes
        /// the matching element on the next read, but not in arrays already taken.
        /// </summary>
        public string margenIzquierdo  {get;set;}
        public string margenDerecho  {get;set;}
        public string margenSuperior  {get;set;}
        public string margenInferior  {get;set;}
        /// <summary>
        /// Sources for MargenesEtiquetas. Note that margenEtiquetaDerecho, not the left margin,
        /// lands at index 0.
        /// </summary>
        public string margenEtiquetaIzquierdo  {get;set;}
        public string margenEtiquetaDerecho  {get;set;}
        public string margenEtiquetaSuperior  {get;set;}
        public string margenEtiquetaInferior  {get;set;}
        public string verColumnaAnioProductosFacturacion  {get;set;}
        public string pedidosDesdeStock  {get;set;}
        public string facturaSoloCodigo  {get;set;}
        public string logo  {get;set;}
        public string buscarProductosAdminLimpiar  {get;set;}
        public string sinContacto  {get;set;}
        public string importacionTallesCosto  {get;set;}
        public string pesoBalanzaCodigoBarras  {get;set;}
        public string f5Comandera  {get;set;}
        public string f5ComanderaSoloTexto  {get;set;}
        public string importacionMismoCodigo  {get;set;}
        public string pantallaComprasAnterior  {get;set;}
        public string bloqueoPreciosNoAdmin  {get;set;}
        public string buscadorProductosCierraAutomatico  {get;set;}
        public string ingresosBrutosVentas  {get;set;}
        /// <summary>
        /// Not parsed here, so callers must convert the id themselves and decide what empty text
        /// means.
        /// </summary>
        public string idListaPreciosPrincipal  {get;set;}
        public string bloqueoNC  {get;set;}
        public string f5unaSolaCopia  {get;set;}
        public string cambioPrecioAConIVA  {get;set;}
        public string habilitarTransferenciasSegExtendida  {get;set;}
        public string bloqueoCambioPreciosListas  {get;set;}
        public string sincronizacionSaldoClientes  {get;set;}
        public string publicarListaPreciosCompleta  {get;set;}
        public string exportarBejerman  {get;set;}
        public string cierreX  {get;set;}
        public string repuestos  {get;set;}
        public string httppostproductos  {get;set;}
        public string sincronizacionweb  {get;set;}
        /// <summary>
        /// UsarARBAWS reads only ARBAWS. The user and password beside it are not checked, so the
        /// flag can be on while both are empty.
        /// </summary>
        public string ARBAUser  {get;set;}
        public string ARBAPassword  {get;set;}
        public string ARBAWS  {get;set;}
        public string permiteAnularFactura  {get;set;}
        public string ocultarCostoAdmin  {get;set;}
        public string anioComoFechaPrecio  {get;set;}
        /// <summary>
        /// Kept as text and never compared in this class.
        /// </summary>
        public string version  {get;set;}
        public string imprimirCodigoFacturas  {get;set;}
        public string brotherCalidadDefault  {get;set;}
        public string brotherAltaCalidad  {get;set;}
        public string emailFirstTime  {get;set;}
        public string servicioNotificaciones  {get;set;}
        public string comanderaF5SinPrecio  {get;set;}
        public string informeCajaChicaCodigo  {get;set;}
        public string facturaM  {get;set;}
        public string idClienteColppy  {get;set;}
        public string idEmpresaColppy  {get;set;}
        public string razonSocialColppy  {get;set;}
        public string urlColppy  {get;set;}
        public string usuarioColppy  {get;set;}
        public string passwordColppy  {get;set;}
        public string passwordApiColppy  {get;set;}
        public string ocultarDatosCierreCaja  {get;set;}
        public string pagoobligatorio  {get;set;}
        public string colppy  { get; set; }
        /// <summary>
        /// EnvioDrive reads only envioDrive. googleDrive has no flag and is not consulted by it.
        /// </summary>
        public string envioDrive  { get; set; }
        public string googleDrive  { get; set; }
        public string solicitarCantidadFacturacion  { get; set; }
        public string iibbjujuy  { get; set; }
        public string iibbmisiones  { get; set; }
        public string validarSaldoCtaCteCliente  { get; set; }
        public string transferenciasEnTransito  { get; set; }
        public string soloProdsConStock  { get; set; }
        /// <summary>
        /// Shoppings reads only shoppings. The other shopping values are plain text and are not
        /// checked when the flag is on.
        /// </summary>
        public string shoppingLocal  { get; set; }
        public string shoppingContrato  { get; set; }
        public string shoppingRubro  { get; set; }
        public string shoppingArchivoLocal  { get; set; }
        public string shoppingArchivoRemoto  { get; set; }
        public string shoppings  { get; set; }
        public string shoppingsPOS  { get; set; }
        public string dtoAFinal  { get; set; }
        public string zebraFuenteChica  { get; set; }
        public string emailTransferencias  { get; set; }
        public string seguridadEHigiene  { get; set; }
        public string observacionesEnFactura  { get; set; }
        public string numeroFacturaF5ABC  { get; set; }
        public string fechaEntrega  { get; set; }
        /// <summary>
        /// Both are text. F5unaSolaCopia does not read copiasComanderaF5, and the count is never
        /// parsed here.
        /// </summary>
        public string nombreComandera  { get; set; }
        public string copiasComanderaF5  { get; set; }
        public string zebraCodigoFino  { get; set; }
        public string comanderaConPrecioUnitario { get; set; }
        /// <summary>
        /// A real bool rather than text, so it defaults to false and has no text form among the
        /// settings.
        /// </summary>
        public bool WinForms  { get; set; }

        /// <summary>
        /// Untrimmed comparison: surrounding spaces make the flag false.
        /// </summary>
        public bool F5TicketCambioFiscal
        {
            get
            {
                return !string.IsNullOrEmpty(f5TicketCambioFiscal) && f5TicketCambioFiscal.ToLower() == "true";
            }
        }

        /// <summary>
        /// ComanderaConPrecioUnitario and ComanderaF5SinPrecio read separate settings, so nothing
        /// here stops both from being true.
        /// </summary>
        public bool ComanderaConPrecioUnitario
        {
            get
            {
                return !string.IsNullOrEmpty(comanderaConPrecioUnitario) && comanderaConPrecioUnitario.ToLower() == "true";
            }
        }

        public bool ZebraCodigoFino
        {
            get
            {
                return !string.IsNullOrEmpty(zebraCodigoFino) && zebraCodigoFino.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// Reads fechaEntrega as on/off, so a stored date gives false, as does "true " with a
        /// trailing space.
        /// </summary>
        public bool FechaEntrega
        {
            get
            {
                return !string.IsNullOrEmpty(fechaEntrega) && fechaEntrega.ToLower() == "true";
            }
        }

        public bool NumeroFacturaF5ABC
        {
            get
            {
                return !string.IsNullOrEmpty(numeroFacturaF5ABC) && numeroFacturaF5ABC.ToLower() == "true";
            }
        }

        public bool ObservacionesEnFactura
        {
            get
            {
                return !string.IsNullOrEmpty(observacionesEnFactura) && observacionesEnFactura.ToLower() == "true";
            }
        }

        public bool ZebraFuenteChica
        {
            get
            {
                return !string.IsNullOrEmpty(zebraFuenteChica) && zebraFuenteChica.ToLower() == "true";
            }
        }

        /// <summary>
        /// Reads dtoAFinal, not dtoEfectivo. DtoEfectivo can be non-zero while this is false, and
        /// the other way round.
        /// </summary>
        public bool DtoAFinal
        {
            get
            {
                return !string.IsNullOrEmpty(dtoAFinal) && dtoAFinal.ToLower() == "true";
            }
        }

        public bool Shoppings
        {
            get
            {
                return !string.IsNullOrEmpty(shoppings) && shoppings.ToLower() == "true";
            }
        }

        public bool SoloProdsConStock
        {
            get
            {
                return !string.IsNullOrEmpty(soloProdsConStock) && soloProdsConStock.ToLower() == "true";
            }
        }

        public bool TransferenciasEnTransito
        {
            get
            {
                return !string.IsNullOrEmpty(transferenciasEnTransito) && transferenciasEnTransito.ToLower() == "true";
            }
        }

        /// <summary>
        /// Independent of BloqueoCtaCteSaldoDeudor, which trims where this one does not. A stored "
        /// true" turns that flag on but leaves this one off.
        /// </summary>
        public bool ValidarSaldoCtaCteCliente
        {
            get
            {
                return !string.IsNullOrEmpty(validarSaldoCtaCteCliente) && validarSaldoCtaCteCliente.ToLower() == "true";
            }
        }

        /// <summary>
        /// Reads iibbjujuy only. It is not combined with IIBBSoloARBA or IIBBMisiones.
        /// </summary>
        public bool IIBBJjujuy
        {
            get
            {
                return !string.IsNullOrEmpty(iibbjujuy) && iibbjujuy.ToLower() == "true";
            }
        }

        public bool IIBBMisiones
        {
            get
            {
                return !string.IsNullOrEmpty(iibbmisiones) && iibbmisiones.ToLower() == "true";
            }
        }

        public bool SolicitarCantidadFacturacion
        {
            get
            {
                return !string.IsNullOrEmpty(solicitarCantidadFacturacion) && solicitarCantidadFacturacion.ToLower() == "true";
            }
        }

        public bool EnvioDrive
        {
            get
            {
                return !string.IsNullOrEmpty(envioDrive) && envioDrive.ToLower() == "true";
            }
        }

        /// <summary>
        /// Reads only colppy. The Colppy client, company and name settings are not checked here, so
        /// this can be true while they are empty.
        /// </summary>
        public bool UsarColppy
        {
            get
            {
                return !string.IsNullOrEmpty(colppy) && colppy.ToLower() == "true";
            }
        }

        public bool PagoObligatorio
        {
            get
            {
                return !string.IsNullOrEmpty(pagoobligatorio) && pagoobligatorio.ToLower() == "true";
            }
        }

        public bool OcultarDatosCierreCaja
        {
            get
            {
                return !string.IsNullOrEmpty(ocultarDatosCierreCaja) && ocultarDatosCierreCaja.ToLower() == "true";
            }
        }

        public bool FacturaM
        {
            get
            {
                return !string.IsNullOrEmpty(facturaM) && facturaM.ToLower() == "true";
            }
        }

        public bool InformeCajaChicaCodigo
        {
            get
            {
                return !string.IsNullOrEmpty(informeCajaChicaCodigo) && informeCajaChicaCodigo.ToLower() == "true";
            }
        }

        public bool ComanderaF5SinPrecio
        {
            get
            {
                return !string.IsNullOrEmpty(comanderaF5SinPrecio) && comanderaF5SinPrecio.ToLower() == "true";
            }
        }

        public bool ServicioNotificaciones
        {
            get
            {
                return !string.IsNullOrEmpty(servicioNotificaciones) && servicioNotificaciones.ToLower() == "true";
            }
        }

        public bool EmailFirstTime
        {
            get
            {
                return !string.IsNullOrEmpty(emailFirstTime) && emailFirstTime.ToLower() == "true";
            }
        }

        /// <summary>
        /// This flag and the next read separate settings, so both can be true at once.
        /// </summary>
        public bool BrotherCalidadDefault
        {
            get
            {
                return !string.IsNullOrEmpty(brotherCalidadDefault) && brotherCalidadDefault.ToLower() == "true";
            }
        }

        public bool BrotherAltaCalidad
        {
            get
            {
                return !string.IsNullOrEmpty(brotherAltaCalidad) && brotherAltaCalidad.ToLower() == "true";
            }
        }

        public bool ImprimirCodigoFacturas
        {
            get
            {
                return !string.IsNullOrEmpty(imprimirCodigoFacturas) && imprimirCodigoFacturas.ToLower() == "true";
            }
        }

        public bool AnioComoFechaPrecio
        {
            get
            {
                return !string.IsNullOrEmpty(anioComoFechaPrecio) && anioComoFechaPrecio.ToLower() == "true";
            }
        }

        public bool OcultarCostoAdmin
        {
            get
            {
                return !string.IsNullOrEmpty(ocultarCostoAdmin) && ocultarCostoAdmin.ToLower() == "true";
            }
        }


        public bool PermiteAnularFactura
        {
            get
            {
                return !string.IsNullOrEmpty(permiteAnularFactura) && permiteAnularFactura.ToLower() == "true";
            }
        }

        public bool UsarARBAWS
        {
            get
            {
                return !string.IsNullOrEmpty(ARBAWS) && ARBAWS.ToLower() == "true";
            }
        }

        /// <summary>
        /// Any non-empty text turns this on, "false" included, unlike the flags that compare
        /// against "true".
        /// </summary>
        public bool HTTPPOSTProductos
        {
            get
            {
                return !string.IsNullOrEmpty(httppostproductos);
            }
        }

        /// <summary>
        /// On for any non-empty text, whatever it says, "false" included.
        /// </summary>
        public bool SincronizacionWeb
        {
            get
            {
                return !string.IsNullOrEmpty(sincronizacionweb);
            }
        }

        public bool Repuestos
        {
            get
            {
                return !string.IsNullOrEmpty(repuestos) && repuestos.ToLower() == "true";
            }
        }

        public bool CierreX
        {
            get
            {
                return !string.IsNullOrEmpty(cierreX) && cierreX.ToLower() == "true";
            }
        }

        public bool ExportarBejerman
        {
            get
            {
                return !string.IsNullOrEmpty(exportarBejerman) && exportarBejerman.ToLower() == "true";
            }
        }

        public bool PublicarListaPreciosCompleta
        {
            get
            {
                return !string.IsNullOrEmpty(publicarListaPreciosCompleta) && publicarListaPreciosCompleta.ToLower() == "true";
            }
        }

        public bool SincronizacionSaldoClientes
        {
            get
            {
                return !string.IsNullOrEmpty(sincronizacionSaldoClientes) && sincronizacionSaldoClientes.ToLower() == "true";
            }
        }

        public bool BloqueoCambioPreciosListas
        {
            get
            {
                return !string.IsNullOrEmpty(bloqueoCambioPreciosListas) && bloqueoCambioPreciosListas.ToLower() == "true";
            }
        }

        /// <summary>
        /// Independent of UsaSeguridadExtendida, so it can be true while extended security is off.
        /// </summary>
        public bool HabilitarTransferenciasSegExtendida
        {
            get
            {
                return !string.IsNullOrEmpty(habilitarTransferenciasSegExtendida) && habilitarTransferenciasSegExtendida.ToLower() == "true";
            }
        }

        /// <summary>
        /// CambioPrecioAConIVA and CambioPrecioFacturacion read different settings and are never
        /// combined here.
        /// </summary>
        public bool CambioPrecioAConIVA
        {
            get
            {
                return !string.IsNullOrEmpty(cambioPrecioAConIVA) && cambioPrecioAConIVA.ToLower() == "true";
            }
        }

        public bool F5unaSolaCopia
        {
            get
            {
                return !string.IsNullOrEmpty(f5unaSolaCopia) && f5unaSolaCopia.ToLower() == "true";
            }
        }

        public bool BloqueoNC
        {
            get
            {
                return !string.IsNullOrEmpty(bloqueoNC) && bloqueoNC.ToLower() == "true";
            }
        }

        public bool IngresosBrutosVentas
        {
            get
            {
                return !string.IsNullOrEmpty(ingresosBrutosVentas) && ingresosBrutosVentas.ToLower() == "true";
            }
        }

        public bool BuscadorProductosCierraAutomatico
        {
            get
            {
                return !string.IsNullOrEmpty(buscadorProductosCierraAutomatico) && buscadorProductosCierraAutomatico.ToLower() == "true";
            }
        }

        /// <summary>
        /// BloqueoPreciosNoAdmin and BloqueoCambioPreciosListas are independent, so either can be
        /// on alone.
        /// </summary>
        public bool BloqueoPreciosNoAdmin
        {
            get
            {
                return !string.IsNullOrEmpty(bloqueoPreciosNoAdmin) && bloqueoPreciosNoAdmin.ToLower() == "true";
            }
        }

        public bool PantallaComprasAnterior
        {
            get
            {
                return !string.IsNullOrEmpty(pantallaComprasAnterior) && pantallaComprasAnterior.ToLower() == "true";
            }
        }

        public bool ImportacionMismoCodigo
        {
            get
            {
                return !string.IsNullOrEmpty(importacionMismoCodigo) && importacionMismoCodigo.ToLower() == "true";
            }
        }

        /// <summary>
        /// F5ComanderaSoloTexto does not require F5Comandera, so it can be true while F5Comandera
        /// is false.
        /// </summary>
        public bool F5ComanderaSoloTexto
        {
            get
            {
                return !string.IsNullOrEmpty(f5ComanderaSoloTexto) && f5ComanderaSoloTexto.ToLower() == "true";
            }
        }

        public bool F5Comandera
        {
            get
            {
                return !string.IsNullOrEmpty(f5Comandera) && f5Comandera.ToLower() == "true";
            }
        }

        public bool ImprimirConF5
        {
            get
            {
                return !string.IsNullOrEmpty(imprimirConF5) && imprimirConF5.ToLower() == "true";
            }
        }

        public bool PesoBalanzaCodigoBarras
        {
            get
            {
                return !string.IsNullOrEmpty(pesoBalanzaCodigoBarras) && pesoBalanzaCodigoBarras.ToLower() == "true";
            }
        }

        public bool ImportacionTallesCosto
        {
            get
            {
                return !string.IsNullOrEmpty(importacionTallesCosto) && importacionTallesCosto.ToLower() == "true";
            }
        }

        /// <summary>
        /// Backed by sinContacto. True means the contact is hidden.
        /// </summary>
        public bool OcultarContacto
        {
            get
            {
                return !string.IsNullOrEmpty(sinContacto) && sinContacto.ToLower() == "true";
            }
        }

        public bool UsarBuscarProductosAdminLimpiar
        {
            get
            {
                return !string.IsNullOrEmpty(buscarProductosAdminLimpiar) && buscarProductosAdminLimpiar.ToLower() == "true";
            } 
        }

        /// <summary>
        /// On for any non-empty text, with no check for "true". It is independent of
        /// UsaSeguridadExtendida, so either can be on without the other.
        /// </summary>
        public bool UsaSeguridadExtendidaSucursalesOK
        {
            get
            {
                return !string.IsNullOrEmpty(sesucursalesok);
            }
        }

        /// <summary>
        /// Reads SeguridadExtendidaSucursales, not seguridadExtendidaStock.
        /// </summary>
        public bool UsaSeguridadExtendida
        {
            get
            {
                return !string.IsNullOrEmpty(SeguridadExtendidaSucursales) && SeguridadExtendidaSucursales.ToLower() == "true";
            }
        }

        public bool FacturaSoloCodigo
        {
            get
            {
                return !string.IsNullOrEmpty(facturaSoloCodigo) && facturaSoloCodigo.ToLower() == "true";
            }
        }

        public bool VerColumnaAnioProductosFacturacion
        {
            get
            {
                return !string.IsNullOrEmpty(verColumnaAnioProductosFacturacion) && verColumnaAnioProductosFacturacion.ToLower() == "true";
            }
        }

        /// <summary>
        /// Fixed order: left, right, top, bottom. Callers index by position, so reordering breaks
        /// them. Each read builds a new array, so changing its elements does not change the stored
        /// margins. A missing or unparseable margin reads as 0.
        /// </summary>
        public int[] MargenesFactura
        {
            get
            {
                // Each element comes from its own parse. For example, margins "10", "", "5x" and "
                // 3" give {10, 0, 0, 3}.
                return new int[] { ObtenerNro(margenIzquierdo), ObtenerNro(margenDerecho), ObtenerNro(margenSuperior), ObtenerNro(margenInferior) };
            }
        }

        /// <summary>
        /// The report page nombre (an HTML file) in the Reportes folder beside the program's folder.
        /// </summary>
        public Uri RutaReportes(string nombre)
        {
            // Path.Combine joins the parent folder, "Reportes" and nombre plus ".html". So
            // "ventas" gives Reportes\ventas.html, a null nombre gives ".html", and a nombre
            // already ending in ".html" gets a second extension. A rooted nombre replaces the
            // folder part. The absolute local path becomes a file URI.
            return new Uri(System.IO.Path.Combine(BaseLibrary.BaseUtil.GetBasePath().Parent.FullName, "Reportes", nombre + ".html"));
        }

        /// <summary>
        /// The order differs from MargenesFactura: right comes first, then left, top and bottom.
        /// Code that indexes both arrays the same way gets the side margins swapped for labels.
        /// </summary>
        public int[] MargenesEtiquetas
        {
            get
            {
                // For example, margenEtiquetaDerecho "4" and margenEtiquetaIzquierdo "2" give {4,
                // 2, top, bottom}.
                return new int[] { ObtenerNro(margenEtiquetaDerecho), ObtenerNro(margenEtiquetaIzquierdo), ObtenerNro(margenEtiquetaSuperior), ObtenerNro(margenEtiquetaInferior) };
            }
        }

        /// <summary>
        /// Turns a margin's text into an int, with 0 for anything that does not parse. For example,
        /// "12" gives 12, " 7 " gives 7 and "-3" gives -3, while null, "", "2.5", "abc" or a value
        /// beyond the int range give 0. So a zero margin and a broken setting look the same to
        /// callers.
        /// </summary>
        private int ObtenerNro(string valor)
        {
            int ret;
            // The default integer style allows surrounding spaces and a leading sign but no
            // thousands separators. So "+5" gives 5, while "1,000" and "1.000" give 0.
            if (!int.TryParse(valor, out ret))
            {
                return 0;
            }

            return ret;
        }

        public bool ConfirmacionFactura
        {
            get
            {
                return !string.IsNullOrEmpty(confirmacionFactura) && confirmacionFactura.ToLower() == "true";
            }
        }

        public bool PedidosDesdeStock
        {
            get
            {
                return !string.IsNullOrEmpty(pedidosDesdeStock) && pedidosDesdeStock.ToLower() == "true";
            }
        }

        public bool F5SinIVA
        {
            get
            {
                return !string.IsNullOrEmpty(f5SinIVA) && f5SinIVA.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// UsaMELI reads usarMeli and MELIHabilitado reads meli. They are two separate settings,
        /// and either can be true without the other.
        /// </summary>
        public bool UsaMELI
        {
            get
            {
                return !string.IsNullOrEmpty(usarMeli) && usarMeli.ToLower() == "true"; ;
            }
        }

        public bool MELIHabilitado
        {
            get
            {
                return !string.IsNullOrEmpty(meli) && meli.ToLower() == "true"; ;
            }
        }

        public bool ComprobanteLoteObligatorios
        {
            get
            {
                return !string.IsNullOrEmpty(comprobanteLoteObligatorios) && comprobanteLoteObligatorios.ToLower() == "true"; ;
            }
        }

        public bool RemitoGrande
        {
            get
            {
                return !string.IsNullOrEmpty(remitoGrande) && remitoGrande.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// FacturaAlineada and Factura15x18 read separate settings, so both can be true at once.
        /// </summary>
        public bool FacturaAlineada
        {
            get
            {
                return !string.IsNullOrEmpty(facturaAlineada) && facturaAlineada.ToLower() == "true";
            }
        }

        /// <summary>
        /// Backed by facturaJB, so searching for the setting must use that name, not this
        /// property's.
        /// </summary>
        public bool Factura15x18
        {
            get
            {
                return !string.IsNullOrEmpty(facturaJB) && facturaJB.ToLower() == "true"; ;
            }
        }

        public bool RemitoMuestraNumero
        {
            get
            {
                return !string.IsNullOrEmpty(remitoMuestraNumero) && remitoMuestraNumero.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// RemitoDescuentaStock and EliminarRemitoSubirStock are independent, so turning one on
        /// does not turn on the other.
        /// </summary>
        public bool RemitoDescuentaStock
        {
            get
            {
                return !string.IsNullOrEmpty(remitoDescuentaStock) && remitoDescuentaStock.ToLower() == "true"; ;
            }
        }

        public bool EliminarRemitoSubirStock
        {
            get
            {
                return !string.IsNullOrEmpty(eliminarRemitoSubirStock) && eliminarRemitoSubirStock.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// The three legend flags read separate settings, and nothing here stops all three from
        /// being on together.
        /// </summary>
        public bool UtilizarLeyendaFiscalCABA
        {
            get
            {
                return !string.IsNullOrEmpty(LeyendaFiscalCABA) && LeyendaFiscalCABA.ToLower() == "true"; ;
            }
        }

        public bool UtilizarLeyendaFiscalBA
        {
            get
            {
                return !string.IsNullOrEmpty(LeyendaFiscalBA) && LeyendaFiscalBA.ToLower() == "true"; ;
            }
        }

        public bool UtilizarLeyendaFiscalMendoza
        {
            get
            {
                return !string.IsNullOrEmpty(LeyendaFiscalMendoza) && LeyendaFiscalMendoza.ToLower() == "true"; ;
            }
        }

        public bool UtilizarActualizacionesMasivas
        {
            get
            {
                return !string.IsNullOrEmpty(ActualizacionesMasivas) && ActualizacionesMasivas.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// Reads AgregarTalleColorCodigo, not manejaTalleColorProducto, which has no flag in this
        /// class.
        /// </summary>
        public bool UtilizarAgregarTalleColorCodigo
        {
            get
            {
                return !string.IsNullOrEmpty(AgregarTalleColorCodigo) && AgregarTalleColorCodigo.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// Untrimmed. comandera set to " true" gives false here, while the same text in
        /// comanderaComoTicket makes ComanderaComoTicket true.
        /// </summary>
        public bool UtilizarComandera
        {
            get
            {
                return !string.IsNullOrEmpty(comandera) && comandera.ToLower() == "true"; ;
            }
        }

        public bool UtilizarComanderaSoloTexto
        {
            get
            {
                return !string.IsNullOrEmpty(comanderaSoloTexto) && comanderaSoloTexto.ToLower() == "true"; ;
            }
        }

        public bool CambioPrecioFacturacion
        {
            get
            {
                return !string.IsNullOrEmpty(cambioPrecioFacturacion) && cambioPrecioFacturacion.ToLower() == "true"; ;
            }
        }

        public bool UtilizarRFID
        {
            get
            {
                return !string.IsNullOrEmpty(utilizarRFID) && utilizarRFID.ToLower() == "true"; ;
            }
        }

        /// <summary>
        /// Reads ComprasSucursales only. habilitarSucursales has no flag and does not affect this
        /// result.
        /// </summary>
        public bool UtilizarComprasSucursales
        {
            get
            {
                return !string.IsNullOrEmpty(ComprasSucursales) && ComprasSucursales.ToLower() == "true"; ;
            }
        }
      
        //End Configuraciones
    }
}
