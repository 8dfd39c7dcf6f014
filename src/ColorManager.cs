/*
 * Copies the player colours and tints set in the inspector into static fields on Awake, so other
 * scripts can read them without a reference.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour {
	public Color blueP;
	public Color redP;

	public static Color blue;
	public static Color red;

	public Color blueTintP;
	public Color redTintP;

	public static Color blueTint;
	public static Color redTint;

	// Use this for initialization
	void Awake () {
		blue = blueP;
		red = redP;

		blueTint = blueTintP;
		redTint = redTintP;
	}
}
