namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A transfer file waiting in the shared folder: where it is, when and from which branch it
    /// was sent, how many units it carries, and its log file.
    /// </summary>
    public class TransferenciaVO
    {
        public string Archivo { get; set; }
        public string FechaString { get; set; }
        public string Origen { get; set; }
        public string Cantidad { get; set; }
        public string Log { get; set; }
    }
}
