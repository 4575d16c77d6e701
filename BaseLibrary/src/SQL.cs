/*
 * Holds the SQL Server statements behind the application's reports and maintenance tasks as string
 * constants and static properties, grouped in regions for sales, cash movements, profit, stock,
 * purchases and finances. Callers run each text with named parameters. Most date filters use the
 * form (@FechaDesde IS NULL OR fecha >= @FechaDesde), so passing null drops that bound, while the
 * queries that use BETWEEN need both dates. Many reports keep invoice types 1, 2 and 3 positive
 * and negate 7, 8 and 9, so a single sum nets them out. The @Ids/@IDs lists and the [[ORIGEN]]
 * placeholder must be expanded or replaced by the caller before execution. Const values are
 * compiled into calling assemblies, so changing one needs a rebuild of those callers, while the
 * properties are read at run time.
 */
namespace BaseLibrary
{
	public class SQL
    { 
        /// <summary>
        /// The constructor has no body. Every member is const or static, so an instance holds no
        /// state and the query texts can be read without creating one.
        /// </summary>
        public SQL()
		{
		}

        #region ventas

        /// <summary>
        /// Adds up the invoice-level descuento of non-annulled invoices and returns one row per
        /// idTipoFactura that has invoices in range. Passing null for both dates covers every date.
        /// </summary>
        public const string DescuentosTotales = @"SELECT idTipoFactura, SUM(descuento) descuentos 
                                                  FROM factura f WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL GROUP BY idtipofactura";

        /// <summary>
        /// Same two columns as DescuentosTotales, but it sums the line-level descuento of
        /// facturaDetalle. The date and annulment checks use the detail row's own fecha and
        /// idusuarioanulacion, not the invoice's, so results can be matched to DescuentosTotales by
        /// idTipoFactura.
        /// </summary>
        public const string DescuentosDetalles = @"SELECT idTipoFactura, SUM(descuento) descuentos 
                                                   FROM facturaDetalle f WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL GROUP BY idtipofactura";

        /// <summary>
        /// Sums only facturadescuento rows with no idfacturadetalle, which are discounts applied to
        /// the whole invoice. BETWEEN needs both dates, because a null bound makes the comparison
        /// unknown and no row comes back. A type with no such rows produces no row at all, so
        /// COALESCE only turns an all-null importe group into 0.
        /// </summary>
        public const string DescuentosGenerales = @"select idtipofactura, coalesce(sum(importe),0) descuentos
                                                    from facturadescuento fd
                                                    inner join factura f on f.id = fd.idfactura
                                                    where f.fecha between @FechaDesde and @FechaHasta 
                                                    and idfacturadetalle is null
                                                    group by idtipofactura";

        /// <summary>
        /// Returns a single row with the summed total of detail lines whose nombreproducto is
        /// exactly 'Recargo'. With no matching line, SUM yields NULL rather than 0, so the reader
        /// must handle a null recargos value.
        /// </summary>
        public const string RecargosDetalles = @"SELECT SUM(total) recargos 
                                                 FROM facturadetalle f WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND nombreproducto = 'Recargo'";

        /// <summary>
        /// Sums senia.monto over non-annulled invoices of types 1, 2 and 3 in range and returns one
        /// row, which is NULL when nothing matches. An invoice with several senia rows contributes
        /// each of them.
        /// </summary>
        public const string Senias = @"SELECT SUM(s.monto) senias 
                                       FROM senia s
                                       INNER JOIN factura f on f.id = s.idfactura WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3) ";

