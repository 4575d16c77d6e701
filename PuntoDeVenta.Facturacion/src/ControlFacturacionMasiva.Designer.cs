#pragma warning disable 1591

namespace PuntoDeVenta {
    
    
    /// <summary>
    /// ControlFacturacionMasiva
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class ControlFacturacionMasiva : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, Wpf.Library.IPopupChild {
        
        
        #line 17 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.TextBox txtDescripcion;
        
        #line default
        #line hidden
        
        
        #line 18 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.TextBox txtCuit;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.TextBox txtPuntoVenta;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.DatePicker dpFechaDesde;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.DatePicker dpFechaHasta;
        
        #line default
        #line hidden
        
        
        #line 22 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.DatePicker dpFechaVencimiento;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.CheckBox chkSeleccionar;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal Wpf.Library.APDataGrid grdFacturas;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.TextBlock lblCantidad;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.TextBlock lblTotal;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.Button btnImportarClientes;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.Button btnImportarDebitos;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.Button btnFacturar;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.Button btnEnviar;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
        internal System.Windows.Controls.Button btnExportar;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Viewer;component/vistas/herramientas/controlfacturacionmasiva.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.txtDescripcion = ((System.Windows.Controls.TextBox)(target));
            return;
            case 2:
            this.txtCuit = ((System.Windows.Controls.TextBox)(target));
            return;
            case 3:
            this.txtPuntoVenta = ((System.Windows.Controls.TextBox)(target));
            return;
            case 4:
            this.dpFechaDesde = ((System.Windows.Controls.DatePicker)(target));
            return;
            case 5:
            this.dpFechaHasta = ((System.Windows.Controls.DatePicker)(target));
            return;
            case 6:
            this.dpFechaVencimiento = ((System.Windows.Controls.DatePicker)(target));
            return;
            case 7:
            this.chkSeleccionar = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 8:
            this.grdFacturas = ((Wpf.Library.APDataGrid)(target));
            return;
            case 9:
            this.lblCantidad = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.lblTotal = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.btnImportarClientes = ((System.Windows.Controls.Button)(target));
            
            #line 30 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            this.btnImportarClientes.Click += new System.Windows.RoutedEventHandler(this.btnImportarClientes_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.btnImportarDebitos = ((System.Windows.Controls.Button)(target));
            
            #line 31 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            this.btnImportarDebitos.Click += new System.Windows.RoutedEventHandler(this.btnImportarDebitos_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.btnFacturar = ((System.Windows.Controls.Button)(target));
            
            #line 32 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            this.btnFacturar.Click += new System.Windows.RoutedEventHandler(this.btnFacturar_Click);
            
            #line default
            #line hidden
            return;
            case 14:
            this.btnEnviar = ((System.Windows.Controls.Button)(target));
            
            #line 33 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            this.btnEnviar.Click += new System.Windows.RoutedEventHandler(this.btnEnviar_Click);
            
            #line default
            #line hidden
            return;
            case 15:
            this.btnExportar = ((System.Windows.Controls.Button)(target));
            
            #line 34 "..\..\..\..\..\wpfapp\ElleVex.WPF.Viewer\Vistas\Herramientas\ControlFacturacionMasiva.xaml"
            this.btnExportar.Click += new System.Windows.RoutedEventHandler(this.btnExportar_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
