using System;

namespace XPN
{
	/// <summary>
	/// SessionProviderのInitに渡される初期パラメータ
	/// </summary>
	class SessionProviderParams
	{
		/// <summary>
		/// 完了通知コールバック
		/// </summary>
		public ISessionProviderCallback callback;
		/// <summary>
		/// トランスポートプロバイダ
		/// </summary>
		public ITransportProvider transportProvider;

		/// <summary>
		/// アドレス指定
		/// </summary>
		public String fullAddressUrl = "";

		/// <summary>
		/// Hostが設定したInitXpnId
		/// </summary>
		public uint initXpnId;

		/// <summary>
		/// Hostが落ちたときにHost権限を委譲する
		/// </summary>
		public bool autoHostMigration;
		
		/// <summary>
		/// ユーザコンテキスト
		/// </summary>
		public object userContext;

		/// <summary>
		/// サーバかどうか
		/// </summary>
		public bool isHost;

		/// <summary>
		/// InOutをAllメッセージで通知する
		/// </summary>
		public bool notifyInOutAll;
		
		/// <summary>
		/// 初期化時に指定したフラグ
		/// </summary>
		public int flags;
		
		/// <summary>
		/// トランスポートプロバイダタイプ
		/// </summary>
		public TransportType ttype;
	};
}
