namespace ElleVex.Entities.Archivos
{
    /// <summary>
    /// Formats of the dates and times written to report files.
    /// </summary>
    public static class Consts
    {
        public const string SQLiteDateFormat = "yyyy-MM-dd";
        public const string HoraFormat = "HH:mm:ss";
    }
}
