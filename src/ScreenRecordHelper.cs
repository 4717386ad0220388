/*
 * Times a countdown from Unity's per-frame Update: StartCountTime records the start time and
 * limit, and the first frame past the limit stops the timer and fires OnCountEnd once.
 */
using Google.Protobuf.WellKnownTypes;
using UnityEngine;

public class ScreenRecordHelper : MonoBehaviour
{
    bool isRecording;
    float recordDuration;
    float startTime;
    float dur;
    public System.Action OnCountEnd;
    private void Update()
    {
        if (isRecording)
        {
            recordDuration = Time.time - startTime;
            if (recordDuration > dur)
            {
                StopCountTime();
                OnCountEnd?.Invoke();
            }
        }
    }

    public void StartCountTime(float dur)
    {
        isRecording = true;
        startTime = Time.time;
        this.dur = dur;
    }

    public void StopCountTime()
    {
        isRecording = false;
    }


    public float GetCountTime()
    {
        // Keeps the last elapsed value after stopping, and StartCountTime does not reset it before
        // the next running frame.
        return recordDuration;
    }
}
