using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	namespace _XRPCArgs
	{
		/// <summary>
		/// Heartbeat answer carrying only an error code. It starts as a sub-message, so by default
		/// it has no leading ID.
		/// </summary>
		sealed class AnsArg_XL_Alive_1 : XRPC.IMessage
		{
			public const int nMsgID = 164498970;

			private bool bSubMessageFlag = false;
			public Int32 errCode;

			public AnsArg_XL_Alive_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_Alive_1.Load() - Invalid message identifier");
				}

				errCode = XDR.Translator.Serializer.LoadInt(stream);

			}
		}
		/// <summary>
		/// Lobby user page. The lists are parallel per user but each has its own count, and nothing
		/// here checks that the counts match.
		/// </summary>
		sealed class AnsArg_XL_GetLobbyUserList_1 : XRPC.IMessage
		{
			public const int nMsgID = 26104346;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			/// <summary>
			/// Sent as 4-byte big-endian unsigned, through the int bit pattern.
			/// </summary>
			public UInt32 userViewId;
			public UInt32 fromIndex;
			public List<UInt64> usnList = new List<UInt64>();
			public List<String> userIdList = new List<String>();
			public List<String> nickList = new List<String>();
			public List<Byte> ageList = new List<Byte>();
			public List<Byte> genderList = new List<Byte>();
			public List<String> avatarIdList = new List<String>();
			public List<Byte> contentData = new List<Byte>();

			public AnsArg_XL_GetLobbyUserList_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetUIntLength(userViewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(fromIndex);

				// Every list has a 4-byte count prefix, even when it is empty.
				nLength += 4;

				foreach(var elem in usnList)
				{
					// Eight bytes per entry. For example, 3 entries add 4 + 24 = 28 bytes.
					nLength += XDR.Translator.Serializer.GetULongLength(elem);
				}

				nLength += 4;

				foreach(var elem in userIdList)
				{
					nLength += XDR.Translator.Serializer.GetStringLength(elem, "utf-8");
				}

				nLength += 4;

				foreach(var elem in nickList)
				{
					nLength += XDR.Translator.Serializer.GetStringLength(elem, "utf-8");
				}

				nLength += 4;

				foreach(var elem in ageList)
				{
					// One raw byte per entry with no padding. For example, 5 ages add 4 + 5 = 9
					// bytes.
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in genderList)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in avatarIdList)
				{
					nLength += XDR.Translator.Serializer.GetStringLength(elem, "utf-8");
				}

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			/// <summary>
			/// Write order must match Load: three scalars, then seven count-prefixed lists in
			/// declaration order.
			/// </summary>
			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveUInt(stream, userViewId);

				XDR.Translator.Serializer.SaveUInt(stream, fromIndex);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(usnList.Count));

				foreach (var elem in usnList)
				{
					XDR.Translator.Serializer.SaveULong(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(userIdList.Count));

				foreach (var elem in userIdList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(nickList.Count));

				foreach (var elem in nickList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(ageList.Count));

				foreach (var elem in ageList)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(genderList.Count));

				foreach (var elem in genderList)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(avatarIdList.Count));

				foreach (var elem in avatarIdList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				// contentData is written one byte at a time as a list, not as a string, so there
				// is no encoding.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			/// <summary>
			/// Each list is cleared before it is filled, so reuse never mixes old entries. A
			/// negative count leaves that list empty.
			/// </summary>
			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XL_GetLobbyUserList_1.Load() - Invalid message identifier");
				}

				errCode = XDR.Translator.Serializer.LoadInt(stream);

				userViewId = XDR.Translator.Serializer.LoadUInt(stream);

				fromIndex = XDR.Translator.Serializer.LoadUInt(stream);

				usnList.Clear();
				// Counts are read as raw big-endian ints; a very large count keeps reading until
				// the stream runs out and throws.
				Int32 usnListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < usnListLen; ++i)
				{
					UInt64 newElem = XDR.Translator.Serializer.LoadULong(stream);
					usnList.Add(newElem);
				}

				userIdList.Clear();
				Int32 userIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < userIdListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					userIdList.Add(newElem);
				}

				nickList.Clear();
				Int32 nickListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < nickListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					nickList.Add(newElem);
				}

				ageList.Clear();
				Int32 ageListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < ageListLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					ageList.Add(newElem);
				}

				genderList.Clear();
				Int32 genderListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < genderListLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					genderList.Add(newElem);
				}

				avatarIdList.Clear();
				Int32 avatarIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < avatarIdListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					avatarIdList.Add(newElem);
				}

				contentData.Clear();
				// Bytes are read one by one. A count larger than what remains ends in
				// EndOfStreamException.
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
	}
}
