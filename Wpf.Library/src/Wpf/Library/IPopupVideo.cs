namespace Wpf.Library
{
    /// <summary>
    /// Implementar todos los usercontrol que serán colocados dentro del control PopupVideo.
    /// El usercontrol puede retornar el nombre del video asociado o vacio para usar uno de los videos por defecto de la carpeta.
    /// </summary>
    public interface IPopupVideo
    {
        string NombreVideo { get; }
    }
}
