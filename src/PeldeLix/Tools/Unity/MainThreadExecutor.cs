using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Tools.Unity
{
	/// <summary>
	/// Persistent runner, made on first use, that hosts the framework's coroutines and runs queued
	/// callbacks on the main loop. It survives scene loads.
	/// </summary>
	public class MainThreadExecutor : MonoBehaviour
	{
		private static MainThreadExecutor _instance;
		private static Queue<Action> actions = new Queue<Action>();

		public static MainThreadExecutor instance
		{
			get
			{
				initUnityThread();
				return _instance;
			}
		}

		public static void initUnityThread()
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("MainThreadExecutor");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<MainThreadExecutor>();
			}
		}

		public static void executeCoroutine(IEnumerator routine)
		{
			instance.StartCoroutine(routine);
		}

		/// <summary>
		/// Queues the action for the next Update.
		/// </summary>
		public static void executeInUpdate(Action action)
		{
			lock (actions)
			{
				actions.Enqueue(action);
			}
		}

		void Update()
		{
			while (true)
			{
				Action action;
				lock (actions)
				{
					if (actions.Count == 0)
						return;
					action = actions.Dequeue();
				}
				action();
			}
		}
	}
}
