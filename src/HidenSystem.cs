/*
 * Counts combos without a shrinking window or FSM events: the first Combo call only starts the
 * timer, and each later call within comboTime of the previous one restarts the timer and adds one.
 * Update resets the count once the gap exceeds comboTime.
 */
using UnityEngine;

public class HidenSystem : MonoBehaviour {
	public int nCombo;
	private float fLastComboTime;
	private bool bStartCombo;
	
	public float comboTime = 1.0f;
	// Use this for initialization
	void Start () {
		bStartCombo = false;
		nCombo = 0;
		fLastComboTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(bStartCombo==false)
			return ;
		
		
		if(Time.time - fLastComboTime > comboTime )
		{
			EndCombo();
		}
	}
	public void Combo()
	{
		if(bStartCombo==true)
		{
			BeginCombo();
			++nCombo;
		}
		else
		{
			BeginCombo();
		}
	}
	public void BeginCombo()
	{
		fLastComboTime = Time.time;
		bStartCombo = true;
	}
	private void EndCombo()
	{
		nCombo = 0;
		bStartCombo = false;
	}
	public int GetCombo()
	{
		return nCombo;
	}
}
