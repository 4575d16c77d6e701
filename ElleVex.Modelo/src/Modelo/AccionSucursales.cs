/*
 * Six branch actions are numbered implicitly from zero, so Agregar is the default.
 */
namespace ElleVex.Modelo
{
    public enum AccionSucursales
    {
        Agregar,
        Modificar,
        Eliminar,
        AgregarSiNoExiste,
        Desasociar,
        Guardar
    }
}
