/*
 * Turns configured keyboard shortcuts into avatar actions, expressions and effects. Init loads the
 * hotkey settings and seeds a per-key counter table, then OnGUI polls each GUI pass while the app
 * or the receiving window is in front, or always when global mode is on. The counters go up while
 * a key is held and reset to zero when it is released, so a binding fires once: when its first key
 * is held and its second key has just gone down. Each action plays locally and then, through
 * ProcessSender, asks the other process to refresh the matching view.
 */
using AS.WebSocket;
using CdMsg;
using DanmuManage;
using LipSync;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static CdMsg.ProcessSender;

namespace AppMain
{
    /// <summary>
    /// 系统级快捷键管理 快捷键触发快速调用
    /// </summary>
    public class HotKeyManager : MonoBehaviour
    {
        /// <summary>
        /// Lazily found in the scene on first use; it stays null if no HotKeyManager component
        /// exists.
        /// </summary>
        private static HotKeyManager instance;
        public static HotKeyManager GetInstance()
        {
            if (instance == null)
                instance = FindObjectOfType<HotKeyManager>();
            return instance;
        }

        /// <summary>
        /// Maps each main-key setting name to a virtual key; the None setting maps to Escape.
        /// </summary>
        Dictionary<string, VirtualKey> mainKeys = new Dictionary<string, VirtualKey>()
        {
            {MainKeyType.Alt.ToString(), VirtualKey.VK_MENU },
            {MainKeyType.Ctrl.ToString(), VirtualKey.VK_CONTROL },
            {MainKeyType.Shift.ToString(), VirtualKey.VK_SHIFT },
            {MainKeyType.Enter.ToString(), VirtualKey.VK_RETURN },
            {MainKeyType.Space.ToString(), VirtualKey.VK_SPACE },
            {MainKeyType.None.ToString(), VirtualKey.VK_ESCAPE }, // none
        };
        /// <summary>
        /// Falls back to Escape when there are no settings, the main key is empty, or its name is
        /// not in mainKeys.
        /// </summary>
        private VirtualKey MainKey
        {
            get
            {
                VirtualKey key;
                if (HotKeyData.data == null ||
                    string.IsNullOrEmpty(HotKeyData.data.mainKey) ||
                    !mainKeys.TryGetValue(HotKeyData.data.mainKey, out key))    
                    return VirtualKey.VK_ESCAPE;
                return key;
            }
        }

        bool inited;
        /// <summary>
        /// When true, OnGUI polls keys even when neither this app nor the receiving window is in
        /// the foreground.
        /// </summary>
        bool isGlobal;

        public void SwitchGlobalHotKey(bool isGlobal)
        {
            this.isGlobal = isGlobal;
        }

        /// <summary>
        /// Unity can call OnGUI more than once per frame, so the hold counters in keyState go up
        /// once per call rather than once per frame.
        /// </summary>
        private void OnGUI()
        {
            // Init must run first, because OnKeyPress reads keyState and HotKeyData.data.
            if (!inited)
                return;

            bool inSelf = WindowsTools.IsWndForeground(WindowsTools.ThisWnd);
            bool inRole = WindowsTools.IsWndForeground(ProcessSender.Instance.RcvWnd);
            if (isGlobal || inSelf || inRole)
            {
                OnKeyPress();
            }
        }

