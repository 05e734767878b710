/*
 * Turns NGUI press and drag callbacks on this object into pad events. A press stores the world
 * point under the touch with z set to 0, and each drag reports the x and y offset from that point.
 * E_PadPress is raised on both press and release.
 */
using UnityEngine;

public class UITablePad : MonoBehaviour {

	public delegate void EventPadPress(bool pressed);
	public delegate void EventDrag(float x, float y);
	
	public event EventPadPress E_PadPress;
	public event EventDrag E_PadDrag;
	
	
	private Vector3 userInitTouchPos;
	
	
	public void OnPress(bool pressed)
	{
		if(pressed == true)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			
			// A distance of 0 gives the ray's origin, the point on the camera's near plane under
			// the touch.
			Vector3 Pos = ray.GetPoint(0.0f);
			
			Pos.z = 0;
			userInitTouchPos = Pos;
			
		}
		
		if(E_PadPress!=null)
		{
			E_PadPress(pressed);
		}
	}
	private void OnDrag(Vector2 delta)
	{
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		
		Vector3 Pos = ray.GetPoint(0.0f);
		
		Vector3 vAxis = Pos - userInitTouchPos;
		
		
		if(E_PadDrag!=null)
		{
			E_PadDrag(vAxis.x, vAxis.y);	
		}		
	}
}
