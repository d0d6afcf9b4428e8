/*
 * Defines the header of a routed message: a command byte followed by sender, receiver, context and
 * flags, each a 4-byte big-endian integer. Save writes these bytes to an XPNMemory, and Load reads
 * them from a BinaryReader in the same order.
 */
using System;
using System.Net;

namespace XPN
{
	using System.IO;
	/// <summary>
	/// 転送メッセージ
	/// </summary>
	class RouteMsg : Header
	{
		/// <summary>
		/// 送信者ID
		/// </summary>
		public uint senderId;
		/// <summary>
		/// 受信者ID
		/// </summary>
		public uint recverId;

		/// <summary>
		/// コンテキスト
		/// </summary>
		public uint nctx;
		/// <summary>
		/// フラグ
		/// </summary>
		public uint flags;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RouteMsg()
		{
			cmdId = (byte)HPSP_CMDID_ROUTE_MSG;
		}

		/// <summary>
		/// ヘッダサイズの取得
		/// </summary>
		/// <returns>ヘッダサイズ</returns>
		public static uint GetHeaderSize()
		{ 
			// 1 + 4 × 4 = 17 bytes, which matches what Save writes and Load reads.
			return sizeof(uint) + sizeof(uint) + sizeof(uint) + sizeof(uint) + sizeof(Byte);
		}
		
		/// <summary>
		/// XPNメモリへの保存
		/// </summary>
		/// <param name="xpnMemory">XPNメモリ</param>
		/// <returns>結果</returns>
		public bool Save( XPNMemory xpnMemory )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );

			writer.Write( cmdId );
			// The cast to Int32 keeps the bit pattern and only allows the byte reordering, so
			// uint.MaxValue goes out with all four bytes set.
			writer.Write( System.Net.IPAddress.HostToNetworkOrder((Int32)senderId) );
			writer.Write( System.Net.IPAddress.HostToNetworkOrder((Int32)recverId) );
			writer.Write( System.Net.IPAddress.HostToNetworkOrder((Int32)nctx) );
			writer.Write( System.Net.IPAddress.HostToNetworkOrder((Int32)flags) );
			writer.Flush();			

			// GetBuffer can be longer than the written data, so only stream.Length bytes are
			// passed on.
			return xpnMemory.Write( stream.GetBuffer(), (uint)stream.Length );
		}
		
		/// <summary>
		/// BinaryReaderからの読み込み
		/// </summary>
		/// <param name="binaryReader">BinaryReader</param>
		/// <returns>結果</returns>
		public bool Load(BinaryReader binaryReader)
		{
			// Any read failure, such as input shorter than 17 bytes, returns false and can leave
			// the fields already read updated.
			try
			{
				cmdId = binaryReader.ReadByte();
				senderId = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
				recverId = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
				nctx = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
				flags = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
			}
			catch ( Exception )
			{
				return false;
			}

			return true;
		}
	}
}
