/*
 * Keeps a high-score list ordered highest first and capped at data.registryHighScoreCount entries,
 * and saves or loads it as XML in PlayerPrefs under "RankList". RegistryRankScore sorts the list,
 * finds where a new score belongs with a binary search using the same comparer, inserts it and
 * cuts off whatever falls past the cap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class RankSystem : MonoBehaviour {
	
	public class RankSystemData
	{
		public int registryHighScoreCount = 10;
		
		public List<int> RankScoreList = new List<int>(0);
		
		/// <summary>
		/// Leaves RankScoreList empty; only the count constructor fills it with zeros.
		/// </summary>
		public RankSystemData()
		{}
		public RankSystemData(int count)
		{
			registryHighScoreCount = count;
			Init();
		}
		
		private void Init()
		{
			RankScoreList.Clear();
			for(int i=0 ; i< registryHighScoreCount; ++i)
			{
				RankScoreList.Add(0);
			}	
		}
	}

	private class HighComparer : IComparer<int>
	{
		public HighComparer(){}
		/// <summary>
		/// Orders larger values first; equal values compare as -1, so BinarySearch never sees a 0
		/// and always returns a negative complement.
		/// </summary>
		public int Compare(int x, int y)
		{
			if(x < y)
			{
				return 1;
			}
			else if (x > y)
			{
				return -1;
			}
			
			return -1;
		}
	};
	
	
	/// <summary>
	/// Only NewRankScore uses this field; the initial data is built with 10.
	/// </summary>
	public int registryHighScoreCount = 10;

	public RankSystemData data = new RankSystemData(10);
	
	public int RegistryRankScore(int score)
	{
		HighComparer comparer = new HighComparer();
		data.RankScoreList.Sort(comparer);
	
		// Example: list [500,300,0], cap 3, score 400; the search returns ~1, 400 goes in at index
		// 1, giving [500,400,300,0], then the trim leaves [500,400,300].
		int index = data.RankScoreList.BinarySearch(score, comparer);
		
		Debug.Log(string.Format("HighScoreList.BinarySearch: {0} ~{1}",index, ~index));
		if(index < 0)
		{
			data.RankScoreList.Insert(~index,score);
		}
		
		if(data.registryHighScoreCount < data.RankScoreList.Count)
		{
			Debug.Log(string.Format("registryHighScoreCount: {0}\nRemove Count: {1}",
				data.registryHighScoreCount-1, data.RankScoreList.Count - data.registryHighScoreCount));
			data.RankScoreList.RemoveRange(data.registryHighScoreCount, 
			                        	   data.RankScoreList.Count - data.registryHighScoreCount) ;
		}
		
		return 0;
	}
	
	public void SortHighScoreList()
	{
		HighComparer comparer = new HighComparer();
		data.RankScoreList.Sort(comparer);
	}
	
	
	public void NewRankScore()
	{
		data = new RankSystemData(registryHighScoreCount);
	}

	public void SaveRankScoreList()
	{
		string content = XMLSerializer.Serialize<RankSystemData>(data);
		PlayerPrefs.SetString("RankList", content);
	}
	
	public void LoadRankScoreList()
	{
		string content = PlayerPrefs.GetString("RankList", string.Empty);
		if(content!=string.Empty)
		{
			data = XMLSerializer.Deserialize<RankSystemData>(content);
		}
	}
}
