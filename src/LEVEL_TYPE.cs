/// <summary>
/// The three playable levels, plus DEMO for the chain behind the intro.
/// </summary>
public enum LEVEL_TYPE
{
    EASY,
    NORMAL,
    HARD,
    DEMO
}
