// Stand-in for 2D Toolkit's sprite, which can't be had here: nothing is drawn, so the sprite
// only keeps its colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;

	public void SetSprite(string name)
	{
	}
}
