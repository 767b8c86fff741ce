/// <summary>
/// Extra checks a highlight sequence entry can name (parsed from its Specialhighlightcase data).
/// </summary>
public enum SpecialHighlightCase
{
    NONE,
    StaffOut
}
