using System;
using System.IO;
using System.Net;

namespace XPN.TCP_TP
{
	using XDR;

	/// <summary>
	/// 接続要求
	/// </summary>				
	sealed class ReqConnect : XDR.IMessage
	{
		/// <summary>
		/// メッセージID
		/// </summary>
		public const Int32		nMsgID = 0x062C7FEA;
		/// <summary>
		/// サブメッセージフラグ
		/// </summary>
		private bool			bSubMessageFlag;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ReqConnect()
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
			return "ReqConnect";
		}
		/// <summary>
		/// シリアライズ後のバイトサイズを返す
		/// </summary>
		/// <returns></returns>
		public override Int32 GetLength()
		{
			Int32	iLength		= 0;

			// The request has no body, so its size is the ID length alone, or zero when the
			// sub-message flag is set.
			if(!(bSubMessageFlag))
			{
				iLength += XDR.Translator.Serializer.GetIntLength( nMsgID );
			}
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
				// The ID is written in network byte order. With the sub-message flag set, Save
				// writes nothing at all.
				stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
			}
		}
		/// <summary>
		/// Pass Info Serverの応答からの読み込み
		/// </summary>
		/// <param name="stream"></param>
		public override void Load( BinaryReader stream )
		{
			if ( !( bSubMessageFlag ) )
			{
				Int32	checkMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				// The ID is the only content, so this check is all that Load verifies. A mismatch
				// throws XDRException.
				if ( nMsgID != checkMessageID )
				{
					throw new XDR.XDRException( "ReqConnect.Load() - Invalid message identifier" );
				}
			}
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
