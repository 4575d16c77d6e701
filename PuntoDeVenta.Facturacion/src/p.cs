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

/// <summary>
/// Another of the till's hidden strings, asked for without a number: its text is not held here
/// either, so the call returns an empty text.
/// </summary>
internal static class m
{
    public static string gi()
    {
        return string.Empty;
    }
}
