/*
 * Chooses point or comma as decimal separator; Point is 0, the default.
 */
namespace Wpf.Library
{
    public enum DecimalSeparatorEnum
    {
        Point,
        Comma
    }
}
