namespace QualaTix.ConfiguracionEtiquetasWeb
{
    partial class Configuraciones
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbMarca;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkPrecio;
        private System.Windows.Forms.CheckBox chkSegundoPrecio;
        private System.Windows.Forms.ComboBox cmbOrientacion;
        private System.Windows.Forms.ComboBox cmbTamanio;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbNombreImpresora;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox grpMargenes;
        private System.Windows.Forms.NumericUpDown numMargInf;
        private System.Windows.Forms.NumericUpDown numMargSup;
        private System.Windows.Forms.NumericUpDown numMargDer;
        private System.Windows.Forms.NumericUpDown numMargIzq;
        private System.Windows.Forms.CheckBox chkBrotherAltaCalidad;
        private System.Windows.Forms.TextBox txtCarpeta;
        private System.Windows.Forms.FolderBrowserDialog dlgCarpeta;
        private System.Windows.Forms.Button btnBuscar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbMarca = new System.Windows.Forms.ComboBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.chkPrecio = new System.Windows.Forms.CheckBox();
            this.chkSegundoPrecio = new System.Windows.Forms.CheckBox();
            this.cmbOrientacion = new System.Windows.Forms.ComboBox();
            this.cmbTamanio = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbNombreImpresora = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.grpMargenes = new System.Windows.Forms.GroupBox();
            this.numMargInf = new System.Windows.Forms.NumericUpDown();
            this.numMargSup = new System.Windows.Forms.NumericUpDown();
            this.numMargDer = new System.Windows.Forms.NumericUpDown();
            this.numMargIzq = new System.Windows.Forms.NumericUpDown();
            this.chkBrotherAltaCalidad = new System.Windows.Forms.CheckBox();
            this.txtCarpeta = new System.Windows.Forms.TextBox();
            this.dlgCarpeta = new System.Windows.Forms.FolderBrowserDialog();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.grpMargenes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMargInf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargSup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargDer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargIzq)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Marca etiquetadora";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Orientación";
            // 
            // cmbMarca
            // 
            this.cmbMarca.DisplayMember = "Value";
            this.cmbMarca.FormattingEnabled = true;
            this.cmbMarca.Location = new System.Drawing.Point(123, 53);
            this.cmbMarca.Name = "cmbMarca";
            this.cmbMarca.Size = new System.Drawing.Size(271, 21);
            this.cmbMarca.TabIndex = 7;
            this.cmbMarca.ValueMember = "Key";
            this.cmbMarca.SelectedIndexChanged += new System.EventHandler(this.cmbMarca_SelectedIndexChanged);
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(501, 223);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(84, 30);
            this.btnGuardar.TabIndex = 10;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 30);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = "Carpeta descargas";
            // 
            // chkPrecio
            // 
            this.chkPrecio.AutoSize = true;
            this.chkPrecio.Location = new System.Drawing.Point(237, 82);
            this.chkPrecio.Name = "chkPrecio";
            this.chkPrecio.Size = new System.Drawing.Size(112, 17);
            this.chkPrecio.TabIndex = 16;
            this.chkPrecio.Text = "Precio en etiqueta";
            this.chkPrecio.UseVisualStyleBackColor = true;
            // 
            // chkSegundoPrecio
            // 
            this.chkSegundoPrecio.AutoSize = true;
            this.chkSegundoPrecio.Location = new System.Drawing.Point(237, 109);
            this.chkSegundoPrecio.Name = "chkSegundoPrecio";
            this.chkSegundoPrecio.Size = new System.Drawing.Size(157, 17);
            this.chkSegundoPrecio.TabIndex = 17;
            this.chkSegundoPrecio.Text = "Segundo precio en etiqueta";
            this.chkSegundoPrecio.UseVisualStyleBackColor = true;
            // 
            // cmbOrientacion
            // 
            this.cmbOrientacion.DisplayMember = "Value";
            this.cmbOrientacion.FormattingEnabled = true;
            this.cmbOrientacion.Location = new System.Drawing.Point(123, 107);
            this.cmbOrientacion.Name = "cmbOrientacion";
            this.cmbOrientacion.Size = new System.Drawing.Size(108, 21);
            this.cmbOrientacion.TabIndex = 8;
            this.cmbOrientacion.ValueMember = "Key";
            // 
            // cmbTamanio
            // 
            this.cmbTamanio.DisplayMember = "Value";
            this.cmbTamanio.FormattingEnabled = true;
            this.cmbTamanio.Location = new System.Drawing.Point(123, 80);
            this.cmbTamanio.Name = "cmbTamanio";
            this.cmbTamanio.Size = new System.Drawing.Size(108, 21);
            this.cmbTamanio.TabIndex = 18;
            this.cmbTamanio.ValueMember = "Key";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 83);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Tamaño";
            // 
            // cmbNombreImpresora
            // 
            this.cmbNombreImpresora.DisplayMember = "Value";
            this.cmbNombreImpresora.FormattingEnabled = true;
            this.cmbNombreImpresora.Location = new System.Drawing.Point(123, 134);
            this.cmbNombreImpresora.Name = "cmbNombreImpresora";
            this.cmbNombreImpresora.Size = new System.Drawing.Size(271, 21);
            this.cmbNombreImpresora.TabIndex = 21;
            this.cmbNombreImpresora.ValueMember = "Key";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 137);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Nombre Impresora (*)";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(12, 161);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(382, 30);
            this.label5.TabIndex = 22;
            this.label5.Text = "(*) Para impresoras SATO/Zebra se debe especificar el nombre de la misma tal cual " +
                "aparece en Panel de Control --> Dispositivos e Impresoras";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(6, 27);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(89, 13);
            this.label7.TabIndex = 23;
            this.label7.Text = "Margen Izquierdo";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(6, 54);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(87, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Margen Derecho";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(6, 81);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(85, 13);
            this.label9.TabIndex = 25;
            this.label9.Text = "Margen Superior";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(6, 108);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(78, 13);
            this.label10.TabIndex = 26;
            this.label10.Text = "Margen Inferior";
            // 
            // grpMargenes
            // 
            this.grpMargenes.Controls.Add(this.numMargInf);
            this.grpMargenes.Controls.Add(this.numMargSup);
            this.grpMargenes.Controls.Add(this.numMargDer);
            this.grpMargenes.Controls.Add(this.numMargIzq);
            this.grpMargenes.Controls.Add(this.label7);
            this.grpMargenes.Controls.Add(this.label10);
            this.grpMargenes.Controls.Add(this.label8);
            this.grpMargenes.Controls.Add(this.label9);
            this.grpMargenes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpMargenes.Location = new System.Drawing.Point(420, 54);
            this.grpMargenes.Name = "grpMargenes";
            this.grpMargenes.Size = new System.Drawing.Size(173, 133);
            this.grpMargenes.TabIndex = 27;
            this.grpMargenes.TabStop = false;
            this.grpMargenes.Text = "Márgenes Zebra";
            // 
            // numMargInf
            // 
            this.numMargInf.Location = new System.Drawing.Point(102, 106);
            this.numMargInf.Name = "numMargInf";
            this.numMargInf.Size = new System.Drawing.Size(59, 20);
            this.numMargInf.TabIndex = 30;
            // 
            // numMargSup
            // 
            this.numMargSup.Location = new System.Drawing.Point(102, 79);
            this.numMargSup.Name = "numMargSup";
            this.numMargSup.Size = new System.Drawing.Size(59, 20);
            this.numMargSup.TabIndex = 29;
            // 
            // numMargDer
            // 
            this.numMargDer.Location = new System.Drawing.Point(102, 52);
            this.numMargDer.Name = "numMargDer";
            this.numMargDer.Size = new System.Drawing.Size(59, 20);
            this.numMargDer.TabIndex = 28;
            // 
            // numMargIzq
            // 
            this.numMargIzq.Location = new System.Drawing.Point(102, 25);
            this.numMargIzq.Name = "numMargIzq";
            this.numMargIzq.Size = new System.Drawing.Size(59, 20);
            this.numMargIzq.TabIndex = 27;
            // 
            // chkBrotherAltaCalidad
            // 
            this.chkBrotherAltaCalidad.AutoSize = true;
            this.chkBrotherAltaCalidad.Location = new System.Drawing.Point(429, 193);
            this.chkBrotherAltaCalidad.Name = "chkBrotherAltaCalidad";
            this.chkBrotherAltaCalidad.Size = new System.Drawing.Size(166, 17);
            this.chkBrotherAltaCalidad.TabIndex = 28;
            this.chkBrotherAltaCalidad.Text = "Brother alta calidad (sin corte)";
            this.chkBrotherAltaCalidad.UseVisualStyleBackColor = true;
            // 
            // txtCarpeta
            // 
            this.txtCarpeta.Location = new System.Drawing.Point(123, 27);
            this.txtCarpeta.Name = "txtCarpeta";
            this.txtCarpeta.Size = new System.Drawing.Size(271, 20);
            this.txtCarpeta.TabIndex = 13;
            // 
            // btnBuscar
            // 
            this.btnBuscar.Location = new System.Drawing.Point(400, 25);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(75, 23);
            this.btnBuscar.TabIndex = 29;
            this.btnBuscar.Text = "Seleccionar";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // Configuraciones
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(598, 258);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.chkBrotherAltaCalidad);
            this.Controls.Add(this.grpMargenes);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmbNombreImpresora);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbTamanio);
            this.Controls.Add(this.chkSegundoPrecio);
            this.Controls.Add(this.chkPrecio);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtCarpeta);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.cmbOrientacion);
            this.Controls.Add(this.cmbMarca);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Configuraciones";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QualaTix - Etiquetas";
            this.grpMargenes.ResumeLayout(false);
            this.grpMargenes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMargInf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargSup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargDer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMargIzq)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
