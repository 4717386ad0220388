// Stand-in for the XRLink SDK's system audio calls (plugin stand-in): the audio playback and recording devices
// that the program lists and chooses from are a plain list from a setting: the environment variables
// XRLINK_PLAYBACK_DEVICES and XRLINK_RECORDING_DEVICES, each a comma-separated list of device names (one device
// "default" when unset). Mute states and volumes are held in memory. Each call returns 0, or -1 when the device
// id to choose is not in the list.
using System;
using System.Linq;

namespace CloudInteractive.XRLinkSDK
{
    public static class XRLinkSDK
    {
        public class DevicesInfo
        {
            public string devices_id;
        }

        static DevicesInfo[] List(string variable)
        {
            string names = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(names)) names = "default";
            return names.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0)
                .Select(n => new DevicesInfo { devices_id = n }).ToArray();
        }

        static bool playbackMute, recordingMute;
        static ulong micVolume = 100, speakerVolume = 100;

        public static DevicesInfo[] XRLinkSDKSystemAudioPlaybackDevice() => List("XRLINK_PLAYBACK_DEVICES");

        public static DevicesInfo[] XRLinkSDKSystemAudioRecordingDevice() => List("XRLINK_RECORDING_DEVICES");

        public static int XRLinkSDKSystemSetDefaultAudioPlaybackDevice(string id) =>
            XRLinkSDKSystemAudioPlaybackDevice().Any(d => d.devices_id == id) ? 0 : -1;

        public static int XRLinkSDKSystemSetDefaultAudioRecordingDevice(string id) =>
            XRLinkSDKSystemAudioRecordingDevice().Any(d => d.devices_id == id) ? 0 : -1;

        public static int XRLinkSDKSystemGetRecordingDeviceMute(out bool mute) { mute = recordingMute; return 0; }
        public static int XRLinkSDKSystemGetPlaybackDeviceMute(out bool mute) { mute = playbackMute; return 0; }
        public static int XRLinkSDKSystemSetRecordingDeviceMute(bool mute) { recordingMute = mute; return 0; }
        public static int XRLinkSDKSystemSetPlaybackDeviceMute(bool mute) { playbackMute = mute; return 0; }

        public static int XRLinkSDKSystemGetMicVolume(out int volume) { volume = (int)micVolume; return 0; }
        public static int XRLinkSDKSystemGetSpeakerVolume(out int volume) { volume = (int)speakerVolume; return 0; }
        public static int XRLinkSDKSystemAdjustMicVolume(ulong volume) { micVolume = Math.Min(volume, 100UL); return 0; }
        public static int XRLinkSDKSystemAdjustSpeakerVolume(ulong volume) { speakerVolume = Math.Min(volume, 100UL); return 0; }
    }
}
