/*
 * Gives the application one object for joining a session, sending messages and receiving events.
 * The constructor picks a session provider by session type. Every event the provider produces
 * reaches the application through the EventGateway, which JoinSession installs as the provider's
 * callback. JoinSession must succeed before Send, because Send needs the parameters and transport
 * provider that Init sets up. The event callback and the hooks are stored in the same gateway, so
 * they can be registered before or after joining.
 */
using System;
using System.Net;

namespace XPN
{
	/// <summary>
	/// ピア
	/// </summary>
	class Peer : IPeer
	{
		private SessionType stype_;
		private TransportType ttype_;
		private ISessionProvider sessionprovider_;

		private EventGateway eventGateway_ = new EventGateway();
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stype">セッションプロバイダタイプ</param>
		/// <param name="ttype">トランスポートプロバイダタイプ</param>
		/// <param name="singletonInstance">シングルトンインスタンスマネージャ</param>
		public Peer( SessionType stype, TransportType ttype, Common.SingletonManager singletonInstance )
		{
			stype_ = stype;
			ttype_ = ttype;

			// The factory returns null for session types it does not handle, and Send treats that
			// as an inactive session.
			sessionprovider_ = SessionProviderFactory.CreateSessionProvider( stype_, singletonInstance );
		}

		/// <summary>
		/// イベントコールバックの登録
		/// </summary>
		/// <param name="callback">コールバックインスタンス</param>
		/// <param name="context">コールバックにかかわる共有コンテキスト</param>
		public void SetEventCallBack(OnXpnEvent callback, Object context)
		{
			eventGateway_.SetEventCallback( this,callback, context );	
		}
		/// <summary>
		/// メッセージの送信
		/// </summary>
		/// <param name="targetId">受信者のプレイヤーId、または全プレイヤー宛の場合はuint.MaxValueを指定する。</param>
		/// <param name="msg">送信したいメッセージ</param>
		/// <param name="context">ユーザコンテキスト</param>
		/// <param name="flags">送信時に有効にしたいフラグビット</param>
		/// <returns>成否</returns>
		public bool Send(uint targetId, byte[] msg, object context, uint flags)
		{
			// All three must be present. Before a successful JoinSession, or after LeaveSession
			// has cleared the parameters, the call returns false without sending.
			if( sessionprovider_ == null ||
				sessionprovider_.GetParams() == null ||
				sessionprovider_.GetParams().transportProvider == null )
			{
				// セッションが有効化されていない
				return false;
			}
			
			// 送信バッファのヘッダサイズ
			uint uheader;
			uint sheader;
			uint version;
			
			// ヘッダサイズの要求
			uheader = sessionprovider_.GetParams().transportProvider.GetMaxHeaderSizeOfUserMsg();
			sheader = sessionprovider_.GetMaxHeaderSizeOfUserMsg();
			version = sizeof (Byte); // バージョン
			
			// ヘッダ付きサイズ分の追加
			XPNMemory bufInfo = new XPNMemory( (uint)msg.Length + uheader + sheader + version);
			bufInfo.Write( msg, (uint)msg.Length );
			// 最後の一バイトはパッキング有無情報を突っ込む
			if ( ( flags & 16u ) == 16u )
			{
				// Flag value 16 writes 1 here, otherwise 0; this byte follows the message body.
				bufInfo.WriteByte(1);
			}
			else
			{
				bufInfo.WriteByte(0);
			}
			// The session provider writes its own header into the buffer and chooses direct,
			// routed or broadcast delivery from targetId and flags.
			bool ret = sessionprovider_.Send( targetId, bufInfo, context, flags );
			
			return ret;
		}

		/// <summary>
		/// トランスポートプロバイダタイプの取得
		/// </summary>
		/// <returns>トランスポートプロバイダタイプ</returns>
		public TransportType GetTransportProviderType()
		{
			return ttype_;
		}

		/// <summary>
		/// セッションの参加
		/// </summary>
		/// <param name="fullAddressUrl">参加先アドレス</param>
		/// <param name="flags">初期化時に有効にしたいフラグビット</param>
		/// <returns>成否</returns>
		public bool JoinSession(String fullAddressUrl, int flags )
		{
			// URLのチェック
			XPNAddress address = new XPNAddress( fullAddressUrl );
			// The p entry of the address names the transport. If it is missing, or differs from
			// this peer's transport type, the join is rejected before any provider state changes.
			String protocol = address.GetValue("p");
			if ( protocol == null )
				return false;
			
			// プロバイダが同じかどうか
			if ( protocol != XPNAddress.GetTransportTypeString(GetTransportProviderType()) )
				return false;
			
			// セッションプロバイダにURLを与えて初期化
			SessionProviderParams p = new SessionProviderParams();
			p.fullAddressUrl = fullAddressUrl;
			p.transportProvider = null;
			p.initXpnId = uint.MaxValue;
			// Pointing the provider at the gateway is what lets session events reach the callback
			// set with SetEventCallBack.
			p.callback = eventGateway_;
			p.isHost = false;
			p.autoHostMigration = false;
			p.notifyInOutAll = false;
			p.flags = flags;
			p.ttype = ttype_;
			// Init returns false if the provider is already initialised, so a second JoinSession
			// without LeaveSession fails here.
			if( !sessionprovider_.Init( p ) )
			{
				p = null;
				return false;
			}
			// 接続開始
			if ( !sessionprovider_.Join(fullAddressUrl) )
				return false;
			
			// True only means the connection was started; whether the join succeeded arrives later
			// as an EVTID_JOINED event.
			return true;
		}

		/// <summary>
		/// セッションの離脱
		/// </summary>
		/// <returns>成否</returns>
		public bool LeaveSession()
		{
			// Uninit runs even when Leave fails, so the provider is still torn down and a later
			// JoinSession can initialise it again. The result is false if either step failed.
			bool retVal = true;
			
			// 離脱を試みること。離脱中も他の処理を待たせないこと。
			if ( !sessionprovider_.Leave() )
			{
				retVal = false;
			}
			//終了処理
			if ( !sessionprovider_.Uninit() )
			{
				retVal = false;
			}
			
			return retVal;
		}
		/// <summary>
		/// OnEvent 横取りメソッドの設定
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="hookName"></param>
		/// <param name="context"></param>
		public void HookEventCallback( PlugIn.PeerHookEventHandler callback, String hookName, Object context )
		{
			eventGateway_.HookEventCallback( callback, hookName, context );	
		}
		/// <summary>
		/// OnEvent 横取りメソッドの解除
		/// </summary>
		/// <param name="hookName"></param>
		/// <returns></returns>
		public bool UnhookEventCallback( String hookName )
		{
			return eventGateway_.UnhookEventCallback( hookName );
		}
	}
}
