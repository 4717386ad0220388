namespace AppMain
{
    /// <summary>
    /// What a hotkey (or a gift's reaction) triggers. Kept as its name (ToString) in ModelHotKey.type and in the
    /// gift settings, so the names are part of the saved data: Action and Expression are a role's default motion and
    /// expression, Effect a model effect, ShouhuiExp a hand-drawn (PSD) role's expression, L2dAction and
    /// L2dSpecialExp a Live2D role's special motion and expression.
    /// </summary>
    public enum HotKeyType
    {
        Action,
        Expression,
        Effect,
        ShouhuiExp,
        L2dAction,
        L2dSpecialExp,
    }
}
