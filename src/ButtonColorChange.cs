/*
 * Tints an optional Image and Text with colorHigLighted while the pointer is over this object and
 * with colorNormal otherwise. The enter and exit callbacks are registered once, in Start, through
 * EventListener.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColorChange : MonoBehaviour
{
    public Image image;
    public Text text;
    public Color colorNormal;
    public Color colorHigLighted;

    /// <summary>
    /// Resets both targets to the normal colour on every enable, whatever colour they held before.
    /// </summary>
    void OnEnable()
    {
        if (image)
        {
            image.color = colorNormal;
        }
        if (text)
        {
            text.color = colorNormal;
        }
    }

    void Start()
    {
        EventListener.Get(gameObject).onEnter = (_) =>
        {
            if (image)
            {
                image.color = colorHigLighted;
            }
            if (text)
            {
                text.color = colorHigLighted;
            }
        };
        EventListener.Get(gameObject).onExit = (_) =>
        {
            if (image)
            {
                image.color = colorNormal;
            }
            if (text)
            {
                text.color = colorNormal;
            }
        };
    }
}
