/*
 * Copies the shared alpha and beta into each non-null SpringBone, then initialises or steps it.
 * LateUpdate2 is not a Unity callback name, so the springs advance only through CallLateUpate.
 */
using UnityEngine;

public class SpringManager : MonoBehaviour
{
	public SpringBone[] springBones;
	public float alpha = 0.9f;
	public float beta = 0.5f;

	void LateUpdate2()
	{
		for (int i = 0; i < springBones.Length; i++)
		{
			if (springBones[i] != null)
			{
				springBones[i].alpha = alpha;
				springBones[i].beta = beta;
				springBones[i].UpdateSpring();
			}
		}
	}

    public void CallLateUpate()
    {
		LateUpdate2();
    }

	public void CallInitSpring()
	{
		for (int i = 0; i < springBones.Length; i++)
		{
			if (springBones[i] != null)
			{
				springBones[i].alpha = alpha;
				springBones[i].beta = beta;
				springBones[i].InitSpring();
			}
		}
	}
}
