/// <summary>
/// Where the buttons of a hover menu sit: the top or the bottom row of the HoverMask prefab, and
/// their alignment in it. "Botoom" matches the prefab's "BotoomLayout" child.
/// </summary>
public enum HoverLayout
{
    TopLeft,
    TopCenter,
    TopRight,
    BotoomLeft,
    BotoomCenter,
    BotoomRight,
}
