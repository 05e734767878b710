/*
 * Drives one game block that shows a numbered shape inside a slot. A nonzero shape picks the
 * "Block_NN" sprite and activates the object, and shape 0 hides it. Pick and UnPick switch between
 * the plain sprite and the "(S)" variant and toggle the optional select child. Moving hands the
 * animation to BlockAnimManager, which moves a pooled copy and writes the table data itself.
 * Explode plays a pooled effect and, after a delay, clears this block's slot through
 * BlockTable.SetData. Child sprites and the parent slot are looked up lazily and cached.
 */
using UnityEngine;
using System.Collections;

using PathologicalGames;

public class Block : MonoBehaviour {

    /// <summary>
    /// Either assigned through the Slot setter, as BlockAnimManager does for moving copies, or
    /// found on the parent transform on first read.
    /// </summary>
    private BlockSlot       _slot;
    private int             nShape;

    private tk2dSprite      _sprite;
    private tk2dSprite      _select;

    // FX
    public GameObject       ExplodeEffectPrefab = null;
    private GameObject      ExplodeEffectGo = null;
    public GameObject       TwinkleEffectPrefab = null;
    private GameObject      TwinkleEffectGo = null;

    public GameObject       HintEffect;

    private bool bIsMoving = false;
    private bool bIsExplode = false;

    public tk2dSprite Sprite
    {
        get
        {
            return GetSprite();
        }
    }

    private tk2dSprite GetSprite()
    {
        if (_sprite == null)
        {
            // The lookup runs once and the result is cached; a child named "Shape" carrying a
            // tk2dSprite is expected.
            _sprite = gameObject.transform.FindChild("Shape").GetComponent<tk2dSprite>();
        }
        return _sprite;
    }

    public tk2dSprite SelectSprite
    {
        get
        {
            return GetSelectSprite();
        }
    }

    private tk2dSprite GetSelectSprite()
    {
        if (_select == null)
        {
            // The select child is optional, so every caller checks SelectSprite for null before
            // using it.
            Transform selectTransform = gameObject.transform.FindChild("Sprite (Select)");
            if (selectTransform != null)
                _select = selectTransform.GetComponent<tk2dSprite>();
        }
        return _select;
    }

    public int Shape
    {
        get
        {
            return nShape;
        }
        set
        {
            SetShape(value);
        }
    }

