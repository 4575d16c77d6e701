/*
 * Names a control and a video, with a flag for showing that video at start.
 */
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class VideoIniciar
    {
        public string NombreControl { get; set; }
        public string NombreVideo { get; set; }
        public bool VerVideoAlInicio {get; set;}
    }
}
