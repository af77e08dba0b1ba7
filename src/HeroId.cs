/// <summary>
/// Heroes are numbered by the hero table; None is no hero.
/// </summary>
public enum HeroId
{
    None = 0,
}
