namespace XPN
{
	using System.IO;
	/// <summary>
	/// ダイレクトメッセージ
	/// </summary>
	class DirectMsg : Header
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DirectMsg()
		{
			cmdId = (byte)HPSP_CMDID_DIRECT_MSG;
		}
		/// <summary>
		/// ヘッダサイズの取得
		/// </summary>
		/// <returns></returns>
		public static uint GetHeaderSize()
		{
			return sizeof(byte);
		}
		/// <summary>
		/// XPNメモリへの保存
		/// </summary>
		/// <param name="xpnMemory"></param>
		/// <returns></returns>
		public bool Save( XPNMemory xpnMemory )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );

			writer.Write( cmdId );

			writer.Flush();

			bool retValue = xpnMemory.Write( stream.GetBuffer(), (uint)stream.Length );
			writer.Close();
			return retValue;
		}
	}
}
