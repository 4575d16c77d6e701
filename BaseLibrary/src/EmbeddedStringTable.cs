/// <summary>
/// Stands for the table that holds this library's own strings out of sight of a reader; each
/// string is asked for by its number. The table is not part of the source: the number is
/// returned as text.
/// </summary>
internal static class EmbeddedStringTable
{
    public static string GetString(int id)
    {
        return id.ToString();
    }
}
