-- The tables of the installed empty local database (SQL Server Compact 4.0, Datos_v2.sdf): those the
-- model (PuntoDeVentaModel.ssdl) maps and those the programs' SQL reads and writes. The tables the
-- programs create themselves (Pedido, Percepciones, Promociones, ...) are not here; Cheque and CLIENTES_VENDEDORES are (their lists read them first).

CREATE TABLE [Producto] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [codigo] nvarchar(4000),
    [descripcion] nvarchar(4000),
    [precio] money,
    [precioNeto] money,
    [costoPromedio] money,
    [iva] money,
    [stock] money,
    [StockReal] money,
    [stockMinimo] money,
    [gramos] int,
    [esProductoPadre] bit NOT NULL,
    [idProductoPadre] int,
    [idTalle] int,
    [idColor] nvarchar(4000),
    [idMaterial] int,
    [idProveedor] int,
    [anio] int,
    [temporada] int,
    [estampado] bit NOT NULL,
    [activo] bit NOT NULL,
    [foto] nvarchar(4000),
    [shortcutMod] nvarchar(4000),
    [shortcutKey] nvarchar(4000),
    [prodSucId] nvarchar(4000),
    [sucursalOrigen] nvarchar(4000),
    [ultFechaVenta] datetime,
    [ultFechaCompra] datetime,
    [idUsuarioAnula] int,
    [idCategoria] int
);
GO
CREATE TABLE [Cliente] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [razonSocial] nvarchar(4000),
    [nombre] nvarchar(4000),
    [cuit] nvarchar(4000),
    [direccion] nvarchar(4000),
    [localidad] nvarchar(4000),
    [codigoPostal] nvarchar(4000),
    [telefono] nvarchar(4000),
    [email] nvarchar(4000),
    [web] nvarchar(4000),
    [contacto] nvarchar(4000),
    [cbu] nvarchar(4000),
    [observacion] nvarchar(4000),
    [nroFacturador] nvarchar(4000),
    [nroCliente] int NOT NULL,
    [idCondicionFiscal] int,
    [idProvincia] int,
    [idTipoPago] int,
    [idListaPrecios] int,
    [saldoCtaCte] money,
    [idUsuario] int NOT NULL,
    [fechaAnulado] datetime
);
GO
CREATE TABLE [Usuario] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [nombre] nvarchar(4000),
    [nombreUsuario] nvarchar(4000),
    [password] nvarchar(4000),
    [fechaAnulado] datetime
);
GO
CREATE TABLE [Categoria] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000),
    [catSucId] nvarchar(4000),
    [fechaAnulacion] datetime
);
GO
CREATE TABLE [CategoriaTalle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idCategoria] int,
    [idTalle] int
);
GO
CREATE TABLE [Talle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000),
    [talleSucId] nvarchar(4000),
    [idUsuarioAnula] int
);
GO
CREATE TABLE [Color] (
    [id] nvarchar(100) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000),
    [idColorPadre] nvarchar(4000),
    [colSucId] nvarchar(4000),
    [idUsuarioAnula] int
);
GO
CREATE TABLE [TipoFactura] (
    [id] int NOT NULL PRIMARY KEY,
    [codigo] nvarchar(4000),
    [descripcion] nvarchar(4000)
);
GO
CREATE TABLE [Tarjeta] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [nombre] nvarchar(4000),
    [esCredito] bit NOT NULL,
    [Habilitada] bit NOT NULL
);
GO
CREATE TABLE [CuotaTarjeta] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idTarjeta] int NOT NULL,
    [cuota] int NOT NULL,
    [interes] money
);
GO
CREATE TABLE [Pago] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Fecha] datetime NOT NULL,
    [Importe] money NOT NULL,
    [IdTipoPago] int NOT NULL,
    [Recargo] money,
    [CantidadCuotas] int,
    [numeroComprobante] nvarchar(4000),
    [numeroLote] nvarchar(4000),
    [idTarjeta] int,
    [idSenia] int,
    [IdFactura] int,
    [IdRecaudoTarjeta] int,
    [estado] int,
    [fechaAnulado] datetime,
    [idUsuarioAnula] int,
    [idRecibo] int,
    [idCliente] int,
    [idBancoDetalle] int,
    [idTarjetaDetalle] int
);
GO
CREATE TABLE [TipoPago] (
    [id] int NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000)
);
GO
CREATE TABLE [RecaudoTarjeta] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [fecha] datetime NOT NULL,
    [monto] money NOT NULL,
    [Comision] money,
    [idTarjeta] int NOT NULL
);
GO
CREATE TABLE [Cuenta] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descripcion] nvarchar(4000),
    [EsIngreso] bit NOT NULL,
    [EsVisibleCajaVendedor] bit NOT NULL,
    [idUsuarioAnula] int
);
GO
CREATE TABLE [Caja] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [identificador] uniqueidentifier NOT NULL,
    [fecha] datetime NOT NULL,
    [descripcion] nvarchar(4000),
    [monto] money NOT NULL,
    [montoCheque] money,
    [montoCredito] money,
    [montoDebito] money,
    [saldo] money NOT NULL,
    [cajaGrande] bit NOT NULL,
    [idTipoCaja] int NOT NULL,
    [idUsuario] int NOT NULL,
    [nombreUsuario] nvarchar(4000),
    [idFactura] int,
    [idSenia] int,
    [idCliente] int,
    [idProveedor] int,
    [idCuenta] int,
    [anulado] bit NOT NULL
);
GO
CREATE TABLE [TipoCaja] (
    [id] int NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000)
);
GO
CREATE TABLE [Iva] (
    [id] int NOT NULL PRIMARY KEY,
    [valor] money NOT NULL,
    [pais] nvarchar(4000)
);
GO
CREATE TABLE [Provincia] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000),
    [pais] nvarchar(4000)
);
GO
CREATE TABLE [CondicionFiscal] (
    [id] int NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000),
    [pais] nvarchar(4000)
);
GO
CREATE TABLE [Compra] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cantidad] money NOT NULL,
    [cantidadRestante] money NOT NULL,
    [precioUnitario] money NOT NULL,
    [total] money NOT NULL,
    [orden] int NOT NULL,
    [idFacturaCompra] int,
    [idProveedor] int,
    [idProducto] int,
    [compSucId] nvarchar(100)
);
GO
CREATE TABLE [SeniaProducto] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idSenia] int NOT NULL,
    [cantidad] money NOT NULL,
    [idListaPrecio] int,
    [idProducto] int
);
GO
CREATE TABLE [Parametro] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [parametro] nvarchar(4000),
    [valor] nvarchar(4000)
);
GO
CREATE TABLE [EmailCampania] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Email] nvarchar(4000)
);
GO
CREATE TABLE [Campania] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descripcion] nvarchar(4000),
    [Asunto] nvarchar(4000),
    [EmailEnvio] nvarchar(4000),
    [PathLogo] nvarchar(4000),
    [PathImage] nvarchar(4000),
    [PathEmailClientes] nvarchar(4000),
    [PathEmailHTML] nvarchar(4000)
);
GO
CREATE TABLE [Stock] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [fecha] datetime NOT NULL,
    [cantidad] money NOT NULL,
    [cantidadAnterior] money,
    [stockActual] money NOT NULL,
    [idTipoStock] int NOT NULL,
    [idUsuario] int NOT NULL,
    [nombreUsuario] nvarchar(4000),
    [origen] nvarchar(4000),
    [anulado] bit NOT NULL,
    [costo] money,
    [orden] int NOT NULL DEFAULT 0,
    [idProducto] int,
    [idFactura] int
);
GO
CREATE TABLE [Factura] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [numero] nvarchar(4000),
    [fecha] datetime NOT NULL,
    [sucursal] nvarchar(4000),
    [subtotal] money NOT NULL,
    [total] money NOT NULL,
    [idUsuario] int NOT NULL,
    [fechaAnulacion] datetime,
    [idUsuarioAnulacion] int,
    [iva] money NOT NULL,
    [idTipoPago] int,
    [idUsuarioVenta] int,
    [idCliente] int,
    [descuento] money NOT NULL,
    [importeIva] money,
    [importeIva105] money,
    [vuelto] money,
    [recargo] money,
    [fechaSinHora] datetime,
    [origen] nvarchar(4000),
    [idFacturaAnuladaNC] int,
    [idTipoFactura] int
);
GO
CREATE TABLE [FacturaDetalle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cantidad] money NOT NULL,
    [nombreProducto] nvarchar(4000),
    [descripcion] nvarchar(4000),
    [precio] money NOT NULL,
    [total] money NOT NULL,
    [fueSugerido] bit NOT NULL,
    [descuento] money NOT NULL,
    [iva] money,
    [importeIva] money,
    [costo] money,
    [ganancia] money,
    [idListaPrecio] int,
    [precioSenia] money,
    [fecha] datetime,
    [idTipoFactura] int,
    [idUsuario] int,
    [idUsuarioAnulacion] int,
    [idUsuarioVenta] int,
    [origen] nvarchar(4000),
    [idFactura] int,
    [idProducto] int,
    [idPromocion] int
);
GO
CREATE TABLE [FacturaCompra] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [fecha] datetime NOT NULL,
    [numeroFactura] nvarchar(4000),
    [total] money,
    [iva] money,
    [importeIva] money,
    [descuento] money,
    [otrosImpuestos] money,
    [idTipoPago] int,
    [facCSucId] nvarchar(4000),
    [idProveedor] int,
    [idTipoFactura] int
);
GO
CREATE TABLE [Proveedor] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [nombre] nvarchar(4000) NOT NULL,
    [contacto] nvarchar(4000),
    [idUsuario] int NOT NULL,
    [razonSocial] nvarchar(4000),
    [cuit] nvarchar(4000),
    [direccion] nvarchar(4000),
    [telefono] nvarchar(4000),
    [fechaAnulado] datetime,
    [localidad] nvarchar(4000),
    [codigoPostal] nvarchar(4000),
    [email] nvarchar(4000),
    [web] nvarchar(4000),
    [saldoCtaCte] money,
    [idTipoPago] int,
    [provSucId] nvarchar(4000),
    [codigo] nvarchar(4000),
    [datosEnvio] nvarchar(4000),
    [observacion] nvarchar(4000),
    [idCondicionFiscal] int,
    [idProvincia] int,
    [idTipoProveedor] int
);
GO
CREATE TABLE [CtaCte] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000) NOT NULL,
    [importe] money NOT NULL,
    [fecha] datetime NOT NULL,
    [idUsuario] int NOT NULL,
    [idUsuarioAnula] int,
    [saldo] money NOT NULL,
    [saldoAnterior] money,
    [idCliente] int,
    [idFactura] int
);
GO
CREATE TABLE [CtaCteProveedor] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000) NOT NULL,
    [importe] money NOT NULL,
    [fecha] datetime NOT NULL,
    [idUsuario] int NOT NULL,
    [idUsuarioAnula] int,
    [saldo] money NOT NULL,
    [saldoAnterior] money,
    [idFacturaCompra] int,
    [idProveedor] int
);
GO
CREATE TABLE [Senia] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idCliente] int NOT NULL,
    [idTipoPago] int NOT NULL,
    [monto] money NOT NULL,
    [fecha] datetime NOT NULL,
    [esVigente] bit NOT NULL,
    [duracion] int,
    [idFactura] int
);
GO
CREATE TABLE [RFID] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tag] nvarchar(4000) NOT NULL,
    [idProducto] int NOT NULL,
    [codigo] nvarchar(4000) NOT NULL,
    [fechaCreacion] datetime NOT NULL,
    [idUsuario] int NOT NULL,
    [idProveedor] int,
    [stockMinimo] money,
    [idTalle] int,
    [idColor] nvarchar(4000),
    [temporada] int,
    [idCategoria] int,
    [idProductoPadre] int
);
GO
CREATE TABLE [Vendedor] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [nombre] nvarchar(4000) NOT NULL,
    [cuil] nvarchar(4000),
    [direccion] nvarchar(4000),
    [telefono] nvarchar(4000),
    [idUsuario] int NOT NULL,
    [fechaAnulado] datetime,
    [localidad] nvarchar(4000),
    [codigoPostal] nvarchar(4000),
    [email] nvarchar(4000),
    [fechaNacimiento] datetime,
    [fechaIngreso] datetime,
    [porcentajeComision] money,
    [objetivoVentas] nvarchar(4000),
    [idUsuarioRelacionado] int NOT NULL,
    [idProvincia] int
);
GO
-- As OrquestadorClientes creates it on its first customer list; the customer list by seller reads it first.
CREATE TABLE [CLIENTES_VENDEDORES] ([id] int IDENTITY (18,1) NOT NULL, [idCliente] int NOT NULL, [idVendedor] int NOT NULL, [idUsuarioVenta] int NOT NULL);
GO
CREATE TABLE [Presupuesto] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Fecha] datetime NOT NULL,
    [NroPresupuesto] nvarchar(4000) NOT NULL,
    [Active] bit NOT NULL,
    [total] money NOT NULL,
    [sucursal] nvarchar(4000),
    [subtotal] money NOT NULL,
    [idUsuario] int,
    [fechaAnulacion] datetime,
    [idUsuarioAnulacion] int,
    [iva] money NOT NULL,
    [idUsuarioVenta] int,
    [descuento] money NOT NULL,
    [importeIva] money,
    [importeIva105] money,
    [idCliente] int,
    [idFactura] int,
    [idTipoFactura] int
);
GO
CREATE TABLE [Precios_ListaPrecios] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [precio] money NOT NULL,
    [idUsuario] int NOT NULL,
    [idUsuarioUltimaModificacion] int NOT NULL,
    [fechaAnulado] datetime,
    [margen] money,
    [descuento] money,
    [idListaPrecios] int,
    [idProducto] int
);
GO
CREATE TABLE [Material] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000) NOT NULL,
    [esModificable] bit NOT NULL,
    [matSucId] nvarchar(4000)
);
GO
CREATE TABLE [Remito] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [fecha] datetime NOT NULL,
    [numero] nvarchar(4000) NOT NULL,
    [fechaAnulado] datetime,
    [idCliente] int,
    [idFactura] int
);
GO
CREATE TABLE [UsuarioRol] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idRol] int,
    [idUsuario] int
);
GO
CREATE TABLE [Rol] (
    [id] int NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000)
);
GO
CREATE TABLE [Recibo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Numero] nvarchar(4000) NOT NULL,
    [Fecha] datetime NOT NULL,
    [IdFactura] int,
    [IdCliente] int
);
GO
CREATE TABLE [ProductoStockSeguridad] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idProducto] int NOT NULL,
    [promedio] money NOT NULL,
    [stockSeguridad] money NOT NULL,
    [codigo] nvarchar(4000) NOT NULL,
    [descripcion] nvarchar(4000) NOT NULL,
    [categoria] nvarchar(4000) NOT NULL,
    [stockNecesarioPorDia] money NOT NULL,
    [stockActual] money
);
GO
CREATE TABLE [ListaPrecios] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [nombre] nvarchar(4000) NOT NULL,
    [idUsuario] int NOT NULL,
    [fechaAnulado] datetime,
    [idUsuarioAnula] int,
    [fechaDesde] datetime,
    [fechaHasta] datetime,
    [porcentaje] money,
    [idTipoLista] int
);
GO
CREATE TABLE [RemitoDetalle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cantidad] money NOT NULL,
    [descripcion] nvarchar(4000),
    [precio] money,
    [importeIva] money,
    [idRemito] int,
    [idProducto] int
);
GO
CREATE TABLE [PresupuestoDetalle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cantidad] money NOT NULL,
    [descripcion] nvarchar(4000),
    [nombreProducto] nvarchar(4000),
    [precio] money NOT NULL,
    [total] money NOT NULL,
    [fueSugerido] bit NOT NULL,
    [iva] money,
    [importeIva] money,
    [idPresupuesto] int,
    [idProducto] int
);
GO
CREATE TABLE [PresupuestoDescuento] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descuento] nvarchar(4000),
    [valor] money NOT NULL,
    [idUsuario] int NOT NULL,
    [importe] money NOT NULL,
    [idPresupuesto] int,
    [idPresupuestoDetalle] int,
    [idTipoDescuento] int
);
GO
CREATE TABLE [FacturaDescuento] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [descuento] nvarchar(4000),
    [valor] money NOT NULL,
    [idUsuario] int NOT NULL,
    [importe] money NOT NULL,
    [idFacturaDetalle] int,
    [idFactura] int,
    [idTipoDescuento] int
);
GO
CREATE TABLE [Gasto] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idProveedor] int
);
GO
CREATE TABLE [ProductoProveedor] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idProveedor] int
);
GO
CREATE TABLE [TipoDescuento] (
    [id] int NOT NULL PRIMARY KEY
);
GO
CREATE TABLE [TipoStock] (
    [id] int NOT NULL PRIMARY KEY,
    [descripcion] nvarchar(4000)
);
GO
CREATE TABLE [Banco] ([id] int NOT NULL PRIMARY KEY, [nombre] nvarchar(200));
GO
CREATE TABLE [BancoDetalle] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [descripcion] nvarchar(200));
GO
CREATE TABLE [TarjetaDetalle] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [descripcion] nvarchar(200));
GO
CREATE TABLE [CostosDto] ([idProducto] int NOT NULL PRIMARY KEY, [precioCompra] money, [dto] money);
GO
CREATE TABLE [SubCategoria] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [idCategoria] int, [descripcion] nvarchar(200));
GO
CREATE TABLE [SQLSCRIPT_DBVersion] ([DBVersion] nvarchar(50));
GO
CREATE TABLE [z_cae] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [idfactura] int, [fecha] datetime, [nro_factura] nvarchar(50),
    [idtipo_factura] int, [cuit] nvarchar(20), [ptoVta] int, [CAE] nvarchar(50), [response] ntext, [request] ntext, [url] nvarchar(500));
