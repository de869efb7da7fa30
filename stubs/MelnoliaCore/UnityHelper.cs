// Replacement for the maker's MelnoliaCore library, which cannot be had: only what the scripts call,
// written from its callers.
using UnityEngine;

namespace MelnoliaCore
{
	public static class UnityHelper
	{
		/// <summary>
		/// Destroys the object the way the current mode allows (at once in the editor, deferred in
		/// play) and clears the reference.
		/// </summary>
		public static void SmartDestroy<T>(ref T obj) where T : Object
		{
			if (Application.isEditor)
				Object.DestroyImmediate(obj);
			else
				Object.Destroy(obj);
			obj = null;
		}
	}
}
