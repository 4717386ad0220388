/*
 * Scene references for the gift panel: platform dropdown, room id field, buttons, tips object and
 * gift-list container.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGiftView : MonoBehaviour
{
	public Dropdown dpdLivePlat;

	public InputField inputLiveRoomId;

	public Button btnHelp;

	public Button btnLink;

	public Image imgLinkSign;

	public Button btnRefreshGiftList;

	public Transform transGiftListContent;

	public GameObject btnTips;
}
