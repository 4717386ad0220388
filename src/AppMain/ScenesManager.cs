/*
 * Switches the app's active scene, either by position in SceneData.data.scenes or by name through
 * FindScene. On the 2D path the chosen scene's media goes to BackgroundCanvas: a picture, or a
 * scene with no media type, is loaded as a texture and shown with the scene's color, and a video
 * is passed on by its path. On the 3D path five prefabs under newscene are instantiated and
 * tracked in curScenes, and both overloads destroy the objects already in that list before
 * building the next scene. The static curIndex and curName hold the current selection for both
 * overloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
    public class ScenesManager : MonoBehaviour
    {
        public static string curName;

        public static void init()
        {
        }

        /// <summary>
        /// The flag is true for any role other than Default, VRM, MMD or Null, and only then does a
        /// 3D scene fall back to index 0. If curIndex is already 0, ActiveScene returns at once and
        /// nothing is rebuilt.
        /// </summary>
        private static void OnRoleTypeChanged(RoleType roleType)
        {
            var flag = !(roleType == RoleType.Default || roleType == RoleType.VRM || roleType == RoleType.MMD || roleType == RoleType.Null);
            if (is3dScene() && flag)
            {
                ActiveScene(0);
            }
        }

        public static bool is3dScene()
        {
            return false;
        }

        public static void ActiveScene(int index)
        {
            // Selecting the current index again does nothing. curIndex is written before the range
            // check, so a later call with the same index returns here even if this call loaded
            // nothing.
            if (index == curIndex)
            {
                return;
            }
            curIndex = index;
            if (is3dScene())
            {
                // The old objects are destroyed before the new prefabs load, so at most one set
                // exists at a time.
                foreach (var go in curScenes)
                {
                    DestroyImmediate(go);
                }
                curScenes.Clear();
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/MusicPlayer")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Stage")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Visualizer")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Back Screen")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Back Screen Camera Rig")) as GameObject);
                return;
            }
            if (index < SceneData.data.scenes.Count)
            {
                foreach (var go in curScenes)
                {
                    DestroyImmediate(go);
                }
                curScenes.Clear();
                var scene = SceneData.data.scenes[index];
                curName = scene.name;
                // An empty mediaType counts as a picture. If the texture fails to load, the old
                // objects are already gone and the background is left as it was.
                if (string.IsNullOrEmpty(scene.mediaType) || scene.mediaType == Scene.SceneMediaType.Picture.ToString())
                {
                    var texture2D = LoadUtils.loadTexture(scene.mediaPath, true);
                    if (texture2D)
                    {
                        BackgroundCanvas.setImage(texture2D, scene.color);
                        return;
                    }
                }
                else if (scene.mediaType == Scene.SceneMediaType.Video.ToString())
                {
                    BackgroundCanvas.setVideo(scene.mediaPath);
                }
            }
        }

        public static void ActiveScene(string name)
        {
            curName = name;
            // Setting -1 means a later ActiveScene(int) with any index of 0 or more passes the
            // equality check and rebuilds.
            curIndex = -1;
            if (is3dScene())
            {
                foreach (var go in curScenes)
                {
                    DestroyImmediate(go);
                }
                curScenes.Clear();
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/MusicPlayer")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Stage")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Visualizer")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Back Screen")) as GameObject);
                curScenes.Add(Instantiate(Resources.Load<UnityEngine.Object>("newscene/Back Screen Camera Rig")) as GameObject);
                return;
            }
            // curName is already set before this lookup, so an unknown name still changes curName
            // and curIndex without loading anything.
            var scene = SceneData.data.FindScene(name);
            if (scene == null)
            {
                return;
            }
            foreach (var go in curScenes)
            {
                DestroyImmediate(go);
            }
            curScenes.Clear();
            if (string.IsNullOrEmpty(scene.mediaType) || scene.mediaType == Scene.SceneMediaType.Picture.ToString())
            {
                var texture2D = LoadUtils.loadTexture(scene.mediaPath, true);
                if (texture2D)
                {
                    BackgroundCanvas.setImage(texture2D, scene.color);
                    return;
                }
            }
            else if (scene.mediaType == Scene.SceneMediaType.Video.ToString())
            {
                BackgroundCanvas.setVideo(scene.mediaPath);
            }
        }

        public static bool CurSenceIs2D()
        {
            return true;
        }

        /// <summary>
        /// Holds only the instances created on the 3D path; each scene switch empties it.
        /// </summary>
        private static List<GameObject> curScenes = new List<GameObject>();

        /// <summary>
        /// A value of -1 means no scene is selected by index, either at startup or after a
        /// selection by name.
        /// </summary>
        public static int curIndex = -1;
    }
}
