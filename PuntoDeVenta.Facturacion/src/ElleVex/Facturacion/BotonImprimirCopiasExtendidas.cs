/*
 * Prints copies of the lines of a remito's invoice when the dialog's third button is clicked.
 * After the user confirms, each line is printed once per unit, as a one-item copy voucher. The
 * voucher goes either to a Telerik report or to the fiscal printer as a non-fiscal document,
 * depending on the cached configuration. Close is raised once printing ends.
 */
namespace ElleVex.Facturacion
{
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using PuntoDeVenta;
    using Wpf.Library;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    public sealed class BotonImprimirCopiasExtendidas : IThirdButton
    {
        private Remito _remito;
        public event EventHandler Close;

        private string _ButtonText;
        public string ButtonText { get { return this._ButtonText; } set { this._ButtonText = value; } }

        public BotonImprimirCopiasExtendidas(Remito remito, string buttonText)
        {
            this._remito = remito;
            this.ButtonText = buttonText;
        }
        public void ThirdButtonClick(object sender, RoutedEventArgs e)
        {
            if (_remito == null) return;

            // The total is only used in the confirmation prompt. For example, lines with
            // quantities 2 and 3 announce 5 labels.
            decimal cantidadTotal = 0;
            foreach (var detalle in _remito.Factura.Detalles)
                cantidadTotal += detalle.cantidad;

            if (!Util.ShowQuestion(_remito.GetLanguage().Estas_Seguro_Que_Queres_Imprimir_Las_Etiquetas, string.Format(_remito.GetLanguage().Esto_Imprimira_Alrededor_De_Etiquetas, cantidadTotal)))
                return;

            // Imprime las copias del presupuesto o remito
            foreach (var detalle in _remito.Factura.Detalles)
            {
                // The quantity is decimal, so fractions round up. A quantity of 2.5 prints three
                // copies (i = 0, 1, 2).
                for (int i = 0; i < detalle.cantidad; i++)
                {
                    // The setting is read for every copy, and bool.Parse throws a FormatException
                    // unless the text is "true" or "false".
                    if (!bool.Parse(ElleVex.Modelo.Cache.Configuraciones.ImpresoraFiscal))
                    {
                        ImpresionHelper.ImprimirReporteTelerik(GetFacturaForEntityForPrinting(detalle));
                    }
                    else
                    {
                        this.ImprimirEtiqueta(detalle);
                    }
                }
            }

            // Close is raised only after every copy is sent, not when the user cancels or there is
            // no remito.
            if (Close != null)
                Close(this, null);
        }

        private void ImprimirEtiqueta(FacturaDetalle detalle)
        {
            // The connection settings are rebuilt from the cached configuration for each label.
            ElleVex.ImpresoraFiscal.Impresora.ImprimirDocumentoNoFiscal(new ElleVex.ImpresoraFiscal.ConexionImpresora()
            {
                Marca = ElleVex.Modelo.Cache.Configuraciones.ImpresoraFiscalMarca,
                Modelo = ElleVex.Modelo.Cache.Configuraciones.ImpresoraFiscalModelo,
                Puerto = ElleVex.Modelo.Cache.Configuraciones.ImpresoraFiscalPuerto,
                Velocidad = Convert.ToInt32(ElleVex.Modelo.Cache.Configuraciones.ImpresoraFiscalVelocidad)
            }, GetFacturaForEntityForPrinting(detalle));
        }

        #region Comprobante de copia

        /// <summary>
        /// Each copy carries exactly one detail with quantity 1, whatever the original quantity.
        /// </summary>
        private FacturaVO GetFacturaForEntityForPrinting(FacturaDetalle detalle)
        {
            FacturaVO factura = new FacturaVO
            {
                Cliente = _remito.Cliente,
                fecha = _remito.fecha
            };
            // Falls back to the remito's own number when it has no invoice.
            factura.numero = _remito.Factura != null ? _remito.Factura.numero : _remito.numero;
            factura.Detalles = new List<FacturaDetalleVO>();
            factura.DescripcionTipoComprobante = _remito.GetLanguage().COPIA;
            factura.TipoFactura = new TipoFactura { codigo = "X" };

            FacturaDetalleVO detVO = new FacturaDetalleVO
            {
                cantidad = 1,
                descripcion = detalle.descripcion,
                iva = detalle.iva,
                Producto = detalle.Producto
            };
            factura.Detalles.Add(detVO);
            return factura;
        }

        #endregion
    }
}
