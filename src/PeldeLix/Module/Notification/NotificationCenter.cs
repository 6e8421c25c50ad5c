/*
 * Keeps named pools of typed values that listeners subscribe to by string key. NotificationCenter
 * creates its pool dictionary, and a pool for any key it is asked for, on first request. Each pool
 * likewise creates a ReactiveProperty<T> for a key the first time that key is used. Setting or
 * forcing a value calls every listener of that key with the stored value. Listeners tied to a
 * Unity object are dropped at the first notify after that object is destroyed. A key stays bound
 * to the T of its first use, and asking for it with another T throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Notification
{
	/// <summary>
	/// This class is a static container for notification
	/// </summary>
	public static class NotificationCenter
	{
		private static Dictionary<string, NotificationPool> pools;

		private static void Init()
		{
			pools = new Dictionary<string, NotificationPool>();
		}

		/// <summary>
		/// Gets the pool default.
		/// </summary>
		/// <value>The pool default.</value>
		public static NotificationPool Default
		{
			get
			{
				return GetPool("default");
			}
		}

		/// <summary>
		/// Gets the pool.
		/// default is by default
		/// </summary>
		/// <value>The pool.</value>
		public static NotificationPool GetPool(string key = "default")
		{
			if (pools == null)
				Init();
			// Any key, even a misspelled one, gets a fresh empty pool, so callers share
			// notifications only by using the same string.
			if (pools.ContainsKey(key))
				return pools[key];
			NotificationPool np = new NotificationPool();
			pools.Add(key, np);
			return np;
		}

		public static void DestroyPool(string key)
		{
			if (pools == null)
				Init();
			// Callers that already hold the pool keep it; a later GetPool with the same key builds
			// a new, empty one.
			if (pools.ContainsKey(key))
				pools.Remove(key);
		}

	}

	public class NotificationPool
	{
		private Dictionary<string, object> notifs;

		internal NotificationPool()
		{
			notifs = new Dictionary<string, object>();
		}

		public ReactiveProperty<T> GetNotification<T>(string key)
		{
			if (notifs.ContainsKey(key))
			{
				// The cast yields null when the stored property has a different T, e.g. a key
				// first used with int and later asked for as string.
				ReactiveProperty<T> p = notifs[key] as ReactiveProperty<T>;
				if (p == null)
					throw new Exception("The Reactive property you ask is not of the same type.");
				return p;
			}
			else
			{
				ReactiveProperty<T> p = new ReactiveProperty<T>();
				notifs.Add(key, p);
				return p;
			}
		}

		public void Subscribe<T>(string key, Action<T> action)
		{
			ReactiveProperty<T> rp = GetNotification<T>(key);
			// Each call wraps the action in a new closure, so the duplicate check in
			// ReactiveProperty never matches it and subscribing the same action twice registers it
			// twice.
			rp.Subscribe((T v) =>
			{
				action.Invoke(v);
			});
		}
		public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T> action)
		{
			ReactiveProperty<T> rp = GetNotification<T>(key);
			ActionDef<T> ad = rp.Subscribe((T v) =>
			{
				action.Invoke(v);
			});
			// The target is only recorded here; the listener is removed the next time NotifyAll
			// runs and finds the object destroyed.
			ad.TakeUntilDestroy(target);
		}

		public void SetValueAndForceNotify<T>(string key, T value)
		{
			ReactiveProperty<T> rp = GetNotification<T>(key);
			rp.SetValueAndForceNotify(value);
		}
		public void ForceNotify<T>(string key)
		{
			ReactiveProperty<T> rp = GetNotification<T>(key);
			// Re-sends the stored value; on a key never set, listeners receive default(T).
			rp.NotifyAll();
		}

	}

	public class ActionDef<T>
	{
		internal ActionDef(Action<T> action)
		{
			Action = action;
		}

		internal Action<T> Action { get; private set; }
		internal UnityEngine.Object Target { get; private set; }
		private bool TargetSet;

		/// <summary>
		/// Returns false only when a target was given and has since been destroyed, which Unity's
		/// overloaded == reports as null.
		/// </summary>
		internal bool Sucrible()
		{
			if (TargetSet && Target == null)
				return false;
			return true;
		}

		public void TakeUntilDestroy(UnityEngine.Object target)
		{
			TargetSet = true;
			Target = target;
		}
	}

	/// <summary>
	/// generic class to subscribe and notify listeners.
	/// </summary>
	public class ReactiveProperty<T>
	{
		private List<ActionDef<T>> actions;
		private T _value;

		public ReactiveProperty()
		{
		}

		/// <summary>
		/// Subscribing does not call the action with the current value; it first runs at the next
		/// notify.
		/// </summary>
		public ActionDef<T> Subscribe(Action<T> action)
		{
			ActionDef<T> ad = Contains(action);
			if (ad == null)
			{
				ad = new ActionDef<T>(action);
				actions.Add(ad);
			}
			return ad;
		}

		public void SetValueAndForceNotify(T value)
		{
			_value = value;
			NotifyAll();
		}

		private ActionDef<T> Contains(Action<T> action)
		{
			// The list is created here, so Subscribe works on a new property before anything has
			// been set.
			if (actions == null)
				actions = new List<ActionDef<T>>();
			foreach (ActionDef<T> ad in actions)
			{
				if (ad.Action.Equals(action))
					return ad;
			}
			return null;
		}

		internal void NotifyAll()
		{
			if (actions == null || actions.Count == 0)
				return;
			// Walking backwards lets expired entries be removed without skipping the next one; the
			// newest subscribers are called first.
			for (int i = actions.Count - 1; i >= 0; i--)
			{
				if (!actions[i].Sucrible())
					actions.Remove(actions[i]);
				else
					actions[i].Action.Invoke(_value);
			}
		}
	}
}
