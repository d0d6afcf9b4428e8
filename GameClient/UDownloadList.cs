/*
 * A MonoBehaviour holding a serialized list of items to download, plus counters updated while
 * downloading. Failed items stay at the head of _items. Succeeded items are removed and recorded
 * by path in the static _history, which all lists share. Static helpers map the running platform
 * to a target index and name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UDownloadList : MonoBehaviour {
	public enum Bundle {
		CompressedBundle = 0,
		UncompressedBundle = 1,
		ZippedBundle = 2,
		ZippedRaw = 3
	}
	public const int iOS = 0;
	public const int Android = 1;
	public const int OSX = 2;
	public const int Windows = 3;
	public const string ZipExtension = ".bytes";
	public const string BundleExtension = ".unity3d";
	public static RuntimePlatform[] TargetPlatforms = { RuntimePlatform.IPhonePlayer, RuntimePlatform.Android, RuntimePlatform.OSXPlayer, RuntimePlatform.WindowsPlayer };
	public static string[] TargetNames = { "iOS", "Android", "OSX", "Windows" };
	/// <summary>
	/// An unlisted platform gives IndexOf -1, which is clamped to 0, so the editor maps to "iOS".
	/// </summary>
	public static int targetPlatform { get { return Mathf.Min(Mathf.Max(Array.IndexOf(TargetPlatforms, Application.platform), 0), TargetPlatforms.Length - 1); } }
	public static string targetName { get { return TargetNames[targetPlatform]; } }
	public bool _immediate;
	public List<Item> _items;
	[NonSerialized] public int _downloadSucceeds;   // mutable when downloading
	[NonSerialized] public int _downloadFails;  // mutable when downloading
	[NonSerialized] public WWW _www;                // mutable when downloading
	[Serializable]
	public class Item {
		public string _path;
		public int _version;
		public Bundle _bundle;
		public int _size;
		[NonSerialized] public string _cachePath;
		/// <summary>
		/// The long size is truncated to int.
		/// </summary>
		public Item(string path, int version, Bundle bundle, long size) { _path = path; _version = version; _bundle = bundle; _size = (int)size; }
	}
	public static Dictionary<string, Item> _history = new Dictionary<string, Item>();
	/// <summary>
	/// Failures occupy the first _downloadFails slots, so the current item is the first one after
	/// them, or null when none remain.
	/// </summary>
	public Item item {get { return _downloadFails < _items.Count ? _items[_downloadFails] : null; }}
	/// <summary>
	/// Adds back succeeded items that were removed from the list.
	/// </summary>
	public int count { get { return _items.Count + _downloadSucceeds; } }
	public int remains { get { return _items.Count - _downloadFails; } }
	public int downloads { get { return _downloadSucceeds + _downloadFails; } }
	public void RemoveDownloaded()
	{
		// Requires a current item; it is removed from the slot right after the failures.
		var item = _items[_downloadFails];
		_history[item._path] = item;
		_items.RemoveAt(_downloadFails);
		++_downloadSucceeds;
	}
	public Item FindPath(string path) { return _items.Find(i => i._path == path); }
	public Item AddPath(string path, int version, Bundle bundle, long size)
	{
		var item = new Item(path, version, bundle, size);
		_items.Add(item);
		return item;
	}
}
