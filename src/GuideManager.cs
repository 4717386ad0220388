/*
 * Steps through the new-player guide. It asks GuideData for the current guide, switches the menus
 * to that guide's tabs and shows the guide overlay. On completion it marks the guide done and
 * moves to the next one. When no guide is left, it returns to the first tab and opens the
 * announcement, unless StartEffectGuide has asked to skip that once.
 */
using PureMVC.Patterns;

/// <summary>
/// 新手引导管理类
/// </summary>
public class GuideManager
{
    private static GuideManager instance;
    public static GuideManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GuideManager();
            }
            return instance;
        }
    }

    private AppMain.NewPlayerGuide m_CurNewPlayerGuide;

    /// <summary>
    /// Set by StartEffectGuide. It stays set until a TriggerBeginGuide call finds no guide; that
    /// call then returns without changing tabs and clears it.
    /// </summary>
    private bool _dontDrump;

    public AppMain.NewPlayerGuide CurNewPlayerGuide
    {
        get
        {
            return m_CurNewPlayerGuide;
        }
    }

    public void Init()
    {
        TriggerBeginGuide();
    }

    public void StartEffectGuide()
    {
        _dontDrump = true;
        if(AppMain.GuideData.TryEffectGuide())
        {
            TriggerBeginGuide();
        }
    }

    public void FinishGuide(int guideId)
    {
        // A finish for any guide other than the current one is ignored.
        if (m_CurNewPlayerGuide != null && m_CurNewPlayerGuide.id == guideId)
        {
            TriggerEndGuide();
            TriggerBeginGuide();
            if (guideId == 5)
                Facade.Instance.SendNotification("set_effect_toggle", true);
            // Checked after TriggerBeginGuide, so the next-step event is logged only when another
            // guide has started.
            if (m_CurNewPlayerGuide != null)
                BI.BILog.Instance().LogEvent_NEW_GUIDE_NEXT_STEP();
        }
    }

    private void TriggerBeginGuide()
    {
        m_CurNewPlayerGuide = AppMain.GuideData.GetCurNewPlayerGuide();
        if (m_CurNewPlayerGuide != null)
        {
            // 切换至引导相关页签 
            Facade.Instance.SendNotification("switch_topMenuTab", string.Format("{0}:{1}", m_CurNewPlayerGuide.triggerTopMenuIndex, m_CurNewPlayerGuide.triggerLeftIndex));
            Facade.Instance.SendNotification("show_guide", true);

            //BI流程打点-新手浮层
            BI.BILog.Instance().LogEvent_NEW_GUIDE_FLOAT_LAYER();
        }
        else
        {
            if (_dontDrump)
            {
                _dontDrump = false;
                return;
            }
            Facade.Instance.SendNotification("switch_topMenuTab", "0:0");
            Facade.Instance.SendNotification("init_announce");
        }
    }

    private void TriggerEndGuide()
    {
        AppMain.GuideData.FinishCurGuide();
        Facade.Instance.SendNotification("show_guide", false);
    }
}
