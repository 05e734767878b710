/*
 * Counts down a time limit from the moment Start runs and shrinks an NGUI sprite bar as time
 * passes. The full bar width is read from the sprite's scale at Start. When the time, plus
 * anything added through AddTime, runs out, the bar is hidden, eventTimeOver is sent to
 * EventReciver as a message and to the FSM as an event, and the component disables itself so this
 * happens once.
 */
using UnityEngine;

public class LimitTime : MonoBehaviour {
	public float limitTime = 0.0f;
	
	private float fStartTime=0.0f;
	public float fAddTime = 0.0f;

	public GameObject EventReciver;
	public string eventTimeOver;
	
	private PlayMakerFSM playMakerFsm;
	
	public UISprite TimeBar;
	
	public Vector2 scale;
	
	private float timeBarMaxWidth;
	private float timeBarMaxHeight;
			
	// Use this for initialization
	void Start () {
		if(TimeBar!=null)
		{
			scale = TimeBar.transform.localScale;
		}
		playMakerFsm = GetComponent<PlayMakerFSM>();
		
		fStartTime = Time.time;
		fAddTime=0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - fStartTime < (limitTime +fAddTime))
		{
			RefreshTimeBar();
		}
		else
		{
			if(TimeBar!=null)
			{
				TimeBar.gameObject.SetActive(false);
			}
			NotifyTimeOver();
			enabled = false;
		}	
	}
	
	private float HeadTime
	{
		get { return Time.time - fStartTime;}
	}
	
	private void RefreshTimeBar()
	{
		if(TimeBar!=null)
		{
			// Used width grows in step with elapsed time: with scale.x 200, a 10 second limit and
			// 2.5 seconds gone, xScalar is 50 and the bar is drawn 150 wide.
			float xScalar = Mathf.Clamp(HeadTime*scale.x / (limitTime+fAddTime), 0.00001f,scale.x);
			
			TimeBar.transform.localScale = new Vector2(scale.x - xScalar, scale.y);
		}
	}
	
	private void NotifyTimeOver()
	{

		if(EventReciver!=null)
		{
			EventReciver.SendMessage (eventTimeOver, SendMessageOptions.DontRequireReceiver);
		}
		
		if(playMakerFsm!=null)
		{
			playMakerFsm.SendEvent (eventTimeOver);
		}
	}
	
	public void AddTime(float addTime)
	{
		fAddTime += addTime;
	}
}
