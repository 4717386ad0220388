using AppMain;
using UnityEngine;

/// <summary>
/// Wind on a PSD or face-built role: a gust that rises and falls over time pushes the tips of the role's spring
/// bones sideways, scaled by windStrength (the role's CustomRole.windStrength, 0 for none).
/// </summary>
public class WindEffect : MonoBehaviour
{
    public float windStrength = 0.5f;

    /// <summary>
    /// Direction the wind blows, in world space.
    /// </summary>
    public Vector3 windDirection = new Vector3(1, 0, 0);

    private RoleType roleType = RoleType.Custom;
    private SpringBone[] bones = new SpringBone[0];

    /// <summary>
    /// Finds the role's spring bones. Face-built roles (WELTERIA) have a 3D head whose hair is set at world
    /// scale; PSD roles' flat layers take half the push.
    /// </summary>
    public void Init(RoleType type)
    {
        roleType = type;
        bones = GetComponentsInChildren<SpringBone>(true);
    }

    void Update()
    {
        if (bones.Length == 0)
        {
            bones = GetComponentsInChildren<SpringBone>(true);
        }
        float gust = (Mathf.Sin(Time.time * 1.3f) + Mathf.Sin(Time.time * 0.7f + 1f)) * 0.25f + 0.5f;
        float scale = roleType == RoleType.WELTERIA ? 1f : 0.5f;
        Vector3 force = windDirection.normalized * (windStrength * gust * scale * 0.001f);
        foreach (SpringBone bone in bones)
        {
            if (bone != null)
            {
                bone.springForce = force;
            }
        }
    }
}
