using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Draws an integer with one Image per digit, centring the digits on x zero; the numbers list is
/// indexed by digit value.
/// </summary>
public class SpriteBasedNumberDef : MonoBehaviour
{
	public List<Sprite> numbers = new List<Sprite> ();
	public List<Image> scoreNumbers = new List<Image> ();
	public float numberWidth = 72;

	#region Public methods

	public void DisplayNumber (int number)
	{
		string strTab = number.ToString ();
		int strLength = strTab.Length;
		// Any number longer than four digits is shown as 9999.
		if (strLength > 4) {
			strLength = 4;
			strTab = "9999";
		}
		for (int i = 0; i < scoreNumbers.Count; i++) {
			// Image slots past the number's length are hidden.
			if (i >= strLength) {
				scoreNumbers [i].enabled = false;
				continue;
			}
			// Digits are spaced numberWidth apart around zero; with width 72, "42" places its
			// digits at -36 and 36.
			float offsetX = -numberWidth / 2 * (strLength - 1) + numberWidth * i;
			RectTransform numberRectT = scoreNumbers [i].rectTransform;
			Vector2 temp = numberRectT.anchoredPosition;
			temp.x = offsetX;
			numberRectT.anchoredPosition = temp;
			int n = int.Parse (strTab [i].ToString ());

			DisplayScore (i, n);
		}
	}
	#endregion

	#region Private methods

	private void DisplayScore (int scoreImageIndex, int n)
	{
		scoreNumbers [scoreImageIndex].enabled = true;
		scoreNumbers [scoreImageIndex].sprite = numbers [n];
	}
	#endregion
}
