// Stand-in for the Prime31 plug-ins' Utils helper: logObject prints an object, collections item by item.
using System.Collections;

namespace Prime31
{
	public static class Utils
	{
		/// <summary>
		/// Prints ToString per item, not Prime31's JSON, so nested collections show only their type
		/// name.
		/// </summary>
		public static void logObject(object obj)
		{
			IDictionary dict = obj as IDictionary;
			IEnumerable list = obj as IEnumerable;
			if (dict != null) {
				UnityEngine.Debug.Log("[Prime31.Utils] dictionary of " + dict.Count + ":");
				foreach (DictionaryEntry entry in dict)
					UnityEngine.Debug.Log("  " + entry.Key + ": " + (entry.Value ?? "null"));
			} else if (list != null && !(obj is string)) {
				int count = 0;
				UnityEngine.Debug.Log("[Prime31.Utils] list:");
				foreach (object item in list) {
					UnityEngine.Debug.Log("  " + (item ?? "null"));
					count++;
				}
				if (count == 0)
					UnityEngine.Debug.Log("  (empty)");
			} else {
				UnityEngine.Debug.Log("[Prime31.Utils] " + (obj ?? "null"));
			}
		}
	}
}