        /// <summary>
        /// Returns one row per invoice of types 7, 8 or 9 whose detail lines are either absent or
        /// net to zero, each row holding that invoice's summed total, and the caller adds the rows
        /// up. Example: an invoice with no lines gives COUNT 0 and passes. One with lines of 100
        /// and -100 gives SUM 0 and passes. One with a single line of 50 is dropped.
        /// </summary>
        public const string SeniasNC = @"SELECT SUM(f.total) Importe
                                         FROM factura f
                                         LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) GROUP BY f.id
                                        HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0";

        /// <summary>
        /// Uses the same invoice selection as SeniasNC, joined to VENDEDOR through idusuarioventa,
        /// so invoices whose selling user has no VENDEDOR row are left out. Importe is the amount
        /// net of IVA with its sign flipped: total 121 and importeIVA 21 give (121 - 21) * -1 =
        /// -100. Commission percentage, seller name and sales target are returned on each row.
        /// </summary>
        public const string SeniasNCPorVendedor = @"SELECT f.id, f.idtipofactura, PORCENTAJECOMISION COMISION, NOMBRE NOMBREVENDEDOR, 
                                         OBJETIVOVENTAS OBJETIVO, (SUM(f.total)-SUM(f.importeIVA)) * (-1) Importe
                                         FROM factura f
                                         INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA
                                         LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) GROUP BY f.id, f.idtipofactura, V.ID, V.NOMBRE, PORCENTAJECOMISION, OBJETIVOVENTAS 
                                        HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0";

        /// <summary>
        /// Adds the invoice day to SeniasNCPorVendedor's columns and grouping, as dd/mm/yyyy text
        /// from CONVERT style 103 in fecha2. Because f.id is also grouped, each invoice still
        /// yields one row and the day only labels it.
        /// </summary>
        public const string SeniasNCPorVendedorDia = @"SELECT CONVERT(nchar(10),f.fecha,103) fecha2, f.id, f.idtipofactura, PORCENTAJECOMISION COMISION, NOMBRE NOMBREVENDEDOR, 
                                         OBJETIVOVENTAS OBJETIVO, (SUM(f.total)-SUM(f.importeIVA)) * (-1) Importe
                                         FROM factura f
                                         INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA
                                         LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) GROUP BY CONVERT(nchar(10),f.fecha,103), f.id, f.idtipofactura, V.ID, V.NOMBRE, PORCENTAJECOMISION, OBJETIVOVENTAS 
                                        HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0";

        /// <summary>
        /// Counts units rather than money: it sums cantidad of every line except 'Recargo' on
        /// invoices of types 1, 2 and 3 that have a senia row. Both senia and FacturaDetalle are
        /// joined to the invoice, so each line is counted once per senia row of that invoice.
        /// </summary>
        public const string SeniasUnidades = @"SELECT SUM(fd.cantidad) senias 
                                               FROM senia s
                                               INNER JOIN factura f on f.id = s.idfactura
                                               INNER JOIN FacturaDetalle fd on fd.idFactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3) AND nombreproducto <> 'Recargo'";

        /// <summary>
        /// Unit counterpart of SeniasNC. It returns one row per invoice of types 7, 8 or 9 that
        /// passes the same HAVING test, holding the summed cantidad of its non-'Recargo' lines, and
        /// the caller sums the rows.
        /// </summary>
        public const string SeniasNCUnidades = @"SELECT SUM(fd.cantidad) senias
                                                 FROM factura f
                                                 LEFT JOIN facturadetalle fd ON fd.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (7,8,9) AND nombreproducto <> 'Recargo' GROUP BY f.id
                                                HAVING COUNT(fd.id) = 0 OR SUM(fd.total) = 0";

        /// <summary>
        /// IVA sales book with one row per invoice, excluding invoices whose origen is 'manual'.
        /// The inner query splits each invoice's lines by IVA rate (21, 10.5 and 0) into taxable
        /// bases. For types 1 and 7 the base is the stored line total. Other types derive it from
        /// the gross price, using preciosenia when present: cantidad 2, precio 121, descuento 0 at
        /// 21% gives (2 * 121 - 0) / 1.21 = 200. Lines with null idproducto feed recargos, and the
        /// outer query sums the per-rate parts back per invoice.
        /// </summary>
        public const string InformeIVAVentas = @"SELECT id, numero, idtipofactura, idcliente, fecha, subtotal, importeiva, importeiva105, total, TotalDtoInforme, sum(descuentoProd) TotalDescuentoProd, cuit, razonSocial, 
                                SUM(importebaseIVA) AS importebaseIVA, SUM(importebaseIVA105) AS importebaseIVA105, SUM(importebaseIVA0) AS importebaseIVA0, sum(recargos) TotalRecargos, origen, PROVINCIA
                                FROM (SELECT f.id, f.numero, f.idtipofactura, f.idcliente, f.fecha, f.subtotal, f.importeiva, 
                                    f.importeiva105, f.total, f.descuento AS TotalDtoInforme, c.cuit, c.razonSocial,
                                    CASE WHEN (fd.iva = 21) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM((fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento)/1.21) END ELSE 0 END AS importebaseIVA, 
                                    CASE WHEN (fd.iva = 10.5) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM((fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento)/1.105) END ELSE 0 END AS importebaseIVA105,
                                    CASE WHEN (fd.iva = 0) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM(fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento) END ELSE 0 END AS importebaseIVA0,
                                    CASE WHEN  (fd.idproducto is null) THEN fd.total else 0 end recargos, sum(fd.descuento) descuentoProd, f.origen, P.DESCRIPCION PROVINCIA
                                    FROM Factura f 
                                    INNER JOIN FacturaDetalle fd on fd.idFactura = f.id
                                    LEFT JOIN Cliente c on c.id = f.idcliente
                                    LEFT JOIN PROVINCIA P ON P.ID = C.IDPROVINCIA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.idTipoFactura IN @Ids AND f.origen <> 'manual'
                                    GROUP BY f.id, f.numero, f.idtipofactura, f.idcliente, f.descuento, f.fecha, f.subtotal, f.importeiva, f.importeiva105, f.total, fd.iva, c.cuit, c.razonSocial, idproducto, fd.total, f.origen,fd.descuento, P.DESCRIPCION) g
                                GROUP BY id, numero, idtipofactura, idcliente, fecha, subtotal, importeiva, importeiva105, total, TotalDtoInforme, cuit, razonSocial, origen, PROVINCIA
                                ORDER BY fecha";

        /// <summary>
        /// Same IVA book as InformeIVAVentas plus TotalPercepciones. Percepciones are summed per
        /// invoice inside the derived table fp before the join, so each invoice matches at most one
        /// fp row and its detail lines are not multiplied. An invoice without percepciones gets
        /// NULL. Because monto is a grouping column at both levels, it passes through once instead
        /// of being summed across lines.
        /// </summary>
        public const string InformeIVAVentasPercepciones = @"SELECT id, numero, idtipofactura, idcliente, fecha, subtotal, importeiva, importeiva105, total, TotalDtoInforme, sum(descuentoProd) TotalDescuentoProd, cuit, razonSocial, 
                                SUM(importebaseIVA) AS importebaseIVA, SUM(importebaseIVA105) AS importebaseIVA105, SUM(importebaseIVA0) AS importebaseIVA0, monto AS TotalPercepciones, sum(recargos) TotalRecargos, origen, PROVINCIA
                                FROM (SELECT f.id, f.numero, f.idtipofactura, f.idcliente, f.fecha, f.subtotal, f.importeiva, 
                                    f.importeiva105, f.total, f.descuento AS TotalDtoInforme, c.cuit, c.razonSocial,
                                    CASE WHEN (fd.iva = 21) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM((fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento)/1.21) END ELSE 0 END AS importebaseIVA, 
                                    CASE WHEN (fd.iva = 10.5) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM((fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento)/1.105) END ELSE 0 END AS importebaseIVA105,
                                    CASE WHEN (fd.iva = 0) THEN CASE WHEN f.idTipoFactura IN (1,7) THEN SUM(fd.total) ELSE SUM(fd.cantidad * COALESCE(fd.preciosenia,fd.precio)-fd.descuento) END ELSE 0 END AS importebaseIVA0,
                                    fp.monto, CASE WHEN  (fd.idproducto is null) THEN fd.total else 0 end recargos, sum(fd.descuento) descuentoProd, f.origen, P.DESCRIPCION PROVINCIA
                                    FROM Factura f 
                                    INNER JOIN FacturaDetalle fd on fd.idFactura = f.id
                                    LEFT JOIN Cliente c on c.id = f.idcliente
                                    LEFT JOIN PROVINCIA P ON P.ID = C.IDPROVINCIA
                                    left join (select idfactura, sum(monto) monto from factura_percepciones group by idfactura) fp on fp.idfactura = f.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.idTipoFactura IN @Ids AND f.origen <> 'manual'
                                    GROUP BY f.id, f.numero, f.idtipofactura, f.idcliente, f.descuento, f.fecha, f.subtotal, f.importeiva, f.importeiva105, f.total, fd.iva, c.cuit, c.razonSocial, fp.monto, idproducto, fd.total, f.origen, fd.descuento, P.DESCRIPCION) g
                                GROUP BY id, numero, idtipofactura, idcliente, fecha, subtotal, importeiva, importeiva105, total, TotalDtoInforme, cuit, razonSocial, monto, origen, PROVINCIA
                                ORDER BY fecha";

        public const string InformeStockRFID = @"SELECT p.codigo, p.descripcion, t.descripcion talle, c.descripcion color, p.stock, cat.descripcion CategoriaDesc, count(tag) CantidadTags
                                FROM producto p
                                LEFT JOIN talle t on t.id = p.idtalle
                                LEFT JOIN color c on c.id = p.idcolor
                                INNER JOIN rfid on rfid.idproducto = p.id
                                INNER JOIN categoria cat on cat.id = p.idcategoria
                                WHERE @IdCategoria IS NULL OR p.idCategoria = @IdCategoria
                                GROUP BY p.codigo, p.descripcion, t.descripcion, c.descripcion, p.stock, cat.descripcion";

        /// <summary>
        /// Lists stock rows whose origen is 'Control Stock', the same text StockContrapartidaInsert
        /// writes. diferencia is cantidad minus the previous quantity, with a missing previous
        /// quantity counted as 0, and diferenciaPesos multiplies it by costoPromedio, also 0 when
        /// missing. Example: cantidadAnterior 8, cantidad 5 and costoPromedio 200 give -3 and -600.
        /// BETWEEN is inclusive at both ends and returns nothing if either date is null.
        /// </summary>
        public const string InformeControlStockRFID = @"select fecha, cat.descripcion categoriadesc, p.codigo,p.descripcion, t.descripcion talle, c.descripcion color, 
                                COALESCE(cantidadAnterior,0) stockAnterior, cantidad stock, (cantidad - COALESCE(cantidadAnterior,0)) diferencia, 
                                COALESCE(costoPromedio, 0) * (cantidad - COALESCE(cantidadAnterior,0)) diferenciaPesos
                                from stock s
                                inner join producto p on p.id = s.idproducto
                                left join categoria cat on cat.id = p.idcategoria
                                left join talle t on t.id = p.idtalle
                                left join color c on c.id = p.idcolor
                                where origen = 'Control Stock' and fecha between @fechaDesde and @fechaHasta
                                order by fecha desc, p.descripcion";

        /// <summary>
        /// Returns one row per detail line of non-annulled type 1, 2 or 3 invoices, with the
        /// invoice type's description aliased as origen and 'CONSUMIDOR FINAL' when there is no
        /// client. Inner joins on producto, categoria and usuario drop lines with no product and
        /// invoices whose idusuarioventa matches no user.
        /// </summary>
        public const string InformeVentasHora = @"select tf.descripcion origen, coalesce(c.razonsocial, 'CONSUMIDOR FINAL') nombre, numero, cat.descripcion, f.fecha fechadate, p.codigo, p.descripcion producto, 
                                fd.cantidad, fd.precio importeproducto, fd.total importe, u.nombre vendedor
                                from facturadetalle fd
                                inner join factura f on f.id = fd.idfactura
                                inner join tipofactura tf on tf.id = f.idtipofactura
                                inner join producto p on p.id = fd.idproducto
                                inner join categoria cat on cat.id = p.idcategoria
                                left join cliente c on c.id = f.idcliente
                                inner join usuario u on u.id = f.idusuarioventa WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3) ";

        /// <summary>
        /// Lists cash sales per invoice for types 1, 2, 3, 7, 8 and 9, with Total, TotalTipoPago
        /// and TotalCaja negated for types outside 1, 2 and 3. PAGO and CAJA are left-joined. The
        /// WHERE clause keeps invoices with no PAGO row (P columns null) or with positive type 1
        /// payments, and requires a positive invoice total. Example: a type 7 invoice of 300 paid
        /// with one type 1 payment of 300 yields Total -300 and TotalTipoPago -300.
        /// </summary>
        public const string InformeVentasEfectivo = @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN F.TOTAL ELSE F.TOTAL * (-1) END Total,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.IMPORTE) ELSE SUM(P.IMPORTE) * (-1) END TotalTipoPago,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(c.monto) ELSE SUM(c.monto) * (-1) END TotalCaja
                            FROM FACTURA F 
                            LEFT JOIN PAGO P ON P.IDFACTURA = F.ID
                            LEFT JOIN CAJA C ON c.idfactura = f.id
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND (P.IMPORTE IS NULL OR P.IMPORTE > 0) 
                            AND TOTAL > 0 AND (p.IDTIPOPAGO IS NULL OR p.IDTIPOPAGO = 1) 
                            GROUP BY F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE, F.TOTAL
                            ORDER BY F.FECHA";

        /// <summary>
        /// Same as InformeVentasEfectivo without the CAJA join and TotalCaja. It accepts payment
        /// types 1 and 5 instead of only 1, so an invoice paid with both sums them together in
        /// TotalTipoPago.
        /// </summary>
        public const string InformeVentasEfectivoCtaCte = @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN F.TOTAL ELSE F.TOTAL * (-1) END Total,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.IMPORTE) ELSE SUM(P.IMPORTE) * (-1) END TotalTipoPago
                            FROM FACTURA F 
                            LEFT JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND (P.IMPORTE IS NULL OR P.IMPORTE > 0)
                            AND TOTAL > 0 AND (p.IDTIPOPAGO IS NULL OR p.IDTIPOPAGO IN (1,5)) 
                            GROUP BY F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE, F.TOTAL
                            ORDER BY F.FECHA";

        /// <summary>
        /// Only includes invoices with at least one positive type 5 payment, enforced by an inner
        /// join. totalEfectivo is the invoice total minus those payments and is not sign-flipped.
        /// Example: a type 1 invoice of 1000 with a 600 type 5 payment gives TotalTipoPago 600,
        /// totalEfectivo 400 and Total 1000. The same invoice as type 7 gives -600, 400 and -1000.
        /// </summary>
        public const string InformeVentasCtaCte = @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.IMPORTE) ELSE SUM(P.IMPORTE) * (-1) END TotalTipoPago,
                            f.total-sum(p.importe) totalEfectivo,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN F.TOTAL ELSE F.TOTAL * (-1) END Total
                            FROM FACTURA F 
                            INNER JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND P.IMPORTE > 0
                            AND TOTAL > 0 AND p.IDTIPOPAGO = 5
                            GROUP BY F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE, F.TOTAL
                            ORDER BY F.FECHA";

        /// <summary>
        /// Card sales with payment type 6. Card number, card type and bank are grouping columns, so
        /// an invoice gets one row per combination of them. TotalTipoPago includes the recargo:
        /// importe 1000 plus recargo 100 gives 1100, or -1100 for types 7, 8 and 9. Payments with
        /// no matching TARJETADetalle or BANCODetalle row are dropped by the inner joins.
        /// </summary>
        public static string InformeVentasTarjeta { get { return @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.IMPORTE)+SUM(P.RECARGO) ELSE (SUM(P.IMPORTE)+SUM(P.RECARGO)) * (-1) END TotalTipoPago,
                            NROTARJETA, TARJETAD.DESCRIPCION TIPOTARJETA, BANCOD.DESCRIPCION BANCO,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.RECARGO) ELSE SUM(P.RECARGO) * (-1) END RECARGO,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN F.TOTAL ELSE F.TOTAL * (-1) END Total
                            FROM FACTURA F 
                            INNER JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA
                            INNER JOIN TARJETADetalle TARJETAD ON TARJETAD.ID = P.IDTARJETADETALLE
                            INNER JOIN BANCODetalle BANCOD ON BANCOD.ID = P.IDBANCODETALLE
                            WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND P.IMPORTE > 0
                            AND TOTAL > 0 AND p.IDTIPOPAGO = 6
                            GROUP BY F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE, F.TOTAL, NROTARJETA, TARJETAD.DESCRIPCION, BANCOD.DESCRIPCION
                            ORDER BY F.FECHA"; } }

        /// <summary>
        /// Identical to InformeVentasTarjeta except that TotalTipoPago leaves out the recargo.
        /// Importe 1000 with recargo 100 gives 1000 here, and the 100 appears only in the RECARGO
        /// column.
        /// </summary>
        public static string InformeVentasTarjetaE { get { return @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.IMPORTE) ELSE SUM(P.IMPORTE) * (-1) END TotalTipoPago,
                            NROTARJETA, TARJETAD.DESCRIPCION TIPOTARJETA, BANCOD.DESCRIPCION BANCO,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN SUM(P.RECARGO) ELSE SUM(P.RECARGO) * (-1) END RECARGO,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN F.TOTAL ELSE F.TOTAL * (-1) END Total
                            FROM FACTURA F 
                            INNER JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA
                            INNER JOIN TARJETADETALLE TARJETAD ON TARJETAD.ID = P.IDTARJETADETALLE
                            INNER JOIN BANCODETALLE BANCOD ON BANCOD.ID = P.IDBANCODETALLE
                            WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND P.IMPORTE > 0 
                            AND TOTAL > 0 AND P.IDTIPOPAGO = 6
                            GROUP BY F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE, F.TOTAL, NROTARJETA, TARJETAD.DESCRIPCION, BANCOD.DESCRIPCION
                            ORDER BY F.FECHA"; } }

        /// <summary>
        /// Line-level card report with one row per detail line per matching type 6 payment, so an
        /// invoice paid with two cards shows each line twice. Total is the line total, negated for
        /// types 7, 8 and 9. Lines whose total is 0 or below are dropped, and RECARGO repeats the
        /// payment's recargo on every line.
        /// </summary>
        public static string InformeVentasTarjetaDetallada { get { return @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor, fd.nombreproducto, fd.descripcion, cantidad, precio precioSet, 
                            TD.DESCRIPCION TIPOTARJETA, BD.DESCRIPCION BANCO, NROTARJETA, P.RECARGO,
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN Fd.TOTAL ELSE Fd.TOTAL * (-1) END Total
                            FROM FACTURA F 
                            INNER JOIN FACTURADETALLE FD ON FD.IDFACTURA = F.ID
                            INNER JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN TARJETADETALLE TD ON TD.ID = P.IDTARJETADETALLE
                            INNER JOIN BANCODETALLE BD ON BD.ID = P.IDBANCODETALLE
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND P.IMPORTE > 0 
                            AND Fd.TOTAL > 0 AND (P.IDTIPOPAGO = 6) 
                            ORDER BY F.FECHA"; } }

        /// <summary>
        /// The text is fetched from EmbeddedStringTable under this numeric key each time the
        /// property is read.
        /// </summary>
        public static string InformeRankingVentasVendedor { get { return EmbeddedStringTable.GetString(958758032); } }

        /// <summary>
        /// Read from EmbeddedStringTable by its key on every access, like the other properties in
        /// this group.
        /// </summary>
        public static string InformeVentasVendedorDia { get { return EmbeddedStringTable.GetString(958757501); } }

        /// <summary>
        /// Fetched from EmbeddedStringTable with its own key on each get.
        /// </summary>
        public static string InformeRankingVentasVendedorConClientes { get { return EmbeddedStringTable.GetString(958756897); } }

        /// <summary>
        /// Fetched from EmbeddedStringTable with its own key on each get.
        /// </summary>
        public static string InformeRankingVentasVendedorConClientesIVA { get { return EmbeddedStringTable.GetString(958756356); } }

        /// <summary>
        /// Fetched from EmbeddedStringTable with its own key on each get.
        /// </summary>
        public static string InformeVentasDetalladasCliente { get { return EmbeddedStringTable.GetString(958755957); } }

        /// <summary>
        /// Line-level version of InformeVentasEfectivo: it lists positive detail lines on invoices
        /// that have no payment or have positive type 1 payments. PAGO is joined but not grouped,
        /// so an invoice with several qualifying payments repeats each line once per payment.
        /// </summary>
        public const string InformeVentasEfectivoDetallado = @"SELECT F.IDtipoFACTURA, F.FECHA, F.NUMERO, V.NOMBRE Vendedor, fd.nombreproducto, fd.descripcion, cantidad, precio precioSet, 
                            CASE WHEN F.IDTIPOFACTURA IN (1,2,3) THEN Fd.TOTAL ELSE Fd.TOTAL * (-1) END Total
                            FROM FACTURA F 
                            INNER JOIN FACTURADETALLE FD ON FD.IDFACTURA = F.ID
                            LEFT JOIN PAGO P ON P.IDFACTURA = F.ID
                            INNER JOIN VENDEDOR V ON V.IDUSUARIO = F.IDUSUARIOVENTA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND (P.IMPORTE IS NULL OR P.IMPORTE > 0) 
                            AND Fd.TOTAL > 0 AND (P.IDTIPOPAGO IS NULL OR P.IDTIPOPAGO = 1) 
                            ORDER BY F.FECHA";

        /// <summary>
        /// Returns one row per remito line, showing both the remito number and the invoice number.
        /// Factura and cliente are left-joined, so remitos without them still appear with nulls.
        /// The filter is on the remito date with inclusive BETWEEN, and a null bound returns
        /// nothing.
        /// </summary>
        public const string InformeRemitosDetallado = @"select r.fecha,r.numero numeroRemito,f.numero,c.razonSocial, p.codigo, rd.cantidad, p.descripcion
                                                        from remitodetalle rd
                                                        inner join remito r on r.id = rd.idRemito
                                                        left join factura f on f.id = r.idFactura
                                                        left join cliente c on c.id = r.idCliente
                                                        inner join producto p on p.id = rd.idproducto 
                                                        where r.fecha between @FechaDesde and @FechaHasta";

        /// <summary>
        /// Reports units and amount per client and product from detail lines, skipping descriptions
        /// that contain ' - SEÑA'. Here the alias f is FACTURADETALLE and FAC is the invoice, so
        /// the date and annulment checks use the detail row. Invoices without a client are dropped
        /// by the inner join on CLIENTE, and HAVING removes products whose summed total is zero or
        /// negative.
        /// </summary>
        public const string InformeProductosPorCliente = @"SELECT C.RAZONSOCIAL Cliente, P.CODIGO, P.DESCRIPCION, p.idusuarioanula, sum(f.cantidad) Cantidad, SUM(F.TOTAL) IMPORTE
                    FROM FACTURADETALLE F
                    INNER JOIN FACTURA FAC ON FAC.ID = F.IDFACTURA
                    INNER JOIN PRODUCTO P ON P.ID = F.IDPRODUCTO
                    INNER JOIN CLIENTE C ON C.ID = FAC.IDCLIENTE WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND F.descripcion NOT LIKE '% - SEÑA%'GROUP BY C.RAZONSOCIAL, P.CODIGO, P.DESCRIPCION, p.idusuarioanula
                    HAVING SUM(F.TOTAL) > 0";

        /// <summary>
        /// Flat list of non-annulled invoices of types 1, 2, 3, 7, 8 and 9, with TOTAL negated for
        /// types outside 1, 2 and 3. RAZONSOCIAL is null when the invoice has no client.
        /// </summary>
        public const string InformeFacturasEmitidas = @"SELECT IDTIPOFACTURA, FECHA, NUMERO, RAZONSOCIAL, ORIGEN, CASE WHEN IDTIPOFACTURA IN (1,2,3) THEN TOTAL ELSE TOTAL * (-1) END TOTAL
                    FROM FACTURA F
                    LEFT JOIN CLIENTE C ON C.ID = F.IDCLIENTE WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND IDTIPOFACTURA IN (1,2,3,7,8,9)";

        /// <summary>
        /// Two branches joined by UNION ALL, each with 10 columns. The first lists every detail
        /// line, using code '' and description 'RECARGO' when the line has no product. The second
        /// adds one 'Descuentos Generales' row per invoice whose discount exceeds the sum of its
        /// line discounts: f.descuento 150 with line discounts of 100 and 20 gives a row of 30, and
        /// equal sums give none. The caller must replace [[ORIGEN]] in both branches before the
        /// text is run.
        /// </summary>
        public const string InformeFacturasCompletas = @"SELECT f.id, f.fecha, f.numero, tf.codigo codFac, fd.cantidad, COALESCE(p.codigo, '') codigo, COALESCE(p.descripcion, 'RECARGO') descripcion, fd.descuento, fd.total, c.descripcion categoria 
                    FROM FACTURA F
                    INNER JOIN FACTURADETALLE FD ON FD.IDFACTURA = F.ID
                    LEFT JOIN PRODUCTO P ON P.ID = FD.IDPRODUCTO
                    LEFT JOIN CATEGORIA C ON C.ID = P.IDCATEGORIA
                    INNER JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.IDTIPOFACTURA IN (1,2,3,7,8,9) [[ORIGEN]]
                    UNION ALL
                    SELECT f.id, f.fecha, f.numero, tf.codigo, 0, '', 'Descuentos Generales', 
                    f.descuento - SUM(FD.descuento), 0, ''
                    FROM FACTURA F
                    INNER JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA
                    INNER JOIN FacturaDetalle FD ON FD.idFactura = F.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.IDTIPOFACTURA IN (1,2,3,7,8,9) [[ORIGEN]]
                    AND f.descuento > 0
                    GROUP BY f.id, f.fecha, f.numero, F.descuento, tf.codigo
                    HAVING f.descuento - SUM(FD.descuento) > 0";

        /// <summary>
        /// Same as InformeFacturasCompletas plus the price list name LP.NOMBRE. The inner join on
        /// LISTAPRECIOS drops lines with no matching idlistaprecio. The discount branch fills the
        /// extra column with '' so both branches keep 11 columns.
        /// </summary>
        public const string InformeFacturasCompletasListas = @"SELECT f.id, f.fecha, f.numero, tf.codigo codFac, fd.cantidad, COALESCE(p.codigo, '') codigo, COALESCE(p.descripcion, 'RECARGO') descripcion, fd.descuento, fd.total, LP.NOMBRE, c.descripcion categoria  
                    FROM FACTURA F
                    INNER JOIN FACTURADETALLE FD ON FD.IDFACTURA = F.ID
                    LEFT JOIN PRODUCTO P ON P.ID = FD.IDPRODUCTO
                    LEFT JOIN CATEGORIA C ON C.ID = P.IDCATEGORIA
                    INNER JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA
                    INNER JOIN LISTAPRECIOS LP ON LP.ID = FD.IDLISTAPRECIO  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.IDTIPOFACTURA IN (1,2,3,7,8,9) [[ORIGEN]] 
                    UNION ALL
                    SELECT f.id, f.fecha, f.numero, tf.codigo, 0, '', 'Descuentos Generales', 
                    f.descuento - SUM(FD.descuento), 0, '', ''
                    FROM FACTURA F
                    INNER JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA
                    INNER JOIN FacturaDetalle FD ON FD.idFactura = F.id WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL AND f.IDTIPOFACTURA IN (1,2,3,7,8,9) [[ORIGEN]] 
                    AND f.descuento > 0
                    GROUP BY f.id, f.fecha, f.numero, F.descuento, tf.codigo
                    HAVING f.descuento - SUM(FD.descuento) > 0";

        /// <summary>
        /// Average invoice amount per day. The inner query totals each invoice's lines per day,
        /// keyed by dd/mm/yyyy text from style 103, and the outer query averages those totals:
        /// invoices of 100 and 300 on one day give importe 200. There is no ORDER BY, so row order
        /// is not defined.
        /// </summary>
        public const string InformeVentasPromedio = @"Select dia, avg(total) importe
                    from
                    (SELECT CONVERT(nchar(10),fecha,103) Dia, SUM(total) total, idfactura
                    FROM facturadetalle f  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL GROUP BY CONVERT(nchar(10),fecha,103),idfactura) u
                    GROUP BY dia";

        public const string InformeVentasProductos = @"select codigo, descripcion producto, temporada, sum(importe) importe, idListaprecio, lp.nombre lista
                    from
                    (select fd.idtipofactura, codigo, temporada, idListaprecio, p.descripcion, case 
                        when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                        when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                        when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                    else sum(fd.total) end importe
                    from facturadetalle fd
                    inner join factura f on f.id = fd.idFactura
                    inner join producto p on p.id = fd.idproducto
                    where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                    and (@idListaPrecio IS NULL OR idListaPrecio = @idListaPrecio) and fd.idusuarioanulacion is null
                    group by codigo, p.descripcion, temporada, fd.idtipofactura, idListaprecio, f.importeIva) a
                    left join listaprecios lp on lp.id = idlistaprecio
                    group by codigo, descripcion, temporada, idListaprecio, lp.nombre";

        public const string InformeVentasProductosProveedor = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                            when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                            when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                            when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        avg(costo) costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) and fd.idusuarioanulacion is null
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre,p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, costo, stock";

        /// <summary>
        /// Same as InformeVentasProductosProveedor, but costo is the product's own costoPromedio.
        /// That is a single value per product, so the cost no longer splits a product across rows.
        /// </summary>
        public const string InformeVentasProductosProveedorAct = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                            when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                            when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                            when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        costoPromedio costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) and fd.idusuarioanulacion is null
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre, costoPromedio, p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, costo, stock";

        /// <summary>
        /// Adds fechasinhora to the grouping of InformeVentasProductosProveedor, giving one row per
        /// product per day, returned as fechadate.
        /// </summary>
        public const string InformeVentasProductosProveedorFecha = @"select codigo, descripcion producto, temporada, sum(cantidad) cantidad, sum(importe) importe, nombre, fechasinhora fechadate, costo, stock
                        from
                        (select fd.idtipofactura, codigo, temporada, p.descripcion, case 
                          when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                          when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                          when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, prov.nombre, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                        fechasinhora, avg(costo) costo, p.stock
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idfactura 
                        inner join producto p on p.id = fd.idproducto
                        left join proveedor prov on prov.id = p.idproveedor
                        where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                        and (@IdProveedor IS NULL OR prov.id = @IdProveedor) and fd.idusuarioanulacion is null 
                        group by codigo, p.descripcion, temporada, fd.idtipofactura, prov.nombre, fechasinhora, p.stock, f.importeIva) a
                        group by codigo, descripcion, temporada, nombre, fechasinhora, costo, stock";

        /// <summary>
        /// Net amount and units per category and product, ordered by both. The inner level also
        /// groups by idfactura, which only splits rows before the outer sum. Products without a
        /// category are dropped by the inner join on categoria.
        /// </summary>
        public const string InformeVentasProductosCategoria = @"select categoria, descripcion producto, sum(importe) importe, sum(unidades) unidades
                        from
                        (select fd.idtipofactura, idfactura, c.descripcion categoria, p.descripcion, 
                        case 
                          when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                          when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                          when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end unidades
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        inner join categoria c on c.id = p.idcategoria
                        where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                        and fd.idusuarioanulacion is null
                        group by c.descripcion, p.descripcion, fd.idtipofactura, idfactura,f.importeIva) a
                        group by categoria, descripcion
                        order by categoria, descripcion";

        /// <summary>
        /// Category totals under the same sign and IVA rules, ordered by net importe from highest
        /// to lowest, so the first row is the category with the largest net sales in range.
        /// </summary>
        public const string InformeRankingVentasCategoria = @"select categoria, sum(importe) importe, sum(unidades) unidades
                        from
                        (select fd.idtipofactura, c.descripcion categoria, 
                        case 
                            when fd.idtipofactura = 1 and f.importeIva > 0 then sum(fd.total+fd.importeiva) 
                            when fd.idtipofactura = 7 and f.importeIva > 0 then sum(fd.total+fd.importeiva) * (-1)
                            when fd.idtipofactura in (7,8,9) then sum(fd.total) * (-1)
                        else sum(fd.total) end importe, 
                        case when fd.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end unidades
                        from facturadetalle fd
                        inner join factura f on f.id = fd.idFactura
                        inner join producto p on p.id = fd.idproducto
                        inner join categoria c on c.id = p.idcategoria
                        where fd.fecha between @FechaDesde and @FechaHasta and fd.descripcion not like '% - seña%'
                        and fd.idusuarioanulacion is null
                        group by c.descripcion, fd.idtipofactura, f.importeIva) a
                        group by categoria
                        order by importe desc";

        /// <summary>
        /// Average units per invoice per day: units are summed per invoice and day first, then
        /// averaged per day. Example: invoices of 2 and 4 units on one day give 3.
        /// </summary>
        public const string InformeVentasPromedioUnidades = @"Select dia, avg(unidades) unidades 
                        from (SELECT CONVERT(nchar(10),fecha,103) Dia, SUM(cantidad) Unidades, idfactura
                        FROM facturadetalle f  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL 
                        GROUP BY CONVERT(nchar(10),fecha,103),idfactura) u
                        GROUP BY dia";



        #endregion

        #region movimientos
     

        /// <summary>
        /// Lists movements with CajaGrande = 0 that are not annulled. Importe adds the four amount
        /// columns, with nulls counted as 0: monto 100, montoDebito null, montoCredito 50 and
        /// montoCheque null give 150. Invoice, type and client are left-joined, so movements
        /// without an invoice keep null codigo and Nombre. Both dates are required, and a null
        /// bound returns nothing.
        /// </summary>
        public const string InformeMovimientosCajaChica = @"SELECT C.FECHA FechaDate, tf.codigo, C.DESCRIPCION, 
                    COALESCE(MONTO,0) + COALESCE(MONTODEBITO,0) + COALESCE(MONTOCREDITO,0) + COALESCE(MONTOCHEQUE,0) Importe, nombreUSUARIO Vendedor, SALDO, c.idfactura, c.idtipocaja,
                    c.monto, c.montoDebito, c.montoCredito, cli.razonSocial Nombre 
                    FROM CAJA C 
                    LEFT JOIN FACTURA F ON C.IDFACTURA = F.ID
                    LEFT JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA
                    LEFT JOIN CLIENTE CLI ON CLI.ID = F.IDCLIENTE 
                    WHERE CajaGrande = 0 AND c.fecha >= @FechaDesde AND c.fecha <= @FechaHasta AND c.anulado = 0
                    ORDER BY C.FECHA";

        /// <summary>
        /// Same Importe sum, but it selects one identificador instead of a date range. Here Nombre
        /// holds nombreUSUARIO and VENDEDOR holds the invoice seller's user name, while in
        /// InformeMovimientosCajaChica Vendedor holds nombreUSUARIO and Nombre holds the client.
        /// Debit and credit come back as 0 instead of null.
        /// </summary>
        public const string InformeMovimientosCajaChicaIdentificador = @"SELECT C.FECHA FechaDate, tf.codigo, C.DESCRIPCION, 
                    COALESCE(MONTO,0) + COALESCE(MONTODEBITO,0) + COALESCE(MONTOCREDITO,0) + COALESCE(MONTOCHEQUE,0) Importe, 
                    nombreUSUARIO Nombre, SALDO, c.idfactura, c.idtipocaja, U.NOMBRE VENDEDOR,
                    COALESCE(MONTODEBITO,0) montodebito, COALESCE(MONTOCREDITO,0) montocredito
                    FROM CAJA C 
                    LEFT JOIN FACTURA F ON C.IDFACTURA = F.ID
                    LEFT JOIN TIPOFACTURA TF ON TF.ID = F.IDTIPOFACTURA 
                    LEFT JOIN USUARIO U ON U.ID = F.IDUSUARIOVENTA
                    WHERE CajaGrande = 0 AND identificador = @Identificador AND c.anulado = 0
                    ORDER BY C.FECHA";

        public const string InformeMovimientosCajaChicaDetalles = @"SELECT Descripcion Producto, Cantidad Unidades, Total ImporteProducto, ImporteIVA, FD.Idfactura, IdTipoFactura, fd.descuento,
                    COALESCE(case when fdto.idtipodescuento = 2 then 'DTO. $' + convert(nvarchar(10),fdto.valor) else 'DTO. ' + convert(nvarchar(10),fdto.valor) + '%' end,'') descuentoString
                    FROM FACTURADETALLE FD 
                    left join facturadescuento fdto on fdto.idFacturaDetalle = fd.id
                    WHERE FD.IDFACTURA IN @IDs";

        /// <summary>
        /// Same as InformeMovimientosCajaChicaDetalles, but Producto is nombreProducto, a space and
        /// then Descripcion. Under SQL Server's default null concatenation, a null on either side
        /// makes Producto null.
        /// </summary>
        public const string InformeMovimientosCajaChicaDetallesCodigo = @"SELECT nombreProducto + ' ' + Descripcion Producto, Cantidad Unidades, Total ImporteProducto, ImporteIVA, FD.Idfactura, IdTipoFactura, fd.descuento,
                    COALESCE(case when fdto.idtipodescuento = 2 then 'DTO. $' + convert(nvarchar(10),fdto.valor) else 'DTO. ' + convert(nvarchar(10),fdto.valor) + '%' end,'') descuentoString
                    FROM FACTURADETALLE FD 
                    left join facturadescuento fdto on fdto.idFacturaDetalle = fd.id
                    WHERE FD.IDFACTURA IN @IDs";

        public const string InformeMovimientosCajaChicaDtosGenerales = @"SELECT F.ID IdFactura, DTO.IMPORTE ImporteProducto, DTO.DESCUENTO Nombre
                    FROM FACTURA F
                    LEFT JOIN FACTURADESCUENTO DTO ON DTO.IDFACTURA = F.ID
                    WHERE F.DESCUENTO > 0  AND DTO.idFacturaDetalle IS NULL AND F.ID IN @IDs
                    GROUP BY F.ID, F.DESCUENTO, DTO.DESCUENTO, DTO.IMPORTE";

        /// <summary>
        /// Lists caja rows of idtipocaja 2 that are not annulled and not tied to a supplier, client
        /// or invoice. Rows whose description contains 'pago proveedor', 'apertura caja chica
        /// empleado' or 'retiro' are excluded. Both dates are optional, and usuario is '' when no
        /// user matches.
        /// </summary>
        public const string InformeEgresosCajas = @"select fecha, monto montoefectivo, descripcion, coalesce(u.nombre,'') usuario
                    from caja c
                    left join usuario u on u.id = c.idUsuario
                    where idtipocaja = 2 and idproveedor is null and idCliente is null
                    and idFactura is null and anulado = 0 and descripcion not like '%pago proveedor%'
                    and descripcion not like '%apertura caja chica empleado%' 
                    and descripcion not like '%retiro%'
                    AND (@FechaDesde IS NULL OR c.fecha >= @FechaDesde) 
                    AND (@FechaHasta IS NULL OR c.fecha <= @FechaHasta)
                    order by fecha";

        /// <summary>
        /// Lists rows of idtipocaja 3 in the inclusive range, returning saldo as total next to the
        /// separate cash, debit, credit and cheque amounts.
        /// </summary>
        public const string InformeCierresCaja = @"select fecha, nombreUsuario usuario, monto montoefectivo, montodebito, montocredito, montocheque, saldo total
                    from caja where idtipocaja = 3 and fecha between @FechaDesde and @FechaHasta order by fecha";

        public const string InformeMovimientosCuentas = @"SELECT CASE WHEN ESINGRESO = 1 THEN 'INGRESO' ELSE 'EGRESO' END Tipo, 
                    fecha, CA.descripcion, monto Importe, nombreUsuario, CU.descripcion Cuenta
                    FROM CAJA CA
                    INNER JOIN CUENTA CU ON CU.ID = CA.IDCUENTA
                    WHERE (@IdCuenta = 0 OR CA.IDCUENTA = @IdCuenta) AND ANULADO = 0
                    AND CA.FECHA BETWEEN @FechaDesde AND @FechaHasta
                    ORDER BY FECHA";

        /// <summary>
        /// Returns the same six columns, in the same order, as InformeMovimientosCuentas, for caja
        /// rows with no account and no invoice, labelled with the fixed Cuenta 'Otros
        /// ingresos/egresos'. Tipo comes from idtipocaja: 1 gives INGRESO and 2 gives EGRESO.
        /// Descriptions starting with 'APERTURA CAJA CHICA EMPLEADO' are skipped.
        /// </summary>
        public const string InformeMovimientosCuentasOtrosPagos = @"SELECT CASE WHEN IDTIPOCAJA = 1 THEN 'INGRESO' ELSE 'EGRESO' END Tipo, 
                    fecha, descripcion, monto Importe, nombreUsuario, 'Otros ingresos/egresos' Cuenta
                    FROM CAJA
                    WHERE IDCUENTA IS NULL AND IDFACTURA IS NULL AND IDTIPOCAJA IN (1,2)
                    AND DESCRIPCION NOT LIKE 'APERTURA CAJA CHICA EMPLEADO%'
                    AND ANULADO = 0 AND FECHA BETWEEN @FechaDesde AND @FechaHasta
                    ORDER BY FECHA";

        /// <summary>
        /// Lists non-annulled movements with CajaGrande = 0. Inner joins to TIPOCAJA and USUARIO
        /// drop rows without a matching type or user, and each of the three parameters may be null
        /// to drop its filter.
        /// </summary>
        public const string InformeMovimientosCajaPorUsuario = @"SELECT fecha, u.nombre usuario, c.monto montoefectivo, c.montodebito, c.montocredito, c.montocheque, c.descripcion, c.idtipocaja
                    FROM CAJA C
                    INNER JOIN TIPOCAJA TC ON TC.ID = C.IDTIPOCAJA
                    INNER JOIN USUARIO U ON U.ID = C.IDUSUARIO
                    WHERE C.CAJAGRANDE = 0 AND C.ANULADO = 0
                    AND (@FechaDesde IS NULL OR fecha >= @FechaDesde) 
                    AND (@FechaHasta IS NULL OR fecha <= @FechaHasta)
                    AND (@IdUsuario IS NULL OR u.id = @IdUsuario)
                    ORDER BY FECHA";

        #endregion

        #region ganancias

        /// <summary>
        /// Sums units, IVA, total, ganancia and costo per day (dd/mm/yyyy text), invoice type and
        /// product, skipping seña lines. descuentos stays as stored for types 1 and 7 and is
        /// divided by (1 + iva/100) for other types: descuento 121 at iva 21 becomes 100. Amounts
        /// keep their stored sign, and idtipofactura is returned on each row.
        /// </summary>
        public const string InformeGananciaDiario = @"select CONVERT(nchar(10),fecha,103) fechasinhora, idtipofactura, sum(cantidad) cantidad, nombreproducto codigo, descripcion producto, 
                case when idtipofactura in (1,7) then sum(descuento) else sum(descuento/(1+iva/100)) end descuentos, sum(importeIVA) importeIVA, 
                sum(total) total, sum(ganancia) ganancia, sum(costo) costos
                from facturadetalle f  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND descripcion not like '% - SEÑA%' 
                group by CONVERT(nchar(10),fecha,103), idtipofactura, nombreproducto, descripcion";

        /// <summary>
        /// Same figures as InformeGananciaDiario plus category and supplier names. Producto,
        /// categoria and proveedor are left-joined, so lines without a product still count, with
        /// null names. descripcion is qualified with f because producto and categoria also have a
        /// descripcion column.
        /// </summary>
        public const string InformeGananciaProducto = @"select CONVERT(nchar(10),fecha,103) fechasinhora, idtipofactura, sum(cantidad) cantidad, nombreproducto codigo, f.descripcion producto, 
                case when idtipofactura in (1,7) then sum(descuento) else sum(descuento/(1+f.iva/100)) end descuentos, sum(importeIVA) importeIVA, 
                sum(total) total, sum(ganancia) ganancia, sum(costo) costos,
                c.descripcion categoria, pro.nombre proveedor 
                from facturadetalle f 
                left join producto p on p.id = f.idProducto
                left join categoria c on c.id = p.idcategoria
                left join proveedor pro on pro.id = p.idproveedor  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.descripcion not like '% - SEÑA%' 
                group by CONVERT(nchar(10),fecha,103), idtipofactura, nombreproducto, f.descripcion, c.descripcion, pro.nombre";

        /// <summary>
        /// Monthly profit by year, month and invoice type over all dates, since there are no date
        /// parameters. FD.GANANCIA &gt; 0 sits in the join condition, so lines with zero or
        /// negative ganancia never join, and an invoice whose lines all fail that test drops out.
        /// Annulment is checked through FECHAANULACION.
        /// </summary>
        public const string InformeGananciaMensual = @"SELECT DATEPART(year,F.FECHA) ANIO, DATEPART(month,F.FECHA) MES, f.IDTIPOFACTURA,
                SUM(GANANCIA) SUBTOTAL, SUM(FD.DESCUENTO) DESCUENTOS
                FROM FACTURA F
                INNER JOIN FACTURADETALLE FD ON FD.IDFACTURA = F.ID AND FD.GANANCIA > 0
                WHERE F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND FECHAANULACION IS NULL AND FD.DESCRIPCION NOT LIKE '% - SEÑA%'
                GROUP BY DATEPART(year,F.FECHA), DATEPART(month,F.FECHA), f.IDTIPOFACTURA";

        /// <summary>
        /// Sums invoice-level descuento per year, month and type under the same type and annulment
        /// filters. Its keys match InformeGananciaMensual's, so the two results can be paired by
        /// ANIO, MES and IDTIPOFACTURA.
        /// </summary>
        public const string InformeGananciaMensualDTO = @"SELECT DATEPART(year,F.FECHA) ANIO, DATEPART(month,F.FECHA) MES, f.IDTIPOFACTURA,
                SUM(descuento) SUBTOTAL
                FROM FACTURA F
                WHERE F.IDTIPOFACTURA IN (1,2,3,7,8,9) AND FECHAANULACION IS NULL
                GROUP BY DATEPART(year,F.FECHA), DATEPART(month,F.FECHA), f.IDTIPOFACTURA";

        #endregion  

        #region informes stock

        public const string InformeRankingVentasAgrupadas1 = @"SELECT IDPRODUCTOPADRE, codigo, anio, DESCRIPCION, SUM(CANTIDAD) CANTIDAD, SUM(TOTAL) IMPORTE
                FROM (SELECT IDTIPOFACTURA, pp.codigo, pp.anio, P.IDPRODUCTOPADRE, PP.DESCRIPCION, CASE WHEN IDTIPOFACTURA IN (1,2,3) THEN SUM(CANTIDAD) ELSE SUM(CANTIDAD) * (-1) END CANTIDAD, 
                    CASE WHEN IDTIPOFACTURA IN (1,2,3) THEN SUM(TOTAL) ELSE SUM(TOTAL) * (-1) END TOTAL
                    FROM FACTURADETALLE FD
                    INNER JOIN PRODUCTO P ON P.ID = FD.IDPRODUCTO
                    INNER JOIN PRODUCTO PP ON PP.ID = P.IDPRODUCTOPADRE
                    WHERE FECHA BETWEEN @FechaDesde AND @FechaHasta
                    AND (@Nombre IS NULL OR PP.DESCRIPCION LIKE @Nombre)
                    GROUP BY IDTIPOFACTURA, pp.codigo, pp.anio, P.IDPRODUCTOPADRE, PP.DESCRIPCION) A
                GROUP BY IDPRODUCTOPADRE, codigo, DESCRIPCION, anio
                having sum(cantidad) > 0";

        public const string InformeRankingVentasAgrupadas2 = @"SELECT ID, codigo, DESCRIPCION, anio, sum(cantidad) cantidad, sum(importe) importe
			from (SELECT P.ID, p.codigo, P.DESCRIPCION, p.anio, 
                CASE WHEN IDTIPOFACTURA IN (1,2,3) THEN SUM(CANTIDAD) ELSE SUM(CANTIDAD) * (-1) END CANTIDAD, 
                CASE WHEN IDTIPOFACTURA IN (1,2,3) THEN SUM(TOTAL) ELSE SUM(TOTAL) * (-1) END IMPORTE
                FROM FACTURADETALLE FD
                INNER JOIN PRODUCTO P ON P.ID = FD.IDPRODUCTO
                WHERE P.IDPRODUCTOPADRE IS NULL AND FECHA BETWEEN @FechaDesde AND @FechaHasta
                AND (@Nombre IS NULL OR P.DESCRIPCION LIKE @Nombre)              
                GROUP BY P.ID, p.codigo, P.DESCRIPCION, idtipofactura, p.anio) a
            group by ID, codigo, DESCRIPCION, anio
			having sum(cantidad) > 0";

        /// <summary>
        /// Looks at stock rows of idtipostock 1 recorded under user name 'admin', for products with
        /// stock of 10 or more. For each product it returns the sum of those cantidad values as
        /// total and the smallest single cantidad as cantidad, next to the current stock.
        /// </summary>
        public const string StockContrapartida = @"select idproducto, sum(cantidad) total, min(cantidad) cantidad, stock
                from stock s
                inner join producto p on p.id = s.idproducto
                where idtipostock = 1 and nombreUsuario = 'admin' 
                and p.stock >= 10
                group by idproducto, stock";

        /// <summary>
        /// Inserts one stock row with origen 'Control Stock', which InformeControlStockRFID later
        /// lists. idusuario 19, idtipostock 2, nombreusuario 'admin' and anulado 0 are fixed, and
        /// the other values come from parameters. The insert does not change producto.stock;
        /// StockUpdateProducto does that as a separate statement.
        /// </summary>
        public const string StockContrapartidaInsert = @"insert into stock (fecha,idproducto,cantidad,cantidadanterior,idusuario,idtipostock,stockactual,nombreusuario,origen,anulado) 
                values (@fecha,  @idproducto, @cantidad, @cantidadAnterior, 19, 2, @stockactual, 'admin', 'Control Stock',0)";

        public const string StockUpdateProducto = @"update producto set stock=@StockActual where id=@Id";

        public const string CantidadTagsAsociados = @"SELECT idproducto id, COUNT(tag) cantidadtags
                FROM rfid
                WHERE @Id IS NULL OR idproducto = @Id
                GROUP BY idproducto";

        /// <summary>
        /// Deletes every proveedor with id above 1 that no producto and no compra references, so
        /// the supplier with id 1 and any referenced supplier are kept. Rows are chosen only by the
        /// lack of references; names are not compared.
        /// </summary>
        public const string EliminarProveedoresDuplicados = @"DELETE FROM proveedor 
            WHERE id > 1 AND NOT EXISTS (SELECT * FROM producto WHERE idproveedor = proveedor.id)
            AND NOT EXISTS (SELECT * FROM compra WHERE idproveedor = proveedor.id)";

        /// <summary>
        /// First of six separate statements that together empty compra, ctacteproveedor,
        /// facturacompra and stock, and zero producto.stock and proveedor.saldoCtaCte. Because they
        /// are separate strings, the caller decides whether they run together.
        /// </summary>
        public const string EliminarStockCompleto1 = @"delete from compra";

        /// <summary>
        /// Deletes every row of ctacteproveedor.
        /// </summary>
        public const string EliminarStockCompleto2 = @"delete from ctacteproveedor";

        /// <summary>
        /// Deletes every row of facturacompra.
        /// </summary>
        public const string EliminarStockCompleto3 = @"delete from facturacompra";

        /// <summary>
        /// Deletes every stock movement row, including the 'Control Stock' rows that
        /// InformeControlStockRFID reads.
        /// </summary>
        public const string EliminarStockCompleto4 = @"delete from stock";

        /// <summary>
        /// Sets stock to 0 on every product, so the stored figure matches an empty stock table once
        /// EliminarStockCompleto4 has run.
        /// </summary>
        public const string EliminarStockCompleto5 = @"update producto set stock = 0";

        /// <summary>
        /// Zeroes saldoCtaCte for every supplier; it pairs with EliminarStockCompleto2, which
        /// deletes the ctacteproveedor rows.
        /// </summary>
        public const string EliminarStockCompleto6 = @"update proveedor set saldoCtaCte = 0";

        /// <summary>
        /// Same text as EliminarStockCompleto5: it zeroes stock on every product without touching
        /// the stock history rows.
        /// </summary>
        public const string EliminarStock = @"update producto set stock = 0";

        #endregion
        #region otros
       

        /// <summary>
        /// Reads every facturadetalle row with all columns and no filter. It pairs with
        /// FixGananciaDetallesUpdate, which writes three columns back for one row id.
        /// </summary>
        public const string FixGananciaDetallesSelect = @"SELECT * FROM FACTURADETALLE";

        public const string FixGananciaDetallesUpdate = @"UPDATE FACTURADETALLE SET total = @total, ganancia = @ganancia, costo = @costo 
                                                          WHERE id = @idFacturaDetalle";

        #endregion

        #region compras

        public const string BusquedaProductosCompra = @"SELECT MIN(p.id) id, MIN(codigo) codigo, 
            MIN(p.idColor) idColor, MIN(p.idProductoPadre) idProductoPadre, MIN(p.descripcion) descripcion, MIN(p.costoPromedio) costoPromedio, MIN(p.precio) precio 
            FROM producto p 
            LEFT JOIN talle t ON t.id = p.idtalle 
            WHERE p.id > 620 AND esProductoPadre = 0 AND (@Filtro = '%%' OR p.codigo LIKE @Filtro OR p.descripcion LIKE @Filtro) 
            AND p.idusuarioanula IS NULL
            AND (@idCategoria = 0 OR p.idCategoria = @idCategoria)
            AND (@idProveedor = 0 OR p.idProveedor = @idProveedor)
            GROUP BY COALESCE(replace(p.descripcion, t.descripcion, ''),p.descripcion)";

        public const string BusquedaProductosCompraCriteria = @"SELECT MIN(p.id) id, MIN(codigo) codigo, 
            MIN(p.idColor) idColor, MIN(p.idProductoPadre) idProductoPadre, MIN(p.descripcion) descripcion, MIN(p.costoPromedio) costoPromedio, MIN(p.precio) precio 
            FROM producto p 
            LEFT JOIN talle t ON t.id = p.idtalle 
            WHERE p.id > 620 AND esProductoPadre = 0 AND p.descripcion LIKE @Criteria1 AND p.descripcion LIKE @Criteria2
            AND p.idusuarioanula IS NULL 
            AND (@idCategoria = 0 OR p.idCategoria = @idCategoria)
            AND (@idProveedor = 0 OR p.idProveedor = @idProveedor)
            GROUP BY COALESCE(replace(p.descripcion, t.descripcion, ''),p.descripcion)";     


        #endregion
        #region finanzas

        /// <summary>
        /// Lists clients with positive saldoctacte, excluding five fixed razonSocial values.
        /// FechaUltimoMovimiento is the latest ctacte date, and FechaUltimoPago is the latest date
        /// among rows without idFactura, taken from a self-join. The self-join repeats rows, but
        /// MAX is unaffected by repeats. A client with no such row gets a null FechaUltimoPago.
        /// </summary>
        public const string InformeDeudoresCtaCte = @"select razonsocial, cuit, telefono, saldoctacte monto, max(cta.fecha) FechaUltimoMovimiento,
                max(cta2.fecha) FechaUltimoPago
                from ctacte cta
                left join ctacte cta2 on cta2.idcliente = cta.idcliente and cta2.idFactura is null
                inner join cliente c on c.id = cta.idcliente
                where fechaanulado is null and saldoctacte > 0 
                and razonSocial not in ('DEVOLUCION','CONSUMICION','CONSUMICION COCINA','DEGUSTACION','DESCARTE') 
                group by razonsocial, cuit, telefono, saldoctacte ";

        /// <summary>
        /// Returns invoice count, total and average per day for non-annulled types 1, 2 and 3.
        /// Example: invoices of 100, 200 and 300 on one day give cantidad 3, total 600 and
        /// ticketpromedio 200. Both dates are required and inclusive.
        /// </summary>
        public const string InformeTicketPromedio = @"select fechasinhora fechadate, count(id) cantidad, sum(total) total, avg(total) ticketpromedio
                from factura
                where idusuarioanulacion is null and fecha between @FechaDesde and @FechaHasta
                and idtipofactura in (1,2,3)
                group by fechasinhora
                order by fechasinhora";

        /// <summary>
        /// Net units and ganancia per supplier, negative for types 7, 8 and 9, with '(Sin
        /// proveedor)' for products without one, ordered by ganancia descending. idproducto &gt; 0
        /// leaves out lines with no product. The inner grouping also includes cantidad and
        /// ganancia, which only splits rows before the outer sum.
        /// </summary>
        public const string InformeGananciaProveedor = @"select proveedor, sum(cantidad) cantidad, sum(ganancia) ganancia 
                from (select idtipofactura, COALESCE(prov.nombre,'(Sin proveedor)') proveedor, 
                case when idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad, 
                case when idtipofactura in (7,8,9) then sum(ganancia) * (-1) else sum(ganancia) end ganancia
                from facturadetalle fd
                inner join producto p on p.id = fd.idproducto
                left join proveedor prov on prov.id = p.idproveedor
                where idusuarioanulacion is null and fecha between @FechaDesde and @FechaHasta
                and idtipofactura in (1,2,3,7,8,9) and idproducto > 0
                group by idtipofactura, prov.nombre, cantidad, ganancia) a group by proveedor
                order by ganancia desc";

        /// <summary>
        /// Same as InformeGananciaProveedor but per category. The inner join on categoria drops
        /// products without a category, so '(Sin categoría)' appears only for a category whose
        /// descripcion is null.
        /// </summary>
        public const string InformeGananciaCategoria = @"select categoria, sum(cantidad) cantidad, sum(ganancia) ganancia 
                from (select idtipofactura, COALESCE(c.descripcion, '(Sin categoría)') categoria, 
                case when idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad, 
                case when idtipofactura in (7,8,9) then sum(ganancia) * (-1) else sum(ganancia) end ganancia
                from facturadetalle fd
                inner join producto p on p.id = fd.idproducto
                inner join categoria c on c.id = p.idcategoria
                where idusuarioanulacion is null and fecha between @FechaDesde and @FechaHasta
                and idtipofactura in (1,2,3,7,8,9) and idproducto > 0
                group by idtipofactura, c.descripcion, cantidad, ganancia) a group by categoria
                order by ganancia desc";

        /// <summary>
        /// Net units and amount per day. The inner level has one row per invoice, and because the
        /// join repeats f.total on every line, MAX picks it once. Example: an invoice of 500 with
        /// three lines gives importe 500, not 1500, and -500 for types 7, 8 and 9. Only lines with
        /// idproducto &gt; 0 join, so an invoice with no such line is left out entirely.
        /// </summary>
        public const string InformeVentasCantidad = @"select fechaSinHora fechaDate, sum(cantidad) unidades, sum(importe) importe
                from
                (select f.fecha, f.numero, f.fechaSinHora, f.idtipofactura, case when f.idtipofactura in (7,8,9) then sum(cantidad) * (-1) else sum(cantidad) end cantidad,
                case when f.idtipofactura in (7,8,9) then max(f.total) * (-1) else max(f.total) end importe
                from factura f 
                inner join facturadetalle fd on fd.idfactura = f.id
                where f.fecha between @FechaDesde and @FechaHasta
                and f.idusuarioanulacion is null and f.idtipofactura in (1,2,3,7,8,9) and fd.idproducto > 0
                group by f.fecha, f.numero, f.fechaSinHora, f.idtipofactura) a
                group by fechaSinHora";

        /// <summary>
        /// Lists collected payments with their recibo, the client ('Consumidor Final' when none)
        /// and the invoice. The date range applies to the invoice's fecha, not the payment's.
        /// Payments without a recibo, TipoPago or invoice are dropped by the inner joins, and
        /// DISTINCT merges rows that are identical in every selected column.
        /// </summary>
        public const string InformeCobranzas = @"select distinct p.fecha, r.numero recibo, 
                coalesce(c.razonsocial,'Consumidor Final') razonSocial, 
                f.fecha fechaFactura, f.numero factura, p.Importe, tp.descripcion medioPago
                from pago p 
                inner join recibo r on r.id = p.idrecibo
                left join cliente c on c.id = p.IdCliente
                inner join TipoPago tp on tp.id = p.IdTipoPago
                inner join factura f on f.id = p.IdFactura  WHERE (@FechaDesde IS NULL OR f.fecha >= @FechaDesde) 
                                                                 AND (@FechaHasta IS NULL OR f.fecha <= @FechaHasta)
                                                                 AND f.idusuarioanulacion IS NULL  AND f.idtipofactura IN (1,2,3)  and f.origen <> 'manual'";

        /// <summary>
        /// Lists supplier payments from CtaCteProveedor joined to their purchase invoice. Both the
        /// date range and medioPago come from the FacturaCompra, so each payment is filtered by its
        /// invoice date and shows the invoice's payment type. Rows with no idFacturaCompra are
        /// dropped by the inner join.
        /// </summary>
        public const string InformePagosProveedores = @"select c.fecha, p.razonSocial razonSocial, fc.fecha fechaFactura, 
                fc.numeroFactura factura, c.importe, tp.descripcion medioPago
                from CtaCteProveedor c 
                inner join proveedor p on p.id = c.idProveedor
                inner join FacturaCompra fc on fc.id = c.idFacturaCompra 
                inner join TipoPago tp on tp.id = fc.IdTipoPago
                WHERE (@FechaDesde IS NULL OR fc.fecha >= @FechaDesde) 
                AND (@FechaHasta IS NULL OR fc.fecha <= @FechaHasta)";


        #endregion
    }
}
