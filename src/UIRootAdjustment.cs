/*
 * Sets the NGUI root's manual height every frame: fixed in landscape, and in portrait scaled by
 * height over width, so 720x1280 gives 720*1280/720 = 1280.
 */
using UnityEngine;

public class UIRootAdjustment : MonoBehaviour {
	
	private UIRoot mRoot;
	
	public int targetHeight = 720;
	void Awake()
	{
		mRoot = GetComponent<UIRoot>();
	}
	
	void Update()
	{
		if(Screen.width > Screen.height)
		{
			mRoot.manualHeight = targetHeight;
		}
		else
		{
			mRoot.manualHeight = Mathf.RoundToInt (targetHeight * ((float)Screen.height/Screen.width)) ;
		}
	}
}
