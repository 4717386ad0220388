using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// Plays the model effects on the current 3D role. Each effect is a switch: the first call with its id plays
    /// it, the next one undoes it. The class name travels as text in cross-process calls (UpdateEffectView).
    /// </summary>
    public class EffectManager
    {
        /// <summary>
        /// Ids of the effects that are on.
        /// </summary>
        static readonly HashSet<string> playing = new HashSet<string>();

        /// <summary>
        /// Does nothing for an id no effect has, or when the current role is not driven by vrmDrive.
        /// </summary>
        public static void PlayEffectWithMapId(string mapId)
        {
            if (ModelEffectData.data == null)
            {
                ModelEffectData.Json2Instance();
            }
            ModelEffect effect = ModelEffectData.data.FindItem(mapId);
            if (effect == null || RoleManager.roleCurrent == null)
            {
                Debug.Log("no model effect " + mapId);
                return;
            }
            vrmDrive drive = RoleManager.roleCurrent.GetComponent<vrmDrive>();
            if (drive == null)
            {
                return;
            }
            bool isPlay = !playing.Contains(mapId);
            if (isPlay)
            {
                playing.Add(mapId);
            }
            else
            {
                playing.Remove(mapId);
            }
            drive.PlayEffect(effect, isPlay);
        }

        /// <summary>
        /// Menu side: tells the effect list which effect was switched.
        /// </summary>
        public static void UpdateEffectView(string mapId)
        {
            Facade.Instance.SendNotification("toggle_effect", mapId);
        }
    }
}
