using System.Collections.Generic;
using CloudInteractive.XRLinkSDK;
using UnityEngine;

namespace MultPlayer
{
    /// <summary>
    /// The view's side of a multiplayer room, called by name from the menu (CdMsg.FunCall "MultPlayer"
    /// "MultPlayerManager"): which co-streamer is being edited (the local avatar or a remote one), the remote
    /// co-streamers' layer order, the stream quality, putting the co-streamers back in place, the audio devices,
    /// and leaving the room when the program quits.
    /// </summary>
    public class MultPlayerManager
    {
        private static MultPlayerManager instance;

        public static MultPlayerManager GetInstance()
        {
            if (instance == null)
            {
                instance = new MultPlayerManager();
            }
            return instance;
        }

        /// <summary>True while the local avatar is being edited.</summary>
        public bool editLocal { get; private set; }
        /// <summary>The remote co-streamer being edited, or null.</summary>
        public string editRemote { get; private set; }
        /// <summary>The remote co-streamers' layers, by user id (0 is the front).</summary>
        public readonly Dictionary<string, int> remoteLayers = new Dictionary<string, int>();
        /// <summary>The stream quality: the index in the quality list (AppStartUpConfig.definitionConfig).</summary>
        public int definition { get; private set; }
        /// <summary>How many times the co-streamers were put back in place.</summary>
        public int resetCount { get; private set; }

        public void EditLocalPlayer(bool isEdit)
        {
            editLocal = isEdit;
            // Only one co-streamer is edited at a time.
            if (isEdit)
            {
                editRemote = null;
            }
        }

        public void EditRemotePlayer(string userId, bool isEdit)
        {
            if (isEdit)
            {
                editRemote = userId;
                editLocal = false;
            }
            else if (editRemote == userId)
            {
                editRemote = null;
            }
        }

        public void EditRemotePlayerLayer(string userId, int layer)
        {
            remoteLayers[userId] = layer;
        }

        public void OnSetDefinition(int index)
        {
            definition = index;
        }

        /// <summary>Puts the co-streamers back in their first places: their layers are forgotten, nothing is edited.</summary>
        public void ResetPlayerTrans()
        {
            remoteLayers.Clear();
            editLocal = false;
            editRemote = null;
            resetCount++;
        }

        public void SetPlaybackDevice(string deviceId)
        {
            XRLinkSDK.XRLinkSDKSystemSetDefaultAudioPlaybackDevice(deviceId);
        }

        public void SetRecordDevice(string deviceId)
        {
            XRLinkSDK.XRLinkSDKSystemSetDefaultAudioRecordingDevice(deviceId);
        }

        /// <summary>Leaves the room the program is in, if any, so the others see it go.</summary>
        public void OnAppQuit()
        {
            var room = Object.FindObjectOfType<MultPlayerRoom>();
            if (room != null)
            {
                room.LeaveRoom();
            }
        }
    }
}