    private void SetShape(int shape)
    {
        nShape = shape;

        // Any nonzero shape takes this branch and resets the tint and hint, so a block reused from
        // the pool or the table starts from a clean look.
        if (nShape != 0)
        {
            Sprite.color = Color.white;
            HideHint();

        	string spriteName = "Block_01";
        	// "d2" pads to two digits, so shape 3 gives "Block_03" and shape 12 gives "Block_12".
        	spriteName = string.Format("Block_{0}", nShape.ToString("d2"));
        	Sprite.SetSprite(spriteName);
            // Reactivates a block hidden earlier by shape 0; this also runs OnEnable, which clears
            // a leftover twinkle effect.
            gameObject.SetActive(true);

            if (SelectSprite != null)
            {
                SelectSprite.gameObject.SetActive(false);
            }

            bIsExplode = false;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public BlockSlot Slot
    {
        get
        {
            return GetSlot();
        }
        set
        {
            _slot = value;
        }
    }

    private BlockSlot GetSlot()
    {
        // Falls back to the parent only while nothing is cached, so a slot set explicitly is never
        // overwritten.
        if (_slot == null && transform.parent != null)
        {
            _slot = transform.parent.GetComponent<BlockSlot>();
        }
        return _slot;
    }

    // Use this for initialization
    void Start() {
        Transform hintTransform = transform.FindChild("FX_Hint (Block)");
        if (hintTransform != null)
        {
            HintEffect = hintTransform.gameObject;
            if (HintEffect != null)
            {
                HintEffect.SetActive(false);
            }
        }

        if (SelectSprite != null)
        {
            SelectSprite.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update() {

    }

    void OnEnable()
    {
        // Returns a twinkle effect from an earlier PlayTwinkleEffect to the "Effect" pool if it is
        // still spawned, so a reactivated block does not leave one behind.
        if (TwinkleEffectGo != null && PoolManager.Pools["Effect"].IsSpawned(TwinkleEffectGo.transform))
        {
            PoolManager.Pools["Effect"].Despawn(TwinkleEffectGo.transform);
		}
    }

    public void Pick()
    {
    	// An empty block (shape 0) ignores picking, so no sprite change or select sound happens.
    	if (nShape > 0)
    	{
            string spriteName = string.Empty;
            // The selected look uses the "(S)" sprite, e.g. shape 2 gives "Block_02(S)".
            spriteName = string.Format("Block_{0}(S)", nShape.ToString("d2"));
            Sprite.SetSprite(spriteName);

            if (SelectSprite != null)
            {
                SelectSprite.gameObject.SetActive(true);
            }

            AudioController.Play("Block Select");
        }
    }

    public void UnPick()
    {
        if (nShape > 0)
        {
            string spriteName = string.Empty;
            spriteName = string.Format("Block_{0}", nShape.ToString("d2"));
            Sprite.SetSprite(spriteName);

            if (SelectSprite != null)
            {
                SelectSprite.gameObject.SetActive(false);
            }
        }
    }

    public TweenPosition Moving(BlockSlot slot, float duration)
    {
        TweenPosition tween = null;

        // The manager sets EaseInOut and starts the tween; the EaseOut set on the next line
        // replaces it because it is applied afterwards.
        tween = BlockAnimManager.Instance.PlayMovingBlock(this, slot, duration);
        tween.method = UITweener.Method.EaseOut;
        tween.onFinished += new UITweener.OnFinished(MoveFinished);
        return tween;
    }

    void MoveFinished(UITweener tweener)
    {
        // Only unsubscribes itself, so a reused tween does not call this block again.
        tweener.onFinished -= new UITweener.OnFinished(MoveFinished);
    }

    public void Explode()
    {
        // An inactive block, which is how shape 0 is shown, never explodes.
        if (gameObject.activeSelf)
        {
            StopCoroutine("Coroutine_Explode");
            StartCoroutine("Coroutine_Explode");
        }
    }

    /// <summary>
    /// The block's data is cleared only after the 0.3 second delay, so the explosion plays before
    /// the slot empties; Explode starts it by name, so a second Explode stops the first run.
    /// </summary>
    IEnumerator Coroutine_Explode()
    {
        PlayExplodeEffect();

        yield return new WaitForSeconds(0.3f);

        // Slot is resolved lazily, so the parent slot's table receives shape 0 for this block's
        // own slot.
        Slot.blockTable.SetData(Slot, 0);

        yield return null;
    }

    /// <summary>
    /// Shows the hint.
    /// </summary>
    public void ShowHint()
    {
        AudioController.Play("Hint", 1.0f, 0f, 0f);

        if (HintEffect != null)
        {
            HintEffect.SetActive(true);
    	}
    }

    /// <summary>
    /// Hides the hint.
    /// </summary>
    private void HideHint()
    {
        if (HintEffect != null)
        {
            HintEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the twinkle effect.
    /// </summary>
    public void PlayTwinkleEffect()
    {
        StartCoroutine(Coroutine_PlayTwinkleEffect());
    }

    IEnumerator Coroutine_PlayTwinkleEffect()
    {
        if (TwinkleEffectPrefab != null)
        {
            // The spawned object is kept in TwinkleEffectGo so OnEnable can despawn it later.
            TwinkleEffectGo = PoolManager.Pools["Effect"].Spawn(TwinkleEffectPrefab.transform).gameObject;
            if (TwinkleEffectGo != null)
            {
                // Placed at the block's position, offset by -1 on z.
                TwinkleEffectGo.transform.position = transform.position + new Vector3(0f, 0f, -1f);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Plays the explode effect.
    /// </summary>
    private void PlayExplodeEffect()
    {
        StartCoroutine(Coroutine_PlayExplodeEffect());
    }

    IEnumerator Coroutine_PlayExplodeEffect()
    {
        if (ExplodeEffectPrefab != null)
        {
            ExplodeEffectGo = PoolManager.Pools["Effect"].Spawn(ExplodeEffectPrefab.transform).gameObject;
            if (ExplodeEffectGo != null)
            {
                // Set sprite.
                if (nShape > 0)
                {
                    string spriteName = string.Empty;
                    spriteName = string.Format("Block_{0}(S)", nShape.ToString("d2"));
                    tk2dSprite sprite = ExplodeEffectGo.GetComponent<tk2dSprite>();
                    sprite.SetSprite(spriteName);
                }

                // Offset by -10 on z, further along that axis than the twinkle's -1.
                ExplodeEffectGo.transform.position = transform.position + new Vector3(0f, 0f, -10f);
            }
        }

        yield return null;
    }

    public void PlayVoice()
    {
        // Shapes 1 to 6 each play one voice clip; any other shape plays nothing.
        switch (nShape)
        {
            default:
                break;
            case 1:
                AudioController.Play("Chef Delicious");
                break;
            case 2:
                AudioController.Play("Women");
                break;
            case 3:
                AudioController.Play("Boy Yeah");
                break;
            case 4:
                AudioController.Play("Lady");
                break;
            case 5:
                AudioController.Play("Kid Laughter");
                break;
            case 6:
                AudioController.Play("Chef Laughter");
                break;
        }
    }
}
