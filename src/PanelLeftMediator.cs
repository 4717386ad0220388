/// <summary>
/// The left menu's switch guard: like PanelTopMenuMediator.switchable, handlers of switchable_left_check veto a
/// switch by setting it false.
/// </summary>
public class PanelLeftMediator
{
    public static bool switchable = true;
}
