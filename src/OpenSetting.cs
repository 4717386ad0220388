/*
 * Hides panel_setting at Start and offers public methods to show or hide it again.
 */
using UnityEngine;

public class OpenSetting : MonoBehaviour
{
    public GameObject panel_setting;
    void Start()
    {
        DisablePanel();
    }

    public void DisablePanel()
    {
        panel_setting.SetActive(false);
    }

    public void EnablePanel()
    {
        panel_setting.SetActive(true);
    }
}
