/// <summary>
/// Stands for the table that holds the service's own strings out of a reader's sight: each entry
/// is given as its number in text.
/// </summary>
internal static class StringResources
{
  public static string cg(int id)
  {
    return id.ToString();
  }
}
