/*
 * Holds the score, jewel count and objective score for a game session in a singleton. The
 * objective comes from PlayerPrefs on Awake and whenever ResetGameInfo is called. Only the Score
 * setter checks it and sets the cleared flag.
 */
using UnityEngine;

public class GameInfo : SingletonMonoBehaviour<GameInfo> {
  
	public int mScore;
	public int mJewel;
	
	public int mObjectiveScore;
	public bool mClearObjectiveScore=false;
	
	
	
	public int Score
	{
		set { 
			mScore  = value; 
			
			// Once set, the flag stays true until ResetGameInfo; with the stored default objective
			// of 0, any Score assignment sets it.
			if (mObjectiveScore <= mScore)
			{
				mClearObjectiveScore = true;
			}
		}
		get {return mScore;}
	}
	
	public int Jewel
	{
		get {return mJewel;}
	}
	
	public int ObjectiveScore
	{
		get {return mObjectiveScore;}
	}
	
	public bool ClearObjective
	{
		get { return mClearObjectiveScore; }
	}
	
	void Awake()
	{
		ResetGameInfo();
	}
	
	public void ResetGameInfo()
	{
		mScore = 0;
		mJewel = 0;
		
		mObjectiveScore = PlayerPrefs.GetInt("ObjectiveScore", 0);
		
		mClearObjectiveScore = false;
	}
	
	public void AddJewel(int value)
	{
		mJewel += value;	
	}
	
	public void AddScore(int score)
	{
		// This adds to the field directly, so it does not check the objective.
		mScore += score;
	}
	
	
}
