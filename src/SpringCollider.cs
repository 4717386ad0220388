/*
 * Holds a radius and draws it as a green wire sphere when selected.
 */
using UnityEngine;

public class SpringCollider : MonoBehaviour
{
	public float radius = 0.5f;

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, radius);
	}
}
