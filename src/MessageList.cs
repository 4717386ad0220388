/// <summary>
/// Names of menu notifications that some senders and listeners refer to by constant; elsewhere the same names are
/// written as literals, so each value is that literal.
/// </summary>
public static class MessageList
{
    /// <summary>
    /// Shows (true) or hides (false) the custom expression editor.
    /// </summary>
    public const string show_editexp = "show_editexp";

    /// <summary>
    /// Selects a page of the left menu by its index.
    /// </summary>
    public const string set_left = "set_left";
}
