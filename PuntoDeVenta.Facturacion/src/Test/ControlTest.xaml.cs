/*
 * Fills three labels once, when the control is built: the entry assembly's version, the current
 * user and the database location. A button click then shows whether a database connection
 * succeeds.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta.Test
{
    /// <summary>
    /// Support screen: the version, the user and the database in use, and a connection test.
    /// </summary>
    public sealed partial class ControlTest : UserControl, IPopupChild
    {
        public ControlTest()
        {
            InitializeComponent();
            lblVersion.Text = "Versión: " + Assembly.GetEntryAssembly().GetName().Version;
            // With no logged-in user, the label holds only its prefix.
            lblUsuario.Text = "Usuario: " + (Global.Usuario != null ? Global.Usuario.nombreUsuario : string.Empty);
            // An empty SQLServer setting shows the local data directory instead.
            lblBaseDeDatos.Text = "Base de datos: " + (string.IsNullOrEmpty(BaseUtil.SQLServer) ? BaseUtil.DataDirectory : BaseUtil.SQLServer);
        }

        private void btnProbarConexion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lblResultado.Text = OrquestadorDB.ConectaOK() ? "Conexión correcta." : "No se pudo conectar a la base de datos.";
            }
            catch (Exception ex)
            {
                // On an exception the previous result text stays as it was.
                Util.HandleException(ex);
            }
        }
    }
}
