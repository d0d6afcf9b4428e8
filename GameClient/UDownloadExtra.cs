/*
 * Extension methods that choose the next item a download job should fetch from a list, and decide
 * whether an item is already cached, either in Unity's version cache or as a versioned file under
 * its cache path. NextItem skips items that the node's evaluator rejects and counts them as
 * failures. It moves cached items to the history without downloading them. It leaves the chosen
 * item and its URL in the job slot. The slot's item is null when nothing remains, or when the
 * evaluator returns null, which also pauses the node.
 */
using System.IO;
using UnityEngine;
public static class UDownloadExtra
{
	public static bool IsCached(this UDownloadList.Item item, UDownload.Node node, string url)
	{
		// For non-immediate lists Unity's cache decides first: a version-cached compressed or
		// uncompressed bundle counts as cached, an uncached URL returns false, and cached zipped
		// kinds fall through to the file check.
		if (!node._list._immediate) {
			if (Caching.IsVersionCached(url, item._version)) {
				if (item._bundle == UDownloadList.Bundle.CompressedBundle
					|| item._bundle == UDownloadList.Bundle.UncompressedBundle) {
					return true;
				}
			} else {
				return false;
			}
		}
		if (node._caches == null) {
			return false;
		}
		int[] version;
		if (!node._caches.TryGetValue(item._cachePath, out version)) {
			return false;
		}
		// The file length must lie between version[1] and ten times it, e.g. version[1]=500
		// accepts 3000 bytes but rejects 6000.
		var info = new FileInfo(item._cachePath + '/' + version[1] + '.' + version[0]);
		if (info.Exists) {
			if (version[0] == item._version) {
				int size = (int)info.Length;
				if (version[1] <= size && version[1]*10 > size) {
					return true;
				}
			}
			// A stale file is deleted; when it is missing, a directory or file left at the cache
			// path is deleted instead.
			info.Delete();
		} else if (Directory.Exists(item._cachePath)) {
			Directory.Delete(item._cachePath, true);
		} else if (File.Exists(item._cachePath)) {
			File.Delete(item._cachePath);
		}
		return false;
	}
	public static void NextItem(this UDownloadList list, int job)
	{
		var node = UDownload._jobs[job]._node;
		// The index advances only on rejection, because cached items are removed and the same
		// index then holds the next one.
		for (int i = list._downloadFails + node._items; i < list._items.Count; ) {
			var item = list._items[i];
			var value = node.Evaluator(item._path);
			if (value == null) {
				node._paused = true;
				UDownload._jobs[job]._item = null;
				return;
			}
			if (!(bool)value) {
				list._downloadFails++;
				i++;
			} else {
				UDownload._jobs[job]._item = item;
				if (item._bundle == UDownloadList.Bundle.ZippedBundle
					|| item._bundle == UDownloadList.Bundle.ZippedRaw) {
					UDownload._jobs[job]._url = node._path + Path.GetFileName(item._cachePath) + ".bytes.unity3d";
					if (IsCached(item, node, UDownload._jobs[job]._url)) {
						var version = node._caches[item._cachePath];
						// Points the cache path at the versioned file so the loader reads it.
						item._cachePath += "/" + version[1] + '.' + version[0];
						node.Loader(item._path, job);
						list.RemoveDownloaded(item);
						continue;
					}
				} else {
					UDownload._jobs[job]._url = item._cachePath;
					if ((node._loader == null)
						&& IsCached(item, node, UDownload._jobs[job]._url)) {
						list.RemoveDownloaded(item);
						continue;
					}
				}
				return;
			}
		}
		UDownload._jobs[job]._item = null;
	}
	public static bool Remains(this UDownloadList list, int items)
	{
		return list._items.Count > list._downloadFails + items;
	}
	public static void RemoveDownloaded(this UDownloadList list, UDownloadList.Item item)
	{
		UDownloadList._history[item._path] = item;
		list._items.Remove(item);
		++list._downloadSucceeds;
	}
}
