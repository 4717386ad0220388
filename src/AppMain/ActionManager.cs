/*
 * Plays character actions for three kinds of model. 3D models use Animator clips through a shared
 * PlayableGraph, Live2D models use a legacy Animation component plus a live2Ddrive, and MMD models
 * use MmdGameObject motions. init loads the 3D clips and icons from per-action asset bundles once
 * and builds a display-name table, and the Animator overload of playAction calls it whenever the
 * graph is invalid. PlayAction3D works as a toggle: repeating the current id returns the model to
 * clip 0 through StopAction. The static fields curActionId and m_graph carry state between calls,
 * and Release destroys the graph.
 */
using System.Collections.Generic;
using Live2D.Cubism.Framework.Json;
using PureMVC.Interfaces;  

using PureMVC.Patterns;  
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;
using Newtonsoft.Json;
using System.IO;

namespace AppMain
{
    public class ActionManager
    {

        /// <summary>
        /// Bundles are loaded in this order, so clips3d indices follow it; when each bundle holds
        /// one clip, index 0 is the "Breath" clip that StopAction plays.
        /// </summary>
        public static string[] actionNames =
        {
            "Breath", "Angry", "Crying", "Disappointed", "Idle", "Laughing", "Standing Greeting", "Thinking", "Threatening", "Waving", "Yawn"
        };

        /// <summary>
        /// Filled by init in step with clips3dIcon, but the two lists are appended independently,
        /// so their indices line up only when every bundle holds exactly one clip and one texture.
        /// </summary>
        public static List<AnimationClip> clips3d = new List<AnimationClip>();
        public static List<Texture2D> clips3dIcon = new List<Texture2D>();
        public static Dictionary<string, string> clipTransName = new Dictionary<string, string>();


        public static List<AnimationClip> clips = new List<AnimationClip>();
        /// <summary>
        /// Last id given to PlayAction3D; null means no toggled action, so the next call with any
        /// id plays instead of stopping.
        /// </summary>
        private static string curActionId = null;
        /// <summary>
        /// One graph shared by every 3D play; each playAction call adds a new output and clip
        /// playable to it, and these stay until Release destroys the graph.
        /// </summary>
        static PlayableGraph m_graph;
        

        public static bool is3d = false;

        /// <summary>
        /// Serializes the clip count as a JSON number, so 11 clips are written as the text 11.
        /// </summary>
        public static void GetLive2DActionCount()
        {
            MemoryMapper.WriteString(JsonConvert.SerializeObject(clips.Count));
        }
        /// <summary>
        /// Rebuilds role.specialActionsSet from every motion JSON under role.motions, subfolders
        /// included. Ids start at 1 in the order Directory.GetFiles returns, so three files give
        /// ids 1, 2, 3 named "动作1" to "动作3". If the folder is missing, the existing set is left
        /// untouched.
        /// </summary>
        public static void InitLive2DSpecialAction(Live2DRole role)
        {
            if (Directory.Exists(role.motions))
            {
                role.specialActionsSet = new List<SpecialAction>();
                string[] files = Directory.GetFiles(role.motions, "*.json", SearchOption.AllDirectories);
                if (files != null)
                {
                    int actionCount = 1;
                    foreach (var file in files)
                    {
                        var data = CubismMotion3Json.LoadFrom(File.ReadAllText(file));
                        var spcAction = new SpecialAction()
                        {
                            id = actionCount,
                            name = "动作" + actionCount++,
                            loop = data.Meta.Loop
                        };
                        role.specialActionsSet.Add(spcAction);
                    }
                }
            }
        }




