/*
 * Shows and saves four print margins, either for labels or for invoices, depending on the flag
 * passed to the constructor. The constructor fills the text boxes from the shared
 * Cache.Configuraciones object. The save handler validates the boxes, writes them back into that
 * same object, persists it through OrquestadorParametros and then raises DebeCerrar. Margins stay
 * as text throughout; they are only checked to be empty or whole numbers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Entities;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlMargenesFactura : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Raised only after a successful save, with true, so the host can close the popup; the
        /// null check lets the control work with no subscriber.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
        /// <summary>
        /// Fixed at construction; both loading and saving branch on it, so a control opened for
        /// labels never reads or writes the invoice margin fields.
        /// </summary>
        bool margenesEtiquetas;

        /// <summary>
        /// Constructor que para si se está llamando o no para la edición de margenes para las etiquetas
        /// </summary>
        /// <param name="margenesEtiquetas">si es true la configuración de cargar los margenes para las etiquetas si no los margenes normales de la impresiòn de las facturas</param>
        public ControlMargenesFactura(bool margenesEtiquetas)
        {
            InitializeComponent();
            this.margenesEtiquetas = margenesEtiquetas;
            // Runs after InitializeComponent because it writes into the text boxes that call
            // creates.
            mostrarMargenes();
        }

        /// <summary>
        /// Se mostrarán los margenes para las factures
        /// </summary>
        private void mostrarMargenes()
        {
            try
            {
                if (margenesEtiquetas)
                {
                    this.leftMarginTextBox.Text = Cache.Configuraciones.margenEtiquetaIzquierdo;
                    this.rightMarginTextBox.Text = Cache.Configuraciones.margenEtiquetaDerecho;
                    this.topMarginTextBox.Text = Cache.Configuraciones.margenEtiquetaSuperior;
                    this.bottomMarginTextBox.Text = Cache.Configuraciones.margenEtiquetaInferior;
                }
                else
                {
                    this.leftMarginTextBox.Text = Cache.Configuraciones.margenIzquierdo;
                    this.rightMarginTextBox.Text = Cache.Configuraciones.margenDerecho;
                    this.topMarginTextBox.Text = Cache.Configuraciones.margenSuperior;
                    this.bottomMarginTextBox.Text = Cache.Configuraciones.margenInferior;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Guarda los márgenes de la factura para la impresora
        /// </summary>
        private void guardarMargenes(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation comes before any assignment, so invalid text never reaches the shared
                // cache.
                if (!validarMargenes())
                {
                    Util.ShowWarning(Idioma.General_msgValidarTituloBuscar, Idioma.ControlMargenesFactura_msgMargenesValorValidarFormato);
                    return;
                }

                if (margenesEtiquetas)
                {
                    // The cache is updated before the save call, so other readers of
                    // Cache.Configuraciones see the new values even if persisting throws and the
                    // catch below reports the error.
                    Cache.Configuraciones.margenEtiquetaIzquierdo = this.leftMarginTextBox.Text;
                    Cache.Configuraciones.margenEtiquetaDerecho = this.rightMarginTextBox.Text;
                    Cache.Configuraciones.margenEtiquetaSuperior = this.topMarginTextBox.Text;
                    Cache.Configuraciones.margenEtiquetaInferior = this.bottomMarginTextBox.Text;
                    new OrquestadorParametros().GuardarConfiguracionesMargenesEtiquetas(Cache.Configuraciones);
                }
                else
                {
                    Cache.Configuraciones.margenIzquierdo = this.leftMarginTextBox.Text;
                    Cache.Configuraciones.margenDerecho = this.rightMarginTextBox.Text;
                    Cache.Configuraciones.margenSuperior = this.topMarginTextBox.Text;
                    Cache.Configuraciones.margenInferior = this.bottomMarginTextBox.Text;
                    new OrquestadorParametros().GuardarConfiguracionesMargenesFacturas(Cache.Configuraciones);
                }
                // The confirmation appears before DebeCerrar is raised, so the user sees it while
                // the popup is still open.
                Util.ShowInfo(Idioma.General_msgValidarTituloBuscar, Idioma.ControlMargenesFactura_msgMargenesActualizado);
                // cerrar 
                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Validará si los margenes para la impresora para la factura son válidos
        /// </summary>
        private bool validarMargenes()
        {
            int aux;
            // Empty text counts as valid. int.TryParse with default settings accepts a sign and
            // surrounding spaces, so "10", " 10 " and "-3" pass, while "1.5" or "abc" fail. The
            // first failing box returns false without checking the rest.
            if (!string.IsNullOrEmpty(this.leftMarginTextBox.Text) && !int.TryParse(this.leftMarginTextBox.Text, out aux))
                return false;

            if (!string.IsNullOrEmpty(this.rightMarginTextBox.Text) && !int.TryParse(this.rightMarginTextBox.Text, out aux))
                return false;

            if (!string.IsNullOrEmpty(this.topMarginTextBox.Text) && !int.TryParse(this.topMarginTextBox.Text, out aux))
                return false;

            if (!string.IsNullOrEmpty(this.bottomMarginTextBox.Text) && !int.TryParse(this.bottomMarginTextBox.Text, out aux))
                return false;

            // Reached only when each of the four boxes is empty or holds a whole number.
            return true;
        }
    }
}
