/*
 * Turns session-provider notifications into event objects and delivers them to a queue or to one
 * registered callback, after named hooks have seen them. SetEventCallback stores the peer,
 * callback and context, and it switches queueing off. Each On handler builds its event and
 * enqueues it while poll_ is set. Otherwise it runs HookEvent, which calls the hooks in
 * registration order until one returns HOOK_RETURN, and the main callback runs only if every hook
 * passed. For received data, the first byte chooses between normal delivery and a path that
 * reaches the hooks only.
 */
using System;
using System.Collections.Generic;

namespace XPN
{
	using System.IO;

	/// <summary>
	/// イベントゲートウェイ
	/// </summary>
	class EventGateway : ISessionProviderCallback
	{
		/// <summary>
		/// Holds events instead of dispatching them while poll_ is true.
		/// </summary>
		private Queue<Event> eventQ_ = new Queue<Event>();
		private bool poll_;
		private OnXpnEvent callback_;
		private object callbackContext_;
		private IPeer peer_;
		private List<PlugIn> plugIns_ = new List<PlugIn>();
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EventGateway()
		{
		}

		/// <summary>
		/// イベントコールバックの登録
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetEventCallback( IPeer peer, OnXpnEvent callback, Object context )
		{
			peer_ = peer;
			callback_ = callback;
			callbackContext_ = context;
			poll_ = false;
		}
		/// <summary>
		/// イベントを横取りするメソッドの登録
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="hookName"></param>
		/// <param name="context"></param>
		public void HookEventCallback( PlugIn.PeerHookEventHandler callback, String hookName, Object context )
		{
			// Names are not checked for duplicates, so a name added twice needs two
			// UnhookEventCallback calls.
			plugIns_.Add( new PlugIn( hookName, callback, context ) );
		}
		/// <summary>
		/// イベントを横取りするメソッドの解除
		/// </summary>
		/// <param name="hookName"></param>
		/// <returns></returns>
		public bool UnhookEventCallback( String hookName )
		{
			for( int i = 0; i < plugIns_.Count; i++ )
			{
				// Removes only the first hook with this name; false means no hook matched.
				if ( plugIns_[i].name_ == hookName )
				{
					plugIns_.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// プラグインのイベントフック
		/// </summary>
		/// <param name="evt"></param>
		/// <returns></returns>
		public PlugInReturnType HookEvent( Event evt )
		{
			for ( int i = 0; i < plugIns_.Count; i++ )
			{
				// Each hook receives the context stored by SetEventCallback plus its own hook
				// context.
				PlugInReturnType ret = plugIns_[i].callback_( peer_, evt.GetEvtId(), evt, callbackContext_, plugIns_[i].hookContext_ );
				switch( ret )
				{
					case PlugInReturnType.HOOK_PASS:
						break;
					// HOOK_RETURN stops the remaining hooks and suppresses the main callback. Any
					// other value moves on to the next hook.
					case PlugInReturnType.HOOK_RETURN:
						return PlugInReturnType.HOOK_RETURN;
				}
			}
			return PlugInReturnType.HOOK_PASS;
		}
		/// <summary>
		/// SessionProviderから初期化完了通知
		/// </summary>
		/// <param name="p"></param>
		/// <param name="success"></param>
		public void OnInitCompleted( SessionProviderParams p, bool success )
		{
			EVT_INITIALIZED evt = new EVT_INITIALIZED();
			if ( poll_ )
			{
				eventQ_.Enqueue(evt);
				return;
			}
			// The null check is evaluated first, so with no callback_ set, the init, uninit,
			// joined and left events also skip the hooks entirely.
			if ( callback_ != null && HookEvent( evt ) == PlugInReturnType.HOOK_PASS )
			{
				callback_( peer_, EventID.EVTID_INITIALIZED, evt, callbackContext_ );
			}
		}
		/// <summary>
		/// SessionProviderから終了完了通知
		/// </summary>
		/// <param name="errorCode"></param>
		/// <param name="success"></param>
		public void OnUninitCompleted( int errorCode, bool success )
		{
			EVT_UNINITIALIZED evt = new EVT_UNINITIALIZED();
			if ( poll_ )
			{
				eventQ_.Enqueue(evt);
				return;
			}
			if ( callback_ != null && HookEvent( evt ) == PlugInReturnType.HOOK_PASS )
			{
				callback_( peer_, EventID.EVTID_UNINITIALIZED, evt, callbackContext_ );
			}
		}
		/// <summary>
		/// SessionProviderから接続通知
		/// </summary>
		/// <param name="host"></param>
		/// <param name="player"></param>
		/// <param name="errorCode"></param>
		public void OnJoined( uint host, uint player, int errorCode )
		{
			EVT_JOINED evt = new EVT_JOINED();
			evt.hostId = host;
			evt.playerId = player;
			evt.errorCode = errorCode;
			if ( poll_ )
			{
				eventQ_.Enqueue(evt);
				return;
			}
			if ( callback_ != null && HookEvent( evt ) == PlugInReturnType.HOOK_PASS )
			{
				callback_( peer_, EventID.EVTID_JOINED, evt, callbackContext_ );
			}
		}
		/// <summary>
		/// SessionProviderから切断通知
		/// </summary>
		/// <param name="playerId"></param>
		/// <param name="errorCode"></param>
		public void OnLeft( uint playerId, int errorCode )
		{
			EVT_LEFT evt = new EVT_LEFT();
			evt.playerId = playerId;
			evt.errorCode = errorCode;
			if ( poll_ )
			{
				eventQ_.Enqueue(evt);
				return;
			}
			if ( callback_ != null && HookEvent( evt ) == PlugInReturnType.HOOK_PASS )
			{
				callback_( peer_, EventID.EVTID_LEFT, evt, callbackContext_ );
			}
		}
		/// <summary>
		/// SessionProviderから受信通知
		/// </summary>
		/// <param name="playerId"></param>
		/// <param name="errorCode"></param>
		/// <param name="msg"></param>
		/// <param name="offset"></param>
		/// <param name="len"></param>
		public void OnRecved( uint playerId, int errorCode,
							  Byte[] msg, int offset, int len )
		{
			// 受信したバイナリをイベントに設定
			EVT_RECEIVED evt = new EVT_RECEIVED();
			evt.senderId = playerId;

			// １バイト目はコマンドを識別するフラグとして使う
			uint flags = msg[offset];

			// The flag byte at offset is skipped, so the reader covers len - 1 bytes. For example,
			// offset 17 and len 10 expose bytes 18 to 26. len must be at least 1.
			MemoryStream stream = new MemoryStream( msg, offset+1, len-1 );
			BinaryReader reader = new BinaryReader( stream );
			evt.recvedBuffer = reader;
			evt.bytesReceived = (uint)len-1;
			if ( poll_ )
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				// A nonzero flag sends the event to the hooks only and ignores their result, so
				// the main callback never sees it.
				if ( flags != 0 )
				{
					// バージョン情報の通知
					HookEvent( evt );
				}
				else
				{
					if ( HookEvent( evt ) == PlugInReturnType.HOOK_PASS )
					{
						if ( callback_ != null )
							callback_( peer_, EventID.EVTID_RECEIVED, evt, callbackContext_ );
					}
				}
			}
			// The reader is closed when OnRecved returns, so hooks and the callback must read
			// recvedBuffer before they return.
			reader.Close();
		}
	}
}
