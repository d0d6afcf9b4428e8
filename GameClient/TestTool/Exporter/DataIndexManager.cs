using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace TestTool.Exporter
{
    public class DataIndexManager
    {
        /// <summary>
        /// Holds the single shared instance; GetDM creates it on first use, so it stays null until
        /// then.
        /// </summary>
        static DataIndexManager dm;
        readonly char TAB_CHAR = '\t';
        /// <summary>
        /// The constructor is private, so GetDM is the only way to obtain an instance.
        /// </summary>
        private DataIndexManager()
        {
        }

        // <summary>
        // 접근외부클래스에서 dm 객체 접근을 위한 메서드.
        // </summary>
        public static DataIndexManager GetDM()
        {
            // Every call takes the lock, even after creation, so that two threads calling at the
            // same time cannot each create a separate instance.
            lock (typeof(DataIndexManager))
            {
                if (dm == null)
                    dm = new DataIndexManager();

                return dm;
            }
        }

        /// <summary>
        /// Returns the same group object on every call. Load on that group swaps its dictionary,
        /// and every caller holding the group sees the change.
        /// </summary>
        public EscapeHashTableGroup GetDataGroup()
        {
            return dataGroup;
        }

        EscapeHashTableGroup dataGroup = new EscapeHashTableGroup();        
    }

    [Serializable]
    public class EscapeHashIndex : ISerializable {

        public string nKey;
        public int nStart;
        public int nEnd;
        public List<string> listExtras = new List<string>();

        public EscapeHashIndex() { }

        /// <summary>
        /// Reads back the four names that GetObjectData writes, with the extras list stored as
        /// "extra". Renaming a key on only one side breaks loading of data that was already
        /// written.
        /// </summary>
        public EscapeHashIndex(SerializationInfo info, StreamingContext context)
        {
            this.nKey = info.GetString("nKey");
            this.nStart = info.GetInt32("nStart");
            this.nEnd = info.GetInt32("nEnd");
            this.listExtras = (List<string>)info.GetValue("extra", typeof(List<string>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("nKey", this.nKey);
            info.AddValue("nStart", this.nStart);
            info.AddValue("nEnd", this.nEnd);
            info.AddValue("extra", this.listExtras);
        }

        /// <summary>
        /// Out-of-range indexes at the top end give null; for example, with two extras, GetExtra(2)
        /// returns null. A negative index is not checked, so the List indexer throws.
        /// </summary>
        public string GetExtra(int idx)
        {
            if (idx >= listExtras.Count)
                return null;

            return listExtras[idx];
        }
    }

    [Serializable]
    public class EscapeHashTable
    {
        public string tableName;
        public Dictionary<string, EscapeHashIndex> values = new Dictionary<string, EscapeHashIndex>();
        public List<string> headers = new List<string>();


        /// <summary>
        /// A missing key gives null instead of throwing. A null key still throws from ContainsKey,
        /// because Dictionary rejects null keys.
        /// </summary>
        public EscapeHashIndex GetValue(string nKey)
        {
            if (values.ContainsKey(nKey))
                return values[nKey];

            return null;
        }
    }

    public class EscapeHashTableGroup
    {
        public const string FILE_NAME = "escape_idx";
        public const string FILE_NAME_EXT = "escape_idx.bytes";

        public static readonly string[] defaultIndexTables = new string[]
        {"LocalizationText_resources"};

        public static readonly string[] defaultResourceTables = new string[]
        {"LocalizationText_resources", "table_loading"};

        public static readonly string[] IndexingTables = new string[]
        { "LocalizationText", "table_addeffect", "table_ai", "table_balance", "table_item", "table_enchantexp",
            "table_option", "table_pack", "table_mission", "table_char_npc", "table_event_quest", "table_section", "table_sectionobject", "table_shop", 
            "table_skill", "table_soundset", "table_spawnobj" };

        /// <summary>
        /// This dictionary is public. Load replaces it entirely with the deserialized one.
        /// </summary>
        public Dictionary<string, EscapeHashTable> _dicPackHash = new Dictionary<string, EscapeHashTable>();

        /// <summary>
        /// When bCreate is true, a missing name gets a new empty table whose tableName is set, and
        /// that table is stored and returned. When bCreate is false, a missing name returns null.
        /// </summary>
        public EscapeHashTable GetTable(string tableName, bool bCreate)
        {
            if (!_dicPackHash.ContainsKey(tableName))
            {
                if (bCreate)
                {
                    _dicPackHash[tableName] = new EscapeHashTable();
                    _dicPackHash[tableName].tableName = tableName;
                    return _dicPackHash[tableName];
                }

                return null;
            }

            return _dicPackHash[tableName];
        }

        /// <summary>
        /// Unlike GetTable, an unknown table name throws KeyNotFoundException from the indexer.
        /// Only an unknown key inside a known table returns null.
        /// </summary>
        public EscapeHashIndex GetValue(string tableName, string nKey)
        {
            EscapeHashTable table = _dicPackHash[tableName];

            return table.GetValue(nKey);

        }

        /// <summary>
        /// The stream's root object must be a Dictionary&lt;string, EscapeHashTable&gt;. Any type
        /// outside the binder's list throws SerializationException. Tables added earlier through
        /// GetTable are discarded.
        /// </summary>
        public void Load(Stream s)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new EscapeHashBinder();
            _dicPackHash = (Dictionary<string, EscapeHashTable>)bf.Deserialize(s);
        }

        // Only lets the index's own types through while deserializing.
        sealed class EscapeHashBinder : SerializationBinder
        {
            /// <summary>
            /// The list includes the KeyValuePair arrays and comparer types, because a serialized
            /// Dictionary stores its contents and comparer as separate objects.
            /// </summary>
            static readonly Type[] allowedTypes = new Type[]
            {
                typeof(Dictionary<string, EscapeHashTable>), typeof(KeyValuePair<string, EscapeHashTable>), typeof(KeyValuePair<string, EscapeHashTable>[]),
                typeof(Dictionary<string, EscapeHashIndex>), typeof(KeyValuePair<string, EscapeHashIndex>), typeof(KeyValuePair<string, EscapeHashIndex>[]),
                typeof(EscapeHashTable), typeof(EscapeHashIndex), typeof(List<string>), typeof(string[]),
                EqualityComparer<string>.Default.GetType(),
                // The comparer a string-keyed Dictionary stores, which on .NET Core differs from
                // the type of EqualityComparer<string>.Default.
                Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[[System.String]]")
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolvable name return null instead of throwing. The
                // next line then rejects that null.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // Array.IndexOf matches Type objects exactly, so derived or otherwise related
                // types are rejected too.
                if (type == null || Array.IndexOf(allowedTypes, type) < 0)
                    throw new SerializationException("Unexpected type in index data: " + typeName);

                return type;
            }
        }
    }
}
