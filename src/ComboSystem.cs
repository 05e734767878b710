/*
 * Tracks a chain of rapid calls to Combo, where each call must arrive within a time window that
 * shrinks by 0.05 seconds for every combo already counted. The first call only starts the chain,
 * later calls raise nCombo, and Update ends the chain once the window passes. Begin, count and end
 * are reported to an optional PlayMaker FSM on the same object.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class ComboSystem : MonoBehaviour {
	public int nCombo;
	private float fLastComboTime;
	public bool bStartCombo;
	
	public float comboTime = 1.0f;
	
	public float RunTime { get { return Time.time - fLastComboTime; } }
	
	private PlayMakerFSM mPlayMakerFSM;
	
	// Use this for initialization
	void Start () {
		bStartCombo = false;
		nCombo = 0;
		fLastComboTime = Time.time;
		mPlayMakerFSM = GetComponent<PlayMakerFSM>();
	}
	
	// Update is called once per frame
	void Update () {
		if(bStartCombo==false)
			return ;
		
		// The window narrows as the combo grows: with comboTime 1.0 and nCombo 4 it is 0.8
		// seconds, and at nCombo 20 it reaches zero, so the chain ends on the next frame.
		if(RunTime > comboTime - (nCombo*0.05f))
		{
			EndCombo();
		}
	}
	public void Combo()
	{
		if(bStartCombo==false)
		{
			BeginCombo();
		}
		else
		{
			AddCombo();
		}
	}
	public void BeginCombo()
	{
		fLastComboTime = Time.time;
		bStartCombo = true;
		if(mPlayMakerFSM!=null)
		{
			mPlayMakerFSM.SendEvent ("Combo / Begin");
		}
	}
	private void EndCombo()
	{
		if(mPlayMakerFSM!=null)
		{
			mPlayMakerFSM.SendEvent ("Combo / End");
		}
		nCombo = 0;
		bStartCombo = false;
	}
	private void AddCombo()
	{
		fLastComboTime = Time.time;
		bStartCombo = true;
		++nCombo;
		
		Debug.Log ("Combo Time: "+(comboTime - nCombo*(0.05f)));
		
		if(mPlayMakerFSM!=null)
		{
			// The FSM count variable is written before the event is sent, so the FSM reads the new
			// value when it handles "Combo / Combo".
			FsmInt count = mPlayMakerFSM.FsmVariables.GetFsmInt("Combo / Count");
			count.Value = nCombo;
			
			mPlayMakerFSM.SendEvent ("Combo / Combo");
		}
	}
	public int GetCombo()
	{
		return nCombo;
	}
}
