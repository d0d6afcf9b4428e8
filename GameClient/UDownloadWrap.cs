/*
 * Wraps the static UDownload queue to offer one-file downloads and manifest-driven update
 * downloads, plus cache lookup and cleanup. Each queue call passes closures that take a job index,
 * look the job up in UDownload._jobs, and route it through CompleteDownload or LoadUpdate, which
 * set LastError before invoking the caller's callbacks. The progress properties read the first
 * queue node, and downloadProgress falls back to the first node that has a list. UpdateDownload
 * advances the queue through UDownload.Iterate.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class UDownloadWrap
{
  // Where updates are downloaded to.
  public const string UpdatesDirectory = "/Caramel";

  private string _lastError = string.Empty;
  private string downloadUrl { get { return UDownload.url; } }

  public string LastError { get { return _lastError; } } // last error state
  /// <summary>
  /// Copied into UDownload._count whenever a Download or DownloadUpdate call reports justQueued.
  /// </summary>
  public int _downloadCount = 4; // concurrent downloads
  /// <summary>
  /// LoadUpdate compares a failed or cancelled job's _retries against this before reporting the
  /// failure.
  /// </summary>
  public int _downloadRetries = 4; // retries per failed download
  public UDownloadWrap() { }

  #region Simple Downloads
  // Queue a simple (one-file, non-update) download         
  public void Download(string url, Action<WWW> completer) { Download(url, completer, ValidateError, null); }
  public void Download(string url, Action<WWW> completer, Func<WWW, bool> validator) { Download(url, completer, validator, null); }
  /// <summary>
  /// The validator and finder take a WWW or URL, so they are adapted to the job index that
  /// UDownload passes; null ones stay null instead of being wrapped.
  /// </summary>
  public void Download(string url, Action<WWW> completer, Func<WWW, bool> validator, Func<string, IEnumerator<Nullable<bool>>> finder)
  {
    UDownload.Queue(url,
        job => CompleteDownload(job, completer),
        validator == null ? default(Func<int, bool>) : job => validator(UDownload._jobs[job]._www),
        finder == null ? default(Func<int, IEnumerator<bool?>>) : job => finder(UDownload._jobs[job]._url)
          );
    if (UDownload.justQueued) UDownload._count = _downloadCount;
  }
  // Post download, this completer is run
  private void CompleteDownload(int job, Action<WWW> completer)
  {
    WWW www = UDownload._jobs[job]._www;
    // Failed and Cancelled store the state's name, and any other state clears the error; the
    // completer still receives the WWW in every case.
    switch (UDownload._jobs[job]._state) {
    case UDownload.State.Failed:
        _lastError = UDownload.State.Failed.ToString(); break;
    case UDownload.State.Cancelled:
        _lastError = UDownload.State.Cancelled.ToString(); break;
    default: _lastError = string.Empty; break;
        }
        if (completer != null) completer(www);
    }
  #endregion
  #region Update Downloads using Asset Bundle Manifest

  // Update current download status
  public bool UpdateDownload() { return UDownload.Iterate(); }
  // Return [0,1] representing progress of current downloads
  public float downloadProgress { get {
    // An empty queue counts as fully complete.
    if (UDownload._queue.Count <= 0) return 1.0f;
    UDownloadList downloads = UDownload._queue[0]._list;
    // When the head node has no list, the first node that does is used.
    if (downloads == null)
      foreach (var node in UDownload._queue) if (node._list != null) { downloads = node._list; break; }
    if (downloads == null) return 1.0f; // no downloads
    // The float cast prevents integer division: 3 of 12 downloads gives 0.25.
    return (float)downloads.downloads / downloads.count;
  }}
  public UDownloadList GetCurDownloadList(){
    if (UDownload._queue.Count <= 0) return null;
    if (UDownload._queue[0]._list != null) return UDownload._queue[0]._list;
    foreach (var node in UDownload._queue) if (node._list != null) return node._list;
    return null;
  }  
  
  // Return remaining assets to be downloaded 
  public int downloadRemains { get {
    if (UDownload._queue.Count <= 0) return 0;
    // Unlike downloadProgress, only the head node is checked, with no fallback.
    UDownload.Node download = UDownload._queue[0];
    if (download._list == null) return 0;
    return download._list.remains;
  }} 
  public int downloadFails { get {
    if (UDownload._queue.Count <= 0) return 0;
    UDownloadList downloads = UDownload._queue[0]._list;
    if (downloads == null) return 0;
    return downloads._downloadFails;
  }}

  // Download update from web path, calling closures for completion and asset download
  public void DownloadUpdate(string path, string list, Action<WWW> completer) { DownloadUpdate(path, list, completer, null, null); }
  public void DownloadUpdate(string path, string list, Action<WWW> completer, Action<string, object> loader) { DownloadUpdate(path, list, completer, loader, null); }
  /// <summary>
  /// For example, path "updates" and list "files.txt" give "updates/files.txt"; validation is
  /// always ValidateError here.
  /// </summary>
  public void DownloadUpdate(string path, string list, Action<WWW> completer, Action<string, object> loader, Func<string, bool?> evaluator)
  {
    string source = path + '/' + list;
    UDownload.QueueList(
    source,
    job => CompleteDownload(job, completer),
    job => ValidateError(UDownload._jobs[job]._www),
    (asset, job) => LoadUpdate(asset, job, loader),
    evaluator
    );
    if (UDownload.justQueued) {
      UDownload.DownloadDirectory = UpdatesDirectory;
      UDownload._count = _downloadCount;
    }
  }
  // Called for every asset downloaded for update
  private void LoadUpdate(string asset, int job, Action<string, object> loader)
  {
    UDownload.State state = UDownload._jobs[job]._state;
    switch (state) {
    case UDownload.State.Failed: case UDownload.State.Cancelled:
        // With _downloadRetries at 4 and _retries starting at 0, the first four failures only
        // increment the counter and return; the fifth sets LastError and reaches the loader.
        if (UDownload._jobs[job]._retries < _downloadRetries) { UDownload._jobs[job]._retries++; return; }
        _lastError = state.ToString();
        break;
    default: _lastError = string.Empty; break;
    }
    // The loader receives null on failure, otherwise the WWW, or the cache path when the WWW is
    // null.
    if (loader != null) loader(asset, state == UDownload.State.Failed || state == UDownload.State.Cancelled ? null : UDownload._jobs[job]._www ?? (object)UDownload._jobs[job]._item._cachePath);
    // Resetting after reporting lets the next failure of this job start its retry count from zero.
    UDownload._jobs[job]._retries = 0;
  }
  #endregion
  #region Cache
    // Cancel all pending downloads
    public void CancelDownloads() { UDownload.Cancel(); }

    // Clear all cached downloads
    public void ClearDownloads() { // delete all asset bundles
        // Searches every subfolder of the temporary cache and deletes files whose path contains
        // ".unity3d"; Caching.CleanCache then empties Unity's own cache.
        foreach (string path in Directory.GetFiles(Application.temporaryCachePath, "*", SearchOption.AllDirectories))
        if (path.Contains(".unity3d")) File.Delete (path);
        Caching.CleanCache (); // delete all cached
    }
    /// <summary>
    /// Returns an empty string when the asset is not in the history.
    /// </summary>
    public string GetCachePath(string asset) { UDownloadList.Item item; return UDownloadList._history.TryGetValue(asset, out item) ? item._cachePath : string.Empty; }
    /// <summary>
    /// Deletes a directory recursively; a path that does not exist is ignored.
    /// </summary>
    public void ClearCachePath(string path) { if (Directory.Exists(path)) Directory.Delete(path, true); else if (File.Exists(path)) File.Delete(path); }
    public WWW LoadFromCache(string asset)
    {
      // Compressed and uncompressed bundles go through Unity's versioned cache, and zipped items
      // are read as local files; unknown assets and any other bundle kind give null.
      UDownloadList.Item item; if (UDownloadList._history.TryGetValue(asset, out item)) switch(item._bundle) {
        case UDownloadList.Bundle.CompressedBundle: case UDownloadList.Bundle.UncompressedBundle:
          return WWW.LoadFromCacheOrDownload(item._cachePath, item._version);
        case UDownloadList.Bundle.ZippedBundle: case UDownloadList.Bundle.ZippedRaw:
          return new WWW("file://" + item._cachePath);
      }
      return null;
    }
  #endregion
  /// <summary>
  /// True when the WWW has no error text.
  /// </summary>
  public static bool ValidateError(WWW www) { return string.IsNullOrEmpty(www.error); }
} // UDownloadWrap
