/*
 * Spins the object around its Z axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	public float Speed = 1f;
	void Update()
	{
		// Speed is in degrees per second, scaled by frame time so the rate does not depend on
		// frame rate.
		transform.Rotate(new Vector3(0f, 0f, (Speed*Time.deltaTime)));	
	}
}
