// Stand-in for SpreadsheetLight.SLStyle and SLFont (not served by any registry): the font
// weight that the programs set on header cells.
namespace SpreadsheetLight
{
    public class SLStyle
    {
        public SLFont Font { get; set; }
    }

    public class SLFont
    {
        public bool Bold { get; set; }
    }
}
