/*
 * A grid cell at (column, row). It registers itself with the BlockTable found by the "Block Table"
 * tag, picks its first child as its block, and forwards swap requests to the table as a pair of
 * coordinates: this cell and its neighbour. While locked it sends no swaps, but picking still
 * works.
 */
using UnityEngine;

using PathologicalGames;

public class BlockSlot : MonoBehaviour {

	public BlockTable	_blockTable	= null;
	public Block		_block		= null;

	public int			column;
	public int			row;

	private bool		bLock = false;

    public BlockTable blockTable
    {
        get
        {
            return GetBlockTable();
        }
    }

    private BlockTable GetBlockTable()
    {
        if (_blockTable == null)
        {
            GameObject gameTable = GameObject.FindGameObjectWithTag("Block Table");
            if (gameTable != null)
                _blockTable = gameTable.GetComponent<BlockTable>();
        }
        return _blockTable;
    }

    public Block block
    {
        get
        {
            return GetBlock();
        }
    }

    private Block GetBlock()
    {
        if (_block == null)
        {
            // Assumes the first child is the block; the result is cached afterwards.
            _block = transform.GetChild(0).GetComponent<Block>();
        }
        return _block;
    }

	// Use this for initialization
	void Start () {
        // Registration runs in Start, so the table knows this slot only after its first frame.
        blockTable.RegistryBlockSlot(this, column, row);
	}

    public void Pick(bool bPressed)
    {
		if (bPressed)
        	block.Pick();
        else
        	block.UnPick();
    }

	public void ChangeLeft()
    {
    	if (bLock)
    		return;

    	// Left is column - 1 and right is column + 1; up is row + 1 and down is row - 1, so (2, 3)
    	// asks to swap with (1, 3).
    	blockTable.ChangeBlock(new Vector2(column, row), new Vector2(column - 1, row));
    }

	public void ChangeRight()
    {
		if (bLock)
    		return;

        blockTable.ChangeBlock(new Vector2(column, row), new Vector2(column + 1, row));
    }

	public void ChangeUp()
    {
		if (bLock)
    		return;

        blockTable.ChangeBlock(new Vector2(column, row), new Vector2(column, row + 1));
    }

	public void ChangeDown()
    {
		if (bLock)
    		return;

        blockTable.ChangeBlock(new Vector2(column, row), new Vector2(column, row - 1));
    }

    public void Lock()
    {
    	// Only the Change methods check this flag.
    	bLock = true;
    }

    public void UnLock()
    {
    	bLock = false;
    }

    public bool IsLock
    {
    	get
    	{
    		return bLock;
    	}
    }
}
