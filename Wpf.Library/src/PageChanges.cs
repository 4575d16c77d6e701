/// <summary>
/// Same five page moves, numbered 0 to 4; First is the default value.
/// </summary>
internal enum PageChanges
{
    First,
    Previous,
    Current,
    Next,
    Last
}
