using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts of the message box prefab that messageBox_manager fills in.
/// </summary>
public class MessageBox : MonoBehaviour
{
    public Text title;
    public Text content;
    public Button Btn1;
    public Button Btn2;
    public Button btnClose;
    /// <summary>
    /// Inactive row (a "Label" text and an InputField) that getInputLine copies once per label.
    /// </summary>
    public GameObject inputLine;
}
