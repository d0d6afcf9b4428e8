using System;

namespace XPN
{
	using System.Net.Sockets;
	/// <summary>
	/// TCPソケットインタフェース仕様
	/// </summary>
	public abstract class ITCPSocket
	{
		/// <summary>
		/// コネクト完了時
		/// </summary>
		/// <param name="s">実ソケット</param>
		/// <param name="errorCode"></param>
		/// <param name="socketErrorCode"></param>
		/// <param name="msg"></param>
		/// <param name="stackTrace"></param>
		public delegate void OnConnectCallback( Socket s, int errorCode, int socketErrorCode, String msg, String stackTrace );
		/// <summary>
		/// コネクト結果
		/// </summary>
		public class ConnectResult
		{
			/// <summary>
			/// コネクト完了時のハンドラ
			/// </summary>
			public ITCPSocket.OnConnectCallback onConnectedCallback;
			/// <summary>
			/// エラーコード
			/// </summary>
			public int errorCode;
			/// <summary>
			/// SocketExceptionErrorCode
			/// </summary>
			public int socketErrorCode;
			/// <summary>
			/// エラーメッセージ
			/// </summary>
			public String errorMessage;
			/// <summary>
			/// スタックトレース
			/// </summary>
			public String stackTrace;
			/// <summary>
			/// 接続に使用するソケット
			/// </summary>
			public Socket socket_;
		};


		/// <summary>
		/// TCPSocketイベントハンドラ
		/// </summary>
		public delegate void TCPSocketEventHandler(ITCPSocket tcpSocket,Object context);
		/// <summary>
		/// TCPSocket切断時のイベントハンドラ
		/// </summary>
		public delegate void TCPSocketCloseEventHandler(ITCPSocket tcpSocket,int disconnectReason,Object context);
		/// <summary>
		/// TCPSocket接続時のイベントハンドラ
		/// </summary>
		public delegate void TCPSocketConnectEventHandler(ITCPSocket tcpSocket,Object context,int error);
		
		/// <summary>
		/// 接続通知ハンドラの設定
		/// </summary>
		/// <param name="callback">接続通知ハンドラ</param>
		/// <param name="context">接続にかかわる共有ユーザコンテキスト</param>
		public abstract void SetOnConnected( TCPSocketConnectEventHandler callback,Object context);
		/// <summary>
		/// 受信通知ハンドラの設定
		/// </summary>
		/// <param name="callback">受信通知ハンドラ</param>
		/// <param name="context">受信にかかわる共有ユーザコンテキスト</param>
		public abstract void SetOnReceived( TCPSocketEventHandler callback,Object context);
		/// <summary>
		/// 切断通知ハンドラの設定
		/// </summary>
		/// <param name="callback">切断通知ハンドラ</param>
		/// <param name="context">切断にかかわる共有ユーザコンテキスト</param>
		public abstract void SetOnClose( TCPSocketCloseEventHandler callback,Object context);
		/// <summary>
		/// 接続処理
		/// </summary>
		/// <param name="ip">IPアドレス</param>
		/// <param name="port">ポート番号</param>
		/// <returns>処理の成否</returns>
		public abstract bool Connect(String ip, int port);
		/// <summary>
		/// 送信処理
		/// </summary>
		/// <param name="byteArray">送信したいバイト列</param>
		/// <param name="offset">送信開始バイト位置</param>
		/// <param name="length">送信したいバイトサイズ</param>
		/// <returns>処理の成否</returns>
		public abstract bool Send(byte[] byteArray,uint offset,uint length);
		/// <summary>
		/// TCPソケットにインスタンスを関連つける
		/// </summary>
		/// <param name="data">関連付けたいインスタンス</param>
		public abstract void SetData(Object data);
		/// <summary>
		/// TCPソケットに関連付けられたインスタンスを返す
		/// </summary>
		/// <returns>関連付けられたインスタンス</returns>
		public abstract Object GetData();
		/// <summary>
		/// 受信ストリームを返す
		/// </summary>
		/// <returns>受信ストリーム</returns>
		public abstract XPNStream GetReadStream();
		/// <summary>
		/// 切断処理
		/// </summary>
		/// <param name="disconnectReason">切断理由。0以上の範囲はアプリ用に確保 未満はプロトコルスタック用に確保</param>
		/// <returns>処理の成否</returns>
		public abstract bool Close(int disconnectReason);
	};

}
