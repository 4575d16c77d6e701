/// <summary>
/// Five page moves, numbered 0 to 4 in declaration order, so First is the default value.
/// </summary>
internal enum AdvancedPageChanges
{
    First,
    Previous,
    Current,
    Next,
    Last
}
