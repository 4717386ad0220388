/*
 * Shows one player's row in a multiplayer room list, with an icon, a name, a host badge and either
 * an invite button or a status text. Init fills the row from a MultPlayerRoom.Player and must run
 * first, because SetPlayerState reads the stored player. The local user's icon comes from ObjUser;
 * a remote icon is downloaded by a coroutine. Either way the owner's sprite is cached in
 * MultPlayerRoom.ownerSpriteCache.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.Networking;

public class MultPlayerObj : MonoBehaviour
{
	public Image icon;
	public Text textName;
	public GameObject objHostSignal;

	public Button btnInvite;
	public CanvasGroup canvasInvite;

	public Text textState;

	private MultPlayerRoom.Player player;
	[HideInInspector] public StateType curState;

	public void Init(MultPlayerRoom.Player player, bool isOwner, System.Action action)
	{
		this.player = player;

		if (player.sprite == null)
		{
			//多人时自己和远程玩家都在这里做初始化
			if (player.userId == Login.UserData.CurUserID() && !AppVar.IsNewPriveniaLive && ObjUser.GetInstance() != null)
			{
				Sprite sprite = ObjUser.GetInstance().GetUserIcon();
				player.sprite = sprite;

				icon.sprite = player.sprite;

				if (player.isOwner)
				{
					MultPlayerRoom.ownerSpriteCache = player.sprite;
				}
			}
			else if (!string.IsNullOrEmpty(player.iconUrl))
			{
				StartCoroutine(UpdateRemotePlayerIcon(player));
			}
		}
		else
		{
			icon.sprite = player.sprite;
		}

		TextAutoExpand textAuto = textName.GetComponent<TextAutoExpand>();
		if (!player.isOwner)
		{
			// Non-owner rows hide the host badge, so the name can also use the badge's width. For
			// example, a maxWidth of 200 with a 30-wide badge becomes 230.
			textAuto.maxWidth += (int)objHostSignal.GetComponent<RectTransform>().sizeDelta.x;
		}
		textAuto.SetText(player.name);

		objHostSignal.SetActive(player.isOwner);
		btnInvite.onClick.AddListener(() =>
		{
			// A null action leaves the invite button with no effect when clicked.
			if (action != null)
			{
				action();
			}
		});
		// The isOwner argument picks the starting state, but a row whose player is the owner still
		// ends up hidden, since ownerEnable defaults to false.
		SetPlayerState(isOwner ? StateType.Normal : StateType.None);
	}

	private IEnumerator UpdateRemotePlayerIcon(MultPlayerRoom.Player player)
    {
		UnityWebRequest wr = new UnityWebRequest(player.iconUrl);
		DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
		wr.downloadHandler = texD;
		yield return wr.SendWebRequest();

		while (!wr.isDone)
		{
			yield return null;
		}

		if (!wr.isNetworkError)
		{
			Texture2D iconTexture = texD.texture;
			// The sprite spans the whole texture with a centred pivot. It is stored on the player
			// so a later Init reuses it instead of downloading again.
			var iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0.5f, 0.5f));
			icon.sprite = iconSprite;
			player.sprite = iconSprite;

			if (player.isOwner)
			{
				MultPlayerRoom.ownerSpriteCache = player.sprite;
			}
		}
		else
		{
			Debug.Log("Download userHeadIcon failed !");
		}
	}

    public void SetPlayerState(StateType stateType, bool ownerEnable = false)
	{
		curState = stateType;

		// curState is set before this check, so it records the requested state even when the
		// controls end up hidden.
		if ((!ownerEnable && player.isOwner) || stateType == StateType.None)
		{
			btnInvite.gameObject.SetActive(false);
			textState.gameObject.SetActive(false);
			return;
		}

		if (stateType == StateType.Normal)
		{
			canvasInvite.interactable = true;
			canvasInvite.alpha = 1.0f;

			btnInvite.gameObject.SetActive(true);
			textState.gameObject.SetActive(false);
		}
		else if (stateType == StateType.NoInteractive)
		{
			// These two states only change the canvas group and leave the button and text
			// visibility as the previous state set them.
			canvasInvite.interactable = false;
			canvasInvite.alpha = 0.4f;
		}
		else if (stateType == StateType.CanInteractive)
		{
			canvasInvite.interactable = true;
			canvasInvite.alpha = 1.0f;
		}
		else if (stateType == StateType.Inviting)
		{
			btnInvite.gameObject.SetActive(false);
			textState.gameObject.SetActive(true);
			textState.text = "邀请中";
		}
		else if (stateType == StateType.CreateLink)
		{
			btnInvite.gameObject.SetActive(false);
			textState.gameObject.SetActive(true);
			textState.text = "连接中";
		}
		else if (stateType == StateType.MultLinking)
		{
			btnInvite.gameObject.SetActive(false);
			textState.gameObject.SetActive(true);
			textState.text = "同屏中";
		}
	}

	private void Update()
    {
		RectTransform rect = textName.GetComponent<RectTransform>();
		RectTransform contentRect = textName.transform.parent.GetComponent<RectTransform>();
		// Runs every frame so the container follows the width set by TextAutoExpand, with 40 units
		// of padding; the height is left unchanged.
		contentRect.sizeDelta = new Vector2(rect.sizeDelta.x + 40.0f, contentRect.sizeDelta.y);
	}

	public enum StateType
	{
		None,
		Normal,
		NoInteractive,
		CanInteractive,
		Inviting,
		CreateLink,
		MultLinking,
	}

}
