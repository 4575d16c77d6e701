namespace ElleVex.Notificaciones
{
    partial class ServicioNotificaciones
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ElleVex.Notificaciones";
        }
    }
}
