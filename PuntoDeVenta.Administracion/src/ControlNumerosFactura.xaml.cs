/*
 * Shows the stored document-numbering settings in editable boxes and writes them back when the
 * user saves. The constructor copies each value from Cache.Configuraciones into its box. On save,
 * guardarNumerosFaturacion first has controlarCambiosNumeros check the numeric boxes. Only if all
 * pass does it copy every box back into the cache, persist the cache through
 * OrquestadorParametros, and raise DebeCerrar with true.
 */
using System;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Modelo;
using System.Windows;
using System.Windows.Controls;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlNumerosFactura.xaml
    /// </summary>
    public sealed partial class ControlNumerosFactura : UserControl, IPopupChild, IPopupChildClose
    {

        /// <summary>
        /// InitializeComponent has to run first, because it creates the named boxes that
        /// setearNumerosFacturas writes into.
        /// </summary>
        public ControlNumerosFactura()
        {
            InitializeComponent();
            setearNumerosFacturas();
        }

        /// <summary>
        /// Backing delegate for DebeCerrar; it stays null while nobody is subscribed.
        /// </summary>
        private EventHandler<GenericEventArgs<Boolean>> eventoDebeCerrarValidacion;
        /// <summary>
        /// Raised only by a successful save, and always with true; a failed validation or an
        /// exception leaves it unraised.
        /// </summary>
        public event EventHandler<GenericEventArgs<Boolean>> DebeCerrar
        {
            add { eventoDebeCerrarValidacion += value; }
            remove { eventoDebeCerrarValidacion -= value; }
        }


        /// <summary>
        /// Copies the cached strings into the boxes as they are, without parsing or formatting. Any
        /// exception goes to Util.HandleException instead of propagating, so construction still
        /// completes with whichever boxes were filled before the failure.
        /// </summary>
        private void setearNumerosFacturas()
        {
            try
            {



                NroFacturaABox.Text = Cache.Configuraciones.nroFacturaA;
                NroFacturaBBox.Text = Cache.Configuraciones.nroFacturaB;
                NroFacturaCBox.Text = Cache.Configuraciones.nroFacturaC;
                NroFacturaNCABox.Text = Cache.Configuraciones.nroFacturaNCA;
                NroFacturaNCBBox.Text = Cache.Configuraciones.nroFacturaNCB;
                NroFacturaNCCBox.Text = Cache.Configuraciones.nroFacturaNCC;

                NroFacturaImpresoraFiscalABox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalA;
                NroFacturaImpresoraFiscalBBox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalB;
                NroFacturaImpresoraFiscalCBox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalC;
                NroFacturaImpresoraFiscalNCABox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalNCA;
                NroFacturaImpresoraFiscalNCBBox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalNCB;
                NroFacturaImpresoraFiscalNCCBox.Text = Cache.Configuraciones.nroFacturaImpresoraFiscalNCC;

                NroReciboABox.Text = Cache.Configuraciones.nroReciboA;
                NroReciboBBox.Text = Cache.Configuraciones.nroReciboB;
                NroReciboCBox.Text = Cache.Configuraciones.nroReciboC;
           


                NroFacturaBox.Text = Cache.Configuraciones.nroFactura;
                NroRemitoBox.Text = Cache.Configuraciones.nroRemito;
                NroPresupuestoBox.Text = Cache.Configuraciones.nroPresupuesto;

                // The two talonario boxes are loaded and saved like the others, but
                // controlarCambiosNumeros does not check them, so any text in them is accepted.
                TalonarioFacturacionBox.Text = Cache.Configuraciones.talonarioFacturacion;
                TalonarioFacturacionImpresoraFiscalBox.Text = Cache.Configuraciones.talonarioFacturacionImpresoraFiscal;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Order matters: validation runs before any assignment, so a rejected entry leaves
        /// Cache.Configuraciones untouched. The cache is then changed field by field before the
        /// persist call, so if that call throws, the cache keeps the new values but the user sees
        /// neither the success message nor the close.
        /// </summary>
        private void guardarNumerosFaturacion(object sender, RoutedEventArgs e)
        {
            try
            {
                // A single invalid box rejects the whole save; the warning does not say which box
                // failed.
                if (!controlarCambiosNumeros())
                {
                    Util.ShowWarning("tituloMsjInformacionNoValida", "msjNumerosFacturaNoValido");
                    return;
                }
                // Writes back the box text, not the parsed number, so "007" is stored as "007" and
                // keeps its leading zeros.
                Cache.Configuraciones.nroFacturaA = NroFacturaABox.Text;
                Cache.Configuraciones.nroFacturaB = NroFacturaBBox.Text;
                Cache.Configuraciones.nroFacturaC = NroFacturaCBox.Text;
                Cache.Configuraciones.nroFacturaNCA = NroFacturaNCABox.Text;
                Cache.Configuraciones.nroFacturaNCB = NroFacturaNCBBox.Text;
                Cache.Configuraciones.nroFacturaNCC = NroFacturaNCCBox.Text;

                Cache.Configuraciones.nroFacturaImpresoraFiscalA = NroFacturaImpresoraFiscalABox.Text;
                Cache.Configuraciones.nroFacturaImpresoraFiscalB = NroFacturaImpresoraFiscalBBox.Text;
                Cache.Configuraciones.nroFacturaImpresoraFiscalC = NroFacturaImpresoraFiscalCBox.Text;
                Cache.Configuraciones.nroFacturaImpresoraFiscalNCA = NroFacturaImpresoraFiscalNCABox.Text;
                Cache.Configuraciones.nroFacturaImpresoraFiscalNCB = NroFacturaImpresoraFiscalNCBBox.Text;
                Cache.Configuraciones.nroFacturaImpresoraFiscalNCC = NroFacturaImpresoraFiscalNCCBox.Text;

                Cache.Configuraciones.nroReciboA = NroReciboABox.Text;
                Cache.Configuraciones.nroReciboB = NroReciboBBox.Text;
                Cache.Configuraciones.nroReciboC = NroReciboCBox.Text;

                Cache.Configuraciones.nroFactura = NroFacturaBox.Text;
                Cache.Configuraciones.nroRemito = NroRemitoBox.Text;
                Cache.Configuraciones.nroPresupuesto = NroPresupuestoBox.Text;

                Cache.Configuraciones.talonarioFacturacion = TalonarioFacturacionBox.Text;
                Cache.Configuraciones.talonarioFacturacionImpresoraFiscal = TalonarioFacturacionImpresoraFiscalBox.Text;


                // Hands over the whole Configuraciones object, which includes the talonario
                // values, not only the fields edited here.
                OrquestadorParametros oParametros = new OrquestadorParametros();
                oParametros.GuardarConfiguracionesNroFacturas(Cache.Configuraciones);
                Util.ShowInfo("tituloMsjInformacionNoValida", "msjNumerosFacturaActualizadosCorrectamente");

                // With no subscriber the null check skips the raise, and the control stays where
                // it is after the message.
                if (eventoDebeCerrarValidacion != null)
                    eventoDebeCerrarValidacion(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Returns true only if every one of the 18 numeric boxes parses as a long; the parsed
        /// value is thrown away. For example, "00123" and " 42 " pass, since default integer
        /// parsing allows surrounding whitespace. "-5" also passes, because a leading sign is
        /// accepted. An empty box, "12a", "1.5" or a value above long.MaxValue fails.
        /// </summary>
        private bool controlarCambiosNumeros()
        {
            long numero;
            if (!long.TryParse(NroFacturaABox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaBBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaCBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalABox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalBBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalCBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaNCABox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaNCBBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaNCCBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalNCABox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalNCBBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaImpresoraFiscalNCCBox.Text, out numero))
                return false;
            if (!long.TryParse(NroReciboABox.Text, out numero))
                return false;
            if (!long.TryParse(NroReciboBBox.Text, out numero))
                return false;
            if (!long.TryParse(NroReciboCBox.Text, out numero))
                return false;
            if (!long.TryParse(NroFacturaBox.Text, out numero))
                return false;
            if (!long.TryParse(NroRemitoBox.Text, out numero))
                return false;
            if (!long.TryParse(NroPresupuestoBox.Text, out numero))
                return false;
            // Reached only when every checked box parsed, in the same groups that
            // setearNumerosFacturas fills, minus the two talonario boxes.
            return true;
        }
    }
}
