using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serialized UI references for the gift drop panel. PanelGiftDropMediator reads and wires them.
/// </summary>
public class PanelGiftDropView : MonoBehaviour
{
    //退出礼物掉落弹窗
    public Button m_btnExit;

    public Button m_btnPreview;

    //按钮：开启礼物掉落
    public Toggle m_toggleEnableGiftDrop;

    //下拉框：礼物组
    public Dropdown m_dropDown;

    public Text m_textGiftName;

    public Toggle m_toggleDropUserIcon;

    public ScrollRect m_scrollRect;

    //礼物选项
    /// <summary>
    /// 掉落礼物图片容器
    /// </summary>
    public RectTransform m_textureContent;

    /// <summary>
    /// 礼物下拉框容器
    /// </summary>
    public RectTransform m_dropDownContent;

    /// <summary>
    ///  礼物下拉框item
    /// </summary>
    public RectTransform m_dropDownItem;

    /// <summary>
    /// 按钮：添加礼物图片
    /// </summary>
    public Button m_btnAddTexture;

    /// <summary>
    /// Preview of the user avatar drop. Its visibility follows m_toggleDropUserIcon.
    /// </summary>
    public RectTransform m_userIcon;

    /// <summary>
    /// Mask over the user-icon toggle. It is active while no drop images exist, and clicking it
    /// explains why the toggle cannot be closed.
    /// </summary>
    public Button m_btnMaskDropUserIcon;
    //---------------------------------------- 详细设置 ----------------------------------------

    /// <summary>
    /// 滑块：掉落大小
    /// </summary>
    public Slider m_sliderGiftScale;

    public Text m_textScale;
    /// <summary>
    /// 输入框：触发阈值
    /// </summary>
    public InputFieldWithTwoButton m_inputFieldThreshold;

    /// <summary>
    /// 输入框：掉落数目
    /// </summary>
    public InputFieldWithTwoButton m_inputFieldDropNum;

    /// <summary>
    /// 输入框：持续时间
    /// </summary>
    public InputFieldWithTwoButton m_inputFieldExistTime;

    /// <summary>
    /// 开关：是否启用物理效果
    /// </summary>
    public Toggle m_toggleEnablePhysics;

    /// <summary>
    /// 输入框：掉落速度
    /// </summary>
    public InputFieldWithTwoButton m_inputFieldSpeed;

    /// <summary>
    /// 输入框：掉落质量
    /// </summary>
    public InputFieldWithTwoButton m_inputFieldMass;
}
