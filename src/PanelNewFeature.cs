using AppMain;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;

public class PanelNewFeature : MonoBehaviour
{
    public GameObject readFeature, closeTip;
    public GameObject featureWindow;
    [SerializeField] private bool enableNewFeatureTip = false;
    
    void Start()
    {
        // The tip is disabled unless the serialized flag is set in the inspector.
        if (!enableNewFeatureTip)
        {
            gameObject.SetActive(false);
            return;
        }
        //如果不是第一次下载或者第一次开启本次的更新，则不显示此提示
        OtherData.Json2Instance();
        bool isCopyFeatureHide;
        // Any failure to read the flag, including a missing item, adds this item to OtherData,
        // creating the set first when none was loaded.
        try
        {
            isCopyFeatureHide = OtherData.data.FindItem("isCopyFeatureHide").boolValue;
        }
        catch (System.Exception)
        {
            // A new data set is created only when none was loaded, so other entries stored in
            // OtherData are kept.
            if (OtherData.data == null)
                OtherData.data = new OtherData.OtherDataSet();
            OtherData.data.AddItem("isCopyFeatureHide");
            isCopyFeatureHide = false;
            OtherData.Instance2Json();
        }
        if (!isCopyFeatureHide)
        {
            EventListener.Get(readFeature.gameObject).onLeftClick = (eventData) => {
                Facade.Instance.SendNotification("SHOW_NEW_FEATURE");
            };
            EventListener.Get(readFeature.gameObject).onEnter = (e) =>
            {
                // Child 0 is the hover look and child 1 is the normal look; the two are shown in
                // turn.
                readFeature.transform.GetChild(0).gameObject.SetActive(true);
                readFeature.transform.GetChild(1).gameObject.SetActive(false);
            };
            EventListener.Get(readFeature.gameObject).onExit = (e) =>
            {
                readFeature.transform.GetChild(0).gameObject.SetActive(false);
                readFeature.transform.GetChild(1).gameObject.SetActive(true);
            };
            EventListener.Get(closeTip.gameObject).onLeftClick = (point) =>
            {
                // Persisting the flag keeps the tip hidden on every later start.
                OtherData.data.FindItem("isCopyFeatureHide").boolValue = true;
                OtherData.Instance2Json();
                this.gameObject.SetActive(false);
            };
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
