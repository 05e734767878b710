// The host's part of the game scene: the objects Unity would load, with their inspector values,
// and the touches that NGUI would hand to the board's pads.
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Builds the scene in code instead of loading it, then drives the board through the same messages
/// NGUI would send.
/// </summary>
public class Scene
{
	/// <summary>
	/// Only objects made through Make are listed, by name; slots, blocks, children and prefabs are
	/// not, so the send command cannot reach them.
	/// </summary>
	public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
	public BlockTable Table;
	Camera mCamera;

	/// <summary>
	/// Makes a fresh scene, wakes it, runs its first frame and the table FSM's start action.
	/// </summary>
	public static Scene Load()
	{
		// Reset destroys the objects of any earlier scene and rereads PlayerPrefs before the new
		// ones are made.
		EngineHost.Reset();
		Scene scene = new Scene();
		// Everything is built inactive, so no Awake runs before the inspector values below are
		// set; activating afterwards wakes each object with its fields in place.
		scene.Build();
		foreach (GameObject go in scene.Objects.Values)
			go.SetActive(true);
		EngineHost.Step();
		// The "Block Table" FSM's start action, once every slot has registered in its Start.
		scene.Table.gameObject.SendMessage("NewBlockData");
		return scene;
	}

	GameObject Make(string name)
	{
		GameObject go = Prefab(name);
		// A repeated name replaces the earlier entry in Objects.
		Objects[name] = go;
		return go;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		// Inactive until Load activates it; objects made here but not through Make, such as the
		// effect and block prefabs, stay inactive, since Load activates only what is in Objects.
		go.SetActive(false);
		return go;
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		// A child stays active itself but is live only while its parent is, so it wakes when its
		// top-level object is activated.
		go.transform.parent = parent;
		return go;
	}

	static PlayMakerFSM AddFsm(GameObject go)
	{
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		// The FSM takes the object's name; the table's is renamed to "Block Table" afterwards.
		fsm.FsmName = go.name;
		return fsm;
	}

