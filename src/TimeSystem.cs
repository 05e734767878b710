/*
 * Counts down a life span by adding each frame's deltaTime to fTime, and reports the elapsed and
 * remaining time to an optional PlayMaker FSM. AddTime extends the life span but never lets the
 * remaining time pass mMaxLifeSpan. When time runs out, Update sends one TimeOver event and
 * disables the component; ResetSystem restarts the FSM, zeroes the counters and enables it again.
 * FSM data and events are only sent while the FSM is in its "Listener" state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class TimeSystem : MonoBehaviour {
	public float mLifeSpan;
	public float mMaxLifeSpan;
	
	private float fStartTime;
	private float fTime;
	
	public float mLeftTime;
	
	public float fAddTime = 0.0f;
	
	private PlayMakerFSM playMakerFsm;
	
	// Use this for initialization
	void Start () {
		playMakerFsm = GetComponent<PlayMakerFSM>();
		
		ResetSystem();
	}
	
	public void ResetSystem()
	{
		if(playMakerFsm!=null)
		{
			playMakerFsm.enabled = false;
			playMakerFsm.enabled = true;
		}
		
		// fStartTime only feeds HeadRealTime; the countdown itself uses fTime.
		fStartTime = Time.time;
		fTime = 0.0f;
		fAddTime = 0;
		// This re-enables Update after a time-over has disabled it.
		enabled = true;
		
		NotifyTimeTick();
	}
	
	// Update is called once per frame
	void Update () {
		fTime += Time.deltaTime;
		
		if ( fTime < (mLifeSpan + fAddTime)  )
		{
			mLeftTime = mLifeSpan + fAddTime - fTime;
			
			NotifyTimeTick();
		}
		else
		{
			mLeftTime = 0.0f;
			
			NotifyTimeOver();
			
			enabled = false;
		}
	}
	
	private float HeadRealTime
	{
		get { return Time.time - fStartTime; }
	}
	private float HeadTime
	{ 
		get { return fTime;}
	}
	public float LeftTime
	{ 
		// Remaining time: life span 30, 5 added and 12 elapsed gives 23.
		get { return mLifeSpan + fAddTime -HeadTime;}
	}
	private void NotifyTimeOver()
	{
		if(playMakerFsm!=null)
		{
			if(playMakerFsm.ActiveStateName == "Listener")
			{
				UpdateFsmValue();
				playMakerFsm.SendEvent("TimeSystem / TimeOver");
			}
		}
	}
	
	private void NotifyTimeTick()
	{
		if(playMakerFsm!=null)
		{
			if(playMakerFsm.ActiveStateName == "Listener")
			{
				UpdateFsmValue();
				playMakerFsm.SendEvent ("TimeSystem / TimeTick");
			}
		}
	}
	
	private void UpdateFsmValue()
	{
		FsmFloat headTime = playMakerFsm.FsmVariables.GetFsmFloat("Data (Float) / HeadTime");
		if(headTime!= null)
		{
			headTime.Value = HeadTime;
		}
		
		FsmFloat leftTime = playMakerFsm.FsmVariables.GetFsmFloat("Data (Float) / LeftTime");
		if(leftTime!= null)
		{
			leftTime.Value = LeftTime;
		}

		FsmFloat headTimeScalar	= playMakerFsm.FsmVariables.GetFsmFloat("Data (Float) / HeadTimeScalar");
		if(headTimeScalar!=null)
		{
			// Remaining time as a fraction of the maximum: 23 left of a 60 maximum gives about
			// 0.38.
			headTimeScalar.Value = LeftTime/mMaxLifeSpan;	
		}
		
		FsmFloat leftTimeScalar	= playMakerFsm.FsmVariables.GetFsmFloat("Data (Float) / LeftTimeScalar");
		if (leftTimeScalar!=null)
		{
			leftTimeScalar.Value	= LeftTime/mMaxLifeSpan;
		}
		
		FsmString strHeadTime = playMakerFsm.FsmVariables.GetFsmString("Data (String) / HeadTime");
		if(strHeadTime!=null)
		{
			strHeadTime.Value = HeadTime.ToString();
		}
	}
		
	public void AddTime( float addTime)
	{
		// Example: max 60, 50 left and 15 added would make 65, so only 10 is added and 60 remain.
		if(LeftTime + addTime  > mMaxLifeSpan)
		{
			fAddTime += mMaxLifeSpan - LeftTime;
		}
		else
		{
			fAddTime += addTime;
		}
	}
}
