/*
 * Holds Inspector-assigned references to one text label and two buttons.
 */
using UnityEngine.UI;
using UnityEngine;
public class ExpMapperObj:MonoBehaviour{
    public Text textExp;

    public Button btnSetting;
    public Button btnPreivew;
}
