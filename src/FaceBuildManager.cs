/*
 * Runs the face-building screen. FaceBuildStart shows the canvas, turns on the capture camera,
 * sizes the build area and lays out each incoming component through UpdateComponent. FaceBuildEnd
 * hides everything and gives control back to the main view. While a build is open, createList
 * records which pictures rectScreen shows: one per component type, and one per style for
 * decorations, so replacing or removing a part also removes its old picture. CreateRole renders
 * the camera into a texture and cuts two PNG icons from it before closing the screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using CustomHuman;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 换脸换头模块 管理者
/// </summary>
public class FaceBuildManager : MonoBehaviour
{
    private static FaceBuildManager instance;
    public GameObject faceBuildCanvas;
    public UIFaceBuildImage_Whole rectScreen;
    public float zoomSpeed = 0.25f;
    private Dictionary<ComponentEnum, List<CustomHuman.ComponentInfo>> createList;
    private Camera screenCam;
    private bool zoomable;
    /// <summary>
    /// Crop rectangles are given in the 2000-by-2000 space of the build area; norRect feeds
    /// icon1.png and norRect2 feeds icon.png.
    /// </summary>
    private RECT norRect = new RECT { Left = 736, Right = 1296, Top = 200, Bottom = 1000 };

    //normal Icon
    private RECT norRect2 = new RECT { Left = 600, Right = 1400, Top = 200, Bottom = 1000 };

    //1  == 2000x2000

    public static FaceBuildManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<FaceBuildManager>();
        }

        return instance;
    }

    private void Start()
    {
        faceBuildCanvas.SetActive(false);
        screenCam = GetComponent<Camera>();
        screenCam.enabled = false;
    }

    private void Update()
    {
        // Wheel input scales the build area only while zoomable is set; FaceBuildStart sets it and
        // GenIcon3 clears it.
        if (Input.mouseScrollDelta != Vector2.zero && zoomable)
        {
            Zooming();
        }
    }

    public void FaceBuildStart(ComponentInfoMsg infoMsg)
    {
        faceBuildCanvas.SetActive(true);
        screenCam.enabled = true;
        zoomable = true;
        InitRectWithScreen();

        // Each entry is added to createList before UpdateComponent runs. For the first entry of a
        // non-decoration type, list[0] is that entry itself, so RemoveInfoPic is called on it
        // before its picture is created. A second entry of the same type removes the first one's
        // picture and leaves only itself listed.
        if (infoMsg.componentList != null && infoMsg.componentList.Count > 0)
        {
            createList = new Dictionary<ComponentEnum, List<CustomHuman.ComponentInfo>>();
            foreach (var f in infoMsg.componentList)
            {
                if (createList.ContainsKey(f.component))
                {
                    createList[f.component].Add(f);
                }
                else
                {
                    createList.Add(f.component, new List<CustomHuman.ComponentInfo> { f });
                }
                UpdateComponent(f);
            }
        }

        AppMain.ViewInteractive.GetInstance().SetMoveabled(false);
        AppMain.DecorationsManager.ShowDecConfigs(false);
    }

    public void FaceBuildEnd()
    {
        faceBuildCanvas.SetActive(false);
        screenCam.enabled = false;

        // Debug text is saved only in the staging environment, and before the build screen is
        // cleared.
        if (HttpHelper.IsPsdEnvStaging)
        {
            rectScreen.SaveDebugTxt();
        }
        // Dropping createList means the next UpdateComponent starts from an empty dictionary.
        createList = null;
        rectScreen.ClearBuildScreen();
        AppMain.ViewInteractive.GetInstance().SetMoveabled(true);
        AppMain.DecorationsManager.ShowDecConfigs(true);
        AppMain.RoleManager.SetActiveRole(true);
    }

    public void UpdateComponent(CustomHuman.ComponentInfo info)
    {
        if (createList == null)
        {
            createList = new Dictionary<ComponentEnum, List<CustomHuman.ComponentInfo>>();
        }
        if (!createList.ContainsKey(info.component))
        {
            createList.Add(info.component, new List<CustomHuman.ComponentInfo>());
        }

        // A non-decoration type holds a single entry, so a new one replaces the old picture.
        // Decorations are matched by style: a decoration with the same style as a listed one
        // replaces it, and one with a new style is appended.
        if (info.component != ComponentEnum.DECORATIONS)
        {
            if (createList[info.component].Count > 0)
            {
                rectScreen.RemoveInfoPic(createList[info.component][0]);
            }
            createList[info.component].Clear();
            createList[info.component].Add(info);
        }
        else
        {
            int index = createList[info.component].FindIndex(f => f.style == info.style);
            if (index == -1)
            {
                createList[info.component].Add(info);
            }
            else
            {
                rectScreen.RemoveInfoPic(createList[info.component][index]);
                createList[info.component][index] = info;
            }
        }

        rectScreen.CreateInfoPic(info);
    }

    /// <summary>
    /// Does nothing when no build list exists or the type was never added. For a non-decoration
    /// type the whole entry list is cleared, whichever entry is passed.
    /// </summary>
    public void RemoveComponent(CustomHuman.ComponentInfo info)
    {
        if (createList != null && createList.ContainsKey(info.component))
        {
            rectScreen.RemoveInfoPic(info);
            if (info.component != ComponentEnum.DECORATIONS)
            {
                createList[info.component].Clear();
            }
            else
            {
                createList[info.component].Remove(info);
            }
        }
    }

    public void CreateRole(string path)
    {
        // Icons must be captured before FaceBuildEnd hides the canvas and clears the build screen.
        GenIcon2(path);
        FaceBuildEnd();
    }

    public void GenIcon2(string dir)
    {
        RectTransform canRect = faceBuildCanvas.GetComponent<RectTransform>();
        var width = (int)canRect.rect.width;
        var height = (int)canRect.rect.height;

        // The camera renders once into a canvas-sized texture, which is then made active so
        // ReadPixels reads from it rather than from the screen.
        RenderTexture targetTex = new RenderTexture(width, height, 24);
        screenCam.targetTexture = targetTex;
        screenCam.Render();

        // The build area is a height-by-height square (see InitRectWithScreen), so crop
        // coordinates scale by height/2000, e.g. 0.54 on a 1080-pixel-high canvas.
        var imgScale = height / 2000f;

        RenderTexture.active = targetTex;

        //-------------icon1-----------

        string icon1 = dir + "/icon1.png";
        var rectInCan1 = norRect * imgScale; //图片矫正
        Texture2D tex1 = new Texture2D(rectInCan1.Width, rectInCan1.Height, TextureFormat.RGB24, false);
        // The square is centered horizontally, so its left edge sits at width/2 - height/2, and
        // the crop starts the scaled Left beyond that. On 1920x1080 the edge is at 420, so a
        // scaled Left of about 397 starts the crop near 817.
        var readRect1 = new UnityEngine.Rect(new Vector2(width / 2 - (height / 2 - rectInCan1.Left),
            rectInCan1.Top), new Vector2(rectInCan1.Width, rectInCan1.Height));
        tex1.ReadPixels(readRect1, 0, 0);
        tex1.Apply();
        var bytes1 = tex1.EncodeToPNG();
        File.WriteAllBytes(icon1, bytes1);

        Destroy(tex1);

        //-------------icon2---------

        string icon = dir + "/icon.png";
        var rectInCan2 = norRect2 * imgScale; //图片矫正
        Texture2D tex2 = new Texture2D(rectInCan2.Width, rectInCan2.Height, TextureFormat.RGB24, false);
        var readRect2 = new UnityEngine.Rect(new Vector2(width / 2 - (height / 2 - rectInCan2.Left),
            rectInCan2.Top), new Vector2(rectInCan2.Width, rectInCan2.Height));
        tex2.ReadPixels(readRect2, 0, 0);
        tex2.Apply();
        var bytes2 = tex2.EncodeToPNG();
        File.WriteAllBytes(icon, bytes2);
        Destroy(tex2);

        // Clearing the active texture and the camera target lets the camera render normally again
        // before the temporary texture is destroyed.
        RenderTexture.active = null;

        Destroy(targetTex);
        screenCam.targetTexture = null;
    }

    private System.Collections.IEnumerator GenIcon3(string dir)
    {
        InitRectWithScreen();
        zoomable = false;
        // Waiting for the end of the frame lets the reset size and scale take effect before the
        // capture.
        yield return new WaitForEndOfFrame();
        GenIcon2(dir);
    }

    public void GenIcon4(string dir)
    {
        StartCoroutine(GenIcon3(dir));
    }

    public void InitRectWithScreen()
    {
        // Runs only while the canvas is shown, since the sizes are read from the canvas rect.
        if (faceBuildCanvas.activeSelf)
        {
            RectTransform canRect = faceBuildCanvas.GetComponent<RectTransform>();
            var width = canRect.rect.width;
            var height = (int)canRect.rect.height;

            RectTransform screenRect = rectScreen.GetComponent<RectTransform>();
            screenRect.localScale = Vector2.one;
            // The build area becomes a square as tall as the canvas at scale one. The offset moves
            // its center onto the anchor whatever its pivot, e.g. pivot (0,0) with side 1080 gives
            // (-540,-540).
            screenRect.sizeDelta = new Vector2(height, height);
            Vector2 offset = new Vector2((screenRect.pivot.x - 0.5f) * screenRect.rect.width,
                                         (screenRect.pivot.y - 0.5f) * screenRect.rect.height);
            screenRect.anchoredPosition = offset;

            rectScreen.ReSizeWithRootRect();
        }
    }

    public void ResizeRectWithScreen()
    {

    }

    private void Zooming()
    {
        RectTransform rect = rectScreen.GetComponent<RectTransform>();
        float curScale = rect.localScale.x;
        // Each wheel unit changes the scale by zoomSpeed, and the result is clamped to 1..3; e.g.
        // 2.9 plus one 0.25 step becomes 3.
        float addScale = zoomSpeed * Input.mouseScrollDelta.y;
        if (curScale + addScale < 1)
        {
            rect.localScale = Vector2.one;
        }
        else if (curScale + addScale > 3)
        {
            rect.localScale = Vector2.one * 3;
        }
        else
        {
            rect.localScale = Vector2.one * (curScale + addScale);
        }
    }
}