	void Build()
	{
		GameObject gameInfo = Make("GameInfo");
		gameInfo.tag = "GameInfo";
		gameInfo.AddComponent<GameInfo>();
		HidenSystem hidenSystem = gameInfo.AddComponent<HidenSystem>();
		ScoreSystem scoreSystem = gameInfo.AddComponent<ScoreSystem>();
		scoreSystem.ScoreOfEachBlock = 10;
		scoreSystem.ScoreOfCombo = new int[] { 1, 2, 3, 4, 5 };
		scoreSystem.scoreLabel = Make("Score").AddComponent<UILabel>();

		GameObject combo = Make("ComboSystem");
		ComboSystem comboSystem = combo.AddComponent<ComboSystem>();
		AddFsm(combo);
		scoreSystem.comboSystem = comboSystem;

		GameObject hint = Make("HintSystem");
		hint.AddComponent<HintSystem>().needPoint = 100;
		AddFsm(hint);

		GameObject time = Make("TimeSystem");
		TimeSystem timeSystem = time.AddComponent<TimeSystem>();
		timeSystem.mLifeSpan = 60;
		timeSystem.mMaxLifeSpan = 60;
		AddFsm(time);

		GameObject limit = Make("LimitTime");
		LimitTime limitTime = limit.AddComponent<LimitTime>();
		limitTime.limitTime = 60;
		limitTime.TimeBar = Child("TimeBar", limit.transform).AddComponent<UISprite>();
		limitTime.eventTimeOver = "TimeOver";
		limitTime.EventReciver = gameInfo;
		AddFsm(limit);

		GameObject gage = Make("UIBarGage");
		gage.AddComponent<UIBarGage>().mBar = Child("Bar", gage.transform);

		Make("RankSystem").AddComponent<RankSystem>();
		Make("PlayerInfo").AddComponent<PlayerInfo>();
		Make("ResultInfo").AddComponent<ResultInfo>();
		Make("OptionSetting").AddComponent<OptionSetting>();
		Make("ApplicationQuit").AddComponent<ApplicationQuit>();
		Make("RegistryClear").AddComponent<RegistryClear>();
		GameObject root = Make("UIRoot");
		root.AddComponent<UIRoot>();
		root.AddComponent<UIRootAdjustment>();
		GameObject camera = Make("Camera");
		mCamera = camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();

		// The pool registers itself under "Effect" in PoolManager.Pools when it wakes in Load.
		Make("Pool").AddComponent<SpawnPool>().poolName = "Effect";
		GameObject explodeEffect = Prefab("Explode Effect");
		explodeEffect.AddComponent<tk2dSprite>();
		GameObject twinkleEffect = Prefab("Twinkle Effect");
		twinkleEffect.AddComponent<tk2dSprite>();
		GameObject prefab = MakeBlock(null, explodeEffect, twinkleEffect);

		GameObject table = Make("Table");
		table.tag = "Block Table";
		table.AddComponent<DataTable>();
		Table = table.AddComponent<BlockTable>();
		// Seven columns by eight rows gives 56 slots, numbered from 1.
		Table.columnSize = 7;
		Table.rowSize = 8;
		Table.bDebugMode = true;
		Table.hidenSystem = hidenSystem;
		Table.comboSystem = comboSystem;
		Table.scoreSystem = scoreSystem;
		table.AddComponent<BlockAnimManager>().BlockPrefab = prefab;
		AddFsm(table).FsmName = "Block Table";

		for (int r = 1; r <= Table.rowSize; r++)
		{
			for (int c = 1; c <= Table.columnSize; c++)
			{
				// For example, column 3, row 2 is "Slot 3,2" at local position (3, 2, 0), the
				// point a swipe on it touches.
				GameObject slot = Child("Slot " + c + "," + r, table.transform);
				slot.transform.localPosition = new Vector3(c, r, 0f);
				BlockSlot blockSlot = slot.AddComponent<BlockSlot>();
				blockSlot.column = c;
				blockSlot.row = r;
				// Each slot gets its own block as a child, built the same way as the prefab.
				MakeBlock(slot.transform, explodeEffect, twinkleEffect);
				// Nobody touches the spawn row above the board.
				if (r < Table.rowSize)
				{
					slot.AddComponent<BlockController>().padController = slot.AddComponent<UITablePad>();
				}
			}
		}
	}

	GameObject MakeBlock(Transform slot, GameObject explodeEffect, GameObject twinkleEffect)
	{
		// Without a slot the block is an inactive prefab; with one it is a child that wakes with
		// the table.
		GameObject go = slot == null ? Prefab("Block") : Child("Block", slot);
		Block block = go.AddComponent<Block>();
		block.ExplodeEffectPrefab = explodeEffect;
		block.TwinkleEffectPrefab = twinkleEffect;
		Child("Shape", go.transform).AddComponent<tk2dSprite>();
		Child("Sprite (Select)", go.transform).AddComponent<tk2dSprite>();
		Child("FX_Hint (Block)", go.transform);
		return go;
	}

	/// <summary>
	/// Touches the pad of slot (column, row) as NGUI does: a press, a drag of one cell by (dx, dy),
	/// and the release. Without a pad there, nothing happens.
	/// </summary>
	public void Swipe(int column, int row, int dx, int dy)
	{
		BlockSlot slot = Table.GetBlockSlot(column, row);
		UITablePad pad = slot == null ? null : slot.GetComponent<UITablePad>();
		if (pad == null)
			return;
		// The slot's world position is the table's plus (column, row), as positions here simply
		// add up the parents' local ones.
		Vector3 at = slot.transform.position;
		// UICamera's current camera and touch are static, so they are set before each message as
		// NGUI would set them.
		UICamera.currentCamera = mCamera;
		UICamera.currentTouch.pos = at;
		pad.gameObject.SendMessage("OnPress", true);
		// Swipe 3 2 up: the press is at (3, 2), the touch moves to (3, 3) and OnDrag gets the
		// delta (0, 1) before the release.
		UICamera.currentTouch.pos = new Vector2(at.x + dx, at.y + dy);
		pad.gameObject.SendMessage("OnDrag", new Vector2(dx, dy));
		pad.gameObject.SendMessage("OnPress", false);
	}
}