        /// <summary>
        /// Runs only while clips3d is empty, so once any clip is loaded later calls do nothing, and
        /// m_graph is created only on that first pass.
        /// </summary>
        public static void init()
        {
            //3d
            if (clips3d.Count==0)
            {
                foreach (var name in actionNames)
                {
                    AssetBundle bundle = AssetBundle.LoadFromFile(FilePath.AssetsPath + "defaultRes/action3D/" + name + ".bundle");
                    UnityEngine.Object[] objects = bundle.LoadAllAssets();
                    foreach (var obj in objects)
                    {
                        // The as-cast result is tested through UnityEngine.Object's bool
                        // conversion, which is true only when the cast succeeded and the object is
                        // alive.
                        if (obj as AnimationClip)
                            clips3d.Add(obj as AnimationClip);
                        if (obj as Texture2D)
                            clips3dIcon.Add(obj as Texture2D);
                    }

                }

                // Clear runs first because Dictionary.Add throws on a duplicate key.
                clipTransName.Clear();
                clipTransName.Add("Idle", "慵懒");
                clipTransName.Add("Crying", "哭泣");
                clipTransName.Add("Waving", "挥手");
                clipTransName.Add("Standing Greeting", "打招呼");
                clipTransName.Add("Laughing", " 大笑");
                clipTransName.Add("Disappointed", "失落");
                clipTransName.Add("Angry", "生气");
                clipTransName.Add("Yawn", " 打哈欠");
                clipTransName.Add("Thinking", "思考");
                clipTransName.Add("Threatening", "威胁");
                clipTransName.Add("Praying", "祈祷");
                clipTransName.Add("Breath", "无动作");
                clipTransName.Add("Dance", "跳舞");

                // Any icon whose texture name has no entry yet is labelled "未定义"; the ContainsKey
                // check also keeps two icons with the same name from throwing.
                foreach (var tex  in clips3dIcon)
                {
                    if (!clipTransName.ContainsKey(tex.name))
                        clipTransName.Add(tex.name, "未定义");
                }

                m_graph = PlayableGraph.Create();
            }
            
        }


        /// <summary>
        /// 播放2D动作
        /// </summary>
        /// <param name="index"></param>
        public static void PlayAction2D(int index)
        {
            // anim may be null here; the playAction overload checks both components before acting.
            var anim = RoleManager.roleCurrent.GetComponentInChildren<Animation>();
            var drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();
            if (drive != null) {
                playAction(anim, drive, index);
            }
        }

       

        /// <summary>
        /// 播放3d模型指定的MMD动作
        /// </summary>
        /// <param name="index"></param>
        public static void PlayActionMMD(int index)
        {
            // Catches and logs anything thrown here, such as a bad index, a missing component or
            // null data, so the caller continues.
            try
            {
                RoleManager.roleCurrent.GetComponent<LibMMD.Unity3D.MmdGameObject>().LoadMotion(MMDActionData.data.actions[index].action);

            }
            catch (System.Exception error)
            {
                Debug.Log(error.ToString());
            }
        }

        //3D模型没有动作的话会报错
        //为了告诉yml3D的动作是否播放，用了发送基本的消息‘act_changeType' 这个名称是很不合理的，只是应付了sdk中发送消息的接口
        public static void PlayAction3D(string id)
        {
            // Sent first, on both the play and the stop path.
            Facade.Instance.SendNotification("act_changeType");
            if (curActionId == id)
            {
                curActionId = null;
                StopAction();
                return;
            }
            
            
            // The id is parsed here but compared as text elsewhere, so only the exact string "0"
            // counts as the rest action.
            int index = int.Parse(id);
            if (RoleManager.roleCurrent && SceneData.data != null && SceneData.data.cache != null)
            {
                //是否准许播放模型动作
                if (SceneData.data.cache.roleType == 0 || SceneData.data.cache.roleType == 3)
                {
                    if (id != "0")
                    {
                        // Body drive is switched off for any action except "0"; StopAction
                        // switches it back on.
                        PelsaNia.PelsaNiaHandler.GetInstance().SetBodyDrive(false);
                    }
                   
                    var anim = RoleManager.roleCurrent.GetComponent<Animator>();
                    anim.enabled = true;
                    // Without root motion the clip cannot move the character's transform.
                    anim.applyRootMotion = false;
                    playAction(anim, index);
                }
            }
            curActionId = id;
        }


        /// <summary>
        /// Unlike PlayAction3D, this sends no notification and leaves curActionId alone. It adds a
        /// SingleAnimationWorker on first use and restarts a running action only when force is
        /// true.
        /// </summary>
        public static void PlayAction3DOnce(string id,bool force)
        {

            int index = int.Parse(id);
            if (RoleManager.roleCurrent && SceneData.data != null && SceneData.data.cache != null)
            {
                //是否准许播放模型动作
                if (SceneData.data.cache.roleType == 0 || SceneData.data.cache.roleType == 3)
                {
                    if (id != "0")
                    {
                        PelsaNia.PelsaNiaHandler.GetInstance().SetBodyDrive(false);
                    }

                    var anim = RoleManager.roleCurrent.GetComponent<SingleAnimationWorker>();
                    if (anim == null)
                        anim = RoleManager.roleCurrent.AddComponent<SingleAnimationWorker>();
                    if(force || !anim.IsPlaying)
                        anim.PlayAction(clips3d[index] , index);
                }
            }
        }


