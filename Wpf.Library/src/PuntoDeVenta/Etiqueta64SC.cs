/*
 * Defines a Telerik report that prints product labels on A4 paper. objectDataSource1 binds the
 * rows to ProductoVO, and the detail section repeats each row across four 40 mm columns, with
 * descripcion in a top box and precioString below it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace PuntoDeVenta
{
    public class Etiqueta64SC : Telerik.Reporting.Report
    {
        /// <summary>
        /// The field initializers below run before this body, so InitializeComponent configures
        /// items that already exist.
        /// </summary>
        public Etiqueta64SC()
        {
            //
            // Required for telerik Reporting designer support
            //
            InitializeComponent();
        }
        private Telerik.Reporting.ObjectDataSource objectDataSource1 = new ObjectDataSource();
        private Telerik.Reporting.DetailSection detail = new DetailSection();
        private Telerik.Reporting.TextBox textBox1 = new Telerik.Reporting.TextBox();
        private Telerik.Reporting.TextBox textBox2 = new Telerik.Reporting.TextBox();
        private Telerik.Reporting.ObjectDataSource objectDataSource2 = new ObjectDataSource();

        #region Component Designer generated code
        /// <summary>
        /// Required method for Telerik Reporting designer support -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // objectDataSource1
            // 
            this.objectDataSource1.DataSource = typeof(ElleVex.Entities.ProductoVO);
            this.objectDataSource1.Name = "objectDataSource1";
            // 
            // detail
            // 
            this.detail.ColumnCount = 4;
            this.detail.ColumnSpacing = Telerik.Reporting.Drawing.Unit.Mm(0D);
            this.detail.Height = Telerik.Reporting.Drawing.Unit.Mm(40D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox1,
            this.textBox2});
            this.detail.Name = "detail";
            // 
            // textBox1
            // 
            this.textBox1.CanGrow = false;
            this.textBox1.CanShrink = false;
            this.textBox1.Location = new Telerik.Reporting.Drawing.PointU(Unit.Cm(.2F), Unit.Cm(3.2F));
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Telerik.Reporting.Drawing.SizeU(Unit.Cm(4.4F), Unit.Cm(.60000008F));
            this.textBox1.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(16D);
            this.textBox1.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
            this.textBox1.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
            this.textBox1.Value = "=Fields.precioString";
            this.textBox2.CanGrow = false;
            this.textBox2.CanShrink = false;
            this.textBox2.Location = new Telerik.Reporting.Drawing.PointU(Unit.Cm(.2F), Unit.Cm(.30000004F));
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Telerik.Reporting.Drawing.SizeU(Unit.Cm(4.4F), Unit.Cm(2.7F));
            this.textBox2.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(14D);
            this.textBox2.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
            this.textBox2.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Top;
            this.textBox2.Value = "=Fields.descripcion";
            // 
            // objectDataSource2
            // 
            this.objectDataSource2.Name = "objectDataSource2";
            // 
            // Etiqueta64
            // 
            this.DataSource = this.objectDataSource1;
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.detail});
            this.Name = "Etiqueta64";
            this.PageSettings.Landscape = false;
            this.PageSettings.Margins.Bottom = Telerik.Reporting.Drawing.Unit.Mm(13D);
            this.PageSettings.Margins.Left = Telerik.Reporting.Drawing.Unit.Mm(8.5D);
            this.PageSettings.Margins.Right = Telerik.Reporting.Drawing.Unit.Mm(8.5D);
            this.PageSettings.Margins.Top = Telerik.Reporting.Drawing.Unit.Mm(13D);
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
            this.Style.BackgroundColor = System.Drawing.Color.White;
            this.UnitOfMeasure = Telerik.Reporting.Drawing.UnitType.Mm;
            this.Width = Telerik.Reporting.Drawing.Unit.Mm(50D);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
