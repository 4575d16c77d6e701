/*
 * Three horizontal alignment options; LEFT is 0, so it is the default value.
 */
namespace Wpf.Library
{
    public enum ALIGN
    {
        LEFT,
        RIGHT,
        CENTER
    }
}
