using System;

namespace XPN
{
	using System.IO;

	/// <summary>
	/// ホストピア・セッションプロバイダ
	/// </summary>
	class HostPeerSessionProvider : ISessionProvider, ITransportProviderCallback
	{
		/// <summary>
		/// 初期化済みかどうか
		/// </summary>
		private bool inited_;
		/// <summary>
		/// Init初期化パラメータ
		/// </summary>
		private SessionProviderParams params_ = null;

		/// <summary>
		/// 自分がホストかどうか
		/// </summary>
		private bool isHost_;
		/// <summary>
		/// 自分のXpnId
		/// </summary>
		private uint myXpnId_;
		/// <summary>
		/// ホストのXpnId
		/// </summary>
		private uint hostId_;

		/// <summary>
		/// CallbackのContextにつけるためのカウンター
		/// </summary>
		private uint onSentSeq_;
		
		/// <summary>
		/// ホストと繋がったリンク
		/// </summary>
		private ILink myLink_;
		
		/// <summary>
		/// 直接接続しているピア
		/// </summary>
		private PeerInfo directPeer_ = null;
		
		/// <summary>
		/// シングルトンインスタンスマネージャ
		/// </summary>
		private Common.SingletonManager singletonInstance_;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HostPeerSessionProvider( Common.SingletonManager singletonInstance )
		{
			singletonInstance_ = singletonInstance;
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="p">初期化パラメータ</param>
		/// <returns>初期化の成否</returns>
		public bool Init(SessionProviderParams p)
		{
			if ( inited_ ) return false;			
			
			// パラメータの設定
			if ( params_ != null )
			{
				params_ = null;
			}
			
			// 初期化パラメータの参照を保持する
			params_ = p;
			params_.transportProvider = TransportProviderFactory.CreateTransportProvider( params_.ttype, singletonInstance_ );
			if ( params_.transportProvider == null )
			{
				return false;
			}
			
			TransportProviderParams sp = new TransportProviderParams();
			sp.callback = this;
			sp.fullAddressUrl = params_.fullAddressUrl;
			sp.security = ( params_.flags & 4 ) == 4 ? true : false;
			sp.userContext = null;

			if ( !params_.transportProvider.Init( sp ) )
			{
				// 再利用できるようにパラメータを破棄する
				params_ = null;
				return false;
			}

			inited_ = true;
			return true;
		}
		
		/// <summary>
		/// 終了
		/// </summary>
		/// <returns>結果</returns>
		public bool Uninit()
		{
			if ( inited_ )
			{
				inited_ = false;
			}
			else
			{
				return false;
			}
			
			// ホストを終了する
			if( params_ != null )
			{
				params_.transportProvider.Uninit();
				params_.callback.OnUninitCompleted(0, true);
				params_ = null;
			}
			
			return true;
		}
		
		/// <summary>
		/// 参加要求
		/// </summary>
		/// <param name="targetAddr">参加先アドレス</param>
		/// <returns>結果</returns>
		public bool Join( String targetAddr)
		{
			return params_.transportProvider.Connect( targetAddr, null );
		}
		
		/// <summary>
		/// 離脱要求
		/// </summary>
		/// <returns>結果</returns>
		public bool Leave()
		{
			// ホストはそもそも退出できない
			if ( isHost_ ) return false;
			

			// ホストと繋がっていない場合
			if ( myLink_ == null ) return false;
			
			// 切断要求
			if ( !params_.transportProvider.Disconnect( myLink_, DRADAVIO.Client.ErrorCode.XPNSE_PLAYER_LEAVE ) )
				return false;
			
			return true;
		}
		
		/// <summary>
		/// メッセージの送信
		/// </summary>
		/// <param name="id">送信先ID</param>
		/// <param name="packet">送信メッセージ</param>
		/// <param name="context">ユーザコンテキスト</param>
		/// <param name="flags">送信時のフラグ</param>
		/// <returns>結果</returns>
		public bool Send( uint id, XPNMemory packet, Object context, uint flags )
		{
			if ( id == myXpnId_ && (myXpnId_ != uint.MaxValue) && ((flags & 64u) != 0) )
			{
				// 自分宛で自分宛は除く指定だったのでエラー
				// 自分IDが無い場合は自分宛を除かないにするにする
				return false;
			}
			
			if ( id == uint.MaxValue && ( (flags & 32u) != 0) )
			{
				return Broadcast( myXpnId_, packet, flags );
			}
			
			if ( directPeer_ == null || directPeer_.xpnId_ != id )
			{
				// ルートメッセージを送る
				return SendRoutingReqToHost( id, packet, context, flags );
			}

			// ダイレクトメッセージを送る
			return SendDirectMsg( directPeer_.link_, packet, flags );
		}
		
		/// <summary>
		/// 初期化パラメータの取得
		/// </summary>
		/// <returns>初期化パラメータ</returns>
		public SessionProviderParams GetParams()
		{
			return params_;
		}
		
		/// <summary>
		/// コンテキスト番号の取得
		/// </summary>
		/// <returns>コンテキスト番号</returns>
		public uint GetContextNumber()
		{
			uint ret;
			ret = onSentSeq_++;

			return ret;
		}

		/// <summary>
		/// ブロードキャスト
		/// </summary>
		/// <param name="senderId">送信者のID</param>
		/// <param name="packet">送信メッセージ</param>
		/// <param name="flags">送信時のフラグ</param>
		/// <returns>結果</returns>
		private bool Broadcast( uint senderId, XPNMemory packet, uint flags )
		{
			return SendRoutingReqToHost( uint.MaxValue, packet, null, flags );
		}
		
		/// <summary>
		/// ルートメッセージ送信を要求する
		/// </summary>
		/// <param name="recverId">受信者ID</param>
		/// <param name="packet">送信メッセージ</param>
		/// <param name="context">ユーザコンテキスト</param>
		/// <param name="flags">送信時のフラグ</param>
		/// <returns>結果</returns>
		private bool SendRoutingReqToHost( uint recverId, XPNMemory packet, Object context, uint flags )
		{
			// ホスト自身は転送できない
			if ( isHost_ ) return false;

			// ホストと繋がっていない場合
			if ( myLink_ == null ) return false;
			
			uint nctx = GetContextNumber();
			
			RouteMsg msg = new RouteMsg();
			msg.senderId = myXpnId_;
			msg.recverId = recverId;
			msg.nctx = nctx;
			msg.flags = flags;
			
			// userBufとユーザメッセージを実を結合する
			if ( !msg.Save( packet ) )
			{
				return false;
			}
			if ( !params_.transportProvider.Send( myLink_, packet, flags ) )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// ダイレクトメッセージを送信する
		/// </summary>
		/// <param name="link">送信先リンク</param>
		/// <param name="msg">送信メッセージ</param>
		/// <param name="flags">送信時のフラグ</param>
		/// <returns>結果</returns>
		private bool SendDirectMsg( ILink link, XPNMemory msg, uint flags )
		{
			DirectMsg directMsg = new DirectMsg();

			// userBufのバッファにダイレクトメッセージ用のバッファを付加する	
			if ( !directMsg.Save( msg ) ) 
			{
				return false;
			}

			if ( !params_.transportProvider.Send( link, msg, flags ) )
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// ダイレクトリンクとして登録する
		/// </summary>
		/// <param name="playerId">リンクしているプレイヤーID</param>
		/// <param name="link">直リンク</param>
		/// <returns>結果</returns>
		private bool SetDirectLink(uint playerId, ILink link)
		{
			PeerInfo peerInfo = new PeerInfo(playerId, link);
			link.SetData(peerInfo);
			directPeer_ = peerInfo;
			return true;
		}
		
		/// <summary>
		/// ユーザメッセージの処理
		/// </summary>
		/// <param name="senderId">送信者ID</param>
		/// <param name="payload">受信メッセージ</param>
		/// <param name="offset">ユーザメッセージの開始位置</param>
		/// <param name="len">ユーザメッセージのサイズ</param>
		private void DispatchUserMsg(uint senderId, Byte[] payload, uint offset, uint len )
		{
			params_.callback.OnRecved(senderId, 0, payload, (int)offset, (int)len);
		}

		/// <summary>
		/// 送信メッセージの最大ヘッダーサイズの取得
		/// </summary>
		/// <returns>ヘッダサイズ</returns>
		public uint GetMaxHeaderSizeOfUserMsg()
		{
			return RouteMsg.GetHeaderSize();
		}


		#region ITransportProviderCallbackインターフェイスの実装

		/// <summary>
		/// 初期化完了コールバック
		/// </summary>
		/// <param name="p">初期化パラメータ</param>
		/// <param name="success">初期化成功フラグ</param>
		public void OnInitCompleted(TransportProviderParams p, bool success)
		{
			params_.callback.OnInitCompleted(params_, success);
		}

		/// <summary>
		/// 終了完了コールバック
		/// </summary>
		/// <param name="p">初期化パラメータ</param>
		public void OnUninitCompleted(TransportProviderParams p){}

		/// <summary>
		/// TCP接続完了コールバック
		/// </summary>
		/// <param name="link">リンク</param>
		/// <param name="errorCode">0でなければ失敗</param>
		/// <param name="context">ユーザコンテキスト：未使用</param>
		public void OnConnected(ILink link, int errorCode, Object context)
		{
			if ( errorCode != 0 )
			{
				params_.callback.OnJoined(uint.MaxValue, uint.MaxValue, errorCode);
			}
		}

		/// <summary>
		/// TCP受信完了コールバック
		/// </summary>
		/// <param name="link">リンク</param>
		/// <param name="errorCode">0未満ならストリームビジー。0以上なら受信したバイト数。</param>
		/// <param name="msg">ストリームビジーでなければ受信したメッセージ</param>
		/// <param name="len">受信したメッセージのサイズ</param>
		public void OnRecved(ILink link, int errorCode, Byte[] msg, int len)
		{
			// A stream-busy report carries no message.
			if ( errorCode < 0 )
				return;

			// HOST
			// ヘッダ識別
			uint cmdId = msg[0];

			switch ( cmdId )
			{
			case Header.HPSP_CMDID_ROUTE_MSG:
			{
				RouteMsg recvRouteMsg = new RouteMsg();
				
				// 受信したバイト列がreq_ がRouteMsgとして正しいか、それとも
				// ルートメッセージが残っているか確認する
				MemoryStream ms = new MemoryStream(msg, 0, len);
				BinaryReader br = new BinaryReader(ms);
				recvRouteMsg.Load( br );

				// ヘッダの次からがユーザメッセージになる
				uint senderId = recvRouteMsg.senderId;
				DispatchUserMsg( senderId, msg, RouteMsg.GetHeaderSize(), (uint)len - RouteMsg.GetHeaderSize() );
				break;
			}
			
			case Header.HPSP_CMDID_DIRECT_MSG:
			{
				if ( directPeer_ == null )
					break;
				// CHILDクライアントが直接日接続している間はそのクライアントのIDで動く
				uint senderId = directPeer_.xpnId_;

				// ヘッダの次からがユーザメッセージになる
				uint headerSize = DirectMsg.GetHeaderSize();
				DispatchUserMsg( senderId, msg, headerSize, (uint)len - headerSize );
				break;
			}

			case Header.HPSP_CMDID_ANS_JOIN_SESSION:
			{
				MemoryStream ms = new MemoryStream(msg, 0, len);
				BinaryReader br = new BinaryReader(ms);
				
				AnsJoinSession jsmsg = new AnsJoinSession();
				jsmsg.Load( br );
				
				if( jsmsg.errorCode != 0 )
				{
					// 失敗したので切断する
					params_.transportProvider.Disconnect( link, DRADAVIO.Client.ErrorCode.XPNSE_SESSION_JOIN_REJECTED );
					break;
	            }

				// ホストのピア情報を直接リンクとして登録
				SetDirectLink( jsmsg.xpnHostId, link );
				myXpnId_ = jsmsg.xpnYourId;
				hostId_ = jsmsg.xpnHostId;
				myLink_ = link;
				params_.callback.OnJoined( jsmsg.xpnHostId, jsmsg.xpnYourId, 0 );
				break;
			}
			case Header.HPSP_CMDID_NOTI_CLOSE_SESSION:
				params_.transportProvider.Disconnect( myLink_, DRADAVIO.Client.ErrorCode.XPNSE_GRACEFUL_SESSION_CLOSE );
			break;
			
			case Header.HPSP_CMDID_ROUTE_ACK:
			default:
				break;
			}
		}

		/// <summary>
		/// 切断完了コールバック
		/// </summary>
		/// <param name="link">ソケット</param>
		/// <param name="errorCode">0直接の切断理由</param>
		public void OnDisconnected(ILink link, int errorCode)
		{
			PeerInfo peer = directPeer_;
			if ( peer == null )
				return;
			// CHILDクライアント
			uint playerId = uint.MaxValue;
			
			playerId = peer.xpnId_;
			params_.callback.OnLeft(playerId, errorCode);
		}
		#endregion	// ITransportProviderCallbackインターフェイスの実装
	}
}
