/*
 * Runs one-off upgrade steps, keyed by version string, when the app version differs from the
 * version saved in DataCache. The saved version is read and the current one written back. Then
 * each registered step whose version is greater than the saved one runs, in ascending version
 * order. Versions are compared part by part as integers, so a key part that is not a number makes
 * Int32.Parse throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.Patching
{
	public static class PatchingApplier
	{
		private static readonly string KEY_VERSION = "PATCH_VERSION";

		public static void RegisterPatches(Dictionary<string, Action> patches, string initialVersion = null)
		{
			DataCache.Initialize(false);
			ApplyPatches(patches, initialVersion);
		}

		private static string GetSavedVersion(string initialVersion)
		{
			string ver = DataCache.GetString(KEY_VERSION, null, false);
			if (string.IsNullOrEmpty(ver))
				return initialVersion ?? Application.version;
			return ver;
		}

		private static void ApplyPatches(Dictionary<string, Action> patches, string initialVersion)
		{
			string actualVersion = Application.version;
			string savedVersion = GetSavedVersion(initialVersion);
			// The version is saved before steps run, so a step that throws is not retried on the
			// next launch, and on a first launch with none saved, so the next update finds it.
			SaveActualVersion();
			if (savedVersion == actualVersion)
				return;
			// Example: saved "1.2", current "1.4", and steps registered for "1.1", "1.3" and "1.4"
			// run "1.3" and then "1.4".
			IEnumerable<string> patchesVersions = GetNeededversionsPatch(patches.Keys.ToArray(), savedVersion);
			foreach (string versionPatch in patchesVersions)
			{
				if (patches.ContainsKey(versionPatch))
				{
					patches[versionPatch].Invoke();
				}
			}
		}

		private static IEnumerable<string> GetNeededversionsPatch(string[] registeredVersions, string savedVersion)
		{
			List<string> list = registeredVersions.ToList();

			// Sorting ascending makes older steps run before newer ones.
			list.Sort(CompareVersionString);
			foreach (string v in list)
			{
				var n = CompareVersionString(v, savedVersion);
				if (n > 0)
					yield return v;
			}
		}

		public static int CompareVersionString(string v1, string v2)
		{
			if (v1 == null)
				return -1;
			if (v2 == null)
				return 1;
			var v1Array = v1.Split('.');
			var v2Array = v2.Split('.');
			return CompareVersionArray(v1Array, v2Array);
		}

		public static int CompareVersionArray(string[] v1Array, string[] v2Array)
		{
			return CompareVersionList(v1Array.ToList(), v2Array.ToList());
		}

		public static int CompareVersionList(List<string> v1List, List<string> v2List)
		{
			// A version that matches so far but has fewer parts counts as lower: "1.2" against
			// "1.2.0" gives -1, so "1.2.0" counts as newer.
			if (v1List.Count == 0 || v2List.Count == 0)
			{
				if (v1List.Count == 0 && v2List.Count == 0)
					return 0;
				if (v1List.Count == 0)
					return -1;
				return 1;
			}
			if (Int32.Parse(v1List[0]) > Int32.Parse(v2List[0]))
				return 1;
			if (Int32.Parse(v1List[0]) < Int32.Parse(v2List[0]))
				return -1;
			// This removes items from the lists passed in; through CompareVersionArray these are
			// copies, but a direct caller of CompareVersionList has its own lists emptied.
			v1List.RemoveAt(0);
			v2List.RemoveAt(0);
			return CompareVersionList(v1List, v2List);
		}


		private static void SaveActualVersion()
		{
			DataCache.CacheValue(Application.version, KEY_VERSION, -1, TIME_UNIT.Milliseconds);
		}
	}
}
