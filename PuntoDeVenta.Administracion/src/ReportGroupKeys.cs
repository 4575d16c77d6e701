/*
 * Each key keeps its values in readonly fields set only by its constructor and compares them
 * through EqualityComparer<T>.Default, so null values are equal to each other and a null hashes to
 * 0. Keys with several fields combine their hashes with the factor 31. KeyValueTotal and
 * SalesGroupRow only carry result values and do not override Equals, so they keep object's
 * reference equality.
 */
using System.Collections.Generic;

// Grouping keys and rows of the LINQ queries in ControlReportes (ControlReportes.DelegateCache.cs). They
// compare by value, so GroupBy and Distinct put equal keys together.

internal sealed class ReportGroupKey<T>
{
    /// <summary>
    /// Used only for equality and hashing; the class gives no way to read it back.
    /// </summary>
    private readonly T titulo;

    public ReportGroupKey(T titulo)
    {
        this.titulo = titulo;
    }

    public override bool Equals(object obj)
    {
        // The "as" cast makes any object of another type, and null, unequal.
        var other = obj as ReportGroupKey<T>;
        return other != null && EqualityComparer<T>.Default.Equals(titulo, other.titulo);
    }

    public override int GetHashCode()
    {
        return EqualityComparer<T>.Default.GetHashCode(titulo);
    }
}

/// <summary>
/// Compares by its one value, like ReportGroupKey, but also exposes it through the lower-case
/// descripcion property.
/// </summary>
internal sealed class GroupKey<T>
{
    private readonly T _descripcion;

    public GroupKey(T descripcion)
    {
        _descripcion = descripcion;
    }

    public T descripcion { get { return _descripcion; } }

    public override bool Equals(object obj)
    {
        var other = obj as GroupKey<T>;
        return other != null && EqualityComparer<T>.Default.Equals(_descripcion, other._descripcion);
    }

    public override int GetHashCode()
    {
        return EqualityComparer<T>.Default.GetHashCode(_descripcion);
    }
}

internal sealed class ColorGroupKey<T>
{
    private readonly T color;

    public ColorGroupKey(T color)
    {
        this.color = color;
    }

    /// <summary>
    /// A method and not a property, but it returns the same stored value that equality compares.
    /// </summary>
    public T GetColor()
    {
        return color;
    }

    public override bool Equals(object obj)
    {
        var other = obj as ColorGroupKey<T>;
        return other != null && EqualityComparer<T>.Default.Equals(color, other.color);
    }

    public override int GetHashCode()
    {
        return EqualityComparer<T>.Default.GetHashCode(color);
    }
}

/// <summary>
/// Two keys are equal only when both the date and the invoice type are equal.
/// </summary>
internal sealed class GroupKey2<TFecha, TTipo>
{
    private readonly TFecha fecha;
    private readonly TTipo tipoFactura;

    public GroupKey2(TFecha fecha, TTipo tipoFactura)
    {
        this.fecha = fecha;
        this.tipoFactura = tipoFactura;
    }

    public TFecha Fecha { get { return fecha; } }

    public TTipo GetTipoFactura()
    {
        return tipoFactura;
    }

    public override bool Equals(object obj)
    {
        var other = obj as GroupKey2<TFecha, TTipo>;
        return other != null && EqualityComparer<TFecha>.Default.Equals(fecha, other.fecha) && EqualityComparer<TTipo>.Default.Equals(tipoFactura, other.tipoFactura);
    }

    public override int GetHashCode()
    {
        // Hash is h1 * 31 + h2, so swapping the two values usually changes it; for example hashes
        // 2 and 5 give 2 * 31 + 5 = 67.
        return EqualityComparer<TFecha>.Default.GetHashCode(fecha) * 31 + EqualityComparer<TTipo>.Default.GetHashCode(tipoFactura);
    }
}

/// <summary>
/// All three values decide equality, but only Origen and Descripcion can be read back; the date
/// serves only for grouping.
/// </summary>
internal sealed class KeyTriple<TFecha, TOrigen, TDescripcion>
{
    private readonly TFecha fecha;
    private readonly TOrigen origen;
    private readonly TDescripcion descripcion;

    public KeyTriple(TFecha fecha, TOrigen origen, TDescripcion descripcion)
    {
        this.fecha = fecha;
        this.origen = origen;
        this.descripcion = descripcion;
    }

    public TOrigen Origen { get { return origen; } }

    public TDescripcion Descripcion { get { return descripcion; } }

    public override bool Equals(object obj)
    {
        var other = obj as KeyTriple<TFecha, TOrigen, TDescripcion>;
        return other != null && EqualityComparer<TFecha>.Default.Equals(fecha, other.fecha) && EqualityComparer<TOrigen>.Default.Equals(origen, other.origen) && EqualityComparer<TDescripcion>.Default.Equals(descripcion, other.descripcion);
    }

    public override int GetHashCode()
    {
        // Hash is (h1 * 31 + h2) * 31 + h3; for example hashes 1, 2 and 3 give (31 + 2) * 31 + 3 =
        // 1026.
        return (EqualityComparer<TFecha>.Default.GetHashCode(fecha) * 31 + EqualityComparer<TOrigen>.Default.GetHashCode(origen)) * 31 + EqualityComparer<TDescripcion>.Default.GetHashCode(descripcion);
    }
}

/// <summary>
/// Holds a supplier and an amount and keeps object's reference equality, so two instances are equal
/// only when they are the same object.
/// </summary>
internal sealed class KeyValueTotal<TProveedor, TImporte>
{
    private readonly TProveedor proveedor;
    private readonly TImporte importe;

    public KeyValueTotal(TProveedor proveedor, TImporte importe)
    {
        this.proveedor = proveedor;
        this.importe = importe;
    }

    public TProveedor Proveedor { get { return proveedor; } }

    public TImporte Importe { get { return importe; } }
}

/// <summary>
/// One row of the grouped sales IVA book: one day and invoice type, its first and last invoice
/// and the sums of its amounts.
/// </summary>
internal sealed class SalesGroupRow<TFecha, TTipoFactura, TDesde, THasta, TTotal21, TIVA21, TTotal105, TIVA105, TTotal0, TSubTotal, TTotal, TPercepciones>
{
    /// <summary>
    /// Each of the twelve values has its own type parameter, so the row can hold whatever types the
    /// query passes; the properties are set only here.
    /// </summary>
    public SalesGroupRow(TFecha fecha, TTipoFactura tipoFactura, TDesde desde, THasta hasta, TTotal21 total21, TIVA21 iva21, TTotal105 total105, TIVA105 iva105, TTotal0 total0, TSubTotal subTotal, TTotal total, TPercepciones percepciones)
    {
        Fecha = fecha;
        TipoFactura = tipoFactura;
        Desde = desde;
        Hasta = hasta;
        Total21 = total21;
        IVA_21 = iva21;
        Total105 = total105;
        IVA_105 = iva105;
        Total0 = total0;
        SubTotal = subTotal;
        Total = total;
        Percepciones = percepciones;
    }

    public TFecha Fecha { get; private set; }
    public TTipoFactura TipoFactura { get; private set; }
    public TDesde Desde { get; private set; }
    public THasta Hasta { get; private set; }
    public TTotal21 Total21 { get; private set; }
    public TIVA21 IVA_21 { get; private set; }
    public TTotal105 Total105 { get; private set; }
    public TIVA105 IVA_105 { get; private set; }
    public TTotal0 Total0 { get; private set; }
    public TSubTotal SubTotal { get; private set; }
    public TTotal Total { get; private set; }
    public TPercepciones Percepciones { get; private set; }
}
