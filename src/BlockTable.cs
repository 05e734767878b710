/*
 * Runs a grid of tile slots whose shapes live in a DataTable component, addressed by 1-based
 * column and row, with tiles falling toward row 1. A swap request animates two tiles through
 * ChangeBlockProcess, which keeps the swap if a line of three forms and swaps back otherwise, then
 * hands both tiles to an explosion pass that gathers lines through ExplodeCheckProcess into the
 * shared explodeBlock list. Each exploded tile locks the cells above it and, after a delay, starts
 * an ArrangeProcess that drops the tiles above into the gaps and reports the landed tiles back for
 * another explosion pass. DataTable marks flag cells whose tiles are moving, and mArrangeCount
 * counts falls still running. When a pass finds nothing and no fall is running, the board is
 * scanned for any possible move and is exploded and refilled if none is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

public class BlockTable : MonoBehaviour
{
    /// <summary>
    /// DataTable from the same GameObject, fetched by GetData on first use, which is the InitData
    /// call in Awake.
    /// </summary>
    DataTable _data;
    public DataTable Data
    {
        get {return GetData();}
    }

    private DataTable GetData()
    {
        // GetComponent runs only while the cache is null, so a GameObject without a DataTable
        // repeats the lookup on every access.
        if (_data == null)
        {
            _data = GetComponent<DataTable>();
        }
        return _data;
    }

    public HidenSystem hidenSystem;
    public ComboSystem comboSystem;
    public ScoreSystem scoreSystem;

    /// <summary>
    /// slotList and the DataTable are sized from these once, in Awake. Several loops below use the
    /// literal 7 for the top row rather than rowSize.
    /// </summary>
    public int columnSize = 7;
    public int rowSize = 7;

    public int TotalSlotCount { get { return columnSize * rowSize; } }

	/// <summary>
	/// Row-major slot array: index = columnSize * (row - 1) + (column - 1). With 7 columns, column
	/// 3 row 2 is 7 * 1 + 2 = 9. Entries are filled through RegistryBlockSlot.
	/// </summary>
	public BlockSlot[] slotList = new BlockSlot[0];

    /// <summary>
    /// Set in Start by FSM name; if no FSM has that name it stays null, and each use below checks
    /// for null first.
    /// </summary>
    public PlayMakerFSM mPlayMakerFSM;

    public bool bFeverMode;
	// Use this for initialization
	void Awake ()
	{
	    // Sizes the array and the data before the refill below reads neighbour data through
	    // RandomShape.
	    System.Array.Resize<BlockSlot>(ref slotList, TotalSlotCount);
	    Data.InitData(columnSize,rowSize);

	    // Gives a random shape to each cell still holding 0, one whole column at a time from row 1
	    // up, so when RandomShape runs, the columns to the right have not been visited yet.
	    for (int c = 1; c <= columnSize; c ++)
	    {
			SpawnBlock(c, 1);
	    }
     }

    void Start()
	    {
    // If several FSMs share the name, the last one in component order is kept.
    PlayMakerFSM[] pmFSMS = GetComponents<PlayMakerFSM>();
    foreach (PlayMakerFSM pmFSM in pmFSMS)
    {
        if (pmFSM.FsmName == "Block Table")
        {
            mPlayMakerFSM = pmFSM;
        }
    }

    }



	/// <summary>
	/// Stores the slot at its row-major index; a null slot leaves the current entry as it is.
	/// </summary>
	public void RegistryBlockSlot(BlockSlot blockSlot, int column, int row)
	{
		int index = columnSize * (row - 1) + (column - 1);
	    if (TotalSlotCount < index || 0 > index)
	    {
		    return;
	    }


		if (blockSlot != null)
		{
			slotList[index] = blockSlot;
		}
	}	
	
	
    /// <summary>
    /// Returns null for any cell off the board, which lets neighbour scans probe past the edges
    /// without their own bounds checks.
    /// </summary>
    public BlockSlot GetBlockSlot(int column, int row)
	{

        if (1 > column || columnSize < column || 1 > row || rowSize < row)
        {
            return null;
        }


	    int index = columnSize * (row - 1) + (column - 1);
	    if (TotalSlotCount < index || 0 > index)
	    {
		    return null;
	    }

        return slotList[index];
	}

    /// <summary>
    /// Null when the cell is off the board or has no registered slot; otherwise whatever tile the
    /// slot holds, which may be an inactive tile that the fall logic treats as a gap.
    /// </summary>
    public Block GetBlock(int column, int row)
    {
        var blockSlot = GetBlockSlot(column, row);
        if (blockSlot == null)
        {
            return null;
        }


        return blockSlot.block;

    }

    public void SetData(BlockSlot blockSlot, int shape)
    {
        if (blockSlot == null)
        {
            return ;
        }

        SetData(blockSlot.column,blockSlot.row,shape);
    }

    /// <summary>
    /// Writes the shape into DataTable and then copies it onto the tile in that cell, so data and
    /// visuals stay in step; off-board coordinates are ignored.
    /// </summary>
    public void SetData(int column, int row, int shape)
    {
        if (1 > column || columnSize < column || 1 > row || rowSize < row)
        {
            return;
        }


	    int index = columnSize * (row - 1) + (column - 1);
	    if (TotalSlotCount < index || 0 > index)
	    {
		    return;
	    }

        Data.SetData(column, row, shape);
        UpdateBlock(column, row);
    }

    /// <summary>
    /// Positions carry the column in x and the row in y, truncated to int. The swap is refused when
    /// either cell has no tile or its slot is locked; LockSlotLine locks the cells above an
    /// explosion until their fall starts, so swaps there are turned away.
    /// </summary>
    public void ChangeBlock(Vector2 vector1, Vector2 vector2)
    {
        Block blockA = GetBlock((int)vector1.x, (int)vector1.y);
        Block blockB = GetBlock((int)vector2.x, (int)vector2.y);
        
        if(blockA == null || blockB == null)
        {
            return;
        }
        if(blockA.Slot.IsLock || blockB.Slot.IsLock)
        {
            return ;
        }
        else 
        {

			StartCoroutine(CoroutineChangeBlock(vector1, vector2));
        }
    }

 
    /// <summary>
    /// Timings in seconds: mBlockArrangeTime is the tween length of each falling tile, and
    /// mBlockArrangeDelayTime is the wait before a fall starts and before the no-moves check.
    /// </summary>
    public static float mBlockArrangeTime = 0.22f;
    public static float mBlockArrangeDelayTime = 0.4f;

	public static float mBlockCheckDelayTime = 0.8f;


    /// <summary>
    /// Re-fetches both tiles and also requires a BlockController on each slot and both tiles
    /// active. ChangeBlockProcess starts its tweens in its constructor and raises OnFinished
    /// without a null check, so the handler has to be attached before the 0.15 s tweens end, as it
    /// is right after construction.
    /// </summary>
    IEnumerator CoroutineChangeBlock(Vector2 vector1, Vector2 vector2)
    {
        Block blockA = GetBlock((int)vector1.x, (int)vector1.y);
        Block blockB = GetBlock((int)vector2.x, (int)vector2.y);

        if (blockA!= null && blockA.Slot.GetComponent<BlockController>() != null && blockA.gameObject.activeSelf==true && blockB != null && blockB.Slot.GetComponent<BlockController>() != null && blockB.gameObject.activeSelf == true)
        {


            var changeBlockProcess = new ChangeBlockProcess(this, GetBlock((int)vector1.x, (int)vector1.y), GetBlock((int)vector2.x, (int)vector2.y));

            if (changeBlockProcess != null)
            {
                changeBlockProcess.OnFinished += ChangeBlockFinished;
            }
        }


        yield return null;
    }



    /// <summary>
    /// Orders tiles by ascending row; tiles in the same row compare equal, and List.Sort does not
    /// keep their relative order.
    /// </summary>
    private static int CompareByRow(Block a, Block b)
    {
        if(a.Slot.row > b.Slot.row)
        {
            return 1;
        }
        else if(a.Slot.row == b.Slot.row)
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Runs for both outcomes because bChange is not read, so a swap that was undone still sends
    /// both tiles through the explosion pass, tile A first.
    /// </summary>
    private void ChangeBlockFinished(bool bChange, ChangeBlockProcess info)
    {
        List<Block> blockList = new List<Block>(0);
        blockList.Add(info.BlockA);
        blockList.Add(info.BlockB);
        
        BeginExplode(blockList);
    }

    /// <summary>
    /// Returns the tile itself first, then each of its eight surrounding tiles that exist;
    /// off-board cells give null from GetBlock and are left out, so a corner tile yields 4 entries.
    /// </summary>
    private List<Block> GetNeighbor(Block block)
    {
        Vector2[] directionArray = new Vector2[]
                                    {
                                        new Vector2( 1, 0),
                                        new Vector2(-1, 0),

                                        new Vector2( 0, 1),
                                        new Vector2( 0,-1),

                                        new Vector2( 1, 1),
                                        new Vector2(-1,-1),

                                        new Vector2(-1, 1),
                                        new Vector2( 1,-1)
                                    };

        List<Block> neighborList = new List<Block>(0);

        neighborList.Add(block);

        int column = block.Slot.column;
        int row = block.Slot.row;

        foreach (var dir in directionArray)
        {
            Block b = GetBlock((int)(column + dir.x), (int)(row + dir.y));
            if (b != null)
            {
                neighborList.Add(b);
            }
	    }

        return neighborList;
    }

    private void BeginExplode(List<Block> blockList)
    {
        StartCoroutine(Coroutine_BeginExplode(blockList));
    }
  
    /// <summary>
    /// StartCoroutine runs a coroutine up to its first yield before returning, so each
    /// CheckExplodeBlock call has already filled explodeBlock when it is counted below, and this
    /// whole pass runs inside the BeginExplode call. Tiles above row 7 are not checked.
    /// </summary>
    IEnumerator Coroutine_BeginExplode(List<Block> blockList)
    {
        foreach (var block in blockList)
        {
            if (block.Slot.row <= 7)
            {
                CheckExplodeBlock(block);

            }
        }

        if (explodeBlock.Count > 0)
        {
            if (mPlayMakerFSM != null)
            {
                // The FSM receives the shape of the first collected tile before the explode event
                // is sent.
                FsmInt fsmExplodeShape = mPlayMakerFSM.FsmVariables.GetFsmInt("Data / Explode Shape");
                fsmExplodeShape.Value = explodeBlock[0].Shape;
                mPlayMakerFSM.SendEvent("Event / Explode");
            }

            if (scoreSystem != null )
            {
                scoreSystem.ConvertBlockIntoScore(explodeBlock);
            }

            if (hidenSystem != null )
            {
                hidenSystem.Combo();
            }

            PlaySound_BlockPang();

            // A pass of more than 3 tiles grants one jewel and plays that tile's voice line.
            if (explodeBlock.Count > 3)
            {
                SingletonMonoBehaviour<GameInfo>.Instance.AddJewel(1);
                explodeBlock[0].PlayVoice();
            }

            // Once the combo reaches mHiddenCount, the first swapped block and its up-to-eight
            // neighbours are added to the blast, save those already in it.
            if (hidenSystem.GetCombo() >= mHiddenCount)
            {
                explodeBlock.AddRange(GetNeighbor(blockList[0]).FindAll(b => !explodeBlock.Contains(b)));
            }


            // Lowest rows first, so the delayed falls are scheduled in that order: the fall from
            // the lowest gap in a column starts first and marks the cells it fills, and a later
            // fall in that column returns early when it meets a mark above its own row.
            explodeBlock.Sort(CompareByRow);

            foreach (var block in explodeBlock)
            {
                if (block != null)
                {
                    // Locks this cell and every cell above it up to row 7 so no swap lands there
                    // before the fall; CoroutineArrangeBlock unlocks them when the delay ends.
                    LockSlotLine(block.Slot.column, block.Slot.row);

                    block.Explode();



                    ArrangeBlock(block.Slot.column, block.Slot.row, mBlockArrangeDelayTime);


                }
            }
        }
        else 
        {


         Debug.Log("Check Finished");

		        // No line formed. The no-moves check starts only when no fall is still running;
		        // otherwise the last finishing fall triggers an explosion pass that reaches this
		        // branch again once the board settles.
		        if(mArrangeCount <= 0)
	            {
LastCheckBlockInTable(mBlockArrangeDelayTime);
}

        }



        // explodeBlock is shared by every pass, so it is emptied here, before the coroutine
        // yields, and the next pass starts from an empty list.
        explodeBlock.Clear();




        yield return null;
    }

    private void ExplodeBlock(List<Block> blockList)
    {
        StartCoroutine(Coroutine_ExplodeBlock(blockList));
    }

    /// <summary>
    /// Explosion pass for tiles that just landed after a fall. It follows the swap pass but does
    /// not notify the FSM, grant jewels or apply the hidden-combo blast, so chain reactions only
    /// score and fall again.
    /// </summary>
    IEnumerator Coroutine_ExplodeBlock(List<Block> blockList)
    {
        foreach (var block in blockList)
        {
            if (block.Slot.row <= 7)
            {
                CheckExplodeBlock(block);

            }
        }
        if (explodeBlock.Count > 0)
        {

            if (scoreSystem != null)
            {
                scoreSystem.ConvertBlockIntoScore(explodeBlock);
            }

            PlaySound_BlockPang();

            if (explodeBlock.Count > 3)
            {
                explodeBlock[0].PlayVoice();
            }


            explodeBlock.Sort(CompareByRow);

            foreach (var block in explodeBlock)
            {
                if (block != null)
                {
                    LockSlotLine(block.Slot.column, block.Slot.row);

                    block.Explode();

                    ArrangeBlock(block.Slot.column, block.Slot.row, mBlockArrangeDelayTime);


                }
            }
        }
        else
        {

	        if(mArrangeCount <= 0)
            {
            LastCheckBlockInTable(mBlockArrangeDelayTime);
             Debug.Log("Check Finished");
            }
        }



        explodeBlock.Clear();




        yield return null;
    }


    private void PlaySound_BlockPang()
    {
        AudioObject ao = AudioController.Play("Block Pang");
        if (ao != null)
        {
            // Pitch rises by 0.05 per combo from 0.7 and is clamped to 0.7 to 1.5: combo 4 gives
            // 0.9, and combo 16 or more gives 1.5.
            ao.pitch = Mathf.Clamp((float)(0.7 + 0.05 * comboSystem.nCombo), 0.7f, 1.5f);
        }
    }

    /// <summary>
    /// Tiles collected by the current explosion pass, without duplicates; filled by
    /// Coroutine_CheckExplodeBlock and cleared at the end of each pass.
    /// </summary>
    List<Block> explodeBlock = new List<Block>(0);

    private void CheckExplodeBlock(Block aBlock1)
    {
        StartCoroutine(Coroutine_CheckExplodeBlock(aBlock1));
    }

    /// <summary>
    /// Uses a fresh ExplodeCheckProcess for one tile and merges its lines into explodeBlock. A tile
    /// lying in both a row line and a column line appears twice in ExplodeList, and the Contains
    /// test keeps one copy.
    /// </summary>
    IEnumerator Coroutine_CheckExplodeBlock(Block aBlock1)
    {
        ExplodeCheckProcess explodeProcess = new ExplodeCheckProcess(this);
        if (explodeProcess != null)
        {

            explodeProcess.RegistryExplodeBlock(aBlock1.Slot.column, aBlock1.Slot.row);

            if (explodeProcess.IsExplode())
            {
                foreach (var block in explodeProcess.ExplodeList)
                {
                    if (block != null)
                    {
                         if (!explodeBlock.Contains(block))
                        {
                            explodeBlock.Add(block);
                        }
                    }
                }

            }


        }
            yield return null;
    }

    private void LastCheckBlockInTable(float delay)
    {
        StartCoroutine(Coroutine_LastCheckBlockInTable(delay));
    }

    /// <summary>
    /// After the delay, looks for any cell that could form a line with one move; if there is none,
    /// the whole board is exploded and refilled.
    /// </summary>
    IEnumerator Coroutine_LastCheckBlockInTable(float delay)
    {

        yield return new WaitForSeconds(delay);



        
	var checkBlock = CheckMatchBlockInTable();
        Debug.Log(String.Format("LastCheckBlockInTable with checkBlock is [{0}]", checkBlock));


        if (checkBlock == null)
        {
            DestroyBlockInTable();
        }

        yield return null;
    }


    /// <summary>
    /// Falls are counted where they start, in CoroutineArrangeBlock and CoroutineArrangeAll, and
    /// the count drops in ArrangeProcessFinished.
    /// </summary>
    int mArrangeCount;

    private void ArrangeBlock(int column, int row, float delay)
    {
        StartCoroutine(CoroutineArrangeBlock(column, row, delay));
    }

    /// <summary>
    /// Waits, then unlocks the cells from this row up and tries a fall from here; the unlock
    /// happens even when the fall is skipped.
    /// </summary>
    IEnumerator CoroutineArrangeBlock(int column, int row, float delay)
    {
	    yield return new WaitForSeconds(delay);
        

        UnlockSlotLine(column, row);

        var arrangeProcess = new ArrangeProcess(this, column, row);
        if (arrangeProcess.bIsArrangeBlock)
        {
            // mArrangeCount counts falls that are still running. It goes back down in
            // ArrangeProcessFinished. A process that moves no tile never finishes, so it is not
            // counted.
            mArrangeCount ++;
            arrangeProcess.OnFinished += ArrangeProcessFinished;
        }
        yield return null;
    }

    /// <summary>
    /// Detaches the handler, counts the fall as done and runs an explosion pass on the tiles that
    /// landed, which can chain into more falls.
    /// </summary>
    void ArrangeProcessFinished(ArrangeProcess info,  List<Block> ArrangeBlockList)
    {
        info.OnFinished -= ArrangeProcessFinished;
        mArrangeCount --;

        ExplodeBlock(ArrangeBlockList);
    }

    


    /// <summary>
    /// Cells above the board are skipped because GetBlockSlot returns null for them.
    /// </summary>
    void LockSlotLine(int column, int row)
    {
        for (int r = row; r <= 7; r++)
        {
            LockSlot(column, r);
        }
    }

    void UnlockSlotLine(int column, int row)
    {
        for (int r = row; r <= 7; r++)
        {
            UnLockSlot(column, r);
        }
    }

	void LockSlot(int column,int row)
	{
		BlockSlot blockSlot = GetBlockSlot(column, row);
		if( blockSlot != null )
			blockSlot.Lock();
	}

	void UnLockSlot(int column,int row)
	{
		BlockSlot blockSlot = GetBlockSlot(column, row);
		if( blockSlot != null )
			blockSlot.UnLock();
	}


    /// <summary>
    /// Scans from the given row up to rowSize and, for each cell whose data is 0, clears its mark
    /// and gives it a random shape.
    /// </summary>
    void SpawnBlock(int column, int row)
    {
        for (int r = row; r <= rowSize; r++)
        {
            if (Data.GetData(column, r) == 0)
            {
                Data.UnMark(column, r);

                SetData(column, r, RandomShape(column, r));
            }


        }
    }

    /// <summary>
    /// True only if every offset cell (column - x, row - y) already holds the shape of (column,
    /// row) and its slot has a BlockController. An inactive tile there fails at once. The shape
    /// test comes first in the ||, so the slot lookup runs only after the shapes match.
    /// </summary>
    bool CheckPositionList(int column, int row, List<Vector2> checkList)
    {
        int shape0 = Data.GetData(column, row);
        int shape = 0;

        foreach (Vector2 v in checkList)
        {
            Block b = GetBlock((int)(column - v.x), (int)(row - v.y));
            if(b!=null && !b.gameObject.activeSelf)
            {
                return false;
            }
            shape = Data.GetData((int)(column - v.x), (int)(row - v.y));
            if (shape != shape0 || !GetBlockSlot((int)(column - v.x), (int)(row - v.y)).GetComponent< BlockController>())
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Asks whether the tile at (column, row) could complete a line with one move. Each offset pair
    /// names two cells that must already hold its shape. Offsets (-1,+1),(+1,+1) test (column+1,
    /// row-1) and (column-1, row-1), so moving this tile into (column, row-1) would sit it between
    /// them. Offsets (0,+2),(0,+3) test the two cells below that spot for a vertical line.
    /// </summary>
    bool CheckMatchBlock(int column, int row)
    {
        Block block = GetBlock(column, row);

        if(block!=null &&!block.gameObject.activeSelf)
        {
            return false;
        }



        int shape0 = Data.GetData(column, row);

        List<Vector2> checkList = new List<Vector2>(0);
        checkList.Clear();
        checkList.Add(new Vector2(-1, +1));
	    checkList.Add(new Vector2(+1, +1));
	    if (CheckPositionList(column, row, checkList))
	    {
		    return true;
	    }
        checkList.Clear();
        checkList.Add(new Vector2(0, +2));
        checkList.Add(new Vector2(0, +3));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+1, +1));
        checkList.Add(new Vector2(+1, +2));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, +1));
        checkList.Add(new Vector2(-1, +2));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+1, +1));
        checkList.Add(new Vector2(+1, -1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+2, 0));
        checkList.Add(new Vector2(+3, 0));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+1, +1));
        checkList.Add(new Vector2(+2, +1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+1, -1));
        checkList.Add(new Vector2(+2, -1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, -1));
        checkList.Add(new Vector2(+1, -1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(0, -2));
        checkList.Add(new Vector2(0, -3));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(+1, -1));
        checkList.Add(new Vector2(+1, -2));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, -1));
        checkList.Add(new Vector2(-1, -2));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, +1));
        checkList.Add(new Vector2(-1, -1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-2, 0));
        checkList.Add(new Vector2(-3, 0));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, +1));
        checkList.Add(new Vector2(-2, +1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

        checkList.Clear();
        checkList.Add(new Vector2(-1, -1));
        checkList.Add(new Vector2(-2, -1));
        if (CheckPositionList(column, row, checkList))
        {
            return true;
        }

	    return false;
    }



    /// <summary>
    /// Scans rows 6 down to 2, then row 7, then row 1, each from left to right, and returns the
    /// first tile that has a move; null means no move anywhere. This order decides which tile
    /// FindMatchBlock hints.
    /// </summary>
    private Block CheckMatchBlockInTable()
    {
        const int firstRow = 6;
        for (int r = firstRow; r >= 2; r--)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                if (CheckMatchBlock(c, r))
                {
                    return GetBlock(c, r);
                }
            }
        }


        const int secondRow = 7;
        for (int r = secondRow; r >= secondRow; r--)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                if (CheckMatchBlock(c, r))
                {
                    return GetBlock(c, r);
                }
            }
        }


        const int lastRow = 1;
        for (int r = lastRow; r >= 1; r--)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                if (CheckMatchBlock(c, r))
                {
                    return GetBlock(c, r);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Shows a hint on the first movable tile; the FSM gets that tile and a hint event only while
    /// it is in its Listener state.
    /// </summary>
    public void FindMatchBlock()
    {
        var checkBlock = CheckMatchBlockInTable();

        if (checkBlock != null)
        {
            checkBlock.ShowHint();

            if (mPlayMakerFSM != null && mPlayMakerFSM.ActiveStateName == "Listener")
            {
                var fsmGameObject = mPlayMakerFSM.FsmVariables.GetFsmGameObject("Data (GameObject) / Hint Block");
                if (fsmGameObject != null)
                    fsmGameObject.Value = checkBlock.gameObject;

                mPlayMakerFSM.Fsm.Event("Event / Hint");
            }


        }
        else
        {
            Debug.Log("Not Found");
        }




    }

    /// <summary>
    /// Explodes every tile from the top row down, then refills each column. GetBlock is not
    /// null-checked here, so every cell needs a registered slot with a tile.
    /// </summary>
    private void DestroyBlockInTable()
    {
        Debug.Log("DestoryBlockInTable");
        for (int r = 7; r >= 1; r--)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                var block = GetBlock(c, r);

                block.Explode();
            }
        }

        ArrangeAll();
    }

    private void ArrangeAll()
    {
        StartCoroutine(CoroutineArrangeAll());
    }

    /// <summary>
    /// After half a second, starts a fall from row 1 in every column so each column drops from its
    /// lowest gap; each fall that moves a tile is counted in mArrangeCount.
    /// </summary>
    IEnumerator CoroutineArrangeAll()
    {
        yield return new WaitForSeconds(.5f);

        for (int c = 1; c <= columnSize; c++) 
        {
            var arrangeProcess = new ArrangeProcess(this, c, 1);
            if (arrangeProcess.bIsArrangeBlock)
            {
                mArrangeCount ++;
                arrangeProcess.OnFinished += ArrangeProcessFinished;

            }
        }
        yield return null;
    }

    /// <summary>
    /// Picks from shapes 1 to 6, dropping any shape that already fills both cells on one side in
    /// the same row or column, so the new tile never extends such a pair into three. Example: if
    /// (column-1,row) and (column-2,row) are both 4, then 4 is removed. At most four shapes are
    /// removed, so at least two remain; a pair matching on 0, or on any value outside 1 to 6,
    /// removes nothing.
    /// </summary>
    private int RandomShape(int column,int row)
    {
        List<int> shapeList = new List<int>();
        for (int index = 0; index < 6; index++)
        {
            shapeList.Add(index + 1);
        }

        if (Data.GetData(column - 1, row) == Data.GetData(column - 2, row))
        {
            shapeList.Remove(Data.GetData(column - 1, row));
        }

        if (Data.GetData(column + 1, row) == Data.GetData(column + 2, row))
        {
            shapeList.Remove(Data.GetData(column + 1, row));
        }

        if (Data.GetData(column, row - 1) == Data.GetData(column, row - 2))
        {
            shapeList.Remove(Data.GetData(column, row - 1));
        }

        if (Data.GetData(column, row + 1) == Data.GetData(column, row + 2))
        {
            shapeList.Remove(Data.GetData(column, row + 1));
        }

        int randVal = UnityEngine.Random.Range(0, shapeList.Count);

        return shapeList[randVal];
    }

    private void UpdateBlock(int column, int row)
    {
        var block = GetBlock(column, row);

        if (block != null)
        {
            block.Shape = Data.GetData(column, row);
        }
    }

    /// <summary>
    /// Rerolls every cell row by row; SetData already calls UpdateBlock, so the explicit call
    /// repeats that work.
    /// </summary>
    private void NewBlockData()
    {
        for (int r = 1; r <= rowSize; r++)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                SetData(c,r,RandomShape(c,r));
                UpdateBlock(c,r);
            }
        }
    }

    /// <summary>
    /// Plays the twinkle effect on every active tile of the given shape, all within one frame.
    /// </summary>
    private IEnumerator PlayTwinkleBlock(int shape)
    {
        Block block = null;
        for (int r = 1; r <= rowSize; r++)
        {
            for (int c = 1; c <= columnSize; c++)
            {
                block = GetBlock(c, r);
                if (block != null && block.gameObject.activeSelf && shape == block.Shape)
                {
                    block.PlayTwinkleEffect();
                }
            }
        }
        yield return null;
    }



	public bool bDebugMode;
    /// <summary>
    /// Debug buttons appear only when bDebugMode is set: one destroys and refills the board, one
    /// shows a hint, and one logs the data and mark tables.
    /// </summary>
    void OnGUI()
    {
        if (bDebugMode)
        {
            if (GUI.Button(new Rect(10, 10, 100, 30), "Explode"))
            {
                DestroyBlockInTable();
            }

            if (GUI.Button(new Rect(10, 45, 100, 30), "Hint"))
            {
                FindMatchBlock();
            }

                        if (GUI.Button(new Rect(10, 80, 100, 30), "DataView"))
                        {
                            Data.DebugTableData();
                            Data.DebugTableMark();
                        }


        }
    }


    /// <summary>
    /// Combo level at which the swap pass also blasts the neighbourhood of the first swapped tile.
    /// </summary>
    public int mHiddenCount = 5;
    /// <summary>
    /// Animates one swap. Both cells stay marked while the tiles move, so explosion checks and
    /// falls stop at them; nChangedCount counts the two tween ends before the result is judged.
    /// </summary>
    private class ChangeBlockProcess
    {
        Block _blockA;
        public Block BlockA{get { return _blockA; }}
        Block _blockB;
        public Block BlockB { get { return _blockB; } }

        BlockTable _table;

// Delegate
        public delegate void EventFinished(bool bChange, ChangeBlockProcess info);

        public event EventFinished OnFinished;
// Delegate


        public ChangeBlockProcess(BlockTable table, Block blockA, Block blockB)
        {
            _table = table;
            Change(blockA, blockB);
                    }

        private int nChangedCount;
        void Change(Block blockA, Block blockB)
        {

            _blockA = blockA;
            _blockB = blockB;

            if (_blockA != null && _blockB != null)
            {
                nChangedCount = 0;
                _table.Data.Mark(_blockA.Slot.column, _blockA.Slot.row);
                _table.Data.Mark(_blockB.Slot.column, _blockB.Slot.row);

                BlockAnimManager.Instance.PlayMovingBlock(_blockA, _blockB.Slot, 0.15f).onFinished += ChangeFinished;
                BlockAnimManager.Instance.PlayMovingBlock(_blockB, _blockA.Slot, 0.15f).onFinished += ChangeFinished;

            }

        }

        /// <summary>
        /// Each tween end detaches its own handler. The second one decides: if either tile's cell
        /// now lies in a line of three, the marks are cleared and OnFinished reports true;
        /// otherwise the tiles swap back.
        /// </summary>
        void ChangeFinished(UITweener tweener)
        {
            tweener.onFinished -= ChangeFinished;

            nChangedCount ++;

            if (nChangedCount >= 2)
            {

                nChangedCount = 0;

                if (CheckPosition3X3(_blockA.Slot.column, _blockA.Slot.row) || CheckPosition3X3(_blockB.Slot.column, _blockB.Slot.row))
                {
                    _table.Data.UnMark(_blockA.Slot.column, _blockA.Slot.row);
                    _table.Data.UnMark(_blockB.Slot.column, _blockB.Slot.row);
                    OnFinished(true, this);
                }
                else
                {

                    ReverseBlock();

                }





            }
            
        }

        /// <summary>
        /// Counts same-shape tiles up to two steps each way, first vertically and then
        /// horizontally, stopping at a different shape or a slot without a BlockController; 3 or
        /// more on either axis is a line. Example: the same shape at row-1 and row+1 gives 1 + 1 +
        /// 1 = 3, which is true. Marks are not consulted here.
        /// </summary>
        public bool CheckPosition3X3(int column, int row)
        {
            int shape0 = _table.Data.GetData(column, row);
            int shape = 0;

            int count = 0;


            count = 1;

            for (int r = 1; r <= 3 - 1; r++)
            {
                shape = _table.Data.GetData(column, row - r);
                if (shape != shape0 || !_table.GetBlockSlot(column, row - r).GetComponent<BlockController>())
                {
                    break;
                }

                count++;
            }

            for (int r = 1; r <= 3 - 1; r++)
            {
                shape = _table.Data.GetData(column, row + r);
                if (shape != shape0 || !_table.GetBlockSlot(column, row + r).GetComponent<BlockController>())
                {
                    break;
                }

                count++;
            }

            if (count >= 3)
            {
                return true;
            }


            count = 1;

            for (int r = 1; r <= 3 - 1; r++)
            {
                shape = _table.Data.GetData(column - r, row);
                if (shape != shape0 || !_table.GetBlockSlot(column - r, row).GetComponent<BlockController>())
                {
                    break;
                }

                count++;
            }

            for (int r = 1; r <= 3 - 1; r++)
            {
                shape = _table.Data.GetData(column + r, row);
                if (shape != shape0 || !_table.GetBlockSlot(column + r, row).GetComponent <BlockController>())
                {
                    break;
                }

                count++;
            }

            if (count >= 3)
            {
                return true;
            }



            return false;
        }
        
        /// <summary>
        /// Plays the same two tweens again, but with the reverse handler; nChangedCount starts
        /// again from 0.
        /// </summary>
        void ReverseBlock()
        {

            if (_blockA != null && _blockB != null)
            {
                nChangedCount = 0;
                _table.Data.Mark(_blockA.Slot.column, _blockA.Slot.row);
                _table.Data.Mark(_blockB.Slot.column, _blockB.Slot.row);

                BlockAnimManager.Instance.PlayMovingBlock(_blockA, _blockB.Slot, 0.15f).onFinished += ReverseBlockFinished;
                BlockAnimManager.Instance.PlayMovingBlock(_blockB, _blockA.Slot, 0.15f).onFinished += ReverseBlockFinished;

            }

        }
        
        /// <summary>
        /// OnFinished(false) is raised before the two cells are unmarked, and the handler's
        /// explosion checks run inside that call, so they still see both cells marked.
        /// </summary>
        void ReverseBlockFinished(UITweener tweener)
        {
            tweener.onFinished -= ReverseBlockFinished;

            nChangedCount ++;

            if (nChangedCount >= 2)
            {
                nChangedCount = 0;
                OnFinished(false, this);

                _table.Data.UnMark(_blockA.Slot.column, _blockA.Slot.row);
                _table.Data.UnMark(_blockB.Slot.column, _blockB.Slot.row);
            }
        }
    }

    /// <summary>
    /// Collects the lines through one cell. Row and column runs are gathered separately, and
    /// IsExplode moves a run into ExplodeList only when it holds 3 or more tiles.
    /// </summary>
    private class ExplodeCheckProcess
    {

        BlockTable _table;
        public List<Block> ExplodeList = new List<Block>(0);
        List<Block> RowList = new List<Block>(0);
        List<Block> ColumnList = new List<Block>(0);

        public ExplodeCheckProcess(BlockTable table)
        {
            _table = table;
        }


        /// <summary>
        /// The same two-step scan as CheckPosition3X3, but it also stops at marked cells and
        /// records tiles. The centre tile joins a run only when its count reaches 3, so a short run
        /// leaves at most one tile in its list and IsExplode drops it. Example: the same shape at
        /// column-1, column+1 and column+2 gives a count of 4, so RowList ends with 4 tiles.
        /// </summary>
        public void RegistryExplodeBlock(int column, int row)
        {
            int shape0 = _table.Data.GetData(column, row);
            int shape = 0;

            int count = 1;

            for (int r = 1; r <= 3 - 1; r++)
            {
                if(_table.Data.IsMark(column, row - r))
                {
                    break;
                }
                shape = _table.Data.GetData(column, row - r);
                if (shape != shape0 || !_table.GetBlockSlot(column, row - r).GetComponent< BlockController>())
                {
                    break;
                }

                AddColumn(_table.GetBlock(column, row - r));

                count++;
            }

            for (int r = 1; r <= 3 - 1; r++)
            {
                if(_table.Data.IsMark(column, row + r))
                {
                    break;
                }
                shape = _table.Data.GetData(column, row + r);
                if (shape != shape0 || !_table.GetBlockSlot(column, row + r).GetComponent <BlockController>())
                {
                    break;
                }

                AddColumn(_table.GetBlock(column, row + r));

                count++;
            }

            if (count >= 3)
            {
                AddColumn(_table.GetBlock(column, row));
            }


            count = 1;

            for (int r = 1; r <= 3 - 1; r++)
            {
                if(_table.Data.IsMark(column - r, row))
                {
                    break;
                }
                shape = _table.Data.GetData(column - r, row);
                if (shape != shape0 || !_table.GetBlockSlot(column - r, row).GetComponent< BlockController>())
                {
                    break;
                }

                AddRow(_table.GetBlock(column - r, row));

                count++;
            }

            for (int r = 1; r <= 3 - 1; r++)
            {
                if(_table.Data.IsMark(column + r, row))
                {
                    break;
                }
                shape = _table.Data.GetData(column + r, row);
                if (shape != shape0 || !_table.GetBlockSlot(column + r, row).GetComponent<BlockController>())
                {
                    break;
                }

                AddRow(_table.GetBlock(column + r, row));

                count++;
            }

            if (count >= 3)
            {
                AddRow(_table.GetBlock(column, row));
            }
        }


        private void AddRow(Block block)
        {
            if(block != null)
            {
                if(!RowList.Contains(block))
                {
                    RowList.Add(block);
                }
            }
        }
        private void AddColumn(Block block)
        {
            if(block != null)
            {
                if(!ColumnList.Contains(block))
                {
                    ColumnList.Add(block);
                }
            }
        }


        /// <summary>
        /// Must follow RegistryExplodeBlock. It empties both run lists, so a second call adds
        /// nothing but still reports on the ExplodeList it already holds.
        /// </summary>
        public bool IsExplode()
        {
            if (RowList.Count >= 3)
            {
                ExplodeList.AddRange(RowList);               
            }
            RowList.Clear();

            if (ColumnList.Count >= 3)
            {
                ExplodeList.AddRange(ColumnList);
            }
            ColumnList.Clear();

            if (ExplodeList.Count >= 3)
            {
                return true;
            }

            return false;
        }

        private void ExplodeAll()
        {
            foreach (var block in ExplodeList)
            {
                if (block != null)
                {
                    block.Explode();
                }
            }
        }
    }

    /// <summary>
    /// Drops the tiles of one column into the gaps at or above a start row. The constructor runs
    /// the first pass; bIsArrangeBlock tells the caller whether any tile moved.
    /// </summary>
    private class ArrangeProcess
    {
        BlockTable _table;

        public int nColumn;
        int nRow;

        int nArrangeBlockCount;

        public bool bIsArrangeBlock;

        List<Block> ArrangeBlockList = new List<Block>(0);


// Delegate
        public  event EventFinished OnFinished;
        public delegate void EventFinished(ArrangeProcess info, List<Block> ArrangeBlockList);
// Delegate


        public ArrangeProcess(BlockTable table, int column, int row)
        {
            _table = table;

            nColumn = column;
            nRow = row;

            ArrangeBlock();
        }
        
        
        
        /// <summary>
        /// Shortcut to the owning table's DataTable.
        /// </summary>
        DataTable Data
	    {
		    get
		    {
			    return _table.Data;
		    }
	    }
        
        private void ArrangeBlock()
        {
            Block block = null;
            int nMarkRow = 0;
            bool bMarkSpace = false;

            nArrangeBlockCount = 0;

            // If any cell above the gap is still marked, the column is still moving, so this fall
            // is skipped. Its OnFinished never fires, so bIsArrangeBlock stays false.
            for (int r = nRow + 1; r <= _table.rowSize; r++)
            {
                if (Data.IsMark(nColumn, r))
                {
                    return;
                }
            }

            // Walks upward and skips marked cells. The first inactive tile sets nMarkRow, the
            // lowest empty row; each active tile found after that moves down to nMarkRow, marks
            // that cell as its destination, and then nMarkRow steps up. Example: with nRow 2 and
            // rows 2 and 3 empty, the tiles at rows 4, 5, 6 and 7 move to rows 2, 3, 4 and 5, so
            // nArrangeBlockCount is 4.
            for (int r = nRow; r <= _table.rowSize; r++)
            {
                if (Data.IsMark(nColumn, r))
                {
                    continue;
                }

                // GetBlock is not null-checked, so every cell in the column needs a registered
                // slot with a tile.
                block = _table.GetBlock(nColumn, r);
	            

				if (block.gameObject.activeSelf == false && bMarkSpace == false)
                {
                    nMarkRow = r;
                    bMarkSpace = true;
                }

	            if (block.gameObject.activeSelf == true)
                {
                    if (bMarkSpace == true)
                    {
                        if (r != nMarkRow)
                        {
                            nArrangeBlockCount++;
                            bIsArrangeBlock = true;
                            Data.Mark(nColumn, nMarkRow);
                            block.Moving(_table.GetBlockSlot(block.Slot.column, nMarkRow),mBlockArrangeTime).onFinished += ArrangeBlockFinished;

                        }
                        nMarkRow++;
                    }
                }
            }
        }

        /// <summary>
        /// Each landed tile unmarks the cell its slot now reports and joins ArrangeBlockList, which
        /// keeps growing across repeated passes and is what OnFinished hands on.
        /// </summary>
        private void ArrangeBlockFinished(UITweener tweener)
        {
            tweener.onFinished -= ArrangeBlockFinished;

            nArrangeBlockCount--;

            Block block = tweener.GetComponent<Block>();
            if (block != null)
            {
                Data.UnMark(block.Slot.column, block.Slot.row);
                ArrangeBlockList.Add(_table.GetBlock(block.Slot.column, block.Slot.row));
		        // When the last tile in this pass lands, SpawnBlock refills the spawn row 8 above
		        // the board. Any cell still at 0 starts another fall pass, and OnFinished fires
		        // only after the whole column holds data.
		        if (nArrangeBlockCount <= 0)
                {
                    _table.SpawnBlock(block.Slot.column, 8);

                    for (int r = 1; r <= _table.rowSize; r ++)
                    {
                        if (Data.GetData(nColumn, r) == 0)
                        {
                            nRow = r;
                            ArrangeBlock();
                            return;
                        }
                    }

                    if(OnFinished!=null)
                        OnFinished(this, ArrangeBlockList);

                }
            }
        }
        
    }
}