        /// <summary>
        /// Reads keys through Unity Input and the current GUI Event. It handles three kinds of
        /// input: the configured main key plus a listed key, Ctrl or Alt plus a top-row digit, and
        /// two-key combinations from models2.
        /// </summary>
        private void OnLocalKeyPress()
        {
            if (HotKeyData.data != null &&
                (
                (HotKeyData.data.mainKey == MainKeyType.Alt.ToString() && Input.GetKey(KeyCode.LeftAlt)) ||
                (HotKeyData.data.mainKey == MainKeyType.Alt.ToString() && Input.GetKey(KeyCode.RightAlt)) ||
                HotKeyData.data.mainKey == MainKeyType.Ctrl.ToString() && Input.GetKey(KeyCode.LeftControl) ||
                HotKeyData.data.mainKey == MainKeyType.Ctrl.ToString() && Input.GetKey(KeyCode.RightControl) ||
                HotKeyData.data.mainKey == MainKeyType.Shift.ToString() && Input.GetKey(KeyCode.LeftShift) ||
                HotKeyData.data.mainKey == MainKeyType.Shift.ToString() && Input.GetKey(KeyCode.RightShift) ||
                HotKeyData.data.mainKey == MainKeyType.Enter.ToString() && Input.GetKey(KeyCode.Return) ||
                HotKeyData.data.mainKey == MainKeyType.Space.ToString() && Input.GetKey(KeyCode.Space)
                )
                )
            {
                // The key name is lower-cased so it matches the lower-case entries in
                // keysListener; its position there is also the index into models.
                if (Input.anyKeyDown && Event.current != null && Event.current.isKey)
                {
                    string key = Event.current.keyCode.ToString().ToLower();
                    int index = HotKeyData.data.keysListener.IndexOf(key);
                    if (index != -1) ActiveHotKey(index);
                }
            }
            bool isCtrlStart = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool isAltStart = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            if ((isCtrlStart || isAltStart) && Input.anyKeyDown && Event.current != null && Event.current.isKey)
            {
                string key = Event.current.keyCode.ToString().ToLower();
                int num;
                // Top-row digits come as names like "alpha3". Adding 48 to the digit gives its
                // numKeys entry, and position plus one is the index: 3 becomes 51, at position 2,
                // so index 3. Because VK_0 is last in numKeys, 0 becomes 10.
                if (key.Contains("alpha") && int.TryParse(key.Replace("alpha", ""), out num))
                {
                    int index = numKeys.IndexOf((VirtualKey)(num + 48));
                    ActiveNumHotKey(isCtrlStart ? ctrlKey : altKey, index + 1);
                }
            }
            bool inSelf = WindowsTools.IsWndForeground(WindowsTools.ThisWnd);
            bool inRole = WindowsTools.IsWndForeground(ProcessSender.Instance.RcvWnd);  
            if (inSelf || inRole)
            {
                foreach (ModelHotKey2 m in HotKeyData.data.models2)
                {
                    // 根据键盘事件判断相关 触发 是否自己、role应用程序正在活动中
                    bool key1Down = KeyboardHook.IsKeyDown(m.keycode1);
                    bool key2Down = KeyboardHook.IsKeyDown(m.keycode2);
                    // Adds codes that were not seeded in Init before counting, so the indexer
                    // below cannot miss.
                    if (!keyState.ContainsKey(m.keycode1))
                        keyState.Add(m.keycode1, 0);
                    if (!keyState.ContainsKey(m.keycode2))
                        keyState.Add(m.keycode2, 0);
                    if (key1Down)
                        keyState[m.keycode1]++;
                    else keyState[m.keycode1] = 0;
                    if (key2Down)
                        keyState[m.keycode2]++;
                    else keyState[m.keycode2] = 0;
                    // Fires on the first pass where key2 is down while key1 is already held. For
                    // example, Ctrl held for 5 passes, then K pressed: K's count is 1 and the
                    // binding fires; on the next pass K's count is 2 and it does not repeat.
                    if (keyState[m.keycode1] > 0 && keyState[m.keycode2] == 1)
                        ActiveCombiHotkey(m);
                }
            }
        }
        /// <summary>
        /// The hook calls OnKeyPress directly, so keys are read even when this window is not
        /// focused.
        /// </summary>
        private void InitGlobalHotKey()
        {
            _keyboardHook = new KeyboardHook();
            _keyboardHook.InstallHook(OnKeyPress);
        }
        public void UninstallGlobalHotKey()
        {
            if (_keyboardHook != null)
            {
                _keyboardHook.UninstallHook();
                _keyboardHook = null;
            }
        }

