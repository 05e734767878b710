/*
 * Turns pad input into slot actions. A press or release picks or unpicks the slot's block, and a
 * drag of more than 0.05 on one axis while pressed asks for one swap in that direction. Horizontal
 * movement is checked first, so a drag of (0.1, 0.2) swaps right.
 */
using UnityEngine;

[RequireComponent(typeof(BlockSlot))]
public class BlockController : MonoBehaviour
{
    private BlockSlot   _blockSlot = null;
    private bool        bPressed = false;

    public UITablePad padController;

    // Use this for initialization
    void Start()
    {
        _blockSlot  = GetComponent<BlockSlot>();

        if (padController != null)
        {
            padController.E_PadPress += PadPress;
            padController.E_PadDrag += PadDrag;
        }
    }

    private void PadPress(bool pressed)
    {
        bPressed = pressed;
        _blockSlot.Pick(bPressed);
    }

    private void PadDrag(float x, float y)
    {
        if (!bPressed)
            return;

        if (x > 0.05)
        {
            // Clearing the flag allows only one swap per press, and later drag events are ignored
            // until the next press.
            bPressed = false;
            _blockSlot.ChangeRight();
        }
        else if (x < -0.05)
        {
            bPressed = false;
            _blockSlot.ChangeLeft();
        }
        else if (y > 0.05)
        {
            bPressed = false;
            _blockSlot.ChangeUp();
        }
        else if (y < -0.05)
        {
            bPressed = false;
            _blockSlot.ChangeDown();
        }
    }
}
