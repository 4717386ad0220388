/*
 * Shows one BsQudongElement's bs_show_name and forwards preview and setting clicks, with the
 * stored element, to OnPreviewClick and OnSettingClick, which must be assigned before either
 * button is clicked.
 */
using System;
using AppMain;
using UnityEngine;
using UnityEngine.UI;

public class ExpMapperObjPool : MonoBehaviour
{
    public Text textExp;
    public Button btnPreivew;
    public Button btnSetting;
    
    public BsQudongElement bs;

    public Action<BsQudongElement> OnPreviewClick;
    public Action<BsQudongElement> OnSettingClick;

    public void Init(BsQudongElement bs)
    {
        this.bs = bs;
        textExp.text = bs.bs_show_name;
        btnPreivew.onClick.AddListener(()=>
        {
            OnPreviewClick(this.bs);
        });
        
        btnSetting.onClick.AddListener(()=>
        {
            OnSettingClick(this.bs);
        });
    }
}
