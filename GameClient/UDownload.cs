/*
 * Runs a small pool of concurrent WWW downloads over a queue of nodes, with Iterate called
 * repeatedly to move each job through finding, downloading and completion. A plain node is one URL
 * whose result goes to its completer. A list node first downloads a bundle holding a
 * UDownloadList; IterateList then reads it, and later jobs share the node to fetch its items.
 * Zipped items are unpacked into a local cache as "size.version" files. All state lives in the
 * static _queue and _jobs, so Cancel and Iterate must run on the same thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

using UZip;

public class UDownload
{
	public const string HttpScheme = "http://";
	public const string HttpsScheme = "https://";
	public const string FileScheme = "file://";
	public const string TextureExtension = ".png";

	/// <summary>
	/// Invoked when unpacking a zipped item fails for lack of disk space.
	/// </summary>
	public static Action OnShowDiskFullDialog;

	/// <summary>
	/// Appended directly to Application.temporaryCachePath to form the local cache directory, so it
	/// should start with a separator.
	/// </summary>
	public static string DownloadDirectory = string.Empty;

	public enum State
	{
		Initial,
		Finding,
		Downloading,
		Failed,
		Cancelled
	}

	/// <summary>
	/// Jobs are always changed through _jobs[i], which edits the array element in place; a local
	/// copy of this struct would lose every change.
	/// </summary>
	public struct Job
	{
		public State _state;
		public string _url;
		public WWW _www;
		public float _progress;
		public float _time;

		public Node _node;
		public IEnumerator<bool?> _finding;
		public UDownloadList.Item _item;
		public int _retries;

		/// <summary>
		/// When resuming, a WWW the finder already assigned is kept. Otherwise, plain nodes and
		/// immediate lists fetch directly, and other list items go through Unity's cache keyed by
		/// the item version.
		/// </summary>
		public void Start(bool resuming)
		{
			_state = State.Downloading;
			if(!resuming || _www == null) {
				if(_item == null) {
					_www = new WWW(_url);
				}
				else if(_node._list._immediate) {
					_www = new WWW(_url);
				}
				else {
					_www = WWW.LoadFromCacheOrDownload(_url, _item._version);
				}
			}
			_progress = 0.0f;
			_time = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Returns false once progress is above zero and unchanged for over 30 real seconds. For
		/// example, 0.4 at t=100 and still 0.4 at t=131 gives false. A download stuck at zero never
		/// times out here.
		/// </summary>
		public bool Progress()
		{
			if(_progress != _www.progress) {
				_progress = _www.progress;
				_time = Time.realtimeSinceStartup;
			}
			else if(_progress > 0.0f && Time.realtimeSinceStartup - _time > 30.0f) {
				return false;
			}
			return true;
		}

		public void Stop()
		{
			_state = State.Initial;
			if(_www != null) {
				_www.Dispose();
				_www = null;
			}
		}
	}

	public static Job[] _jobs;

	public class Node
	{
		public string _url;

		public Action<int> _completer;
		public Func<int, bool> _validator;
		public Func<int, IEnumerator<bool?>> _finder;

		public UDownloadList _list;
		/// <summary>
		/// Count of list items taken by jobs and not yet finished or removed.
		/// </summary>
		public int _items;
		/// <summary>
		/// Maps a cache directory path to {version, size}, read from the names of the files already
		/// in the cache.
		/// </summary>
		public Dictionary<string, int[]> _caches;

		public Action<string, int> _loader;
		public Func<string, bool?> _evaluator;

		public string _path;
		public bool _paused;

		public void Completer(int job)
		{
			if(_completer != null) {
				_completer(job);
			}
		}

		public bool Validator(int job)
		{
			if(_validator != null) {
				return _validator(job);
			}
			return true;
		}

		public IEnumerator<bool?> Finder(int job)
		{
			if(_finder != null) {
				return _finder(job);
			}
			return null;
		}

		public void Loader(string asset, int job)
		{
			if(_loader != null) {
				_loader(asset, job);
			}
		}

		public bool? Evaluator(string asset)
		{
			if(_evaluator != null) {
				return _evaluator(asset);
			}
			return true;
		}
	}

	public static List<Node> _queue = new List<Node>();
	/// <summary>
	/// Size of the job pool; Iterate resizes _jobs to this on every call.
	/// </summary>
	public static int _count = 4;

	/// <summary>
	/// Lowercase hex, two characters per byte: {0x0A, 0xFF} gives "0aff", and an empty array gives
	/// "".
	/// </summary>
	public static string ToString(byte[] bytes)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach(byte b in bytes) {
			stringBuilder.Append(b.ToString("x2"));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// True when exactly one node is queued.
	/// </summary>
	public static bool justQueued {
		get {
			return _queue.Count == 1;
		}
	}

	public static string url {
		get {
			return _queue.Count > 0 ? _queue[0]._url : string.Empty;
		}
	}

	public static void Queue(string url, Action<int> completer, Func<int, bool> validator, Func<int, IEnumerator<bool?>> finder)
	{
		Node node = new Node();
		node._url = url;
		node._completer = completer;
		node._validator = validator;
		node._finder = finder;
		_queue.Add(node);
	}

	/// <summary>
	/// The first download of this node is the list bundle itself. The wrapped completer sends each
	/// result through IterateList, which parses the list and later handles every item. The loader
	/// and evaluator are set on the node Queue has just appended.
	/// </summary>
	public static void QueueList(string url, Action<int> completer, Func<int, bool> validator, Action<string, int> loader, Func<string, bool?> evaluator)
	{
		Queue(url,
			(int job) => IterateList(job, completer),
			validator,
			null
		);
		Node node = _queue[_queue.Count - 1];
		node._loader = loader;
		node._evaluator = evaluator;
	}

	/// <summary>
	/// Finished downloads are disposed. Unfinished ones are returned undisposed, so the caller
	/// becomes responsible for them.
	/// </summary>
	public static WWW[] Cancel()
	{
		List<WWW> wwws = new List<WWW>();

		for(int i = 0; i < _queue.Count; i++) {
			if(_queue[i]._list != null) {
				if(_queue[i]._list._www != null) {
					_queue[i]._list._www.Dispose();
				}
				UnityEngine.Object.DestroyImmediate(_queue[i]._list, true);
			}
		}
		_queue.Clear();

		if(_jobs != null) {
			for(int i = 0; i < _jobs.Length; i++) {
				_jobs[i]._state = State.Initial;
				_jobs[i]._url = null;
				if(_jobs[i]._www != null) {
					if(!_jobs[i]._www.isDone) {
						wwws.Add(_jobs[i]._www);
					}
					else {
						_jobs[i]._www.Dispose();
					}
					_jobs[i]._www = null;
				}
				_jobs[i]._node = null;
				_jobs[i]._finding = null;
				_jobs[i]._item = null;
				_jobs[i]._retries = 0;
			}
		}

		return wwws.ToArray();
	}

	/// <summary>
	/// Each loop step handles job i, and i only advances when the job must wait. A state change
	/// such as Initial to Downloading falls through to break and handles the same job again in the
	/// same call. Returns true if any job was left waiting during the pass.
	/// </summary>
	public static bool Iterate()
	{
		bool remains = true;

		bool completed = false;
		// New slots take default values: Initial state and null references.
		Array.Resize(ref _jobs, _count);
		for(int i = 0; i < _count; ) {
			Node node = _jobs[i]._node;
			switch(_jobs[i]._state) {
			case State.Initial:
				if(_queue.Count <= 0) {
					return completed;
				}
				if(node == null) {
					// Picks the first node that no job holds yet, or a list node that still has
					// items remaining, so several jobs can share one list.
					node = _queue.Find(
						(Node n)
						=>
							Array.FindIndex(_jobs, (Job j) => j._node == n) < 0
							||
							(n._list != null && UDownloadExtra.Remains(n._list, n._items))
					);
					_jobs[i]._node = node;
				}
				if(node == null || node._paused) {
					i++;
					break;
				}
				if(node._list == null) {
					_jobs[i]._url = node._url;
					_jobs[i]._finding = node.Finder(i);
				}
				else {
					// With no item in hand, NextItem is asked for one. If the job still has none
					// afterwards, the list has nothing left for it.
					if(_jobs[i]._item == null) {
						UDownloadExtra.NextItem(node._list, i);
						if(node._paused) {
							completed |= remains;
							i++;
							break;
						}
						if(_jobs[i]._item == null) {
							node.Completer(i);
							_jobs[i]._node = null;
							if(Array.FindIndex(_jobs, (Job j) => j._node == node) < 0) {
								UnityEngine.Object.DestroyImmediate(node._list, true);
								_queue.Remove(node);
							}
							// No i++ here, so the freed job searches the queue again at once.
							break;
						}
						node._items++;
						_jobs[i]._finding = node.Finder(i);
					}
				}
				if(_jobs[i]._finding != null) {
					_jobs[i]._state = State.Finding;
				}
				else {
					_jobs[i].Start(false);
				}
				break;
			case State.Finding:
				// A finder yielding null means it is still working, so the job waits. Yielding
				// true, or ending, starts the download. Yielding false fails the job.
				bool next = _jobs[i]._finding.MoveNext();
				if(next) {
					if(_jobs[i]._finding.Current == null) {
						completed |= remains;
						i++;
						break;
					}
				}
				if(!next || _jobs[i]._finding.Current.Value) {
					_jobs[i]._finding = null;
					_jobs[i].Start(true);
				}
				else {
					_jobs[i]._state = _jobs[i]._finding.Current == null ? State.Cancelled : State.Failed;
					node.Completer(i);
					_jobs[i]._finding = null;
					_jobs[i]._node = null;
					// The node leaves the queue only when nothing remains in its list and no other
					// job still holds it.
					if(node._list == null || !UDownloadExtra.Remains(node._list, node._items)) {
						if(Array.FindIndex(_jobs, (Job j) => j._node == node) < 0) {
							if(node._list != null) {
								UnityEngine.Object.DestroyImmediate(node._list, true);
							}
							_queue.Remove(node);
						}
					}
					_jobs[i]._state = State.Initial;
				}
				break;
			case State.Downloading:
				if(!_jobs[i]._www.isDone) {
					if(!_jobs[i].Progress()) {
						_jobs[i]._state = State.Cancelled;
					}
					else {
						completed |= remains;
						i++;
						break;
					}
				}
				else {
					if(!node.Validator(i)) {
						// A failed validation with no error text counts as Failed; with error text
						// it counts as Cancelled.
						_jobs[i]._state = string.IsNullOrEmpty(_jobs[i]._www.error) ? State.Failed : State.Cancelled;
					}
				}
				// The completer runs for success, failure and timeout alike, and the job's state
				// tells which it was.
				node.Completer(i);
				if(node == null || node._paused) {
					completed |= remains;
					i++;
				}
				else {
					_jobs[i].Stop();
					// While _retries is above zero the job keeps its item and node. After Stop it
					// returns to Initial and restarts the same item through its finder.
					if (_jobs[i]._retries <= 0)
					{
						_jobs[i]._item = null;
						if(node._list == null || !UDownloadExtra.Remains(node._list, node._items)) {
							_jobs[i]._node = null;
							if(Array.FindIndex(_jobs, (Job j) => j._node == node) < 0) {
								if(node._list != null) {
									UnityEngine.Object.DestroyImmediate(node._list, true);
								}
								_queue.Remove(node);
							}
						}
					}
				}
				break;
			}
		}

		return completed;
	}

	/// <summary>
	/// Only one unpacked zipped bundle is held at a time; the previous one is unloaded before the
	/// next is read.
	/// </summary>
	static AssetBundle _zippedBundle = null;

	static void IterateList(int job, Action<int> completer)
	{
		Node node = _jobs[job]._node;
		UDownloadList list = node._list;
		UDownloadList.Item item = _jobs[job]._item;

		// A null list means this result is the list bundle itself.
		if(list == null) {
			if (_jobs[job]._state == State.Failed || _jobs[job]._state == State.Cancelled) {
				if(completer != null) {
					completer(job);
				}
				return;
			}

			AssetBundle bundle = _jobs[job]._www.assetBundle;
			if(bundle == null){
				_jobs[job]._state = State.Failed;
				if(completer != null) {
					completer(job);
				}
				return;
			}

			UnityEngine.Object asset = bundle.mainAsset;
			if(asset is GameObject) {
				list = ((GameObject)asset).GetComponent<UDownloadList>();
				node._list = list;
				// Unloading with false keeps the already loaded list object alive.
				bundle.Unload(false);

				// The list's WWW moves off the job so that Stop does not dispose it. It is
				// released once the whole list completes.
				list._www = _jobs[job]._www;
				_jobs[job]._www = null;

				string directory = string.Concat(Application.temporaryCachePath, DownloadDirectory);
				if(list._immediate) {
					node._caches = new Dictionary<string, int[]>();
					Directory.CreateDirectory(directory);
					foreach(string cache in ListCaches(directory)) {
						// A cache file such as ".../ui_icons.unity3d/2048.7" maps the key
						// ".../ui_icons.unity3d" to {7, 2048}. The first dotted part is the size
						// and the second is the version. Names with no dot are skipped.
						int index = cache.LastIndexOf(Path.DirectorySeparatorChar);
						string[] parameters = cache.Substring(index + 1).Split('.');
						if(parameters.Length <= 1) {
							continue;
						}
						int version;
						int size;
						if(int.TryParse(parameters[1], out version) && int.TryParse(parameters[0], out size)) {
							node._caches[cache.Substring(0, index)] = new int[] { version, size };
						}
					}
				}
				node._path = node._url.Substring(0, node._url.LastIndexOf('/') + 1);
				foreach(UDownloadList.Item listItem in list._items) {
					// An item path of "ui/icons" becomes "ui_icons". Zipped items map to a local
					// cache file, and the others to a remote bundle beside the list.
					string path = listItem._path.Replace('/', '_');
					if(listItem._bundle == UDownloadList.Bundle.ZippedBundle || listItem._bundle == UDownloadList.Bundle.ZippedRaw) {
						listItem._cachePath = string.Concat(directory, Path.DirectorySeparatorChar, path);
						if(listItem._bundle == UDownloadList.Bundle.ZippedBundle) {
							listItem._cachePath += ".unity3d";
						}
					}
					else {
						listItem._cachePath = string.Concat(node._path, path, ".unity3d");
					}
				}
			}
			else {
				_jobs[job]._state = State.Failed;
				if(completer != null) {
					completer(job);
				}
				bundle.Unload(true);
				return;
			}
		}
		else {
			if (_jobs[job]._state == State.Failed || _jobs[job]._state == State.Cancelled) {
				node.Loader(item._path, job);
				if (_jobs[job]._retries <= 0)
				{
					// The failed item joins the failures kept at the front, so it no longer counts
					// among the node's items in progress.
					node._items--;
					list._downloadFails++;
				}
			}
			else if(!node._paused && item != null) {
				switch(item._bundle) {
				case UDownloadList.Bundle.CompressedBundle:
				case UDownloadList.Bundle.UncompressedBundle:
					node.Loader(item._path, job);
					node._items--;
					UDownloadExtra.RemoveDownloaded(list, item);
					break;
				case UDownloadList.Bundle.ZippedBundle:
				case UDownloadList.Bundle.ZippedRaw:
					{
						// The state reads Downloading while the item is unpacked, and becomes
						// Failed on any error. The loader sees that state, then the earlier state
						// is restored for Iterate.
						State previousState = _jobs[job]._state;
						_jobs[job]._state = State.Downloading;

						if(_zippedBundle != null) {
							_zippedBundle.Unload(true);
						}
						_zippedBundle = _jobs[job]._www.assetBundle;
						if(_zippedBundle != null && _zippedBundle.mainAsset is TextAsset) {
							TextAsset textAsset = (TextAsset)_zippedBundle.mainAsset;
							if(textAsset != null) {
								string largecacheDirFullPath = string.Empty;
								try {
									byte[] bytes = textAsset.bytes;
									_zippedBundle.Unload(true);
									_zippedBundle = null;

									Archive archive = new Archive(bytes);
									// Only the first local entry of the archive is extracted.
									Entry entry = archive.ReadLocal();

									// The cache path becomes a directory holding a single file
									// named size.version, the layout ListCaches reads back. Size
									// 2048 and version 7 give ".../2048.7".
									if (item._cachePath.EndsWith(".bytes") || item._cachePath.EndsWith(".unity3d"))
									{
										Directory.CreateDirectory(item._cachePath);
										largecacheDirFullPath = item._cachePath;
										item._cachePath += "/" + entry.Size + '.' + item._version;
									}

									using(FileStream cache = new FileStream(item._cachePath, FileMode.Create)) {
										archive.ExtractLocal(entry, cache);
									}

									// A recorded size of zero skips this check. On a mismatch the
									// directory is removed and the path reverts to the directory
									// path.
									if(item._size != 0 && item._size != entry.Size) {
										if (!string.IsNullOrEmpty(largecacheDirFullPath))
										{
											item._cachePath = largecacheDirFullPath;
											if (Directory.Exists(largecacheDirFullPath))
											{
												Directory.Delete(largecacheDirFullPath, true);
											}
										}
										_zippedBundle = null;
										_jobs[job]._state = State.Failed;
									}

									if (_jobs[job]._state != State.Failed)
									{
										// Only paths matching these names are read back whole,
										// passed through AssetbundleCrypto.Encrypt, and written
										// over in place.
										if (item._cachePath.Contains("Resources_AssetBundle_4.GameData") && !item._cachePath.Contains("escape_idx") && !item._cachePath.Contains("LocalizationText"))
										{
											FileStream fileStream = new FileStream(item._cachePath, FileMode.Open);
											byte[] fileBytes = new byte[fileStream.Length];
											fileStream.Read(fileBytes, 0, (int)fileStream.Length);
											fileStream.Close();
											fileStream.Dispose();
											byte[] encryptBytes = AssetbundleCrypto.Encrypt(fileBytes);

											FileStream fsEn = new FileStream(item._cachePath, FileMode.Create, FileAccess.Write);
											fsEn.Write(encryptBytes, 0, encryptBytes.Length);
											fsEn.Close();
											fsEn.Dispose();
										}
									}
								}
								catch (UnauthorizedAccessException)
								{
									if (!string.IsNullOrEmpty(largecacheDirFullPath))
									{
										item._cachePath = largecacheDirFullPath;
										if (Directory.Exists(largecacheDirFullPath))
										{
											Directory.Delete(largecacheDirFullPath, true);
										}
									}
									_zippedBundle = null;
									_jobs[job]._state = State.Failed;
								}
								catch (IOException ioException)
								{
									// Error code 112 is ERROR_DISK_FULL.
									// Error code 39 indicates that the disk has insufficient space.
									// Error code 28 is ENOSPC, which .NET on Unix carries as is.
									// The code is the exception's own, in the low word of its HResult.
									const int HResult_ERROR = 112;
									const int HResult_SPACE = 39;
									const int HResult_ENOSPC = 28;
									int ioError = ioException.HResult & 0xFFFF;
									if (HResult_ERROR == ioError || HResult_SPACE == ioError || HResult_ENOSPC == ioError)
									{
										if (!string.IsNullOrEmpty(largecacheDirFullPath))
										{
											item._cachePath = largecacheDirFullPath;
											if (Directory.Exists(largecacheDirFullPath))
											{
												Directory.Delete(largecacheDirFullPath, true);
											}
										}
										_jobs[job]._state = State.Failed;

										if (OnShowDiskFullDialog != null)
										{
											OnShowDiskFullDialog();
										}
									}
									else
									{
										if (! string.IsNullOrEmpty(largecacheDirFullPath))
										{
											item._cachePath = largecacheDirFullPath;
											if (Directory.Exists(largecacheDirFullPath))
											{
												Directory.Delete(largecacheDirFullPath, true);
											}
										}

										_zippedBundle = null;
										_jobs[job]._state = State.Failed;

										// Report the errors that have not currently been addressed by the client
										SYRORELCrittercism.LogHandledException(ioException);
									}
								}
							} else {
								_zippedBundle.Unload(true);
								_zippedBundle = null;
								_jobs[job]._state = State.Failed;
							}
						} else {
							if(_zippedBundle != null) {
								_zippedBundle.Unload(true);
								_zippedBundle = null;
							}
							_jobs[job]._state = State.Failed;
						}
						node.Loader(item._path, job);
						_jobs[job]._state = previousState;
					}
					if (_jobs[job]._retries <= 0)
					{
						node._items--;
						UDownloadExtra.RemoveDownloaded(list, item);
					}
					break;
				}
			}
		}

		// The list completes once, when no items are in progress and none remain. The completer
		// briefly sees the list's WWW on the job, then the job's own WWW is put back and the
		// list's WWW is disposed.
		if(!node._paused && node._items == 0 && !UDownloadExtra.Remains(list, node._items)) {
			if(completer != null) {
				WWW tmpjobsWWW = _jobs[job]._www;
				_jobs[job]._www = list._www;
				completer(job);
				_jobs[job]._www = tmpjobsWWW;
			}
			if(list._www != null) {
				list._www.Dispose();
				list._www = null;
			}
		}
	}

	/// <summary>
	/// Returns the single file in each immediate subdirectory. Directories holding zero files, or
	/// more than one, are ignored.
	/// </summary>
	static List<string> ListCaches(string path)
	{
		List<string> caches = new List<string>();
		foreach(string directory in Directory.GetDirectories(path, "*")) {
			string[] filePaths = Directory.GetFiles(directory, "*.*");
			if(filePaths.Length == 1) {
				caches.Add(filePaths[0]);
			}
		}
		return caches;
	}
}
