/*
 * Lets the user step through the .png files under a chosen source folder, preview each one, and
 * mark it as kept by copying it into a chosen save folder. Picking a source folder rescans it into
 * fileList and sets curIndex to 0. The previous and next buttons move curIndex, load that image
 * into iconImage and send an ActiveTalkingHead call through ProcessSender. The toggle's state
 * mirrors whether a same-named file already exists in the save folder, and clicking the toggle
 * copies or deletes that file. Errors are reported in statusText.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CdMsg;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelTalkingHeadSelectView : MonoBehaviour
{
    List<FileInfo> fileList = new List<FileInfo>();
    public Button openPathButton;
    public Button savePathButton;
    public Button preButton;
    public Button nextButton;
    public Text openPathText;
    public Text savePathText;
    public Text progressText;
    public Text statusText;
    public Toggle validToggle;
    public Image iconImage;
    private int curIndex = 0;
    void Start()
    {
        openPathButton.onClick.AddListener(SelectOpenPath);
        savePathButton.onClick.AddListener(SelectSavePath);
        preButton.onClick.AddListener(PreButtonClick);
        nextButton.onClick.AddListener(NextButtonClick);
        // The branch reads validToggle.isOn at click time. On copies the current file to the save
        // folder; off deletes its copy.
        EventListener.Get(validToggle.gameObject).onLeftClick = (e) =>
        {
            if (validToggle.isOn)
            {
                SaveModel();
            }
            else
            {
                DeleteSaveModel();
            }
        };
    }

    private void DeleteSaveModel()
    {
        if (string.IsNullOrEmpty(openPathText.text))
        {
            statusText.text = "打开资源目录为空";
            return;
        }

        if (string.IsNullOrEmpty(savePathText.text))
        {
            statusText.text = "保存资源目录为空";
            return;
        }

        // Guards the index so an empty scan never indexes fileList.
        if (curIndex < 0 || curIndex >= fileList.Count)
        {
            statusText.text = "素材资源为空";
            return;
        }

        // The copy is addressed by file name only, the same way SaveModel and IsValidSave build
        // it.
        FileUtils.DeleteFile(savePathText.text + "/" + fileList[curIndex].Name);
    }

    private void SaveModel()
    {
        if (string.IsNullOrEmpty(savePathText.text))
        {
            statusText.text = "输出路径为空";
            return;
        }

        if (string.IsNullOrEmpty(savePathText.text))
        {
            statusText.text = "保存资源目录为空";
            return;
        }

        if (curIndex < 0 || curIndex >= fileList.Count)
        {
            statusText.text = "素材资源为空";
            return;
        }

        string srcPath = fileList[curIndex].FullName;
        string destPath = savePathText.text + "/" + fileList[curIndex].Name;
        FileUtils.CopyFile(srcPath, destPath);
    }

    /// <summary>
    /// True when the save folder already holds a file with the current file's name. It is only
    /// reached through UpdateStatus, after fileList was found non-empty.
    /// </summary>
    public bool IsValidSave()
    {
        return File.Exists(savePathText.text + "/" + fileList[curIndex].Name);
    }

    void CheckFileList()
    {
        FileUtils.ScanDirectory(openPathText.text, fileList, ".png");
        statusText.text = "模型检测中 共发现模型 " + fileList.Count + " 个";
        // Resets to the first file. With none found it returns before loading, so the buttons,
        // progress and preview keep their old state.
        curIndex = 0;
        if (fileList.Count == 0)
        {
            return;
        }
        AutoLoadModel(fileList[curIndex].FullName);
        UpdateStatus();
    }

    void UpdateTips()
    {
        // For example, with 3 files, index 0 shows only next and index 2 shows only previous,
        // which keeps the click handlers below in range.
        preButton.gameObject.SetActive(curIndex > 0);
        nextButton.gameObject.SetActive(curIndex < fileList.Count - 1);
    }

    public void SelectOpenPath()
    {
        string path = LocalDialog.SelectFolder1("", openPathText.text);
        if (!string.IsNullOrEmpty(path))
        {
            openPathText.text = path;
            CheckFileList();
        }
    }

    public void SelectSavePath()
    {
        string path = LocalDialog.SelectFolder1("", savePathText.text);
        if (!string.IsNullOrEmpty(path))
        {
            savePathText.text = path;
        }
    }

    void UpdateStatus()
    {
        UpdateTips();
        bool isvalid = IsValidSave();
        validToggle.isOn = isvalid;
        // Shows a 1-based position: index 0 of 4 files gives 1/4.
        progressText.text = (curIndex + 1) + "/" + fileList.Count;
    }

    void PreButtonClick()
    {
        curIndex--;
        AutoLoadModel(fileList[curIndex].FullName);
        UpdateStatus();
    }
    
    void NextButtonClick()
    {
        curIndex++;
        AutoLoadModel(fileList[curIndex].FullName);
        UpdateStatus();
    }
    
    private void AutoLoadModel(string icon)
    {
        // If the texture fails to load, the previous sprite stays but the activation call below is
        // still sent.
        Texture2D tex = LoadUtils.loadTexture(icon, true);
        if (tex)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            iconImage.sprite = sprite;
        }
        
        // Calls RoleManager.ActiveTalkingHead in the AppMain namespace, passing the image path as
        // both parameters.
        ProcessSender.Instance.DoProcessCall(new FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "ActiveTalkingHead", //激活对象调用这个函数
            parameters = new FunParam[]
            {
                new FunParam() { StringValue = icon },
                new FunParam() { StringValue = icon },
            }
        });
    }
}
