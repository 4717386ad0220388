/*
 * Sets an Image and a Text to the highlight colour while the pointer is over obj, which can differ
 * from this object, and back to normal on exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotKeySwitchColorChange : MonoBehaviour
{
    public GameObject obj;
    public Image image;
    public Text text;
    public Color colorNormal;
    public Color colorHigLighted;

    void Start()
    {
        EventListener.Get(obj).onEnter = (_) =>
        {
            image.color = colorHigLighted;
            text.color = colorHigLighted;
        };
        EventListener.Get(obj).onExit = (_) =>
        {
            image.color = colorNormal;
            text.color = colorNormal;
        };
    }
}
