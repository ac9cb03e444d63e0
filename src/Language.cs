/// <summary>
/// Language N is column N+1 of the strings file.
/// </summary>
public enum Language
{
    english,
    french,
    italian,
    spanish,
    german,
    russian,
    chineseTraditional,
    chineseSimplified
}
