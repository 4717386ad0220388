/*
 * Switches the text to the highlighted color while the pointer is over it, and back to the normal
 * color when it leaves, using EventListener on the text's object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextColorChange : MonoBehaviour
{
    public Text text;
    public Color colorNormal;
    public Color colorHigLighted;

    void Start()
    {
        EventListener.Get(text.gameObject).onEnter = (e) =>
          {
              text.color = colorHigLighted;
          };
        EventListener.Get(text.gameObject).onExit = (e) =>
        {
            text.color = colorNormal;
        };
    }
}
