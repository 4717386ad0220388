/*
 * Wraps XRLinkSDK system-audio calls for listing devices, choosing the default device, mute state
 * and volume. The Get...Array methods cache two device arrays, and the Set...Device methods index
 * into those arrays. A device list must therefore be fetched before a choice by index takes
 * effect, and the index refers to the list as last fetched. When MultPlayerHelper.MutlLinking is
 * set, a device change is also forwarded through ProcessSender as a call to MultPlayerManager
 * carrying the chosen device id. Mute and volume calls go straight to the SDK and are not cached.
 */
using CdMsg;
using UnityEngine;
using UnityEngine.UI;
using CloudInteractive.XRLinkSDK;

namespace MultPlayer
{
    public class AudioSettingHelper : MonoBehaviour
    {
        static AudioSettingHelper instance;

        private XRLinkSDK.DevicesInfo[] micDevices, audioDevices;

        /// <summary>
        /// 获取单例.
        /// </summary>
        /// <returns>单例对象.</returns>
        public static AudioSettingHelper GetInstance()
        {
            // Lookup is lazy: the first call takes whichever AudioSettingHelper the scene holds. A
            // null result leaves instance null, so later calls search again.
            if (instance == null)
            {
                instance = FindObjectOfType<AudioSettingHelper>();
            }
            return instance;
        }

        /// <summary>
        /// 获得音频播放设备列表.
        /// </summary>
        /// <returns>播放设备数组.</returns>
        public XRLinkSDK.DevicesInfo[] GetAudioPlaybackDeviceArray()
        {
            // Replaces the cached playback list on every call, so indices passed to
            // SetPlaybackDevice follow the most recent result.
            audioDevices = XRLinkSDK.XRLinkSDKSystemAudioPlaybackDevice();
            return audioDevices;
        }

        /// <summary>
        /// 获得音频录制设备列表.
        /// </summary>
        /// <returns>录制设备数组.</returns>
        public XRLinkSDK.DevicesInfo[] GetAudioRecordingDeviceArray()
        {
            // Replaces the cached recording list that SetRecordDevice indexes into.
            micDevices = XRLinkSDK.XRLinkSDKSystemAudioRecordingDevice();
            return micDevices;
        }

        /// <summary>
        /// 设置默认音频播放设备.
        /// </summary>
        /// <param name="index">设备序号.</param>
        public void SetPlaybackDevice(int index)
        {
            // Nothing happens until GetAudioPlaybackDeviceArray has run, or when index is past the
            // end of the cached list; with three devices, index 3 is ignored.
            if (audioDevices != null && index < audioDevices.Length)
            {
                XRLinkSDK.XRLinkSDKSystemSetDefaultAudioPlaybackDevice(audioDevices[index].devices_id);

                // The local default changes first. In multi-player mode the same device id is then
                // sent as a single string parameter so the other side can apply the same choice.
                if (MultPlayerHelper.MutlLinking)
                {
                    // DoProcessCall either posts this to the receiver window or raises OnSendMsg
                    // locally, depending on the split setting.
                    ProcessSender.Instance.DoProcessCall(new FunCall()
                    {
                        Namespace = "MultPlayer",
                        className = "MultPlayerManager",
                        MethodName = "SetPlaybackDevice",
                        parameters = new FunParam[]
                        {
                            new FunParam()
                            {
                                StringValue = audioDevices[index].devices_id,
                            },
                        },
                    });
                }
            }
        }

        /// <summary>
        /// 设置默认音频录制设备.
        /// </summary>
        /// <param name="index">设备序号.</param>
        public void SetRecordDevice(int index)
        {
            // Mirrors SetPlaybackDevice, using the recording list filled by
            // GetAudioRecordingDeviceArray.
            if (micDevices != null && index < micDevices.Length)
            {
                XRLinkSDK.XRLinkSDKSystemSetDefaultAudioRecordingDevice(micDevices[index].devices_id);

                if (MultPlayerHelper.MutlLinking)
                {
                    // Forwarded as MultPlayerManager.SetRecordDevice, with the device id as its
                    // only string parameter.
                    ProcessSender.Instance.DoProcessCall(new FunCall()
                    {
                        Namespace = "MultPlayer",
                        className = "MultPlayerManager",
                        MethodName = "SetRecordDevice",
                        parameters = new FunParam[]
                        {
                            new FunParam()
                            {
                                StringValue = micDevices[index].devices_id,
                            },
                        },
                    });
                }
            }
        }

        /// <summary>
        /// 获取当前录音设备音频输出静音状态.
        /// </summary>
        /// <returns>当前设备是否静音.</returns>
        public bool GetMicDeviceState()
        {
            bool muted = false;
            // The returned value is whatever the SDK writes to the out parameter.
            XRLinkSDK.XRLinkSDKSystemGetRecordingDeviceMute(out muted);
            return muted;
        }

        /// <summary>
        /// 获取音频播放设备音频输出静音状态.
        /// </summary>
        /// <returns>当前设备是否静音.</returns>
        public bool GetAudioDeviceState()
        {
            bool muted = false;
            XRLinkSDK.XRLinkSDKSystemGetPlaybackDeviceMute(out muted);
            return muted;
        }

        /// <summary>
        /// 设置录音设备音频输出静音状态.
        /// </summary>
        /// <param name="isOn">设备应该静音/取消静音.</param>
        public void SetMicDeviceState(bool isOn)
        {
            XRLinkSDK.XRLinkSDKSystemSetRecordingDeviceMute(isOn);
        }

        /// <summary>
        /// 设置音频播放设备音频输出静音状态.
        /// </summary>
        /// <param name="isOn">设备应该静音/取消静音.</param>
        public void SetAudioDeviceState(bool isOn)
        {
            XRLinkSDK.XRLinkSDKSystemSetPlaybackDeviceMute(isOn);
        }

        /// <summary>
        /// 获得麦克风音量.
        /// </summary>
        /// <returns>当前麦克风音量.</returns>
        public int GetMicVolume()
        {
            int volume = 0;
            XRLinkSDK.XRLinkSDKSystemGetMicVolume(out volume);
            return volume;
        }

        /// <summary>
        /// 获得扬声器音量.
        /// </summary>
        /// <returns>当前扬声器音量.</returns>
        public int GetAudioVolume()
        {
            int volume = 0;
            XRLinkSDK.XRLinkSDKSystemGetSpeakerVolume(out volume);
            return volume;
        }

        /// <summary>
        /// 设置麦克风音量.
        /// </summary>
        /// <param name="volume">音量大小.</param>
        public void AdjustMicVolume(int volume)
        {
            XRLinkSDK.XRLinkSDKSystemAdjustMicVolume((ulong)volume);
        }

        /// <summary>
        /// 设置扬声器音量.
        /// </summary>
        /// <param name="volume">音量大小.</param>
        public void AdjustAudioVolume(int volume)
        {
            XRLinkSDK.XRLinkSDKSystemAdjustSpeakerVolume((ulong)volume);
        }

    }
}
