using System;
using System.IO;
using System.Net;

namespace XPN.TCP_TP
{
	using XDR;
	/// <summary>
	/// 接続応答
	/// </summary>
	internal sealed class AnsConnect : XDR.IMessage
	{
		/// <summary>
		/// メッセージID
		/// </summary>
		public const Int32 nMsgID				= 0x0185D05A;
		/// <summary>
		/// サブメッセージフラグ
		/// </summary>
		private bool bSubMessageFlag;
		/// <summary>
		/// 結果
		/// </summary>
		public UInt32	   errorCode;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AnsConnect()
		{
			bSubMessageFlag = false;
		}

		/// <summary>
		/// XDRメッセージIDを返す
		/// </summary>
		/// <returns>XDRメッセージID</returns>
		public override Int32 GetID()
		{
			return nMsgID;
		}
		/// <summary>
		/// 送受信ログに表示される名前を返す
		/// </summary>
		/// <returns>メッセージの名前</returns>
		public override String GetName()
		{
			return "AnsConnect";
		}
		/// <summary>
		/// シリアライズ後のバイトサイズを返す
		/// </summary>
		/// <returns></returns>
		public override Int32 GetLength()
		{
			Int32 iLength = 0;
			// When the sub-message flag is set, the message ID is left out. GetLength, Save and
			// Load must all skip it together, or the declared size and the stream position fall
			// out of step.
			if(!(bSubMessageFlag))
			{
				iLength += XDR.Translator.Serializer.GetIntLength( nMsgID );
			}
			iLength += XDR.Translator.Serializer.GetUIntLength( errorCode );
			return iLength;
		}
		/// <summary>
		/// ストリームへの書き込み
		/// </summary>
		/// <param name="stream"></param>
		public override void Save(BinaryWriter stream)
		{
			if (!(bSubMessageFlag))
			{
				// The ID is written in network byte order, and Load reverses this before
				// comparing.
				stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
			}
			XDR.Translator.Serializer.SaveUInt( stream, errorCode );
		}
		/// <summary>
		/// ゲートウェイサーバの応答からの読み込み
		/// </summary>
		/// <param name="stream"></param>
		public override void Load( BinaryReader stream )
		{
			if ( !( bSubMessageFlag ) )
			{
				Int32	checkMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				// A mismatch throws after the four ID bytes have already been read from the
				// stream.
				if ( nMsgID != checkMessageID )
				{
					throw new XDR.XDRException( "AnsConnect.Load() - Invalid message identifier" );
				}
			}
			// This is reached only when the ID matched, so a rejected message leaves errorCode
			// unchanged.
			errorCode = XDR.Translator.Serializer.LoadUInt( stream );
		}
		
		/// <summary>
		/// サブメッセージフラグの設定
		/// </summary>
		/// <param name="bSubMessageFlag">サブメッセージフラグ</param>
		public override void SetSubMessageFlag( bool bSubMessageFlag )
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}
		/// <summary>
		/// サブメッセージフラグの取得
		/// </summary>
		/// <returns>サブメッセージフラグ</returns>
		public override bool GetSubMessageFlag()
		{
			return bSubMessageFlag;
		}
	}

}