        //3D模型没有动作的话会报错
        public static void StopAction()
        {
            //查看是否实例化角色成功
            if (RoleManager.roleCurrent)
            {
                // roleType 0 or 3 plays clip 0 on the Animator. roleType 2 calls
                // PlayL2dSpeAction(0), whose decrement hands -1 to the drive. Body drive is
                // re-enabled for every role type.
                if (SceneData.data.cache.roleType == 0 || SceneData.data.cache.roleType == 3)
                {
                    var anim = RoleManager.roleCurrent.GetComponent<Animator>();
                    anim.applyRootMotion = false;
                    playAction(anim, 0);
                }
                else if (SceneData.data.cache.roleType == 2)
                {
                    PlayL2dSpeAction(0);
                }
                PelsaNia.PelsaNiaHandler.GetInstance().SetBodyDrive(true);
            }
        }


        public static void playAction(Animator anim, int index)
        {
            // init does not create a graph once clips3d is filled, for example after Release,
            // which is why the second IsValid check follows.
            if (!m_graph.IsValid())
                init();
            if (!m_graph.IsValid())
                m_graph = PlayableGraph.Create();
            AnimationPlayableOutput playableOutput;
            playableOutput = AnimationPlayableOutput.Create(m_graph, "AnimationOutput", anim);

            AnimationClipPlayable clipPlayable;

            // An index outside clips3d throws ArgumentOutOfRangeException.
            clipPlayable = AnimationClipPlayable.Create(m_graph, clips3d[index]);

            // Plug the Playable into the Output
            playableOutput.SetSourcePlayable(clipPlayable);

            m_graph.Play();


        }

        /// <summary>
        /// Does nothing unless both components exist. Index -1 stops playback and resets the drive
        /// parameters. A valid index does the same, then registers the clip under its own name,
        /// makes it the default clip and plays it. Indices at or above clips.Count are ignored.
        /// </summary>
        public static void playAction(Animation animation, live2Ddrive drive, int index)
        {
            if ( animation != null && drive != null )
            {
                if(index == -1)
                {
                    
                    animation.Stop();
                    if (drive)
                        drive.resetParam();
                    return;
                    
                }

                if (clips.Count > 0 && index < clips.Count)
                {
                    animation.Stop();
                    
                    if (drive)
                        drive.resetParam();
                    AnimationClip clip = clips[index];

                    animation.wrapMode = clip.wrapMode;
                    animation.AddClip(clip, clip.name);
                    animation.clip = clip;
                    animation.Play();
                }
            }
        }

        public static void PlayL2dSpeAction(int index)
        {
            Facade.Instance.SendNotification("act_changeType");
            if (RoleManager.roleCurrent)
            {
                var drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();

                if (drive != null)
                {
                    // Callers pass 1-based ids, matching the ids from InitLive2DSpecialAction, so
                    // id 1 reaches the drive as 0 and StopAction's 0 arrives as -1.
                    drive.PlayAction( --index);
                }
            }
        }
        public static void PlayL2dSpeActionConst(int index)
        {
            if (RoleManager.roleCurrent)
            {
                var drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();

                if (drive != null)
                {
                    // Same 1-based to 0-based shift as PlayL2dSpeAction.
                    drive.PlayActionConst(--index);
                }
            }
        }

        public static void PlayL2dSpeActionOnce(int index , bool force)
        {
            if (RoleManager.roleCurrent)
            {
                var drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();

                if (drive != null)
                {
                    // Same shift; force is passed through to the drive unchanged.
                    drive.PlayActionOnce(--index, force);
                }
            }
        }

        /// <summary>
        /// Acts only when the current role's roleIndex matches roleId; unlike the other Live2D
        /// methods, the index is passed on without decrementing.
        /// </summary>
        public static void SetL2dSpeActionLoop(string roleId,int index , bool loop)
        {
            // The short-circuit keeps the scene cache from being read when no role exists.
            if (RoleManager.roleCurrent == null || SceneData.data.cache.roleIndex!= roleId)
                return;
            var drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();

            if (drive != null)
            {
                drive.SetActionLoop(index, loop);
            }
        }

        public static void Release()
        {
            // After this, m_graph is invalid, and the next Animator playAction creates a new
            // graph.
            m_graph.Destroy();
        }

        public static void UpdateL2dActionView(int expIndex)
        {
            Facade.Instance.SendNotification("toggle_live2dSpecialaction", expIndex);
        }

        public static void UpdateDefaultActionView(string actionId)
        {
            Facade.Instance.SendNotification("toggle_defaultAction", actionId);
        }


    }
}
