/*
 * Serializes a dictionary of tables by name with BinaryFormatter and loads it into the group taken
 * from DataIndexManager. One test looks entries up after a round trip; the other checks that a
 * dictionary of another type is refused.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TestTool.Exporter;
using Xunit;

namespace GameClient.Tests
{
	public class EscapeIndexTests
	{
		static MemoryStream Write(object graph)
		{
			var stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, graph);
			// Rewound so Load reads from the start.
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void LoadsWhatTheExporterWritesAndLooksItUp()
		{
			var table = new EscapeHashTable { tableName = "table_item" };
			var index = new EscapeHashIndex { nKey = "1001", nStart = 16, nEnd = 48 };
			index.listExtras.Add("sword");
			table.values[index.nKey] = index;
			var tables = new Dictionary<string, EscapeHashTable> { { table.tableName, table } };

			EscapeHashTableGroup group = DataIndexManager.GetDM().GetDataGroup();
			group.Load(Write(tables));

			EscapeHashIndex found = group.GetValue("table_item", "1001");
			Assert.Equal(16, found.nStart);
			Assert.Equal(48, found.nEnd);
			Assert.Equal("sword", found.GetExtra(0));
			Assert.Null(found.GetExtra(1));
			Assert.Null(group.GetValue("table_item", "9999"));
			// GetTable with true creates a missing table named after the key; GetValue returns
			// null for an unknown key but throws for an unknown table.
			Assert.Same(group.GetTable("table_item", false), group.GetTable("table_item", true));
			Assert.Null(group.GetTable("table_shop", false));
			Assert.Equal("table_shop", group.GetTable("table_shop", true).tableName);
			Assert.Throws<KeyNotFoundException>(() => group.GetValue("table_ai", "1"));
		}

		[Fact]
		public void RefusesAFileHoldingAForeignType()
		{
			var foreign = new Dictionary<string, Dictionary<string, int>> { { "a", new Dictionary<string, int>() } };
			Assert.Throws<SerializationException>(() => DataIndexManager.GetDM().GetDataGroup().Load(Write(foreign)));
		}
	}
}
