namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// One choice of a setting: what is stored (Key), what is shown (Value), and the group it
    /// belongs to (Padre), for instance a fiscal printer model under its brand.
    /// </summary>
    public class ItemConfiguracionVO
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string Padre { get; set; }
    }
}
