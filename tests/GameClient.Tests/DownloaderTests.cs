using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
	/// <summary>
	/// UDownloadWrap over UDownload on the engine stand-in. The downloader keeps static state, so
	/// these tests share one class and run one after another.
	/// </summary>
	public class DownloaderTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test, so the GUID gives every test its own served and
		/// cache folders.
		/// </summary>
		readonly string root_ = Path.Combine(Path.GetTempPath(), "downloader-" + Guid.NewGuid().ToString("N"));
		readonly string served_;
		readonly string cache_;
		readonly UDownloadWrap wrap_ = new UDownloadWrap();
		readonly List<string> loads_ = new List<string>();
		WWW completed_;
		bool done_;

		public DownloaderTests()
		{
			served_ = Directory.CreateDirectory(Path.Combine(root_, "served")).FullName;
			cache_ = Path.Combine(root_, "cache");
			// The assertions expect unpacked items under cache_/Caramel, so the cache path must
			// point here before anything downloads.
			Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", cache_);
			UDownload.Cancel();
			UDownloadList._history.Clear();
			Caching.CleanCache();
		}

		public void Dispose()
		{
			UDownload.Cancel();
			Directory.Delete(root_, true);
		}

		string Url(string name) { return "file://" + Path.Combine(served_, name); }

		void Serve(string name, byte[] bytes) { File.WriteAllBytes(Path.Combine(served_, name), bytes); }

		/// <summary>
		/// Prefixes the text bundle header line, so the bundle loads as a TextAsset whose bytes are
		/// the given ones: TextBundle of "payload" reads back as "payload".
		/// </summary>
		static byte[] TextBundle(byte[] bytes)
		{
			var result = new MemoryStream();
			result.Write(Encoding.UTF8.GetBytes("UnityBundle TextAsset\n"));
			result.Write(bytes);
			return result.ToArray();
		}

		/// <summary>
		/// The archive is disposed before ToArray so its central directory is written; leaveOpen
		/// keeps the stream usable afterwards.
		/// </summary>
		static byte[] Zip(string entryName, byte[] bytes)
		{
			var stream = new MemoryStream();
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
				using (Stream entry = zip.CreateEntry(entryName).Open()) {
					entry.Write(bytes);
				}
			}
			return stream.ToArray();
		}

		/// <summary>
		/// Each item line holds asset path, version, kind and a fourth number, as in
		/// "data/text.bytes 2 ZippedRaw 11".
		/// </summary>
		void ServeList(string name, params string[] items)
		{
			Serve(name, Encoding.UTF8.GetBytes("UnityBundle GameObject UDownloadList\n_immediate true\n_items " + string.Join("\n_items ", items) + "\n"));
		}

		/// <summary>
		/// A list of a bundle item, a zipped raw item and a zipped bundle item, served as the
		/// downloader names their files.
		/// </summary>
		void ServeThreeItems(int bgmVersion)
		{
			Serve("ui_atlas.unity3d", TextBundle(Encoding.UTF8.GetBytes("atlas")));
			// Served names turn the slash into an underscore; a zipped item is served under its
			// unpacked file's name plus .bytes.unity3d, so data_text.bytes and sound_bgm.unity3d
			// become the names here.
			Serve("data_text.bytes.bytes.unity3d", TextBundle(Zip("text.bytes", Encoding.UTF8.GetBytes("hello world"))));
			Serve("sound_bgm.unity3d.bytes.unity3d", TextBundle(Zip("bgm.unity3d", TextBundle(Encoding.UTF8.GetBytes("bgm")))));
			ServeList("list", "ui/atlas 1 CompressedBundle 0", "data/text.bytes 2 ZippedRaw 11", "sound/bgm " + bgmVersion + " ZippedBundle 0");
		}

		void Record(string asset, object got)
		{
			// A WWW is written as www, a null as null and anything else as cache: plus its value,
			// which on a cache hit is the cached file's path.
			loads_.Add(asset + "=" + (got == null ? "null" : got is WWW ? "www" : "cache:" + got));
		}

		void Update(string list, Func<string, bool?> evaluator)
		{
			done_ = false;
			wrap_.DownloadUpdate("file://" + served_, list, www => { done_ = true; completed_ = www; }, Record, evaluator);
			Pump();
		}

		void Pump()
		{
			// Stops once the completer has run or the queue is empty; a paused list stays queued,
			// so then the 1000-step cap ends the loop.
			for (int i = 0; i < 1000 && !done_ && UDownload._queue.Count > 0; ++i) {
				wrap_.UpdateDownload();
			}
		}

		[Fact]
		public void SimpleDownloadHandsTheCompleterTheWwwAndSetsLastError()
		{
			Serve("file.bin", TextBundle(Encoding.UTF8.GetBytes("payload")));
			WWW got = null;
			string payload = null;
			wrap_.Download(Url("file.bin"), www => { got = www; payload = Encoding.UTF8.GetString(((TextAsset)www.assetBundle.mainAsset).bytes); });
			wrap_.UpdateDownload();
			Assert.Equal(Url("file.bin"), got.url);
			Assert.Equal("payload", payload);
			Assert.Equal("", wrap_.LastError);

			// A WWW error fails the default validator and counts as Cancelled.
			got = null;
			wrap_.Download(Url("missing.bin"), www => got = www);
			wrap_.UpdateDownload();
			Assert.NotNull(got.error);
			Assert.Equal("Cancelled", wrap_.LastError);

			// A validator refusing a WWW with no error counts as Failed.
			wrap_.Download(Url("file.bin"), www => got = www, www => false);
			wrap_.UpdateDownload();
			Assert.Equal("Failed", wrap_.LastError);
			Assert.Empty(UDownload._queue);
		}

		[Fact]
		public void UpdateDownloadLoadsEachItemAndUnpacksZippedOnesIntoTheCache()
		{
			ServeThreeItems(3);
			Update("list", null);

			Assert.True(done_);
			Assert.Equal("file://" + served_ + "/list", completed_.url);
			Assert.Equal(new[] { "ui/atlas=www", "data/text.bytes=www", "sound/bgm=www" }, loads_);
			Assert.Equal("", wrap_.LastError);
			string caramel = Path.Combine(cache_, "Caramel");
			// Cache files are named by unpacked size and version: 11.2 is the 11 bytes of hello
			// world at version 2, 25.3 the 22-byte header line plus bgm at version 3.
			Assert.Equal("hello world", File.ReadAllText(Path.Combine(caramel, "data_text.bytes", "11.2")));
			Assert.Equal(TextBundle(Encoding.UTF8.GetBytes("bgm")), File.ReadAllBytes(Path.Combine(caramel, "sound_bgm.unity3d", "25.3")));
		}

		[Fact]
		public void SecondRunTakesZippedItemsFromTheCacheAndDeletesAStaleEntry()
		{
			ServeThreeItems(3);
			Update("list", null);
			loads_.Clear();

			ServeThreeItems(4);
			Update("list", null);

			string caramel = Path.Combine(cache_, "Caramel");
			// text.bytes stays at version 2 and comes from the cache; bgm moves to version 4, so
			// it is fetched again, 25.4 written and 25.3 removed.
			Assert.Equal(new[] { "ui/atlas=www", "data/text.bytes=cache:" + Path.Combine(caramel, "data_text.bytes", "11.2"), "sound/bgm=www" }, loads_);
			Assert.False(File.Exists(Path.Combine(caramel, "sound_bgm.unity3d", "25.3")));
			Assert.True(File.Exists(Path.Combine(caramel, "sound_bgm.unity3d", "25.4")));
		}

		[Fact]
		public void AFailingItemReachesTheLoaderAsNullOnceTheRetriesRunOutAndTheListGoesOn()
		{
			ServeThreeItems(3);
			ServeList("list2", "gone/x 1 CompressedBundle 0", "ui/atlas 1 CompressedBundle 0");
			Update("list2", null);

			// The missing item reaches the loader as null only after its retries, and the next
			// item still loads.
			Assert.Equal(new[] { "gone/x=null", "ui/atlas=www" }, loads_);
			Assert.True(done_);
		}

		[Fact]
		public void AFullDiskWhileUnpackingShowsTheDiskFullDialog()
		{
			ServeThreeItems(3);
			string item = Directory.CreateDirectory(Path.Combine(cache_, "Caramel", "data_text.bytes")).FullName;
			// Writes to /dev/full fail for lack of space, so unpacking text.bytes through this
			// link hits a full disk.
			File.CreateSymbolicLink(Path.Combine(item, "11.2"), "/dev/full");
			File.WriteAllText(Path.Combine(item, "other"), "");
			int dialogs = 0;
			UDownload.OnShowDiskFullDialog = () => dialogs++;
			try {
				Update("list", null);
			} finally {
				UDownload.OnShowDiskFullDialog = null;
			}
			Assert.Equal(1, dialogs);
		}

		[Fact]
		public void EvaluatorFalseSkipsAnItemAndNullPausesTheList()
		{
			ServeThreeItems(3);
			bool? answer = null;
			// ui/atlas, answered false, never reaches the loader; the null answer for the others
			// pauses the list before any load.
			Update("list", asset => asset == "ui/atlas" ? false : answer);
			Assert.Empty(loads_);
			wrap_.UpdateDownload();
			Assert.Empty(loads_);
			Assert.Equal(2, wrap_.downloadRemains);

			answer = true;
			UDownload._queue[0]._paused = false;
			Pump();
			Assert.Equal(new[] { "data/text.bytes=www", "sound/bgm=www" }, loads_);
			Assert.True(done_);
		}

		[Fact]
		public void ProgressFiguresFollowTheList()
		{
			ServeThreeItems(3);
			var figures = new List<string>();
			done_ = false;
			wrap_.DownloadUpdate("file://" + served_, "list", www => done_ = true, (asset, got) =>
				figures.Add(wrap_.downloadProgress + " " + wrap_.downloadRemains + " " + wrap_.downloadFails + " " + wrap_.GetCurDownloadList().count),
				asset => asset != "ui/atlas");
			Assert.Equal(1.0f, wrap_.downloadProgress);
			Pump();
			// Figures are taken inside the loader: the skipped ui/atlas counts as one fail, and
			// progress is (count − remains) / count, so 3 items with 2 remaining give 0.33333334.
			Assert.Equal(new[] { "0.33333334 2 1 3", "0.6666667 1 1 3" }, figures);
			Assert.Null(wrap_.GetCurDownloadList());
			Assert.Equal(0, wrap_.downloadRemains);
		}

		[Fact]
		public void CancelDownloadsDropsAPausedList()
		{
			ServeThreeItems(3);
			Update("list", asset => null);
			Assert.NotNull(wrap_.GetCurDownloadList());

			wrap_.CancelDownloads();
			// With the paused list cancelled, UpdateDownload returns false and neither completer
			// nor loader runs.
			Assert.False(wrap_.UpdateDownload());
			Assert.Null(wrap_.GetCurDownloadList());
			Assert.Equal(0, wrap_.downloadRemains);
			Assert.False(done_);
			Assert.Empty(loads_);
		}

		[Fact]
		public void CachePathsLoadFromCacheAndClear()
		{
			ServeThreeItems(3);
			Update("list", null);
			string text = wrap_.GetCachePath("data/text.bytes");
			Assert.Equal(Path.Combine(cache_, "Caramel", "data_text.bytes", "11.2"), text);
			Assert.Equal("", wrap_.GetCachePath("unknown"));

			WWW cached = wrap_.LoadFromCache("data/text.bytes");
			Assert.Null(cached.error);
			Assert.Equal("file://" + text, cached.url);
			Assert.Equal("atlas", Encoding.UTF8.GetString(((TextAsset)wrap_.LoadFromCache("ui/atlas").assetBundle.mainAsset).bytes));
			// Bundle items are recorded in Caching under their cache path and list version.
			Assert.True(Caching.IsVersionCached(wrap_.GetCachePath("ui/atlas"), 1));
			Assert.Null(wrap_.LoadFromCache("unknown"));

			wrap_.ClearCachePath(Path.GetDirectoryName(text));
			Assert.False(Directory.Exists(Path.GetDirectoryName(text)));
			wrap_.ClearDownloads();
			Assert.False(File.Exists(Path.Combine(cache_, "Caramel", "sound_bgm.unity3d", "25.3")));
			Assert.False(Caching.IsVersionCached(wrap_.GetCachePath("ui/atlas"), 1));
		}
	}
}
