/*
 * Each frame copies the toggle's state into the text (strOn or strOff) and into the image sprite,
 * the sprite only when both sOn and sOff are set. Because it polls, it also picks up changes made
 * without notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleExp : MonoBehaviour
{
    public Toggle toggle;
    public Text text;
    public Image image;
    public Sprite sOn;
    public Sprite sOff;
    public string strOn; 
    public string strOff;
    // Use this for initialization
    void Start()
    {
		
    }
    void Update()
    {
        if (toggle != null)
        {
            bool isOn = toggle.isOn;
            if (text != null)
            {
                text.text = isOn ? strOn : strOff;
            }
            if (image != null && sOn != null && sOff != null)
            {
                image.sprite = isOn ? sOn : sOff;
            }
        }
    }
}
