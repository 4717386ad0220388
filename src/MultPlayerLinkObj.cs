/*
 * One player row in the link list with a mute toggle and, on the local user's row only, a
 * microphone level meter. Toggle changes go to the action passed to Init. SetMuteUI, and on the
 * local row the toggle itself, show the meter mask only while the toggle is off, and it then fills
 * with the MicrophoneVolume peak.
 */
using static MultPlayerRoom;
using UnityEngine;
using UnityEngine.UI;

public class MultPlayerLinkObj : MonoBehaviour
{
    public Image icon;
    public Text textName;
    public GameObject objHostSignal;
    public Toggle tgMute;
    public CanvasGroup canvasMute;
    public Image imgMicMask;

    private LinkPlayer player;

    private MicrophoneVolume microphoneVolume;

    /// <summary>
    /// Starts true so the local meter runs before any mute change.
    /// </summary>
    private bool mockMicEnable = true;

    public void Init(LinkPlayer player, bool isOwner, System.Action<bool> action)
    {
        this.player = player;

        if (player.player.sprite != null)
        {
            icon.sprite = player.player.sprite;
        }

        textName.GetComponent<TextAutoExpand>().SetText(player.player.name, "");

        objHostSignal.SetActive(player.player.isOwner);

        tgMute.onValueChanged.AddListener((f) =>
        {
            if (player.player.userId == Login.UserData.CurUserID())
            {
                MicMaskEnable(!f);
            }
            action?.Invoke(f);
        });
        // The toggle is usable when isOwner is true or when the row is the local user's.
        canvasMute.interactable = isOwner || (player.player.userId == Login.UserData.CurUserID());

        if (player.player.userId == Login.UserData.CurUserID())
        {
            microphoneVolume = gameObject.AddComponent<MicrophoneVolume>();
        }
    }

    public void SetMuteUI(bool value)
    {
        tgMute.SetIsOnWithoutNotify(value);

        MicMaskEnable(!value);
    }

    void MicMaskEnable(bool value)
    {
        mockMicEnable = value;
        imgMicMask.gameObject.SetActive(value);
    }

    void Update()
    {
        if (mockMicEnable)
        {
            if (microphoneVolume != null)
            {
                // Only the local row has a meter, so other rows keep their mask's existing fill.
                imgMicMask.fillAmount = microphoneVolume.volume;
            }
        }
    }
}
