namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// An RFID tag read for a product: its text, whether it checked out ("OK") and its stock (1
    /// when found).
    /// </summary>
    public class TagRFID
    {
        public string Tag { get; set; }
        public string Estado { get; set; }
        public int Stock { get; set; }
    }
}
