/*
 * Serializes and parses a message in a fixed order: an optional message ID, then the IV,
 * Key_Cipher and Key_SHA1 byte lists, then errorCode. Each list is written as a 4-byte big-endian
 * count followed by its elements through the XDR serializer. Load reads the same layout and
 * replaces the contents of the lists. When the sub-message flag is set, GetLength, Save and Load
 * all leave out the leading ID, so both sides of an exchange must use the same flag setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace XPN.TCP_TP
{
	/// <summary>
	/// セキュアセッション開始メッセージ
	/// </summary>
	sealed class AnsSecureConnect : XDR.IMessage
	{
		/// <summary>
		/// メッセージID
		/// </summary>
		public const Int32		nMsgID		= 0x0A24E17A;
		/// <summary>
		/// サブメッセージフラグ
		/// </summary>
		private bool			bSubMessageFlag;
		/// <summary>
		/// IV
		/// </summary>
		public List<byte>		IV			= new List<byte>();
		/// <summary>
		/// 暗号化用鍵
		/// </summary>
		public List<byte>		Key_Cipher	= new List<byte>();
		/// <summary>
		/// 署名用鍵
		/// </summary>
		public List<byte>		Key_SHA1	= new List<byte>();
		/// <summary>
		/// 結果
		/// </summary>
		public UInt32			errorCode;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AnsSecureConnect()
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
			return "AnsSecureConnect";
		}
		/// <summary>
		/// シリアライズ後のバイトサイズを返す
		/// </summary>
		/// <returns></returns>
		public override Int32 GetLength()
		{
			Int32	iLength		= 0;

			// Without the sub-message flag the ID adds its serialized length; with the flag,
			// nothing is added for it.
			if(!(bSubMessageFlag))
			{
				iLength += XDR.Translator.Serializer.GetIntLength( nMsgID );
			}
			// Each list adds 4 bytes for its count plus the per-element length that GetByteLength
			// reports. An empty list still costs the 4 count bytes.
			iLength += sizeof(Int32);
            foreach (byte _item in IV)
			{
				iLength += XDR.Translator.Serializer.GetByteLength( _item );
			}
			iLength += sizeof(Int32);
            foreach (byte _item in Key_Cipher)
			{
				iLength += XDR.Translator.Serializer.GetByteLength( _item );
			}
			iLength += sizeof(Int32);
            foreach (byte _item in Key_SHA1)
			{
				iLength += XDR.Translator.Serializer.GetByteLength( _item );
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
				stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
			}
			// The count written is the number of elements, not their serialized byte size, in
			// big-endian order.
			stream.Write(IPAddress.HostToNetworkOrder(IV.Count));
            foreach( byte _item in IV )
			{
				XDR.Translator.Serializer.SaveByte( stream, _item );
			}
			stream.Write(IPAddress.HostToNetworkOrder(Key_Cipher.Count));
            foreach( byte _item in Key_Cipher )
			{
				XDR.Translator.Serializer.SaveByte( stream, _item );
			}
			stream.Write(IPAddress.HostToNetworkOrder(Key_SHA1.Count));
            foreach( byte _item in Key_SHA1 )
			{
				XDR.Translator.Serializer.SaveByte( stream, _item );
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
				// A different leading ID throws XDRException before any field is changed.
				Int32	checkMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				if ( nMsgID != checkMessageID )
				{
					throw new XDR.XDRException( "AnsSecureConnect.Load() - Invalid message identifier" );
				}
			}
			// Clearing first means a reused instance holds only the newly read bytes. If a later
			// read throws, the lists already read keep their new contents.
			IV.Clear();
			// The count is read once into _j, and a zero or negative count leaves the list empty.
			for (Int32 _j = IPAddress.NetworkToHostOrder(stream.ReadInt32()), _i = 0; _i < _j; _i++)
			{
				byte _item = XDR.Translator.Serializer.LoadByte( stream );
				IV.Add( _item );
			}
			Key_Cipher.Clear();
			for (Int32 _j = IPAddress.NetworkToHostOrder(stream.ReadInt32()), _i = 0; _i < _j; _i++)
			{
				byte _item = XDR.Translator.Serializer.LoadByte( stream );
				Key_Cipher.Add( _item );
			}
			Key_SHA1.Clear();
			for (Int32 _j = IPAddress.NetworkToHostOrder(stream.ReadInt32()), _i = 0; _i < _j; _i++)
			{
				byte _item = XDR.Translator.Serializer.LoadByte( stream );
				Key_SHA1.Add( _item );
			}
			// errorCode is read last, after all three lists, matching the order in Save.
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
