using System;
using System.Collections.Generic;
using RSG;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Tools.Extensions
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// Runs the callback on the main loop once the promise resolves. The returned promise settles
		/// after the callback, or rejects with the promise's error or the callback's.
		/// </summary>
		public static IPromise ThenInMainThread<T>(this IPromise<T> promise, Action<T> onResolved)
		{
			MainThreadExecutor.initUnityThread();
			Promise result = new Promise();
			promise.Then((T value) => MainThreadExecutor.executeInUpdate(() =>
			{
				try
				{
					onResolved(value);
				}
				catch (Exception e)
				{
					result.Reject(e);
					return;
				}
				result.Resolve();
			})).Catch(e => MainThreadExecutor.executeInUpdate(() => result.Reject(e)));
			return result;
		}

		/// <summary>
		/// Runs the callback on the main loop if the promise rejects.
		/// </summary>
		public static IPromise CatchInMainThread(this IPromise promise, Action<Exception> onRejected)
		{
			MainThreadExecutor.initUnityThread();
			return promise.Catch(e => MainThreadExecutor.executeInUpdate(() => onRejected(e)));
		}

		public static T Last<T>(this List<T> list)
		{
			return list[list.Count - 1];
		}
	}
}
