using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides itself once it has been shown for dur seconds or when the close button is pressed;
/// ShowToast restarts the countdown.
/// </summary>
public class RoleUploadToast : MonoBehaviour
{
    public Button btnClsoe;
    public float timing;
    public float dur = 10;

    // Start is called before the first frame update
    void Start()
    {
        btnClsoe.onClick.AddListener(CloseToast);
    }

    // Update is called once per frame
    void Update()
    {
        // timing keeps growing while active; ShowToast resets it to zero so a reshown toast gets
        // the full dur again.
        timing += Time.deltaTime;
        if(timing > dur)
        {
            CloseToast();
        }
    }

    /// <summary>
    /// 展示toast
    /// </summary>
    public void ShowToast()
    {
        timing = 0;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 关闭toast
    /// </summary>
    public void CloseToast()
    {
        gameObject.SetActive(false);
    }
}
