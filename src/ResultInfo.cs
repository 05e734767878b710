/*
 * At Start, copies the current score from the ScoreSystem on the object tagged "GameInfo" and
 * keeps itself alive across scene loads, so a later scene can read Score and Gold. Gold is always
 * set to 0 here.
 */
using UnityEngine;

public class ResultInfo : MonoBehaviour {
	
	public int nScore;
	public int nGold;
	
	public int Score
	{
		get {return nScore;}
	}
	
	public int Gold
	{
		get { return nGold; }
	}

	
	// Use this for initialization
	void Start () {
		
		DontDestroyOnLoad(this);
		
		UpdateInfo();
	}
	
	
	private void UpdateInfo()
	{
		GameObject goGameInfo = GameObject.FindGameObjectWithTag ("GameInfo");
		if(goGameInfo!=null)
		{
			ScoreSystem scoreSystem = goGameInfo.GetComponent<ScoreSystem>();
			nScore = scoreSystem.nScore;
			nGold = 0;
		}
	}
}