        KeyboardHook _keyboardHook;
        List<int> keys;
        Dictionary<int, int> keyState;

        /// <summary>
        /// Json2Instance has to run before HotKeyData.data is read. Each listener key is seeded
        /// from its first character's code minus 32, so "a" (97) becomes 65. Duplicate first
        /// characters, or a code that matches a digit key, would make ToDictionary or Add throw.
        /// </summary>
        public void Init()
        {
            HotKeyData.Json2Instance();
            keys = HotKeyData.data.keysListener.Select(f => Convert.ToInt32(f.First()) - 32).ToList();
            keyState = keys.ToDictionary(f => f, f => 0);
            for (int i = 0; i < numKeys.Count; i++)
                keyState.Add((int)numKeys[i], 0);
            inited = true;
        }
        /// <summary>
        /// Used both by the hook and by OnGUI. It collects the distinct key codes of every binding,
        /// updates their hold counters, and then fires each binding in models and models2 whose
        /// first key is held and whose second key just went down.
        /// </summary>
        public void OnKeyPress()
        {
            List<int> keys = new List<int>();
            SelectKeys(HotKeyData.data.models, keys);
            SelectKeys(HotKeyData.data.models2, keys);
            foreach (int k in keys)
            {
                bool b = KeyboardHook.IsKeyDown(k);
                if (!keyState.ContainsKey(k))
                    keyState.Add(k, 0);
                if (b)
                    keyState[k]++;
                else keyState[k] = 0;
            }
            foreach (ModelHotKey model in HotKeyData.data.models)
            {
                if (keyState[model.keycode1] > 0 && keyState[model.keycode2] == 1)
                {
                    ActiveHotKey(model);
                }
            }
            foreach (ModelHotKey2 m in HotKeyData.data.models2)
            {
                if (keyState[m.keycode1] > 0 && keyState[m.keycode2] == 1)
                    ActiveCombiHotkey(m);
            }
        }
        /// <summary>
        /// Appends each binding's two key codes to keys and skips any already present, so each
        /// key's counter moves only once per pass.
        /// </summary>
        void SelectKeys<T>(List<T> hotKeyCodes, List<int> keys) where T : HotKeyCode
        {
            foreach (T k in hotKeyCodes)
            {
                if (!keys.Contains(k.keycode1))
                    keys.Add(k.keycode1);
                if (!keys.Contains(k.keycode2))
                    keys.Add(k.keycode2);
            }
        }

