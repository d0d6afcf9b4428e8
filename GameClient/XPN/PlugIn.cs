using System;

namespace XPN
{
	using global::XPN.Security;

	/// <summary>
	/// イベント横取りのプラグイン機構
	/// </summary>
	class PlugIn
	{
		/// <summary>
		/// プラグイン名
		/// </summary>
		public String name_;
		/// <summary>
		/// プラグインコールバック
		/// </summary>
		public PeerHookEventHandler callback_;
		/// <summary>
		/// プラグインコールバック用コンテキスト
		/// </summary>
		public object hookContext_;
		/// <summary>
		///　プラグインコールバック
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="evtId"></param>
		/// <param name="evt"></param>
		/// <param name="callbackContext"></param>
		/// <param name="hookContext"></param>
		/// <returns></returns>
		public delegate PlugInReturnType PeerHookEventHandler( IPeer peer, EventID evtId, Event evt, object callbackContext, object hookContext );
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <param name="hookContext"></param>
		public PlugIn( String name, PeerHookEventHandler callback, object hookContext )
		{
			name_ = name;
			callback_ = callback;
			hookContext_ = hookContext;
		}
	}
}
