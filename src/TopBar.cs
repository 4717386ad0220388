using UnityEngine;

/// <summary>
/// The menu's title bar as the announcements see it: the scene's one instance, and the toast beside its announce
/// entry that tells of a new announcement version once the announcement panel is closed.
/// </summary>
public class TopBar : MonoBehaviour
{
    private static TopBar instance;

    public GameObject announceToast;

    /// <summary>
    /// Null while the scene holds no title bar.
    /// </summary>
    public static TopBar GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    public void AnnounceShowToast(bool isShow)
    {
        announceToast.SetActive(isShow);
    }
}
