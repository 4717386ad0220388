/// <summary>
/// The player's data proxy that the menu's mediators retrieve from the facade by NAME.
/// </summary>
public class PlayerDataProxy : PureMVC.Patterns.Proxy
{
    public new const string NAME = "PlayerDataProxy";

    public PlayerDataProxy() : base(NAME)
    {
    }
}
