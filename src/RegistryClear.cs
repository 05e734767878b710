using UnityEngine;

/// <summary>
/// Holds two name strings set in the inspector.
/// </summary>
public class RegistryClear : MonoBehaviour {
		
	public string mCompName 	= string.Empty;
	public string mProdName 	= string.Empty;
	// Use this for initialization
	void Start () {
	}
}
