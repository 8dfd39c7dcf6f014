/*
 * Asset holding a list of sounds; both methods fetch the SoundManager from Managers.SoundManagers
 * and pass this asset to it to play.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundAssetSo : ScriptableObject
{
	public List<SoundManager.Sound> sounds;

	public void PlaySound ()
	{
		SoundManager soundManager = Managers.SoundManagers.GetComponent<SoundManager> ();
		soundManager.PlaySound (this);
	}

	public void PlayMusic (bool isFadeout)
	{
		SoundManager soundManager = Managers.SoundManagers.GetComponent<SoundManager> ();
		soundManager.PlayMusic (this, isFadeout);
	}
}
