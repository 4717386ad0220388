/*
 * Holds the room entry buttons and the MultPlayerRoom to which PanelMultPlayerMediator forwards
 * room messages.
 */
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelMultPlayerView : MonoBehaviour
{
    public Button btnCreateRoom;
    public Button btnJoinRoom;
    public GameObject contentObj;
    public GameObject multPlayerRoomObj;

    public MultPlayerRoom multPlayerRoom;
}