GO
CREATE TABLE [MELIPublicacion] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [idMeli] nvarchar(50), [fecha] datetime, [titulo] nvarchar(500),
    [descripcion] ntext, [idUsuario] int, [idProducto] int, [cantidad] int, [precio] money, [categoria] nvarchar(50), [moneda] nvarchar(10),
    [tipoPublicacion] nvarchar(50), [nuevoUsado] nvarchar(20), [tipoVenta] nvarchar(50), [metodosPago] nvarchar(500), [envios] int,
    [urlFoto1] nvarchar(500), [urlFoto2] nvarchar(500), [urlFoto3] nvarchar(500), [urlFoto4] nvarchar(500), [urlFoto5] nvarchar(500), [urlFoto6] nvarchar(500));
GO
CREATE TABLE [MELIPublicacionVenta] ([id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [idPublicacion] int, [idMELI] nvarchar(50), [comprador] nvarchar(200),
    [cantidad] int, [precio] money, [total] money, [metodoPago] nvarchar(100), [envio] nvarchar(100), [idProducto] int);
GO
CREATE TABLE [prod_cod_alt] ([codigoBarra] nvarchar(100) NOT NULL PRIMARY KEY, [datosStock_id] int, [enable] bit);
GO
CREATE TABLE [ean] ([codigoBarra] nvarchar(100) NOT NULL PRIMARY KEY, [datosStock_id] int);
GO
CREATE TABLE [Cheque] ([id] INT NOT NULL IDENTITY (443,1), [numero] NVARCHAR(50), [emisorEndosante] NVARCHAR(50), [importe] DECIMAL(10,2),
    [fechaEmision] DATETIME NOT NULL, [fechaVencimiento] DATETIME, [idBanco] INT, [idFactura] INT, [idFacturaCompra] INT, [idCliente] INT, [idProveedor] INT,
    [emitido] BIT NOT NULL, [recibido] BIT NOT NULL, [cobrado] BIT NOT NULL, [fechaCobro] DATETIME, [fecha] DATETIME, [idUsuarioCreacion] INT NOT NULL);
GO

-- The rows of the lookup tables, one per value of the enums that name them (TipoFacturaEnum, ...).
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (1, 'A', 'A');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (2, 'B', 'B');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (3, 'C', 'C');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (5, 'R', 'R');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (6, 'P', 'P');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (7, 'NCA', 'NCA');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (8, 'NCB', 'NCB');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (9, 'NCC', 'NCC');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (10, 'RA', 'RA');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (11, 'RB', 'RB');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (12, 'RC', 'RC');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (13, 'NDA', 'NDA');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (14, 'NDB', 'NDB');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (15, 'ND', 'ND');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (16, 'CuotaSistema', 'CuotaSistema');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (17, 'FacturaAElectronica', 'FacturaAElectronica');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (18, 'FacturaBElectronica', 'FacturaBElectronica');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (19, 'NotaCreditoAElectronica', 'NotaCreditoAElectronica');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (20, 'NCE', 'NCE');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (21, 'NCM', 'NCM');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (22, 'NCA_MiPyMEs', 'NCA_MiPyMEs');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (23, 'NCB_MiPyMEs', 'NCB_MiPyMEs');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (24, 'NCC_MiPyMEs', 'NCC_MiPyMEs');
GO
INSERT INTO [TipoFactura] ([id], [codigo], [descripcion]) VALUES (25, 'RI', 'RI');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (1, 'Efectivo');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (2, 'Debito');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (3, 'Credito');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (4, 'Cheque');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (5, 'CtaCte');
GO
INSERT INTO [TipoPago] ([id], [descripcion]) VALUES (6, 'Senia');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (1, 'Ingreso');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (2, 'Egreso');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (3, 'Cierre');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (4, 'Apertura');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (5, 'DiferenciaAFavor');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (6, 'DiferenciaEnContra');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (7, 'CierreEmpleado');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (8, 'Diferencia');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (9, 'CajaGrande');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (10, 'CierreStatico');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (11, 'IngresoReapertura');
GO
INSERT INTO [TipoCaja] ([id], [descripcion]) VALUES (12, 'DisminucionAnulacionCierre');
GO
INSERT INTO [TipoStock] ([id], [descripcion]) VALUES (1, 'Ingreso');
GO
INSERT INTO [TipoStock] ([id], [descripcion]) VALUES (2, 'Control');
GO
INSERT INTO [TipoStock] ([id], [descripcion]) VALUES (3, 'Disminucion');
GO
INSERT INTO [TipoStock] ([id], [descripcion]) VALUES (4, 'Venta');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (1, 'Empleado');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (2, 'Cajero');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (3, 'Supervisor');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (4, 'GerenteSucursal');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (5, 'Duenio');
GO
INSERT INTO [Rol] ([id], [descripcion]) VALUES (6, 'Desarrollador');
GO
INSERT INTO [TipoDescuento] ([id]) VALUES (1);
GO
INSERT INTO [TipoDescuento] ([id]) VALUES (2);
GO
INSERT INTO [TipoDescuento] ([id]) VALUES (3);
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (1, 'Responsable', 'ARG');
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (2, 'Exento', 'ARG');
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (3, 'Monotributista', 'ARG');
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (4, 'ConsumidorFinal', 'ARG');
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (5, 'PersonaMoral', 'MEX');
GO
INSERT INTO [CondicionFiscal] ([id], [descripcion], [pais]) VALUES (6, 'PersonaFisica', 'MEX');
GO
INSERT INTO [Iva] ([id], [valor], [pais]) VALUES (1, 21, 'ARG');
GO
INSERT INTO [Iva] ([id], [valor], [pais]) VALUES (2, 10.5, 'ARG');
GO
INSERT INTO [Iva] ([id], [valor], [pais]) VALUES (3, 0, 'ARG');
GO
-- The provinces the customer and supplier forms offer (a responsable customer needs one).
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Buenos Aires', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Catamarca', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Chaco', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Chubut', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Ciudad Autónoma de Buenos Aires', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Córdoba', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Corrientes', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Entre Ríos', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Formosa', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Jujuy', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('La Pampa', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('La Rioja', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Mendoza', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Misiones', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Neuquén', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Río Negro', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Salta', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('San Juan', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('San Luis', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Santa Cruz', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Santa Fe', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Santiago del Estero', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Tierra del Fuego', 'ARG');
GO
INSERT INTO [Provincia] ([descripcion], [pais]) VALUES ('Tucumán', 'ARG');
GO

-- The banks a cheque is drawn on, by their BCRA codes (the payments window asks a cheque for one).
INSERT INTO [Banco] ([id], [nombre]) VALUES (7, 'Banco de Galicia y Buenos Aires');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (11, 'Banco de la Nación Argentina');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (14, 'Banco de la Provincia de Buenos Aires');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (15, 'Industrial and Commercial Bank of China');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (17, 'Banco BBVA Argentina');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (20, 'Banco de la Provincia de Córdoba');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (27, 'Banco Supervielle');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (29, 'Banco de la Ciudad de Buenos Aires');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (34, 'Banco Patagonia');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (44, 'Banco Hipotecario');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (72, 'Banco Santander Argentina');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (150, 'HSBC Bank Argentina');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (191, 'Banco Credicoop');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (285, 'Banco Macro');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (299, 'Banco Comafi');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (330, 'Nuevo Banco de Santa Fe');
GO
INSERT INTO [Banco] ([id], [nombre]) VALUES (386, 'Nuevo Banco de Entre Ríos');
GO

-- The two suppliers the programs find by id and by name: the owner (id 1, 'Propietario') and the
-- one the purchase reports leave out ('Sin proveedor', OrquestadorProveedores.ObtenerSinProveedor).
INSERT INTO [Proveedor] ([id], [nombre], [razonSocial], [idUsuario]) VALUES (1, 'Propietario', 'Propietario', 1);
GO
INSERT INTO [Proveedor] ([id], [nombre], [razonSocial], [idUsuario]) VALUES (2, 'Sin proveedor', 'Sin proveedor', 1);
GO

-- The settings the first start reads: both programs begin with their first-start setup while both
-- esPrimeraEjecucion* are "true"; quotes, delivery notes and the receipts of the invoice types
-- the till sells under (A, B, C) count on from their last number; delivery notes and receipts
-- print one copy (remitoCopias, reciboCopias: ImpresionHelper reads them as numbers); delivery notes,
-- receipts and quotes are shown, as the first-start wizard offers them (the till's first-start settings read them);
-- no change ticket is offered after a sale (manejarTicketCambio, which only the back office's wizard writes, and
-- f5TicketCambio, which nothing writes: the till's invoice save reads both once the invoice is stored);
-- no electronic invoicing (FacturaElectronica, which nothing writes: the back office's last-invoices screen
-- compares it with "null" as it opens, the other readers with "true" or the AFIP controller);
-- no fiscal printer (ImpresoraFiscal, which nothing writes: the till's returns window reads it with
-- Boolean.Parse as it opens, and its invoiced deposit with ToLower).
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('esPrimeraEjecucionAdministracion', 'true');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('esPrimeraEjecucionFacturacion', 'true');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('nroPresupuesto', '00000000');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('nroRemito', '00000000');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('nroReciboA', '00000000');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('nroReciboB', '00000000');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('nroReciboC', '00000000');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('remitoCopias', '1');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('reciboCopias', '1');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('verRemito', 'true');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('verRecibo', 'true');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('verPresupuesto', 'true');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('manejarTicketCambio', 'false');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('f5TicketCambio', 'false');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('FacturaElectronica', 'null');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('ImpresoraFiscal', 'false');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('TotalTarjetasCreditoAceptadas', '2');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('TotalTarjetasDebitoAceptadas', '2');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('TotalChequesAceptados', '2');
GO
INSERT INTO [Parametro] ([parametro], [valor]) VALUES ('TotalCtaCteAceptadas', '1');
GO
