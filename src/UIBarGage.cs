/*
 * Draws a gauge by scaling a bar's x against its starting scale. Setting Gage marks the bar dirty,
 * and Update redraws it at most once per frame only after a change. The bar grows with the gauge,
 * or shrinks with it when bInverse is set, and an optional icon follows the bar's end.
 */
using UnityEngine;

public class UIBarGage : MonoBehaviour {
	public float mGageScalar = 0.0f;
	
	public bool bInverse=false;
	
	public float Gage
	{
		set { 
			mGageScalar = value;
			bUpdated = true;
		}
		get { return mGageScalar;}
	}
	
	public GameObject mBar;
	public GameObject mBarIcon;
	
	private Vector3 mScale;
	
	private bool bUpdated=false;
	// Use this for initialization
	void Start () {
		if(mBar!=null)
		{
			mScale = mBar.transform.localScale;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(bUpdated == true)
		{
			RefreshBar();
			bUpdated=false;
		}
	}
	
	private void RefreshBar()
	{
		if(mBar!=null)
		{
			float xScalar=0;
			
			if(bInverse)
			{
				// Example: mScale.x 300 and gauge 0.4 give 120, or 180 when inverted.
				xScalar = mScale.x - mScale.x * mGageScalar;	
			}
			else
			{
				xScalar = mScale.x * mGageScalar;	
			}
			
			// The clamp keeps the scale a little above zero and no wider than the starting width,
			// so gauges outside 0 to 1 are cut off.
			xScalar = Mathf.Clamp(xScalar, 0.00001f, mScale.x);
			
			mBar.transform.localScale = new Vector3(xScalar, mScale.y, mScale.z);
			
			if(mBarIcon!=null)
			{
				// The icon's x is set to the bar's new x scale while its y is kept.
				mBarIcon.transform.localPosition = new Vector2(mBar.transform.localScale.x, mBarIcon.transform.localPosition.y);
			}
		}
	}
}
