// Replacement for the UZip library that UDownload unpacks zipped items with, written over the
// framework's own System.IO.Compression. Only the members UDownload calls.
using System.IO;
using System.IO.Compression;

namespace UZip
{
	public class Entry
	{
		internal ZipArchiveEntry entry_;

		public int Size { get { return (int)entry_.Length; } }
	}

	public class Archive
	{
		ZipArchive zip_;
		int next_;

		public Archive(byte[] bytes)
		{
			zip_ = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
		}

		/// <summary>
		/// The next file entry of the archive, or null after the last one.
		/// </summary>
		public Entry ReadLocal()
		{
			while (next_ < zip_.Entries.Count) {
				ZipArchiveEntry entry = zip_.Entries[next_++];
				if (!entry.FullName.EndsWith("/")) {
					return new Entry { entry_ = entry };
				}
			}
			return null;
		}

		public void ExtractLocal(Entry entry, Stream output)
		{
			using (Stream input = entry.entry_.Open()) {
				input.CopyTo(output);
			}
		}
	}
}
