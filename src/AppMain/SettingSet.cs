/*
 * Defines the versioned settings record that SettingData saves to and loads from SettingSet.json
 * with JsonUtility: SettingSet carries a version number and one Setting object whose public fields
 * hold every option. Default values come from the Setting constructor and the field initializers.
 */
using System;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class SettingSet
	{
		/// <summary>
		/// A const is not serialized; loading compares the stored version field against it.
		/// </summary>
		public const int curVersion = 1;	//当前版本
		public int version;
		public Setting setting = new Setting();

		public SettingSet(int ver)
		{
			this.version = ver;
			// Replaces the instance made by the field initializer, so each set gets its own fresh
			// defaults.
			setting = new Setting();
		}
	}

	[Serializable]
	public class Setting
	{
		public string screenShotPath;   // 截图存储位置
		public string recordPath;       // 录制存储位置
		public int aaIndex;             // 抗锯齿设置
		public int fpsIndex;            // 帧率设置
		public bool mipmapEnable = false; //是否开启MipMap
		public int cameraIndex;         // 摄像头设置
		public int cameraResolutionIndex; // 摄像头分辨率设置
		public int resolutionIndex;       //分辨率设置
		public int eyeLevelIndex;       // 视角设置
		public bool cropEnable;			// 是否启用裁剪
		public bool autoWinkEnable;     // 自动眨眼
		public bool virtualCapture;     // 是否开启虚拟摄像头--已废弃，
		public bool cameraShowEnable;   // 摄像头显示开关
		public bool globalHotKeyEnable; // 快捷键开关
		public int captureFrequency=1;     //采集频率
		public bool doubleEye=false;         //是否双眨眼
		public bool isHideGiftEffect = false; //是否隐藏礼物特效

		public bool talkingheadOtherTimeRequest;	//	查看其他人的数字人webSocket请求频率
		public bool isCheckBodyDriver;       //预览页检查TPose驱动动捕开关

		public bool firstDecorEdit = true;	//贴纸卡编辑第一次弹框


		public bool isShowedToolToast = false; //显示过工具箱气泡提示

		public Setting()
		{
			// The default save folders are the user's Pictures and Videos folders with a trailing
			// backslash appended.
			screenShotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "\\";
			recordPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos) + "\\";
			aaIndex = 2;
			fpsIndex = 1;

			cameraIndex = 0;
			cameraResolutionIndex = 0;
			captureFrequency = 1;
			doubleEye = false;
			// Windows players default to resolution index 0; macOS players and every other
			// platform, including the editor, get 1.
			if (Application.platform == RuntimePlatform.WindowsPlayer)
			{
				resolutionIndex = 0;
			}
			else if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				resolutionIndex = 1;
			}
			else { resolutionIndex = 1; }
			eyeLevelIndex = 3;
			cropEnable = true;
			autoWinkEnable = false;
			virtualCapture = true;
			cameraShowEnable = true;
			globalHotKeyEnable = true;
			firstDecorEdit = true;
			isShowedToolToast = false;
		}
	}
}
