/// <summary>
/// Stands for the table that holds this program's own strings out of sight of a reader; each
/// string is asked for by its number. The table is not part of the source: the number is
/// returned as text.
/// </summary>
internal static class StringTable
{
    public static string Lookup(int id)
    {
        return id.ToString();
    }

    public static string Get(int id)
    {
        return Lookup(id);
    }

    public static string nf(int id)
    {
        return Lookup(id);
    }
}
