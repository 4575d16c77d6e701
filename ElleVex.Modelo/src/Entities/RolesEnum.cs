namespace ElleVex.Entities
{
    /// <summary>
    /// Numbered in ascending order of rank.
    /// </summary>
    public enum RolesEnum
    {
        Empleado = 1,
        Cajero = 2,
        Supervisor = 3,
        GerenteSucursal = 4,
        Duenio = 5,
        Desarrollador = 6
    }
}
