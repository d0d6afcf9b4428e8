namespace XPN
{
	/// <summary>
	/// Session Provider用のファクトリ
	/// </summary>
	internal sealed class SessionProviderFactory
	{
		/// <summary>
		/// 対応したセッションプロバイダ作成
		/// </summary>
		/// <param name="type">セッションプロバイダタイプ</param>
		/// <param name="singletonInstance">シングルトンインスタンスマネージャ</param>
		/// <returns>セッションプロバイダ</returns>
		public static ISessionProvider CreateSessionProvider( SessionType type, Common.SingletonManager singletonInstance )
		{
			switch (type)
			{
			case SessionType.ServerClient:
				return new HostPeerSessionProvider( singletonInstance );
			default:
				return null;
			};
		}

	}
}
