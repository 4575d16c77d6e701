namespace ElleVex.Entities
{
    public partial class Talle
    {
        /// <summary>
        /// The category (by its branch id) that a size sent by another branch belongs to.
        /// </summary>
        public string catSucId { get; set; }
    }
}
