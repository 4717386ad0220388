/*
 * Drives one tile in the talking-head role list. SetIcon loads an image from a path into mainImage
 * and remembers that path and the id. SetSelect shows or hides the selection marker, and
 * ResetSelect returns the tile to its empty placeholder state. ActiveRole uses the remembered id
 * and path to ask another process to activate the role, then announces the switch over the PureMVC
 * facade, so it only acts after a SetIcon that loaded a texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTalkingHeadItem : MonoBehaviour {
    public Image mainImage;
    public Image selectImage;
    public GameObject tips;
    public Toggle toggle;

    private bool isSaved;
    private string icon;
    private string id;
    private bool isLoadImageOk;
    private bool isPreviewBI;

    public string Icon
    {
        get
        {
            return icon;
        }
        set
        {
            icon = value;
        }
    }
    public bool IsSaved
    {
        get
        {
            return isSaved;
        }
        set
        {
            isSaved = value;
        }
    }
    public bool IsLoadImageOk
    {
        get
        {
            return isLoadImageOk;
        }
        set
        {
            isLoadImageOk = value;
        }
    }
    
    public bool IsPreviewBi
    {
        get
        {
            return isPreviewBI;
        }
        set
        {
            isPreviewBI = value;
        }
    }
    
    public void SetSelect(bool tSaved)
    {
        isSaved = tSaved;

        selectImage.gameObject.SetActive(isSaved ? true : false);
    }
    public void SetFailedIcon(Texture2D icontex)
    {
        tips.SetActive(false);
        if (icontex)
        {

            // The sprite covers the whole supplied texture with its pivot at the bottom-left
            // corner; on this path the tile's flags and stored path are left unchanged.
            Sprite sprite = Sprite.Create(icontex, new Rect(0, 0, icontex.width, icontex.height), new Vector2(0, 0));

            mainImage.sprite = sprite;
        }
    }
    public void SetIcon(string icon,string id)
    {
        // The flag is raised before loading, so it stays true even when loadTexture returns
        // nothing; icon and id are stored only when a texture comes back, and ActiveRole later
        // depends on that.
        isLoadImageOk = true;
        tips.SetActive(false);
        Texture2D icontex = LoadUtils.loadTexture(icon, true);
        if (icontex)
        {

            Sprite sprite = Sprite.Create(icontex, new Rect(0, 0, icontex.width, icontex.height), new Vector2(0, 0));

            mainImage.sprite = sprite;
            this.icon = icon;
            this.id = id;
        }
    }
    public void ResetSelect()
    {
        // Destroys the sprite this tile created before dropping the reference, then shows the
        // placeholder tips again and clears the selection, the load and preview flags and the
        // stored path.
        Destroy(mainImage.sprite);
        mainImage.sprite = null;
        this.selectImage.gameObject.SetActive(false);
        tips.SetActive(true);
        isSaved = false;
        icon = null;
        isLoadImageOk = false;
        isPreviewBI = false;
    }
    public void ActiveRole()
    {
        isPreviewBI = true;

        // Nothing is sent until SetIcon has stored a path; for id "abc" the notification body is
        // "TALKINGHEAD:abc:false".
        if (!string.IsNullOrEmpty(icon))
        {
            CdMsg.FunCall call = new CdMsg.FunCall
            {
                Namespace = "AppMain",
                className = "RoleManager",
                MethodName = "ActiveTalkingHead",
                parameters = new CdMsg.FunParam[]
                    {
                        new CdMsg.FunParam{StringValue = id},
                        new CdMsg.FunParam{StringValue = icon},
                    }
            };

            CdMsg.ProcessSender.Instance.DoProcessCall(call);

            PureMVC.Patterns.Facade.Instance.SendNotification("switch_role", AppMain.RoleType.TALKINGHEAD.ToString() + ":" + id + ":false");
        }
    }

}
