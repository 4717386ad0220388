using UnityEngine;

public class GiftCollisionEffect : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Frees one slot of the shared effect cap when this effect goes away.
    /// </summary>
    void OnDestroy()
    {
        GiftParticle.VFXHelper.RemoveVFXCnt();
    }
}
