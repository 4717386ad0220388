// Stand-in for the XRLink SDK's system audio calls (plugin stand-in): the SDK lists the machine's audio
// playback and recording devices and sets the default one, its mute state and its volume. Here the devices
// are a plain list from a setting: the environment variables XRLINK_PLAYBACK_DEVICES and
// XRLINK_RECORDING_DEVICES, each a comma-separated list of device names (one device "default" when unset).
// The default device, mute states and volumes are held in memory; the calls return 0 on success and -1 for an
// unknown device id, as the SDK's result codes would.
using System;
using System.Linq;

namespace CloudInteractive.XRLinkSDK
{
    public static class XRLinkSDK
    {
        public class DevicesInfo
        {
            public string devices_id;
            public string devices_name;
        }

        static DevicesInfo[] List(string variable)
        {
            string names = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(names)) names = "default";
            return names.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0)
                .Select(n => new DevicesInfo { devices_id = n, devices_name = n }).ToArray();
        }

        /// <summary>The device ids currently set as default (null: the first of the list).</summary>
        public static string DefaultPlaybackDevice, DefaultRecordingDevice;
        static bool playbackMute, recordingMute;
        static ulong micVolume = 100, speakerVolume = 100;

        public static DevicesInfo[] XRLinkSDKSystemAudioPlaybackDevice() => List("XRLINK_PLAYBACK_DEVICES");

        public static DevicesInfo[] XRLinkSDKSystemAudioRecordingDevice() => List("XRLINK_RECORDING_DEVICES");

        public static int XRLinkSDKSystemSetDefaultAudioPlaybackDevice(string id)
        {
            if (!XRLinkSDKSystemAudioPlaybackDevice().Any(d => d.devices_id == id)) return -1;
            DefaultPlaybackDevice = id;
            return 0;
        }

        public static int XRLinkSDKSystemSetDefaultAudioRecordingDevice(string id)
        {
            if (!XRLinkSDKSystemAudioRecordingDevice().Any(d => d.devices_id == id)) return -1;
            DefaultRecordingDevice = id;
            return 0;
        }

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
