namespace PuntoDeVenta
{
    /// <summary>
    /// What step 1 of the product migration hands to step 2. Step 1 names its three clothing
    /// options (new template, stock, prices) Accion1 to Accion3; step 2 names the same values by
    /// the column list each one maps with.
    /// </summary>
    public enum MigrationStep
    {
        Ninguno = 0,
        Accion1 = 1,
        Accion2 = 2,
        Accion3 = 3,
        Indumentaria = Accion1,
        Farmacias = Accion2,
        Carniceria = Accion3,
        Pintura = 4
    }
}
