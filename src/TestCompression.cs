using UnityEngine;

/// <summary>
/// Empty component; attaching it to a GameObject adds no behaviour.
/// </summary>
public class TestCompression : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
