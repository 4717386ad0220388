/*
 * Sways the object about its starting local position. Each frame, y follows a sine of elapsed
 * time, and x follows a sine of how far the world x has drifted from where it started.
 */
using UnityEngine;

public class ChestVibrate : MonoBehaviour
{
    float timeSpend;
    public float amplitude = 0.3f;
    public float velocity = 0.18f;
    public float x_amplitude = 1.0f;
    public float x_velocity = 0.5f;

    Vector3 currTipPos;
    Transform trs;
    Vector3 originPos;
    float originX;

    void Start()
    {
        trs = transform;
        originPos = transform.localPosition;
        originX = transform.position.x;
    }

    void Update()
    {
        timeSpend += Time.deltaTime;
        // With velocity 0.18, one y cycle takes about 5.6 seconds and swings between -amplitude
        // and +amplitude.
        float factor_y = Mathf.Sin(2 * Mathf.PI * timeSpend * velocity) * amplitude;
        // The input here is the position that the next line writes, so each frame's x offset
        // depends on the one before.
        float factor_x = Mathf.Sin(2 * Mathf.PI * (trs.position.x - originX) * x_velocity) * x_amplitude;
        trs.localPosition = originPos + new Vector3(factor_x, factor_y, 0);
        Debug.Log("trs.position.x: " + trs.position.x);
    }
    public void CallUpdate()
    {
        Update();
    }
}
