using UnityEngine;

public class ApplicationQuit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // GetKey is true every frame the key is held, so quitting does not wait for a fresh press.
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
	}
}
