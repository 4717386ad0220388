/*
 * Holds inspector-assigned references to the buttons, label, toggle panels, scroll view and layout
 * parts of a role-building panel; it has no behaviour of its own.
 */
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelBuildRoleSettingView2 : MonoBehaviour
{
    public Button btnExit;
    public Button btnBuild;
    public Text buildTxt;

    public Transform tgsPartPanel;
    public Transform tgsSubPanel;
    public Transform tgsColorPanel;

    public Transform squareContent;

    public ToggleGroup togglegroup;

    public Transform buildPanel;
    public ScrollRect scrollView;
    public AutoExpandPanel autoPanel;
}