        /// <summary>
        /// The index must be within models. An entry with an empty mapId is unassigned and is
        /// skipped.
        /// </summary>
        public void ActiveHotKey(int index)
        {
            ModelHotKey hotKey = HotKeyData.data.models[index];
            if (string.IsNullOrEmpty(hotKey.mapId))
                return;
            ActiveHotKey(hotKey);
        }
        /// <summary>
        /// Chooses the behaviour by comparing the type string with HotKeyType names; a type that
        /// matches none of them does nothing.
        /// </summary>
        private void ActiveHotKey(ModelHotKey hotKey)
        {
            if (hotKey.type == HotKeyType.Action.ToString())
            {
                // int.Parse throws on a mapId that is not numeric. An id of 0 also starts the
                // Live2D idle action 0.
                int aniId = int.Parse(hotKey.mapId);
                ActionManager.PlayAction3D(hotKey.mapId);//无缝动作
                if (aniId == 0)
                    ActionManager.PlayL2dSpeAction(aniId);//live2d待机动效
            }
            else if (hotKey.type == HotKeyType.L2dAction.ToString())
            {
                //build param
                string[] hotkeyInfo = hotKey.mapId.Split(':');//split  roleIndex :  '0'  :  action index

                var curIndex = SceneData.data.cache.roleIndex;
                // mapId has the form "role:action". The action plays only when its role segment
                // equals the cached current role, so a hotkey saved for one model does not drive
                // another.
                if (!string.IsNullOrEmpty(curIndex) && curIndex == hotkeyInfo[0])//prevent multiple model logic mix
                {
                    ActionManager.PlayL2dSpeAction(int.Parse(hotkeyInfo[1]));

                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = typeof(ActionManager).Name,
                        MethodName = nameof(ActionManager.UpdateL2dActionView),
                        parameters = new[] { new FunParam { IntValue = hotkeyInfo[1] } }
                    });
                }
            }
            else if (hotKey.type == HotKeyType.Expression.ToString())
            {
                // A Live2D role in a special pose accepts only the "None" mapId, which clears to
                // special expression 0. Any other expression is only logged.
                if (SceneData.data.cache.roleType == 2 && RoleExpManager.CheckLive2DSpecialPose())//live2d and isspecial
                {
                    if (hotKey.mapId == "None")//none.exp3.json
                    {
                        RoleExpManager.PlayL2dSpeExp(0);//special exp clear

                        ProcessSender.Instance.DoProcessCall(new FunCall
                        {
                            Namespace = "AppMain",
                            className = typeof(ExpressionManager).Name,
                            MethodName = nameof(ExpressionManager.UpdateL2dExpView),
                            parameters = new[] { new FunParam { StringValue = "0" } }
                        });
                    }
                    else
                        Debug.Log("表情不适用");
                }
                else
                {   //isDefault or live2d without special define
                    ExpressionManager.GetInstance().playExpAll(hotKey.mapId);
                }
            }
            else if (hotKey.type == HotKeyType.ShouhuiExp.ToString())// psd
            {
                // The segment after the colon is passed to PlayShouhuiExp as a string index.
                // Nothing plays unless a role is loaded.
                string[] expInfo = hotKey.mapId.Split(':');
                if (!string.IsNullOrEmpty(SceneData.data.cache.roleIndex))
                {
                    ExpressionManager.GetInstance().PlayShouhuiExp(expInfo[1]);//input string index

                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = typeof(ExpressionManager).Name,
                        MethodName = nameof(ExpressionManager.UpdatePsdExpView),
                        parameters = new[] { new FunParam { StringValue = expInfo[1] } }
                    });
                }
            }
            else if (hotKey.type == HotKeyType.L2dSpecialExp.ToString())
            {
                if (SceneData.data.cache.roleType != 2)
                    Debug.Log("表情不适用");
                else
                {
                    // The mapId must contain the current Live2D role's id. The index after the
                    // colon becomes 0 if it cannot be parsed.
                    if (!hotKey.mapId.Contains(RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().live2DRole.id))
                        Debug.Log("不是该live2d的表情");
                    else
                    {
                        string expIndex = hotKey.mapId.Split(':')[1];
                        int.TryParse(expIndex, out int index);
                        RoleExpManager.PlayL2dSpeExp(index);//特殊表情

                        ProcessSender.Instance.DoProcessCall(new FunCall
                        {
                            Namespace = "AppMain",
                            className = typeof(ExpressionManager).Name,
                            MethodName = nameof(ExpressionManager.UpdateL2dExpView),
                            parameters = new[] { new FunParam { IntValue = index.ToString() } }
                        });
                    }
                }
            }
            else if (hotKey.type == HotKeyType.Effect.ToString())
            {
                if (!string.IsNullOrEmpty(SceneData.data.cache.roleIndex))
                {
                    EffectManager.PlayEffectWithMapId(hotKey.mapId);
                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = typeof(EffectManager).Name,
                        MethodName = nameof(EffectManager.UpdateEffectView),
                        parameters = new[] { new FunParam { StringValue = hotKey.mapId } }
                    });
                }
            }
        }

        /// <summary>
        /// Virtual keys that ActiveNumHotKey compares against to choose expressions (Ctrl) or
        /// actions (Alt).
        /// </summary>
        public static VirtualKey ctrlKey = VirtualKey.VK_CONTROL;
        public static VirtualKey altKey = VirtualKey.VK_MENU;

        /// <summary>
        /// 触发数字表情/动作（仅在foreground起作用）
        /// </summary>
        public void ActiveNumHotKey(int mainKey, int index)
        {
            VirtualKey key = (VirtualKey)mainKey;
            ActiveNumHotKey(key, index);
        }
        /// <summary>
        /// With Ctrl, a Live2D role uses index as given, while a PSD role uses index minus one, so
        /// Ctrl+3 picks PSD expression 2. Any other role type does nothing. With Alt, the Live2D
        /// special action at index plays. Any other main key does nothing.
        /// </summary>
        public void ActiveNumHotKey(VirtualKey mainKey, int index)
        {
            if (mainKey == ctrlKey) //        [VK_CONTROL] = 0x11 // 17
            {
                if (SceneData.data.cache.roleType == 2)//live2d
                {
                    RoleExpManager.PlayL2dSpeExp(index);

                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = typeof(ExpressionManager).Name,
                        MethodName = nameof(ExpressionManager.UpdateL2dExpView),
                        parameters = new[] { new FunParam { IntValue = index.ToString() } }
                    });
                }
                else if (SceneData.data.cache.roleType == 1)//psd
                {
                    ExpressionManager.GetInstance().PlayShouhuiExp(index - 1);//index -1 from 0

                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = typeof(ExpressionManager).Name,
                        MethodName = nameof(ExpressionManager.UpdatePsdExpView),
                        parameters = new[] { new FunParam { IntValue = (index - 1).ToString() } }
                    });
                }
            }
            else if (mainKey == altKey)
            {
                ActionManager.PlayL2dSpeAction(index);//index from 1
                ProcessSender.Instance.DoProcessCall(new FunCall
                {
                    Namespace = "AppMain",
                    className = typeof(ActionManager).Name,
                    MethodName = nameof(ActionManager.UpdateL2dActionView),
                    parameters = new[] { new FunParam { IntValue = index.ToString() } }
                });
            }
        } 

        /// <summary>
        /// Only the Expression and Action types are handled. Each plays by mapId and then refreshes
        /// the default view in the other process.
        /// </summary>
        public void ActiveCombiHotkey(ModelHotKey2 hotkey)
        {
            if (hotkey.type == HotKeyType.Expression.ToString()) // exp
            {
                string exp = hotkey.mapId;
                ExpressionManager.GetInstance().playExp(exp);
                ProcessSender.Instance.DoProcessCall(new FunCall
                {
                    Namespace = "AppMain",
                    className = typeof(ExpressionManager).Name,
                    MethodName = nameof(ExpressionManager.UpdateDefaultExpView),
                    parameters = new[] { new FunParam { StringValue = exp } }
                });
            }
            else if (hotkey.type == HotKeyType.Action.ToString()) // action
            {
                string act = hotkey.mapId;
                ActionManager.PlayAction3D(act);
                ProcessSender.Instance.DoProcessCall(new FunCall
                {
                    Namespace = "AppMain",
                    className = typeof(ActionManager).Name,
                    MethodName = nameof(ActionManager.UpdateDefaultActionView),
                    parameters = new[] { new FunParam { StringValue = act } }
                });
            }
        }

        /// <summary>
        /// Digit keys in the order 1 to 9 and then 0. Position plus one gives the hotkey index, so
        /// 0 maps to 10.
        /// </summary>
        public static List<VirtualKey> numKeys = new List<VirtualKey>()
            {   VirtualKey.VK_1, VirtualKey.VK_2, VirtualKey.VK_3, VirtualKey.VK_4, VirtualKey.VK_5,
                VirtualKey.VK_6, VirtualKey.VK_7, VirtualKey.VK_8, VirtualKey.VK_9, VirtualKey.VK_0 };

    }
}
