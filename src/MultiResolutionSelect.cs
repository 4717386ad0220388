/*
 * Fills the Dropdown on this GameObject with a fixed list of resolutions. When the user picks a
 * different entry, it stores the index in AppMain.SettingData.ResolutoinIndex and sends a call to
 * AppMain.ResolutionSetting with that width and height. Start builds the list, shows the saved
 * index and only then attaches the listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiResolutionSelect : MonoBehaviour
{
    public struct resolution
    {
        public int width;
        public int height;
        public resolution(int w,int h)
        {
            this.width = w;
            this.height = h;
        }
    }

    List<resolution> resolutions = new List<resolution>();
    Dropdown dropDownItem;

    void Start()
    {
        resolutions.Clear();
        resolutions.Add(new resolution(1280, 720));      
        resolutions.Add(new resolution(2560, 1440));

        dropDownItem = gameObject.GetComponent<Dropdown>();
        UpdateDropDownItem();
        // Added after UpdateDropDownItem sets the value, so showing the saved selection sends no
        // call.
        dropDownItem.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(int value)
    {
        // Picking the entry already stored does nothing, so the same resolution is not sent twice.
        if (dropDownItem && AppMain.SettingData.ResolutoinIndex!= value)
        {
            AppMain.SettingData.ResolutoinIndex = value;
            var res = resolutions[AppMain.SettingData.ResolutoinIndex];
            // Width and height travel as strings, e.g. index 1 sends "2560" and "1440".
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "AppMain",
                MethodName = "ResolutionSetting",
                parameters = new CdMsg.FunParam[]
                {
                    new CdMsg.FunParam(){ IntValue = res.width.ToString() },
                    new CdMsg.FunParam(){ IntValue = res.height.ToString() }
                }
            });
        }
    }   

    void UpdateDropDownItem()
    {
        dropDownItem.options.Clear();
        for(int i =0;i< resolutions.Count;i++)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            // Labels read like "1280x720".
            item.text = resolutions[i].width + "x"+ resolutions[i].height;

            dropDownItem.options.Add(item);           
        }

        if(resolutions.Count>0)
        {
            int index = AppMain.SettingData.ResolutoinIndex;
            dropDownItem.value = index;
            dropDownItem.captionText.text = resolutions[index].width + "x" + resolutions[index].height;
        }
    }
}
