/*
 * Publishes this object's first three children as static handles that other components use to
 * reach their managers. The -400 execution order runs this Awake before the Awake of scripts with
 * a higher order.
 */
using UnityEngine;

[DefaultExecutionOrder(-400)]
public class Managers : MonoBehaviour {
	public static GameObject DataManagers;
	public static GameObject GameManagers;
	public static GameObject SoundManagers;
	public static GameObject UiManagers;

	void Awake () {
		Transform tr = transform;

		DataManagers = tr.GetChild(0).gameObject;
		GameManagers = tr.GetChild(1).gameObject;
		SoundManagers = tr.GetChild(2).gameObject;
	}
}
