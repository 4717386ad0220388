using AppMain;
using UnityEngine;

/// <summary>
/// Plays the chosen animation index on this object's Animator when the scene starts.
/// </summary>
public class testAction : MonoBehaviour
{
    public int index;

    // Start is called before the first frame update
    void Start()
    {
        // ActionManager is set up before any action is played.
        ActionManager.init();
        ActionManager.playAction(GetComponent<Animator>(), index);
    }
}
