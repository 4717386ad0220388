/*
 * Shows short text toasts one at a time. NormalToast only queues text. The next Update
 * instantiates the white single-line prefab, sizes it to the text, and through AddItem sends it to
 * PanelWindowMediator to be parented under the toast root. Shown toasts wait in datas with their
 * elapsed time. Update advances every toast's time and destroys expired ones from the head of the
 * queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收到通知需要弹窗的时候添加通知栏提示信息
/// 弹窗出现后默认停留两秒
/// 每帧检查时间信息并刷新弹窗情况
/// </summary>
public class ToastManager : MonoBehaviour
{
    GameObject normalToastPrefab;
    GameObject commonToastPrefab;

    public readonly int maxCount = 1;
    Queue<ToastItem> datas = new Queue<ToastItem>();

    /// <summary>
    /// Requests from NormalToast wait here so that toasts are built in Update.
    /// </summary>
    private Queue<TextInfo> toShowList = new Queue<TextInfo>();
    private struct TextInfo
    {
        public string text;
        public float duration;
    }
     
    private void Awake()
    {
        normalToastPrefab = Resources.Load<GameObject>("uiprefab/Panel_ToastItemNormal");
        commonToastPrefab = Resources.Load<GameObject>("uiprefab/Panel_ToastItem");
    }

    /// <summary>
    /// 仅包含一行文字的白色背景弹窗
    /// </summary>
    /// <param name="_text"></param>
    /// <param name="_duration"></param>
    public void NormalToast(string _text, float _duration = 2f)
    {
        toShowList.Enqueue(new TextInfo
        {
            text = _text,
            duration = _duration,
        });
    }

    

    public GameObject AddItem(bool isNormal, string text, float duration)
    {
        var gameObj = GameObject.Instantiate(isNormal ? normalToastPrefab : commonToastPrefab);
        ((RectTransform)gameObj.transform.Find("Text")).GetComponent<Text>().text = text;
        PureMVC.Patterns.Facade.Instance.SendNotification("show_add_toast",gameObj.transform);
        // Set after the reparenting done by show_add_toast, so the toast sits at the root's
        // origin.
        gameObj.transform.localPosition = new Vector3(0,0,0);
        AddItem(gameObj, duration);
        return gameObj;
    }
    public void AddItem(GameObject gameObj, float duration)
    {
        // With maxCount 1 and one toast showing, the loop runs once and destroys it, so the new
        // toast replaces it at once.
        if (datas.Count >= maxCount)
        {
            for (int i = 0; i < datas.Count - maxCount + 1; i++)
            {
                var item = datas.Dequeue();
                DestroyImmediate(item.item);
            }
        }

        var obj = new ToastItem()
        {
            item = gameObj,
            duration = duration,
            curTime = 0f,
        };
        datas.Enqueue(obj);
    }

    private void Update()
    {
        if (toShowList.Count > 0)
        {
            foreach (var item in this.toShowList)
            {
                var newToast = this.AddItem(true, item.text, item.duration);
                RectTransform go = newToast.GetComponent<RectTransform>();
                // 设置弹窗大小
                RectTransform rect = go.Find("Text").GetComponent<RectTransform>();
                // Forces the text width to fit its content now rather than at the next layout
                // pass, so the background can be sized from it; a text 200 wide gives a toast 240
                // wide.
                rect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                go.sizeDelta = new Vector2(rect.sizeDelta.x + 40, go.sizeDelta.y);
            }
        }
        // Cleared after the loop so each queued text is shown once.
        toShowList.Clear();

        //有提示信息在排队
        if (datas.Count > 0)
        {
            //每次检查前增加时间，判断是否需要消失
            foreach (var d in datas)
            {
                d.UpdateTime(Time.deltaTime);
            }
            ToastItem checkTaost = datas.Peek();

            // Only expired toasts at the head are removed; the loop stops at the first one still
            // running.
            while (checkTaost != null && checkTaost.IsEnd())
            {
                var item = datas.Dequeue();
                DestroyImmediate(item.item);
                if (datas.Count > 0)
                    checkTaost = datas.Peek();
                else
                    checkTaost = null;
            }
        }
    }
}
