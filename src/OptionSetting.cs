/*
 * Keeps the music on/off option across scenes and sessions. At Start it survives scene loads,
 * registers its GameObject in the PlayMaker global "Option Setting", then loads the stored value
 * and applies it to AudioController. ToggleMusic flips, applies and saves the value.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class OptionSetting : MonoBehaviour {
	public bool bIsMusicable = false;
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this);

		FsmGameObject value = PlayMakerGlobals.Instance.Variables.GetFsmGameObject("Option Setting");
		if(value!=null)
		{
			value.Value = gameObject;
		}

		
		LoadSetting();
		UpdateMusic();
	}
	
	public void LoadSetting()
	{
		// The value is stored as a bool string, and music is on when nothing has been saved;
		// bool.Parse throws on any other text.
		bIsMusicable = bool.Parse( PlayerPrefs.GetString("Musicable", bool.TrueString));
	}
	
	private void UpdateMusic()
	{
		if(bIsMusicable == true)
			AudioController.SetGlobalVolume(1.0f);
		else
			AudioController.SetGlobalVolume(0.000000001f);
	}
	
	public void ToggleMusic()
	{
		bIsMusicable = ! bIsMusicable ;
		
		UpdateMusic();
		SaveSetting();
	}
	
	public void SaveSetting()
	{
		PlayerPrefs.SetString("Musicable", bIsMusicable.ToString()); 
		PlayerPrefs.Save ();
	}
}
