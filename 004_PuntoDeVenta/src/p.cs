/// <summary>
/// The till's hidden strings: the text of each number is not held here, so a call returns the number as text.
/// </summary>
internal static class p
{
    public static string hu(int numero)
    {
        return numero.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
