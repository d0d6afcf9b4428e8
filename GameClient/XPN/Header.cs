namespace XPN
{
	/// <summary>
	/// メッセージヘッダ
	/// </summary>
	class Header
	{
		/// <summary>
		/// ダイレクトメッセージ
		/// </summary>
		public const uint HPSP_CMDID_DIRECT_MSG	= 0;
		/// <summary>
		/// ルートメッセージ
		/// </summary>
		public const uint HPSP_CMDID_ROUTE_MSG		= 1;

		/// <summary>
		/// 接続応答
		/// </summary>
		public const uint HPSP_CMDID_ANS_JOIN_SESSION = 2;

		/// <summary>
		/// 切断要求
		/// </summary>
		public const uint HPSP_CMDID_NOTI_CLOSE_SESSION = 3;
		/// <summary>
		/// ルートメッセージ確認応答
		/// </summary>
		public const uint HPSP_CMDID_ROUTE_ACK			= 4;

		/// <summary>
		/// コマンドID
		/// </summary>
		public byte cmdId = 0;

	};
}
