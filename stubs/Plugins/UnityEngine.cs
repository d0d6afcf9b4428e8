// Stand-in for the Unity engine: a plain replacement of the UnityEngine types that the downloader
// calls, with only the members it calls. It is not the engine; it lets the downloader run.
// WWW reads file:// URLs; asset bundles use this stand-in's own plain format (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		IPhonePlayer,
		Android,
		LinuxPlayer,
	}

	public class Object
	{
		public string name = string.Empty;

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
		}
	}

	public class MonoBehaviour : Object
	{
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	/// <summary>
	/// Holds the serialized fields of one component; GetComponent fills a new instance from them.
	/// </summary>
	public class GameObject : Object
	{
		internal string componentName_;
		internal List<string[]> fields_ = new List<string[]>();

		public T GetComponent<T>()
		{
			if (typeof(T).Name != componentName_) {
				return default(T);
			}
			object component = Activator.CreateInstance(typeof(T), true);
			foreach (string[] line in fields_) {
				FieldInfo field = typeof(T).GetField(line[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field == null) {
					throw new FormatException("unknown field " + line[0] + " of " + componentName_);
				}
				if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
					// Each line adds one element whose serialized fields take the values in order.
					Type elementType = field.FieldType.GetGenericArguments()[0];
					var list = (System.Collections.IList)(field.GetValue(component) ?? Activator.CreateInstance(field.FieldType));
					field.SetValue(component, list);
					object element = RuntimeHelpers.GetUninitializedObject(elementType);
					int i = 1;
					foreach (FieldInfo f in elementType.GetFields()) {
						if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && i < line.Length) {
							f.SetValue(element, Parse(f.FieldType, line[i++]));
						}
					}
					list.Add(element);
				} else {
					field.SetValue(component, Parse(field.FieldType, line[1]));
				}
			}
			foreach (FieldInfo field in typeof(T).GetFields()) {
				if (field.GetValue(component) == null && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
				}
			}
			return (T)component;
		}

		static object Parse(Type type, string text)
		{
			return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type);
		}
	}

	/// <summary>
	/// The stand-in's own bundle format: a first line "UnityBundle TextAsset" followed by the
	/// asset's bytes, or "UnityBundle GameObject &lt;Component&gt;" followed by one line per
	/// serialized field ("name value", or "name v1 v2 ..." to add one element to a list field).
	/// </summary>
	public class AssetBundle
	{
		public Object mainAsset { get; private set; }

		internal static AssetBundle Load(byte[] data)
		{
			int end = Array.IndexOf(data, (byte)'\n');
			if (end < 0) {
				return null;
			}
			string[] header = Encoding.UTF8.GetString(data, 0, end).Trim().Split(' ');
			if (header[0] != "UnityBundle" || header.Length < 2) {
				return null;
			}
			if (header[1] == "TextAsset") {
				var text = new TextAsset();
				text.bytes = new byte[data.Length - end - 1];
				Array.Copy(data, end + 1, text.bytes, 0, text.bytes.Length);
				return new AssetBundle { mainAsset = text };
			}
			if (header[1] == "GameObject" && header.Length > 2) {
				var gameObject = new GameObject { componentName_ = header[2] };
				foreach (string line in Encoding.UTF8.GetString(data, end + 1, data.Length - end - 1).Split('\n')) {
					string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length >= 2) {
						gameObject.fields_.Add(words);
					}
				}
				return new AssetBundle { mainAsset = gameObject };
			}
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) {
				mainAsset = null;
			}
		}
	}

	/// <summary>
	/// Reads its URL when made; file:// is the only scheme this stand-in serves.
	/// </summary>
	public class WWW : IDisposable
	{
		const string FileScheme = "file://";

		byte[] bytes_;

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			try {
				if (!url.StartsWith(FileScheme)) {
					throw new NotSupportedException("unsupported URL: " + url);
				}
				bytes_ = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(FileScheme.Length)));
			} catch (Exception e) {
				error = e.Message;
			}
			isDone = true;
			progress = 1.0f;
		}

		WWW(string url, byte[] cached)
		{
			this.url = url;
			bytes_ = cached;
			isDone = true;
			progress = 1.0f;
		}

		/// <summary>
		/// A URL fetched once with a version is served from Caching afterwards.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			byte[] cached;
			if (Caching.TryGet(url, version, out cached)) {
				return new WWW(url, cached);
			}
			WWW www = new WWW(url);
			if (www.error == null) {
				Caching.Put(url, version, www.bytes_);
			}
			return www;
		}

		public AssetBundle assetBundle { get { return bytes_ == null ? null : AssetBundle.Load(bytes_); } }

		public void Dispose()
		{
			bytes_ = null;
		}
	}

	public static class Caching
	{
		static Dictionary<string, KeyValuePair<int, byte[]>> cache_ = new Dictionary<string, KeyValuePair<int, byte[]>>();

		internal static bool TryGet(string url, int version, out byte[] bytes)
		{
			KeyValuePair<int, byte[]> entry;
			bytes = cache_.TryGetValue(url, out entry) && entry.Key == version ? entry.Value : null;
			return bytes != null;
		}

		internal static void Put(string url, int version, byte[] bytes)
		{
			cache_[url] = new KeyValuePair<int, byte[]>(version, bytes);
		}

		public static bool IsVersionCached(string url, int version)
		{
			byte[] bytes;
			return TryGet(url, version, out bytes);
		}

		public static bool CleanCache()
		{
			cache_.Clear();
			return true;
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>
		/// UNITY_TEMPORARY_CACHE_PATH when set, else a folder under the system's temp folder.
		/// </summary>
		public static string temporaryCachePath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH");
				if (string.IsNullOrEmpty(path)) {
					path = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class Time
	{
		static Stopwatch watch_ = Stopwatch.StartNew();

		public static float realtimeSinceStartup { get { return (float)watch_.Elapsed.TotalSeconds; } }
	}

	public static class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
	}
}
