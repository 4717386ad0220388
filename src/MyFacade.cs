using PureMVC.Patterns;
using UnityEngine;

/// <summary>
/// The program's PureMVC facade. Once GetInstance has made it, Facade.Instance returns it. Launch registers the
/// player's data proxy, the UI root's mediator and the mediator of each top-level panel under the UI root,
/// before AppMain sends the first switch_role. Sub-panels are registered by their parents' mediators
/// (PanelSettingsMediator, PanelGiftMediator).
/// </summary>
public class MyFacade : Facade
{
    protected MyFacade() : base()
    {
    }

    /// <summary>
    /// The facade singleton. A plain Facade that was made on an earlier use of Facade.Instance is replaced; every
    /// facade shares the same mediators and proxies, so nothing registered is lost.
    /// </summary>
    public static MyFacade GetInstance()
    {
        if (!(m_instance is MyFacade))
        {
            lock (m_staticSyncRoot)
            {
                if (!(m_instance is MyFacade))
                {
                    m_instance = new MyFacade();
                }
            }
        }
        return (MyFacade)m_instance;
    }

    /// <summary>
    /// Registers the proxy first (the top menu's mediator reads it in its constructor), then the UI root's
    /// mediator, then each panel's mediator with the panel's GameObject. A panel is found under the UI root by its
    /// view script, also while it is hidden; a panel that the scene does not hold gets no mediator.
    /// </summary>
    public void Launch()
    {
        RegisterProxy(new PlayerDataProxy());

        UIRootView uiRoot = Object.FindObjectOfType<UIRootView>();
        if (uiRoot == null)
        {
            return;
        }
        RegisterMediator(new UIRootMediator(uiRoot.gameObject));

        GameObject panel;
        if ((panel = FindPanel<PanelTopView>(uiRoot)) != null) RegisterMediator(new PanelTopMediator(panel));
        if ((panel = FindPanel<PanelTopMenuView>(uiRoot)) != null) RegisterMediator(new PanelTopMenuMediator(panel));
        if ((panel = FindPanel<PanelWindowView>(uiRoot)) != null) RegisterMediator(new PanelWindowMediator(panel));
        if ((panel = FindPanel<PanelSettingsView>(uiRoot)) != null) RegisterMediator(new PanelSettingsMediator(panel));
        if ((panel = FindPanel<PanelCameraView>(uiRoot)) != null) RegisterMediator(new PanelCameraMediator(panel));
        if ((panel = FindPanel<PanelMcnView>(uiRoot)) != null) RegisterMediator(new PanelMcnMediator(panel));
        if ((panel = FindPanel<PanelEditExpView>(uiRoot)) != null) RegisterMediator(new PanelEditExpMediator(panel));
        if ((panel = FindPanel<PanelExpMappingView>(uiRoot)) != null) RegisterMediator(new PanelExpMappingMediator(panel));
        if ((panel = FindPanel<PanelLive2DSettingView>(uiRoot)) != null) RegisterMediator(new PanelLive2DSettingMediator(panel));
        if ((panel = FindPanel<PanelTalkingHeadView>(uiRoot)) != null) RegisterMediator(new PanelTalkingHeadMediator(panel));
        if ((panel = FindPanel<PanelTalkingHeadSelectView>(uiRoot)) != null) RegisterMediator(new PanelTalkingHeadSelectMediator(panel));
        if ((panel = FindPanel<PanelGiftView>(uiRoot)) != null) RegisterMediator(new PanelGiftMediator(panel));
        if ((panel = FindPanel<PanelAnnounceView>(uiRoot)) != null) RegisterMediator(new PanelAnnounceMediator(panel));
        if ((panel = FindPanel<PanelMultPlayerView>(uiRoot)) != null) RegisterMediator(new PanelMultPlayerMediator(panel));
    }

    private static GameObject FindPanel<T>(UIRootView uiRoot) where T : Component
    {
        T view = uiRoot.GetComponentInChildren<T>(true);
        return view == null ? null : view.gameObject;
    }
}
