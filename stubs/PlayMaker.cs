// Stand-in for the PlayMaker add-on, which can't be had here: an FSM keeps its variables and its
// start state, and prints the events it is sent. Its graphs of states and actions belong to the
// scene and are not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker
{
	public class FsmInt
	{
		public int Value;
	}

	public class FsmFloat
	{
		public float Value;
	}

	public class FsmString
	{
		public string Value = string.Empty;
	}

	public class FsmGameObject
	{
		public GameObject Value;
	}

	/// <summary>
	/// A variable is made the first time it is looked up by its name.
	/// </summary>
	public class FsmVariables
	{
		readonly Dictionary<string, object> variables = new Dictionary<string, object>();

		T Get<T>(string name) where T : new()
		{
			object value;
			if (!variables.TryGetValue(name, out value))
				variables[name] = value = new T();
			return (T)value;
		}

		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
	}

	public class Fsm
	{
		readonly PlayMakerFSM owner;

		internal Fsm(PlayMakerFSM owner) { this.owner = owner; }

		public void Event(string eventName) { owner.SendEvent(eventName); }
	}
}

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	// The state the scene starts the FSM in; nothing here moves it elsewhere.
	public string StartState = "Listener";
	readonly FsmVariables mVariables = new FsmVariables();
	readonly Dictionary<string, int> mLastFrame = new Dictionary<string, int>();
	Fsm mFsm;

	public string ActiveStateName { get { return StartState; } }
	public FsmVariables FsmVariables { get { return mVariables; } }
	public Fsm Fsm { get { return mFsm ?? (mFsm = new Fsm(this)); } }

	/// <summary>
	/// Prints the event unless this FSM got it in this frame or the one before, so an event sent
	/// every frame shows once.
	/// </summary>
	public void SendEvent(string eventName)
	{
		int lastFrame;
		if (!mLastFrame.TryGetValue(eventName, out lastFrame) || lastFrame < EngineHost.Frame - 1)
			Console.WriteLine("fsm " + FsmName + ": " + eventName);
		mLastFrame[eventName] = EngineHost.Frame;
	}
}

public class PlayMakerGlobals
{
	static PlayMakerGlobals instance;
	readonly FsmVariables mVariables = new FsmVariables();

	public static PlayMakerGlobals Instance { get { return instance ?? (instance = new PlayMakerGlobals()); } }
	public FsmVariables Variables { get { return mVariables; } }
}
