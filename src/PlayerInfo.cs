/*
 * Singleton holding the player's score, best score, gold and billing counter in a serializable
 * Data object. SaveInfo stores it as XML in PlayerPrefs under "PlayerInfo", and LoadInfo replaces
 * it from there. Setting Score also runs it through BestScore, which records a new best and sets
 * bNewRecord.
 */
using UnityEngine;
using System;

public class PlayerInfo : SingletonMonoBehaviour<PlayerInfo> {
	[Serializable]
	public class Population
	{
		public int      chef;
		public int      madam;
		public int      boy;
		public int      girl;
		public int      kid;
		public int      guard;
	}
	
	[Serializable]
	public class Data
	{
		public int score = 0;
		public int bestScore = 0;
		public int gold = 0;
		
		public int nOpenBillingCount;
		
		public Population population = new Population();
		
		public Data()
		{

			bestScore = 0;
			gold = 0;
			nOpenBillingCount = 1;
			population = new Population();
		}
	}
	
	public bool bNewRecord = false;
	
	public Data data = new Data();
	
	public int Score
	{
		set { 
			data.score=value;
			BestScore = data.score;
		}
		get {return data.score; }
	}

	public int BestScore
	{
		set { 
			// The flag is cleared on every assignment, so a later lower score turns off a record
			// set earlier.
			bNewRecord = false;
			if (data.bestScore < value)
			{
				bNewRecord = true;
				data.bestScore=value;
			}
		}
		get {return data.bestScore; }
	}
	
	public int Gold
	{
		set { 
			data.gold=value;
		}
		get {return data.gold; }
	}
	
	
	public int OpenBillingCount
	{
		set { 
			data.nOpenBillingCount = value;
		}
		get {return data.nOpenBillingCount; }
	}
	
	public bool IsHaveGold(int gold)
	{
		return (gold <= Gold)?  true:false;
	}
	
	public void UseGold(int gold)
	{
		// Gold is saved right away; SaveInfo only sets the PlayerPrefs key and does not call
		// PlayerPrefs.Save.
		Gold -= gold;
		
		SaveInfo();
	}
	
	public void NewInfo()
	{
		data = new Data();
	}

	public void SaveInfo()
	{
		string content = XMLSerializer.Serialize<Data>(data);
		PlayerPrefs.SetString("PlayerInfo", content);
	}
	
	
	public void LoadInfo()
	{
		string content = PlayerPrefs.GetString("PlayerInfo", string.Empty);
		// With nothing stored, the current data is kept as it is.
		if(content!=string.Empty)
		{
			data = XMLSerializer.Deserialize<Data>(content);
			
			Debug.Log(string.Format("BestScore: {0}", data.bestScore));
		}
	}
	
}
