/*
 * Two classes shaped for data binding. ChequeVO holds cheque fields together with filter and
 * status fields, but its auto-properties never raise PropertyChanged, so bound views see only the
 * values present when they read them. MELIPublicacion works out its state text, edit permission,
 * description flags and action list from two stored values, estado and descripcion. The setters of
 * estado and MELIHTMLDescription raise PropertyChanged for the computed names that depend on them,
 * so bound controls re-read those names. Assigning descripcion directly raises no notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace ElleVex.Modelo.Entities
{
    public class ChequeVO : INotifyPropertyChanged
    {
        public int id { get; set; }
        public string numero { get; set; }
        public string emisorEndosante { get; set; }
        public decimal importe { get; set; }
        public DateTime fechaEmision { get; set; }
        public DateTime fechaVencimiento { get; set; }
        public bool emitido { get; set; }
        public bool recibido { get; set; }
        public bool cobrado { get; set; }
        public DateTime? fechaCobro { get; set; }
        public string facturaNumero { get; set; }
        public int? idBanco { get; set; }
        public string banco { get; set; }

        /// <summary>
        /// The filter dates and verCobrados are carried on each record. verCobrados is nullable,
        /// which gives it three states: true, false and unset.
        /// </summary>
        public DateTime fechaFiltroDesde { get; set; }
        public DateTime fechaFiltroHasta { get; set; }

        public bool puedeCobrar { get; set; }
        public string estado { get; set; }
        public bool? verCobrados { get; set; }

        public string razonSocialCliente { get; set; }
        public string razonSocialProveedor { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The event is copied to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a call on null.
        /// </summary>
        protected void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public class MELIPublicacion : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for estado, the one stored property here whose setter notifies.
        /// </summary>
        private int _estado;
        public int id { get; set; }
        public string codigo { get; set; }
        public string idMELI { get; set; }
        public string permalink { get; set; }

        public DateTime fecha { get; set; }
        public DateTime fechaInicio { get; set; }

        public string titulo { get; set; }
        public string descripcion { get; set; }
        public int idUsuario { get; set; }
        public int idUsuarioModificacion { get; set; }
        public DateTime fechaModificacion { get; set; }
        public DateTime fechaAnulado { get; set; }
        public int idUsuarioAnula { get; set; }
        public int idProducto { get; set; }

        public decimal cantidad { get; set; }
        public decimal precio { get; set; }
        public string garantia { get; set; }
        public string categoria { get; set; }
        public string moneda { get; set; }

        public string tipoPublicacion { get; set; }
        public string nuevoUsado { get; set; }
        public string tipoventa { get; set; }
        public string metodosPago { get; set; }
        
        public bool envios { get; set; }
        public bool puedeRetirar { get; set; }
        public bool envioGratis { get; set; }
        public string costosEnvio { get; set; }

        public string urlvideo { get; set; }
        public string urlfoto1 { get; set; }
        public string urlfoto2 { get; set; }
        public string urlfoto3 { get; set; }
        public string urlfoto4 { get; set; }
        public string urlfoto5 { get; set; }
        public string urlfoto6 { get; set; }

        /// <summary>
        /// Besides estado itself, the setter notifies EstadoTexto and AccionesPosibles, because
        /// both are computed from this value.
        /// </summary>
        public int estado 
        {
            get { return _estado; }
            set
            {
                _estado = value;
                OnPropertyChanged("estado");
                OnPropertyChanged("EstadoTexto");
                OnPropertyChanged("AccionesPosibles");
            }
        }

        /// <summary>
        /// Editing is allowed only in state 1, Activa. Every other value, including the default 0,
        /// blocks it.
        /// </summary>
        public bool PermiteModificar { get { return estado == 1; } }
        public bool NoPermiteModificar { get { return !PermiteModificar; } }

        /// <summary>
        /// Reads and writes descripcion itself. A write through this property also notifies both
        /// description flags, because they are derived from the same field.
        /// </summary>
        public string MELIHTMLDescription
        {
            get
            {
                return descripcion;
            }
            set
            {
                descripcion = value;
                OnPropertyChanged("MELIHTMLDescription");
                OnPropertyChanged("MELIDescripcionOK");
                OnPropertyChanged("MELIDescripcionFalta");
            }
        }

        /// <summary>
        /// A null or empty description counts as missing. A description of only spaces counts as
        /// present.
        /// </summary>
        public bool MELIDescripcionFalta { get { return string.IsNullOrEmpty(descripcion); } }

        public bool MELIDescripcionOK { get { return !MELIDescripcionFalta; } }

        /// <summary>
        /// Any value outside 1 to 4, including the default 0, maps to "Sin estado".
        /// </summary>
        public string EstadoTexto 
        { 
            get
            {
                switch (estado)
                {
                    case 1:
                        return "Activa";
                    case 2:
                        return "Pausada";
                    case 3:
                        return "Finalizada";
                    case 4:
                        return "Pago requerido";
                    default:
                        return "Sin estado";
                }
            }
        }

        /// <summary>
        /// Is true only when the list holds a real action. The placeholder-only list and its
        /// separator replacement both have a Count of 1, so they give false.
        /// </summary>
        public bool AccionesHabilitadas { get { return AccionesPosibles.Count() > 1; } }

        /// <summary>
        /// Builds a new list on every read, with the key 0 placeholder first and then the target
        /// states reachable from estado. For example, estado 2 gives (0,"(Seleccionar)"),
        /// (1,"Activar"), (3,"Finalizar"). From state 3, key 4 is offered as Republicar, although
        /// EstadoTexto labels 4 as "Pago requerido".
        /// </summary>
        public List<KeyValuePair<int, string>> AccionesPosibles
        {
            get
            {
                List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();
                items.Add(new KeyValuePair<int, string>(0, "(Seleccionar)"));
                switch (estado)
                {
                    case 1:
                        items.Add(new KeyValuePair<int, string>(2, "Pausar"));
                        items.Add(new KeyValuePair<int, string>(3, "Finalizar"));
                        break;
                    case 2:
                        items.Add(new KeyValuePair<int, string>(1, "Activar"));
                        items.Add(new KeyValuePair<int, string>(3, "Finalizar"));
                        break;
                    case 3:
                        items.Add(new KeyValuePair<int, string>(4, "Republicar"));
                        break;
                }
                // For estado 4 or any unlisted value, no action was added. The lone placeholder is
                // then swapped for a single separator entry, which keeps key 0.
                if (items.Count == 1)
                {
                    items = new List<KeyValuePair<int, string>>();
                    items.Add(new KeyValuePair<int, string>(0, "--------------"));
                }
                return items;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
