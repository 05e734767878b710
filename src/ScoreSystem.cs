/*
 * Turns cleared blocks into score and shows it. ConvertBlockIntoScore multiplies the per-block
 * score by the block count and by the current combo from ComboSystem plus one, adds the result to
 * the total and calls UpdateScore. UpdateScore writes the total to the NGUI label, the FSM
 * variables and GameInfo, where assigning Score can set the objective flag.
 */
using UnityEngine;

using System.Collections.Generic;
using HutongGames.PlayMaker;

public class ScoreSystem : MonoBehaviour {
	public int nScore;
	
	public int nLastAcquireScore;
	
	public int ScoreOfEachBlock;
		
	public UILabel scoreLabel;
	
	public ComboSystem comboSystem;
	
	public int[] ScoreOfCombo = new int[0];
	[HideInInspector]
	public PlayMakerFSM mPlayMakerFSM;
	
	// Use this for initialization
	void Start () {
		
		nScore = 0;
	 
		UpdateScore();
	}
	
	private void ResetSystem()
	{
		
		nScore = 0;
		nLastAcquireScore = 0;
		
		if(mPlayMakerFSM!=null)
		{
			// Disabling and re-enabling the FSM restarts it.
			mPlayMakerFSM.enabled = false;
			mPlayMakerFSM.enabled = true;
		}
		
		UpdateScore();
	}
	
	private void UpdateScore()
	{
		if(scoreLabel!=null)
		{
			scoreLabel.text = nScore.ToString ();
		}
		
		if(mPlayMakerFSM!=null)
		{
			FsmInt scoreValue = mPlayMakerFSM.FsmVariables.GetFsmInt ("Score / Score (Int)");
			scoreValue.Value = nScore;
			
			FsmString scoreStr = mPlayMakerFSM.FsmVariables.GetFsmString ("Score / Score (String)");
			scoreStr.Value = nScore.ToString ();
			
			mPlayMakerFSM.SendEvent ("Score / Update");
		}
		
		GameInfo.Instance.Score = nScore;
	}
	
	public void ConvertBlockIntoScore(List<Block> blockList) 
	{
		int currentScore = 0;
		
		int CountOfBlock = blockList.Count;
		
		float scoreOfCombo = GetScoreOfCombo();
		
		
	
		// Example: ScoreOfEachBlock 10, 4 blocks and combo 2 give 10*4*3 = 120; without a
		// ComboSystem the multiplier is 1.
		currentScore = Mathf.RoundToInt (ScoreOfEachBlock * CountOfBlock * ((comboSystem!=null ? comboSystem.GetCombo() : 0)+1));
		
		nLastAcquireScore = currentScore;
		
		nScore+= nLastAcquireScore;
		
		
		UpdateScore();
	}
	
	private float GetScoreOfCombo()
	{
		if(comboSystem != null && ScoreOfCombo.Length > 0)
		{
			// The combo is clamped so counts past the table's end reuse its last entry.
			int combo = Mathf.Clamp( comboSystem.GetCombo(), 0, ScoreOfCombo.Length-1);
			return ScoreOfCombo[combo];
		}
		
		return 1.0f;
	}
}
