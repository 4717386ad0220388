/*
 * Records from the first microphone and publishes the peak of the latest 128 samples as volume
 * each frame. Update tries InitMic only on the first three frames, until one succeeds, and
 * OnDestroy stops the recording that was started.
 */
using UnityEngine;

public class MicrophoneVolume : MonoBehaviour
{
	private const int frequency = 44100;

	// 999 seconds
	private const int lengthSec = 999;

	public float volume;

	static int VOLUME_DATA_LENGTH = 128;

	AudioClip mMicrophoneRecode;

	string mDeviceName;

	bool inited;

	private const int INIT_TRY_MAX_CNT = 3; // 最大尝试次数

	private int m_init_try_cnt = 0;

	void Update()
	{
		m_init_try_cnt++; // 防止在t型设备上不断初始化Mic而导致程序停止响应

		if (m_init_try_cnt <= INIT_TRY_MAX_CNT && !inited)
		{
			InitMic();
		}

		if (inited)
		{
			volume = GetMaxVolume();
		}
	}

	void InitMic()
	{
		try
		{
			if (Microphone.devices.Length > 0)
			{
				mDeviceName = Microphone.devices[0];

				foreach (string s in Microphone.devices)
				{
					Debug.Log("Mic:" + s);
				}

				// A looping recording, so the write position wraps back to zero when the buffer
				// fills.
				mMicrophoneRecode = Microphone.Start(mDeviceName, true, MicrophoneVolume.lengthSec, frequency);

				inited = true;
			}
			else
			{
				Debug.Log("Mic count:" + Microphone.devices.Length);
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("Mic init error:" + e);
		}
	}

	private float GetMaxVolume()
	{
		float a = 0;

		float[] waveData = new float[VOLUME_DATA_LENGTH];

		// This is the start of the 128-sample window ending at the write position; for example,
		// position 1000 gives 873. A negative start returns 0 rather than reading across the wrap.
		int micPosition = Microphone.GetPosition(mDeviceName) - VOLUME_DATA_LENGTH + 1;

		if (micPosition < 0)
		{
			return a;
		}

		mMicrophoneRecode.GetData(waveData, micPosition);

		// Only positive peaks count, so volume is 0 or the largest sample.
		for (int i = 0; i < VOLUME_DATA_LENGTH; ++i)
		{
			var b = waveData[i];

			if (b > a)
			{
				a = b;
			}
		}

		return a;
	}

	void OnDestroy()
	{
		if (inited)
		{
			try
			{
				Microphone.End(mDeviceName);
			}
			catch (System.Exception e)
			{
				Debug.Log("[MicrophoneVolume] Mic stop error:" + e);
			}
		}
	}
}
