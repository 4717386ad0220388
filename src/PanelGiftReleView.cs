/*
 * Scene references for the gift trigger editor: exit button, gift name, two chips, select buttons
 * and picker panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGiftReleView : MonoBehaviour
{
	public Button btnExit;

	public Text textGiftName;

	public GameObject tgObjExp;

	public GameObject tgObjAction;

	public Button btnSelExp;

	public Button btnSelAction;

	public GameObject panelMedia;

	public PanelLiveSettingExp panelExp;

	public PanelLiveSettingAction panelAction;
}
