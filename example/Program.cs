using System;
using System.IO;
using TestTool.Exporter;

namespace Example
{
	static class Program
	{
		static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "") {
				case "index": if (args.Length == 4) return Index(args[1], args[2], args[3]); break;
			}
			Console.Error.WriteLine("usage:\n"
				+ "  index <index file> <table> <key>");
			return 2;
		}

		// Loads an escape index file into the shared group and prints one entry of it.
		static int Index(string file, string table, string key)
		{
			EscapeHashTableGroup group = DataIndexManager.GetDM().GetDataGroup();
			using (FileStream stream = File.OpenRead(file)) {
				group.Load(stream);
			}
			if (group.GetTable(table, false) == null) {
				Console.WriteLine("no table " + table);
				return 1;
			}
			EscapeHashIndex index = group.GetValue(table, key);
			if (index == null) {
				Console.WriteLine("no key " + key + " in " + table);
				return 1;
			}
			Console.WriteLine(table + " " + index.nKey + ": start " + index.nStart + ", end " + index.nEnd);
			for (int i = 0; index.GetExtra(i) != null; ++i) {
				Console.WriteLine("  extra " + i + ": " + index.GetExtra(i));
			}
			return 0;
		}
	}
}
