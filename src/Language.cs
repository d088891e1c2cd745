/// <summary>
/// An enum with a single member, EN, which is also its default value.
/// </summary>
public enum Language
{
    EN
}
