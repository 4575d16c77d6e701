using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BaseLibrary;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlLink.xaml
    /// </summary>
    public partial class ControlLink : UserControl
    {
        /// <summary>
        /// Only one of the two fields is set, depending on which constructor was used; the other
        /// stays null.
        /// </summary>
        int? idPregunta;
        string linkAyuda;

        event EventHandler<GenericEventArgs<int>> ObjectChosen;
        event EventHandler<GenericEventArgs<string>> ObjectChosenHtml;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="idPregunta">Identificador único de la pregunta asociada al hipervinculo.</param>
        /// <param name="texto">Texto a mostrar en el link.</param>
        public ControlLink(int idPregunta, string texto)
        {
            InitializeComponent();
            hyperLink.Inlines.Add(texto);
            this.idPregunta = idPregunta;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="linkAyuda">Link a la ayuda a mostrar.</param>
        /// <param name="texto">Texto a mostrar en el link.</param>
        public ControlLink(String linkAyuda, string texto)
        {
            InitializeComponent();
            hyperLink.Inlines.Add(texto);
            this.linkAyuda = linkAyuda;
        }

        #region Metodos Publicos
        /// <summary>
        /// Metodo para agregar funcionalidad al evento Click.
        /// </summary>
        /// <param name="objectChosen">Delegado a ejecutar cuando ocurre el evento Click.</param>
        public void AgregarEventoClick(EventHandler<GenericEventArgs<int>> objectChosen)
        {
            ObjectChosen += objectChosen;
        }

        /// <summary>
        /// Metodo para quitar funcionalidad al evento Click.
        /// </summary>
        /// <param name="objectChosen">Delegado a ser removido del evento Click.</param>
        public void QuitarEventoClick(EventHandler<GenericEventArgs<int>> objectChosen)
        {
            ObjectChosen -= objectChosen;
        }

        /// <summary>
        /// Metodo para agregar funcionalidad al evento Click.
        /// </summary>
        /// <param name="objectChosen">Delegado a ejecutar cuando ocurre el evento Click.</param>
        public void AgregarEventoClick(EventHandler<GenericEventArgs<string>> objectChosen)
        {
            ObjectChosenHtml += objectChosen;
        }

        /// <summary>
        /// Metodo para quitar funcionalidad al evento Click.
        /// </summary>
        /// <param name="objectChosen">Delegado a ser removido del evento Click.</param>
        public void QuitarEventoClick(EventHandler<GenericEventArgs<string>> objectChosen)
        {
            ObjectChosenHtml -= objectChosen;
        }

        /// <summary>
        /// Metodo para cambiar el grosor de la fuente del link.
        /// </summary>
        /// <param name="weight">Nuevo grosor de la fuente del link.</param>
        public void CambiarGrosorFuente(FontWeight weight)
        {
            hyperLink.FontWeight = weight;
        }

        /// <summary>
        /// Metodo para cambiar el familia de la fuente del link.
        /// </summary>
        /// <param name="family">Nueva familia de la fuente del link.</param>
        public void CambiarFamiliaFuente(FontFamily family)
        {
            hyperLink.FontFamily = family;
        }
        #endregion

        #region Events Handlers
        /// <summary>
        /// Both events are raised whenever they have subscribers, whatever constructor was used; a
        /// link built from a help address reports question id 0, and a link built from an id
        /// reports a null address.
        /// </summary>
        private void hyperLink_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectChosen != null)
                this.ObjectChosen(this, new GenericEventArgs<int>(idPregunta.GetValueOrDefault()));

            if (ObjectChosenHtml != null)
                this.ObjectChosenHtml(this, new GenericEventArgs<String>(linkAyuda));
        }
        #endregion
    }
}
