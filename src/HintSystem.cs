/*
 * Accumulates points toward a threshold and reports progress to an optional PlayMaker FSM. The
 * threshold is either the fixed needPoint or, when bNeedList is set, the current entry of
 * needPoints, moving one entry forward each time it is reached. Reaching it sets bCollect, which
 * blocks further points until UsePoint clears it. FSM variables and events are only sent while the
 * FSM is in its "Listener" state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class HintSystem : MonoBehaviour {
	private int needPointIndex;
	public int needPoint;
	
	private int collectPoint;
	private PlayMakerFSM mPlayMakerFSM;
	
	public bool bNeedList;
	public bool bCollect;
	
	public int[] needPoints = new int[0];
	
	// Use this for initialization
	void Start () {
		mPlayMakerFSM = GetComponent<PlayMakerFSM>();
		
		ResetSystem();
	}
	
	public void ResetSystem()
	{
		if(mPlayMakerFSM!=null)
		{
			// Disabling and re-enabling the FSM restarts it.
			mPlayMakerFSM.enabled = false;
			mPlayMakerFSM.enabled = true;
		}
		
		// When bNeedList is set, needPoints must hold at least one entry, since GetNeedPoint
		// indexes into it.
		if(bNeedList)
			needPoint = GetNeedPoint();
		
		collectPoint	= 0;
		bCollect		= false;
		
		if(mPlayMakerFSM!=null)
			UpdateFsmValue();
	}
	
	public void AddPoint(int point)
	{
		if(bCollect)
		{
			return ;
		}
		
		collectPoint += point;
			
		if(bNeedList)
		{
			needPoint = GetNeedPoint();

			if( needPoint <= collectPoint)
			{
				bCollect = true;
				
				// The FSM is notified before collectPoint is cleared, so it sees the full total
				// that reached the threshold.
				NotifyCollect();
				
				++needPointIndex;
				
				// The index stops at the last entry: with three entries, every collect after the
				// second keeps using needPoints[2].
				needPointIndex = Mathf.Min(needPointIndex, needPoints.Length - 1);
				
				collectPoint =0;
			}
			else
			{
				NotifyUpdate();
			}
		}
		else
		{
			if ( needPoint <= collectPoint)
			{
				bCollect = true;
				
				NotifyCollect();
				
				collectPoint = 0;
			}
			else
			{
				NotifyUpdate();
			}
		}
	}
	
	public void UsePoint()
	{
		collectPoint	= 0;		
		bCollect		= false;
	}
	
	private int GetNeedPoint()
	{
		return needPoints[needPointIndex];
	}
	
	private void NotifyCollect()
	{
		if(mPlayMakerFSM!=null)
		{
			if(mPlayMakerFSM.ActiveStateName == "Listener")
			{
				UpdateFsmValue();

				mPlayMakerFSM.SendEvent ("Event / Collect");
			}
		}
	}
	
	private void NotifyUpdate()
	{
		if(mPlayMakerFSM!=null)
		{
			if(mPlayMakerFSM.ActiveStateName =="Listener")
			{
				UpdateFsmValue();
				
				mPlayMakerFSM.SendEvent ("Event / Update");
			}
		}
	}
	
	private void UpdateFsmValue()
	{
		FsmInt collectPointValue = mPlayMakerFSM.FsmVariables.GetFsmInt("Data (Int) / Point");
		if(collectPointValue!=null)
		{
			collectPointValue.Value = collectPoint;
		}
		
		FsmInt needPointValue = mPlayMakerFSM.FsmVariables.GetFsmInt("Data (Int) / Need Point");
		if(needPointValue!=null)
		{
			needPointValue.Value = needPoint;
		}

		FsmFloat pointScalar = mPlayMakerFSM.FsmVariables.GetFsmFloat("Data (Float) / Point Scalar");
		if(pointScalar!=null)
		{
			// Fill ratio for the FSM: 30 collected toward 120 gives 0.25.
			pointScalar.Value = collectPoint/(float)needPoint;
		}
	}
}
