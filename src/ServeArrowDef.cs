/*
 * Resets the world rotation to zero in LateUpdate each frame, so the arrow stays upright however
 * its parent turns.
 */
using UnityEngine;

public class ServeArrowDef : MonoBehaviour
{
	private Transform mTransform;

	void Awake ()
	{
		// cache
		mTransform = transform;
	}

	void LateUpdate ()
	{
		mTransform.eulerAngles = Vector3.zero;
	}
}
