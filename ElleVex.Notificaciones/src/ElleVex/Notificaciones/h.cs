namespace ElleVex.Notificaciones {
    /// <summary>
    /// Stands for the table that holds the strings of the branch orchestrators out of a reader's
    /// sight: each entry is given as its number in text.
    /// </summary>
    internal static class h {
        public static string bu(int id) {
            return id.ToString();
        }
    }
}
