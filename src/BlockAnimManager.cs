/*
 * Animates a block moving to another slot. It spawns a pooled copy at the block's position, clears
 * the source slot's data at once and tweens the copy to the target slot. When the tween finishes
 * it writes the copy's shape into the target slot and despawns the copy. The target slot keeps its
 * old data until the tween ends. It is reached as a singleton that is found in the scene or
 * created on demand.
 */
using UnityEngine;

using PathologicalGames;

public class BlockAnimManager : MonoBehaviour {

	// Singleton
    private static BlockAnimManager s_sharedManager;

    public static BlockAnimManager Instance
    {
        get
        {
            if (s_sharedManager == null)
            {
                s_sharedManager = FindObjectOfType(typeof(BlockAnimManager)) as BlockAnimManager;
            }

            if (s_sharedManager == null)
            {
                // A manager created here has no BlockPrefab or BlockTable assigned unless they are
                // set later.
                GameObject singleton = new GameObject("BlockManager");
                s_sharedManager = singleton.AddComponent(typeof(BlockAnimManager)) as BlockAnimManager;
            }

            return s_sharedManager;
        }
    }

    /// <summary>
    /// Raises the application quit event.
    /// </summary>
    void OnApplicationQuit()
    {
        // Drops the static reference on quit so Instance does not return a stale object.
        s_sharedManager = null;
    }

	public GameObject	BlockPrefab;
	public BlockTable	_blockTable	= null;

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
            // Looks only on this manager's own GameObject.
            _blockTable = GetComponent<BlockTable>();
        }
        return _blockTable;
    }

    private Block InstantiateMoveBlock(Block block)
    {
        GameObject blockGameObject = PoolManager.Pools["Effect"].Spawn(BlockPrefab.transform, block.transform.position, Quaternion.identity).gameObject;
        Block blockScript = blockGameObject.GetComponent<Block>();
        // The Shape setter activates the copy and gives it the same sprite as the source block.
        blockScript.Shape = block.Shape;
        return blockScript;
    }

    public TweenPosition PlayMovingBlock(Block block, BlockSlot slot, float duration)
    {
        Block movedBlock = InstantiateMoveBlock(block);
        // The copy remembers its destination, which MovingBlockFinished reads to write the data.
        movedBlock.Slot = slot;
        // The source is emptied before the tween starts, so the original block hides while the
        // copy travels.
        blockTable.SetData(block.Slot, 0);

        TweenPosition tween = TweenPosition.Begin(movedBlock.gameObject, duration, slot.transform.position);
        if (tween != null)
        {
            tween.method = UITweener.Method.EaseInOut;
            tween.onFinished += new UITweener.OnFinished(MovingBlockFinished);
            // Reset and then Play(true) restart the tween forward from the copy's spawn position.
            tween.Reset();
            tween.Play(true);
        }
        return tween;
    }

    void MovingBlockFinished(UITweener tweener)
    {
        tweener.onFinished -= new UITweener.OnFinished(MovingBlockFinished);

        Block movedBlock = tweener.GetComponent<Block>();
        if (movedBlock != null)
        {
            // Slot here is the target set in PlayMovingBlock, so the shape lands at the
            // destination.
            blockTable.SetData(movedBlock.Slot, movedBlock.Shape);
        }

        Transform destroyTransform = tweener.transform;
        PoolManager.Pools["Effect"].Despawn( destroyTransform );
    }
}
