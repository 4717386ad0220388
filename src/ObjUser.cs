using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The signed-in user's name and avatar on the menu. RefreshLoginUser shows the user that
/// Login.UserData holds now.
/// </summary>
public class ObjUser : MonoBehaviour
{
    private static ObjUser instance;

    public Text textName;
    public Image imgIcon;

    /// <summary>
    /// Null when the scene has no ObjUser.
    /// </summary>
    public static ObjUser GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<ObjUser>();
        }
        return instance;
    }

    /// <summary>
    /// The name is shown at once; the avatar replaces the icon when its download succeeds.
    /// </summary>
    public void RefreshLoginUser()
    {
        Login.User user = Login.UserData.CurUser();
        if (user == null)
        {
            return;
        }
        textName.text = user.name;
        if (!string.IsNullOrEmpty(user.avatar))
        {
            StartCoroutine(GameUtils.LoadAvatar(user.avatar, 200, 200, sprite => imgIcon.sprite = sprite));
        }
    }

    /// <summary>
    /// The avatar shown now (the default icon until the user's avatar is loaded).
    /// </summary>
    public Sprite GetUserIcon()
    {
        return imgIcon.sprite;
    }
}
