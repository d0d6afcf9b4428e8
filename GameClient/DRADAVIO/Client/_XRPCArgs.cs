/*
 * Argument and result payloads for remote calls and pushes of lobbies and rooms, each encoded as
 * big-endian bytes through XDR.Translator.Serializer. Every class sets its sub-message flag in the
 * constructor, so as built it writes and reads only its fields, with no message ID. With the flag
 * off, the ID comes first and Load throws XDRException on a mismatch. Strings are a 4-byte length
 * followed by UTF-8 bytes, and each list is a 4-byte count followed by its elements; a byte
 * payload costs one byte per element. In each class GetLength, Save and Load walk the fields in
 * the same order and must change together.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	namespace _XRPCArgs
	{
		sealed class AnsArg_XL_Alive_1 : XRPC.IMessage
		{
			/// <summary>
			/// Sent and checked only while the sub-message flag is false.
			/// </summary>
			public const int nMsgID = 164498970;

			private bool bSubMessageFlag = false;
			public Int32 errCode;

			public AnsArg_XL_Alive_1()
			{
				// Set true here, unlike the top-level message classes whose constructors start
				// false, so this payload goes without its ID.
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
				// Reached only if the flag was cleared. The first four bytes must then equal
				// nMsgID, or XDRException is thrown before errCode is read.
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_Alive_1.Load() - Invalid message identifier");
				}

				// errCode is read as a signed big-endian int. With the flag set this is the only
				// read, so exactly four bytes are consumed.
				errCode = XDR.Translator.Serializer.LoadInt(stream);

			}
		}
		/// <summary>
		/// One page of lobby users. Entry i of usnList, userIdList, nickList, ageList, genderList
		/// and avatarIdList describes the same user only if the sender filled them to equal length,
		/// because each list is written with its own count.
		/// </summary>
		sealed class AnsArg_XL_GetLobbyUserList_1 : XRPC.IMessage
		{
			public const int nMsgID = 26104346;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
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

				// With the flag cleared, GetLength adds 4 for the ID and Save writes it, which
				// keeps the two in step.
				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetUIntLength(userViewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(fromIndex);

				// Each list adds a 4-byte count. Example: one user with usn (8), userId "u1" (6),
				// nick "ab" (6), age (1), gender (1) and an empty avatarId (4), and no
				// contentData, gives 12 fixed + 28 for counts + 26 = 66 bytes.
				nLength += 4;

				foreach(var elem in usnList)
				{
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

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveUInt(stream, userViewId);

				XDR.Translator.Serializer.SaveUInt(stream, fromIndex);

				// Save writes list by list, not user by user: all usn values come first, then all
				// user ids, and so on.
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

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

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
				// A negative count read here makes the loop skip. usnList stays empty and the next
				// read starts at the userIdList count.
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

				// contentData is a raw byte list read one byte per element; a 1000-byte payload
				// takes 1004 bytes including its count.
				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
	
		/// <summary>
		/// Heartbeat of a lobby or a room; it carries nothing.
		/// </summary>
		sealed class ReqArg_XL_Alive_1 : XRPC.IMessage
		{
			/// <summary>
			/// GetLength is 0 and Save writes nothing while the flag is set; with the flag cleared,
			/// the message is the four-byte ID alone.
			/// </summary>
			public const int nMsgID = 10281185;

			private bool bSubMessageFlag = false;

			public ReqArg_XL_Alive_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				// With the flag set, Load reads nothing and cannot fail.
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_Alive_1.Load() - Invalid message identifier");
				}

			}
		}
		/// <summary>
		/// Join or restore of a lobby by ticket (XL_JoinLobbyTicket, XL_RestoreLobbyTicket).
		/// </summary>
		sealed class ReqArg_XL_JoinLobbyTicket_1 : XRPC.IMessage
		{
			public const int nMsgID = 118531265;

			private bool bSubMessageFlag = false;
			public UInt32 lobbyId;
			public UInt64 usn;
			/// <summary>
			/// The ticket is opaque bytes copied one at a time, and its length is whatever count
			/// precedes it on the wire.
			/// </summary>
			public List<Byte> ticket = new List<Byte>();
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_JoinLobbyTicket_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(lobbyId);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				// Example: a 16-byte ticket and empty contentData give 4 (lobbyId) + 8 (usn) + 4 +
				// 16 + 4 = 36 bytes.
				nLength += 4;

				foreach(var elem in ticket)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				// lobbyId is written as four bytes and usn as eight, both big-endian, ahead of the
				// two byte lists.
				XDR.Translator.Serializer.SaveUInt(stream, lobbyId);

				XDR.Translator.Serializer.SaveULong(stream, usn);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(ticket.Count));

				foreach (var elem in ticket)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_JoinLobbyTicket_1.Load() - Invalid message identifier");
				}

				lobbyId = XDR.Translator.Serializer.LoadUInt(stream);

				usn = XDR.Translator.Serializer.LoadULong(stream);

				// Both byte lists are cleared before filling, so loading a second message into the
				// same object does not append to the first.
				ticket.Clear();
				Int32 ticketLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < ticketLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					ticket.Add(newElem);
				}

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Answer to a join or restore: my lobby user, the lobby name and payload, and on a restore
		/// the rooms that can be restored, as parallel lists.
		/// </summary>
		sealed class AnsArg_XL_JoinLobbyTicket_1 : XRPC.IMessage
		{
			public const int nMsgID = 152081425;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			public UInt64 usn;
			public String userId;
			public String nick;
			public Byte age;
			public Byte gender;
			public String avatarId;
			public String lobbyName;
			public List<Byte> contentData = new List<Byte>();
			/// <summary>
			/// Index i in roomIdList, xpnAddrList and sessionTypeList refers to one room only as
			/// far as all three have an entry i, because each is written with its own count.
			/// </summary>
			public List<UInt32> roomIdList = new List<UInt32>();
			public List<String> xpnAddrList = new List<String>();
			public List<Byte> sessionTypeList = new List<Byte>();

			public AnsArg_XL_JoinLobbyTicket_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(userId, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(nick, "utf-8");

				nLength += XDR.Translator.Serializer.GetByteLength(age);

				nLength += XDR.Translator.Serializer.GetByteLength(gender);

				nLength += XDR.Translator.Serializer.GetStringLength(avatarId, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(lobbyName, "utf-8");

				// Example with all strings and lists empty: errCode and usn (12), userId and nick
				// (8), age and gender (2), avatarId and lobbyName (8), plus four counts (16), give
				// 46. One room with xpnAddr "abcd" adds 4 + 8 + 1 = 13, for 59.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in roomIdList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in xpnAddrList)
				{
					nLength += XDR.Translator.Serializer.GetStringLength(elem, "utf-8");
				}

				nLength += 4;

				foreach(var elem in sessionTypeList)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveULong(stream, usn);

				// Strings go through SaveString, so a null userId or nick is written as length
				// zero and comes back as an empty string.
				XDR.Translator.Serializer.SaveString(stream, userId, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, nick, "utf-8");

				XDR.Translator.Serializer.SaveByte(stream, age);

				XDR.Translator.Serializer.SaveByte(stream, gender);

				XDR.Translator.Serializer.SaveString(stream, avatarId, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, lobbyName, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomIdList.Count));

				foreach (var elem in roomIdList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(xpnAddrList.Count));

				foreach (var elem in xpnAddrList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(sessionTypeList.Count));

				foreach (var elem in sessionTypeList)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XL_JoinLobbyTicket_1.Load() - Invalid message identifier");
				}

				errCode = XDR.Translator.Serializer.LoadInt(stream);

				usn = XDR.Translator.Serializer.LoadULong(stream);

				userId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				nick = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				// age and gender are single bytes, read in the same order Save writes them: age
				// first.
				age = XDR.Translator.Serializer.LoadByte(stream);

				gender = XDR.Translator.Serializer.LoadByte(stream);

				avatarId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				lobbyName = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

				roomIdList.Clear();
				Int32 roomIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < roomIdListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					roomIdList.Add(newElem);
				}

				xpnAddrList.Clear();
				Int32 xpnAddrListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < xpnAddrListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					xpnAddrList.Add(newElem);
				}

				sessionTypeList.Clear();
				Int32 sessionTypeListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < sessionTypeListLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					sessionTypeList.Add(newElem);
				}

			}
		}
		/// <summary>
		/// A payload alone: XL_SendToLobby, XL_LeaveLobby and the push XL_OnReceiveFromLobby.
		/// </summary>
		sealed class ReqArg_XL_SendToLobby_1 : XRPC.IMessage
		{
			public const int nMsgID = 74453025;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// This is the only field: its count, then its bytes, so a 100-byte payload takes 104
			/// bytes.
			/// </summary>
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_SendToLobby_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				// The count is written straight to the stream in network order; Serializer.SaveInt
				// would produce the same four bytes.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_SendToLobby_1.Load() - Invalid message identifier");
				}

				contentData.Clear();
				// If the stream ends before count bytes arrive, BinaryReader.ReadByte throws
				// EndOfStreamException and contentData keeps the bytes read so far.
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// A payload for one lobby user (XL_SendToLobbyUser).
		/// </summary>
		sealed class ReqArg_XL_SendToLobbyUser_1 : XRPC.IMessage
		{
			public const int nMsgID = 265140257;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// usn comes before the payload on the wire.
			/// </summary>
			public UInt64 usn;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_SendToLobbyUser_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				// Example: a 10-byte payload gives 8 + 4 + 10 = 22 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveULong(stream, usn);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_SendToLobbyUser_1.Load() - Invalid message identifier");
				}

				// usn is read as a signed 64-bit value and cast to UInt64, which keeps all 64
				// bits.
				usn = XDR.Translator.Serializer.LoadULong(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// An invite of a lobby user, of this lobby or another, to a room (XL_InviteToOtherLobbyUser).
		/// </summary>
		sealed class ReqArg_XL_InviteToOtherLobbyUser_1 : XRPC.IMessage
		{
			public const int nMsgID = 62514593;

			private bool bSubMessageFlag = false;
			public UInt32 roomNo;
			public UInt64 usn;
			public UInt32 lobbyId;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_InviteToOtherLobbyUser_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetUIntLength(lobbyId);

				// The three fixed fields take 4 + 8 + 4 = 16 bytes, so an empty payload gives 20
				// bytes and a 5-byte payload gives 25.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				// The order is roomNo, usn, lobbyId, and Load reads them back in exactly this
				// order. Swapping two fields on one side shifts every later byte.
				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				XDR.Translator.Serializer.SaveULong(stream, usn);

				XDR.Translator.Serializer.SaveUInt(stream, lobbyId);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_InviteToOtherLobbyUser_1.Load() - Invalid message identifier");
				}

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				usn = XDR.Translator.Serializer.LoadULong(stream);

				lobbyId = XDR.Translator.Serializer.LoadUInt(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// An error code and a payload: the answer to XL_LeaveLobby and the push XL_OnKicked.
		/// </summary>
		sealed class AnsArg_XL_LeaveLobby_1 : XRPC.IMessage
		{
			public const int nMsgID = 268098001;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			public List<Byte> contentData = new List<Byte>();

			public AnsArg_XL_LeaveLobby_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				// errCode (4) plus the count (4) give 8 bytes before the payload.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XL_LeaveLobby_1.Load() - Invalid message identifier");
				}

				// errCode is a signed Int32, so negative codes survive the round trip.
				errCode = XDR.Translator.Serializer.LoadInt(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// A page of a room or lobby user list with its sort and filters (XL_RealtimeRoomInfoList,
		/// XL_GetRoomInfoList, XL_RealtimeLobbyUserList, XL_GetLobbyUserList). A one-time list has view id 0.
		/// </summary>
		sealed class ReqArg_XL_RealtimeRoomInfoList_1 : XRPC.IMessage
		{
			public const int nMsgID = 212170625;

			private bool bSubMessageFlag = false;
			public UInt32 viewId;
			public UInt32 fromIndex;
			public UInt32 count;
			public UInt32 sortFlag;
			/// <summary>
			/// Each of these three lists is written with its own count, so keeping them the same
			/// length is up to whoever fills them.
			/// </summary>
			public List<UInt32> filterList = new List<UInt32>();
			public List<Byte> compareModeList = new List<Byte>();
			public List<Int64> compareValueList = new List<Int64>();

			public ReqArg_XL_RealtimeRoomInfoList_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(viewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(fromIndex);

				nLength += XDR.Translator.Serializer.GetUIntLength(count);

				nLength += XDR.Translator.Serializer.GetUIntLength(sortFlag);

				nLength += 4;

				foreach(var elem in filterList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				// Example: two entries in each of the three lists give 16 (four UInt32s) + 12
				// (three counts) + 2×(4+1+8) = 54 bytes.
				nLength += 4;

				foreach(var elem in compareModeList)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in compareValueList)
				{
					nLength += XDR.Translator.Serializer.GetLongLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, viewId);

				XDR.Translator.Serializer.SaveUInt(stream, fromIndex);

				XDR.Translator.Serializer.SaveUInt(stream, count);

				XDR.Translator.Serializer.SaveUInt(stream, sortFlag);

				// List counts are written directly in network order, four bytes each, which
				// matches the 4 that GetLength adds per list.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(filterList.Count));

				foreach (var elem in filterList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareModeList.Count));

				foreach (var elem in compareModeList)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareValueList.Count));

				foreach (var elem in compareValueList)
				{
					// compareValueList entries are signed 64-bit values written with SaveLong.
					XDR.Translator.Serializer.SaveLong(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_RealtimeRoomInfoList_1.Load() - Invalid message identifier");
				}

				// Four UInt32s come first, in the order viewId, fromIndex, count, sortFlag,
				// followed by the three lists.
				viewId = XDR.Translator.Serializer.LoadUInt(stream);

				fromIndex = XDR.Translator.Serializer.LoadUInt(stream);

				count = XDR.Translator.Serializer.LoadUInt(stream);

				sortFlag = XDR.Translator.Serializer.LoadUInt(stream);

				filterList.Clear();
				Int32 filterListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < filterListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					filterList.Add(newElem);
				}

				compareModeList.Clear();
				Int32 compareModeListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < compareModeListLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					compareModeList.Add(newElem);
				}

				compareValueList.Clear();
				Int32 compareValueListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < compareValueListLen; ++i)
				{
					Int64 newElem = XDR.Translator.Serializer.LoadLong(stream);
					compareValueList.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Ends a realtime list (XL_ReleaseRoomInfoList, XL_ReleaseLobbyUserList).
		/// </summary>
		sealed class ReqArg_XL_ReleaseRoomInfoList_1 : XRPC.IMessage
		{
			public const int nMsgID = 255596705;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// This is the only field, so the message is four bytes as a nested payload.
			/// </summary>
			public UInt32 viewId;

			public ReqArg_XL_ReleaseRoomInfoList_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(viewId);

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, viewId);
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_ReleaseRoomInfoList_1.Load() - Invalid message identifier");
				}

				// Reads exactly four bytes while the flag is set.
				viewId = XDR.Translator.Serializer.LoadUInt(stream);

			}
		}
		/// <summary>
		/// Room list page. The lists are parallel per room.
		/// </summary>
		sealed class AnsArg_XL_GetRoomInfoList_1 : XRPC.IMessage
		{
			public const int nMsgID = 31726625;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			public UInt32 roomViewId;
			public UInt32 fromIndex;
			/// <summary>
			/// Eleven per-room lists follow, roomIdList through creationTimeList, each with its own
			/// count, so index i names one room only when all of them have equal length.
			/// contentData is separate from them.
			/// </summary>
			public List<UInt32> roomIdList = new List<UInt32>();
			public List<UInt32> roomNoList = new List<UInt32>();
			public List<String> titleList = new List<String>();
			public List<Boolean> hasPasswordList = new List<Boolean>();
			public List<UInt32> curUsersList = new List<UInt32>();
			public List<UInt32> curMalesList = new List<UInt32>();
			public List<UInt32> curFemalesList = new List<UInt32>();
			public List<UInt32> maxUsersList = new List<UInt32>();
			public List<UInt32> roomStateList = new List<UInt32>();
			public List<UInt32> gameStateList = new List<UInt32>();
			public List<Int32> creationTimeList = new List<Int32>();
			public List<Byte> contentData = new List<Byte>();

			public AnsArg_XL_GetRoomInfoList_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomViewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(fromIndex);

				// Example: with no rooms and no payload the size is 12 fixed + 12 counts × 4 = 60.
				// One room titled "abc" adds 4 + 4 + 7 + 1 + 6×4 + 4 = 44, for 104.
				nLength += 4;

				foreach(var elem in roomIdList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in roomNoList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in titleList)
				{
					nLength += XDR.Translator.Serializer.GetStringLength(elem, "utf-8");
				}

				nLength += 4;

				foreach(var elem in hasPasswordList)
				{
					nLength += XDR.Translator.Serializer.GetBooleanLength(elem);
				}

				nLength += 4;

				foreach(var elem in curUsersList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in curMalesList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in curFemalesList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in maxUsersList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in roomStateList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in gameStateList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in creationTimeList)
				{
					nLength += XDR.Translator.Serializer.GetIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveUInt(stream, roomViewId);

				XDR.Translator.Serializer.SaveUInt(stream, fromIndex);

				// Rooms are written column by column: all room ids, then all room numbers, and so
				// on. A reader must collect all the lists before pairing them up.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomIdList.Count));

				foreach (var elem in roomIdList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomNoList.Count));

				foreach (var elem in roomNoList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(titleList.Count));

				foreach (var elem in titleList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(hasPasswordList.Count));

				foreach (var elem in hasPasswordList)
				{
					// Each flag is one byte written by BinaryWriter.Write(bool): 1 for true, 0 for
					// false.
					XDR.Translator.Serializer.SaveBoolean(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(curUsersList.Count));

				foreach (var elem in curUsersList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(curMalesList.Count));

				foreach (var elem in curMalesList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(curFemalesList.Count));

				foreach (var elem in curFemalesList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(maxUsersList.Count));

				foreach (var elem in maxUsersList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomStateList.Count));

				foreach (var elem in roomStateList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(gameStateList.Count));

				foreach (var elem in gameStateList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(creationTimeList.Count));

				foreach (var elem in creationTimeList)
				{
					// creationTimeList holds signed Int32 values, unlike the unsigned counters
					// written before it.
					XDR.Translator.Serializer.SaveInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XL_GetRoomInfoList_1.Load() - Invalid message identifier");
				}

				errCode = XDR.Translator.Serializer.LoadInt(stream);

				roomViewId = XDR.Translator.Serializer.LoadUInt(stream);

				fromIndex = XDR.Translator.Serializer.LoadUInt(stream);

				roomIdList.Clear();
				Int32 roomIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < roomIdListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					roomIdList.Add(newElem);
				}

				roomNoList.Clear();
				Int32 roomNoListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < roomNoListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					roomNoList.Add(newElem);
				}

				titleList.Clear();
				Int32 titleListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < titleListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					titleList.Add(newElem);
				}

				hasPasswordList.Clear();
				Int32 hasPasswordListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < hasPasswordListLen; ++i)
				{
					// BinaryReader.ReadBoolean treats any nonzero byte as true.
					Boolean newElem = XDR.Translator.Serializer.LoadBoolean(stream);
					hasPasswordList.Add(newElem);
				}

				curUsersList.Clear();
				Int32 curUsersListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < curUsersListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					curUsersList.Add(newElem);
				}

				curMalesList.Clear();
				Int32 curMalesListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < curMalesListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					curMalesList.Add(newElem);
				}

				curFemalesList.Clear();
				Int32 curFemalesListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < curFemalesListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					curFemalesList.Add(newElem);
				}

				maxUsersList.Clear();
				Int32 maxUsersListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < maxUsersListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					maxUsersList.Add(newElem);
				}

				roomStateList.Clear();
				Int32 roomStateListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < roomStateListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					roomStateList.Add(newElem);
				}

				gameStateList.Clear();
				Int32 gameStateListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < gameStateListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					gameStateList.Add(newElem);
				}

				creationTimeList.Clear();
				Int32 creationTimeListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < creationTimeListLen; ++i)
				{
					Int32 newElem = XDR.Translator.Serializer.LoadInt(stream);
					creationTimeList.Add(newElem);
				}

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// One lobby user and a payload: the pushes XL_OnReceiveFromUser and XL_OnAddLobbyUser,
		/// XL_OnUpdateLobbyUser, XL_OnRemoveLobbyUser of a realtime list.
		/// </summary>
		sealed class ReqArg_XL_OnLobbyUser_1 : XRPC.IMessage
		{
			public const int nMsgID = 5671793;

			private bool bSubMessageFlag = false;
			public UInt32 viewId;
			/// <summary>
			/// viewId and position come before the user's fields, and both are UInt32.
			/// </summary>
			public UInt32 position;
			public UInt64 usn;
			public String userId;
			public String nick;
			public Byte age;
			public Byte gender;
			public String avatarId;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_OnLobbyUser_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(viewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(position);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(userId, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(nick, "utf-8");

				nLength += XDR.Translator.Serializer.GetByteLength(age);

				nLength += XDR.Translator.Serializer.GetByteLength(gender);

				nLength += XDR.Translator.Serializer.GetStringLength(avatarId, "utf-8");

				// Example: an empty userId, nick and avatarId and no payload give 4 + 4 + 8 + 4 +
				// 4 + 1 + 1 + 4 + 4 = 34 bytes; a 3-byte UTF-8 nick adds 3.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, viewId);

				XDR.Translator.Serializer.SaveUInt(stream, position);

				XDR.Translator.Serializer.SaveULong(stream, usn);

				XDR.Translator.Serializer.SaveString(stream, userId, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, nick, "utf-8");

				XDR.Translator.Serializer.SaveByte(stream, age);

				XDR.Translator.Serializer.SaveByte(stream, gender);

				XDR.Translator.Serializer.SaveString(stream, avatarId, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_OnLobbyUser_1.Load() - Invalid message identifier");
				}

				// viewId and position are read before usn, mirroring Save.
				viewId = XDR.Translator.Serializer.LoadUInt(stream);

				position = XDR.Translator.Serializer.LoadUInt(stream);

				usn = XDR.Translator.Serializer.LoadULong(stream);

				// userId and nick load before the age and gender bytes, and avatarId after them. A
				// length prefix that is off by one byte misaligns every field after it.
				userId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				nick = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				age = XDR.Translator.Serializer.LoadByte(stream);

				gender = XDR.Translator.Serializer.LoadByte(stream);

				avatarId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// One room of a realtime list: the pushes XL_OnAddRoomInfo, XL_OnUpdateRoomInfo, XL_OnRemoveRoomInfo.
		/// </summary>
		sealed class ReqArg_XL_OnRoomInfo_1 : XRPC.IMessage
		{
			public const int nMsgID = 221094449;

			private bool bSubMessageFlag = false;
			public UInt32 viewId;
			public UInt32 position;
			public UInt32 roomId;
			public UInt32 roomNo;
			public String title;
			public Boolean hasPassword;
			public UInt32 curUsers;
			public UInt32 curMales;
			public UInt32 curFemales;
			public UInt32 maxUsers;
			public UInt32 roomState;
			public UInt32 gameState;
			public Int32 creationTime;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_OnRoomInfo_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(viewId);

				nLength += XDR.Translator.Serializer.GetUIntLength(position);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomId);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += XDR.Translator.Serializer.GetStringLength(title, "utf-8");

				nLength += XDR.Translator.Serializer.GetBooleanLength(hasPassword);

				nLength += XDR.Translator.Serializer.GetUIntLength(curUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(curMales);

				nLength += XDR.Translator.Serializer.GetUIntLength(curFemales);

				nLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomState);

				nLength += XDR.Translator.Serializer.GetUIntLength(gameState);

				nLength += XDR.Translator.Serializer.GetIntLength(creationTime);

				// Example: an empty title and no payload give 16 (viewId, position, roomId,
				// roomNo) + 4 (title) + 1 (hasPassword) + 24 (six counters) + 4 (creationTime) + 4
				// (count) = 53 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, viewId);

				XDR.Translator.Serializer.SaveUInt(stream, position);

				XDR.Translator.Serializer.SaveUInt(stream, roomId);

				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				XDR.Translator.Serializer.SaveString(stream, title, "utf-8");

				// hasPassword takes one byte, and the format has no padding, so the fields after
				// it are not four-byte aligned.
				XDR.Translator.Serializer.SaveBoolean(stream, hasPassword);

				XDR.Translator.Serializer.SaveUInt(stream, curUsers);

				XDR.Translator.Serializer.SaveUInt(stream, curMales);

				XDR.Translator.Serializer.SaveUInt(stream, curFemales);

				XDR.Translator.Serializer.SaveUInt(stream, maxUsers);

				XDR.Translator.Serializer.SaveUInt(stream, roomState);

				XDR.Translator.Serializer.SaveUInt(stream, gameState);

				XDR.Translator.Serializer.SaveInt(stream, creationTime);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_OnRoomInfo_1.Load() - Invalid message identifier");
				}

				viewId = XDR.Translator.Serializer.LoadUInt(stream);

				position = XDR.Translator.Serializer.LoadUInt(stream);

				roomId = XDR.Translator.Serializer.LoadUInt(stream);

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				// title is UTF-8, so a title of non-ASCII letters can take more bytes than
				// characters; GetLength counts encoded bytes, not characters.
				title = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				hasPassword = XDR.Translator.Serializer.LoadBoolean(stream);

				curUsers = XDR.Translator.Serializer.LoadUInt(stream);

				curMales = XDR.Translator.Serializer.LoadUInt(stream);

				curFemales = XDR.Translator.Serializer.LoadUInt(stream);

				maxUsers = XDR.Translator.Serializer.LoadUInt(stream);

				roomState = XDR.Translator.Serializer.LoadUInt(stream);

				gameState = XDR.Translator.Serializer.LoadUInt(stream);

				creationTime = XDR.Translator.Serializer.LoadInt(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Push XL_OnInvite: the invitor, the invitor's lobby and the room with its password.
		/// </summary>
		sealed class ReqArg_XL_OnInvite_1 : XRPC.IMessage
		{
			public const int nMsgID = 78398305;

			private bool bSubMessageFlag = false;
			public UInt64 usn;
			public String userId;
			public String nick;
			public Byte age;
			public Byte gender;
			public String avatarId;
			public UInt32 lobbyId;
			/// <summary>
			/// lobbyId and lobbyType are UInt32, while gameNo and channelGroupId are signed Int64
			/// of eight bytes each.
			/// </summary>
			public UInt32 lobbyType;
			public Int64 gameNo;
			public Int64 channelGroupId;
			public UInt32 roomId;
			public UInt32 roomNo;
			public String title;
			public Boolean hasPassword;
			public UInt32 curUsers;
			public UInt32 curMales;
			public UInt32 curFemales;
			public UInt32 maxUsers;
			public UInt32 roomState;
			public UInt32 gameState;
			public Int32 creationTime;
			public String roomPassword;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_OnInvite_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(userId, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(nick, "utf-8");

				nLength += XDR.Translator.Serializer.GetByteLength(age);

				nLength += XDR.Translator.Serializer.GetByteLength(gender);

				nLength += XDR.Translator.Serializer.GetStringLength(avatarId, "utf-8");

				nLength += XDR.Translator.Serializer.GetUIntLength(lobbyId);

				nLength += XDR.Translator.Serializer.GetUIntLength(lobbyType);

				nLength += XDR.Translator.Serializer.GetLongLength(gameNo);

				nLength += XDR.Translator.Serializer.GetLongLength(channelGroupId);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomId);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += XDR.Translator.Serializer.GetStringLength(title, "utf-8");

				nLength += XDR.Translator.Serializer.GetBooleanLength(hasPassword);

				nLength += XDR.Translator.Serializer.GetUIntLength(curUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(curMales);

				nLength += XDR.Translator.Serializer.GetUIntLength(curFemales);

				nLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomState);

				nLength += XDR.Translator.Serializer.GetUIntLength(gameState);

				nLength += XDR.Translator.Serializer.GetIntLength(creationTime);

				nLength += XDR.Translator.Serializer.GetStringLength(roomPassword, "utf-8");

				// Example: with every string empty and no payload, the user fields take 8 + 4 + 4
				// + 1 + 1 + 4 = 22 and the lobby fields 4 + 4 + 8 + 8 = 24. The room fields take 4
				// + 4 + 4 + 1 + 6×4 + 4 = 41, and roomPassword plus the count add 8, for 95 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveULong(stream, usn);

				XDR.Translator.Serializer.SaveString(stream, userId, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, nick, "utf-8");

				XDR.Translator.Serializer.SaveByte(stream, age);

				XDR.Translator.Serializer.SaveByte(stream, gender);

				XDR.Translator.Serializer.SaveString(stream, avatarId, "utf-8");

				XDR.Translator.Serializer.SaveUInt(stream, lobbyId);

				XDR.Translator.Serializer.SaveUInt(stream, lobbyType);

				XDR.Translator.Serializer.SaveLong(stream, gameNo);

				XDR.Translator.Serializer.SaveLong(stream, channelGroupId);

				XDR.Translator.Serializer.SaveUInt(stream, roomId);

				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				XDR.Translator.Serializer.SaveString(stream, title, "utf-8");

				XDR.Translator.Serializer.SaveBoolean(stream, hasPassword);

				XDR.Translator.Serializer.SaveUInt(stream, curUsers);

				XDR.Translator.Serializer.SaveUInt(stream, curMales);

				XDR.Translator.Serializer.SaveUInt(stream, curFemales);

				XDR.Translator.Serializer.SaveUInt(stream, maxUsers);

				XDR.Translator.Serializer.SaveUInt(stream, roomState);

				XDR.Translator.Serializer.SaveUInt(stream, gameState);

				XDR.Translator.Serializer.SaveInt(stream, creationTime);

				// roomPassword is written as plain UTF-8 like the other strings, last before the
				// payload.
				XDR.Translator.Serializer.SaveString(stream, roomPassword, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_OnInvite_1.Load() - Invalid message identifier");
				}

				// The user fields come first, then the lobby fields, then the room fields,
				// matching Save, and the payload is read last.
				usn = XDR.Translator.Serializer.LoadULong(stream);

				userId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				nick = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				age = XDR.Translator.Serializer.LoadByte(stream);

				gender = XDR.Translator.Serializer.LoadByte(stream);

				avatarId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				lobbyId = XDR.Translator.Serializer.LoadUInt(stream);

				lobbyType = XDR.Translator.Serializer.LoadUInt(stream);

				gameNo = XDR.Translator.Serializer.LoadLong(stream);

				channelGroupId = XDR.Translator.Serializer.LoadLong(stream);

				roomId = XDR.Translator.Serializer.LoadUInt(stream);

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				title = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				hasPassword = XDR.Translator.Serializer.LoadBoolean(stream);

				curUsers = XDR.Translator.Serializer.LoadUInt(stream);

				curMales = XDR.Translator.Serializer.LoadUInt(stream);

				curFemales = XDR.Translator.Serializer.LoadUInt(stream);

				maxUsers = XDR.Translator.Serializer.LoadUInt(stream);

				roomState = XDR.Translator.Serializer.LoadUInt(stream);

				gameState = XDR.Translator.Serializer.LoadUInt(stream);

				creationTime = XDR.Translator.Serializer.LoadInt(stream);

				roomPassword = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Push XL_OnNotice of a lobby, and XR_OnNotice of a room.
		/// </summary>
		sealed class ReqArg_XL_OnNotice_1 : XRPC.IMessage
		{
			public const int nMsgID = 133395633;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// This is the only field: "hi" encodes to 6 bytes, and an empty or null notice to 4.
			/// </summary>
			public String noticeMsg;

			public ReqArg_XL_OnNotice_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetStringLength(noticeMsg, "utf-8");

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveString(stream, noticeMsg, "utf-8");
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_OnNotice_1.Load() - Invalid message identifier");
				}

				// A zero length comes back as an empty string.
				noticeMsg = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

			}
		}
		/// <summary>
		/// A ticket to join a room of the lobby by its number (XL_GetTicketToJoinRoom).
		/// </summary>
		sealed class ReqArg_XL_GetTicketToJoinRoom_1 : XRPC.IMessage
		{
			public const int nMsgID = 264250433;

			private bool bSubMessageFlag = false;
			public UInt32 roomNo;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_GetTicketToJoinRoom_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				// roomNo plus the payload count is 8 bytes, so a 2-byte payload gives 10.
				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_GetTicketToJoinRoom_1.Load() - Invalid message identifier");
				}

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// A ticket to join the first room that passes the filters (XL_GetTicketToJoinRoomAuto).
		/// </summary>
		sealed class ReqArg_XL_GetTicketToJoinRoomAuto_1 : XRPC.IMessage
		{
			public const int nMsgID = 14906625;

			private bool bSubMessageFlag = false;
			public List<UInt32> filterList = new List<UInt32>();
			public List<Byte> compareModeList = new List<Byte>();
			public List<Int64> compareValueList = new List<Int64>();
			/// <summary>
			/// matchMaking sits between the filter lists and the payload and takes one byte.
			/// </summary>
			public Boolean matchMaking;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XL_GetTicketToJoinRoomAuto_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += 4;

				foreach(var elem in filterList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				// Example: one entry in each filter list and no payload give 12 (three counts) + 4
				// + 1 + 8 + 1 (matchMaking) + 4 = 30 bytes.
				nLength += 4;

				foreach(var elem in compareModeList)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in compareValueList)
				{
					nLength += XDR.Translator.Serializer.GetLongLength(elem);
				}

				nLength += XDR.Translator.Serializer.GetBooleanLength(matchMaking);

				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				// The three filter lists go first, each with its count, then the single
				// matchMaking byte, then the payload.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(filterList.Count));

				foreach (var elem in filterList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareModeList.Count));

				foreach (var elem in compareModeList)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareValueList.Count));

				foreach (var elem in compareValueList)
				{
					XDR.Translator.Serializer.SaveLong(stream, elem);
				}

				XDR.Translator.Serializer.SaveBoolean(stream, matchMaking);

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XL_GetTicketToJoinRoomAuto_1.Load() - Invalid message identifier");
				}

				filterList.Clear();
				Int32 filterListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < filterListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					filterList.Add(newElem);
				}

				compareModeList.Clear();
				Int32 compareModeListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < compareModeListLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					compareModeList.Add(newElem);
				}

				compareValueList.Clear();
				Int32 compareValueListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < compareValueListLen; ++i)
				{
					Int64 newElem = XDR.Translator.Serializer.LoadLong(stream);
					compareValueList.Add(newElem);
				}

				// Read only after the three lists are fully consumed; a wrong count in any of them
				// makes this byte come from the wrong place.
				matchMaking = XDR.Translator.Serializer.LoadBoolean(stream);

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// A room ticket: the room, the room server's XPN address and the ticket it takes. The answer
		/// to XL_GetTicketToCreateRoom, XL_GetTicketToJoinRoom, XL_GetTicketToJoinRoomAuto and XR_CreateRoom.
		/// </summary>
		sealed class AnsArg_XL_GetTicketToJoinRoom_1 : XRPC.IMessage
		{
			public const int nMsgID = 256517201;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			public UInt32 roomId;
			public UInt32 roomNo;
			/// <summary>
			/// xpnAddr and ticket are strings here, whereas ReqArg_XL_JoinLobbyTicket_1 carries its
			/// ticket as a byte list.
			/// </summary>
			public String xpnAddr;
			public String ticket;
			public List<Byte> contentData = new List<Byte>();

			public AnsArg_XL_GetTicketToJoinRoom_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomId);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += XDR.Translator.Serializer.GetStringLength(xpnAddr, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(ticket, "utf-8");

				// Example: errCode, roomId and roomNo (12) + empty xpnAddr (4) + ticket "abcdef"
				// (10) + count (4) give 30 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveUInt(stream, roomId);

				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				XDR.Translator.Serializer.SaveString(stream, xpnAddr, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, ticket, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XL_GetTicketToJoinRoom_1.Load() - Invalid message identifier");
				}

				// errCode is read first, before the room fields, in the same order Save writes
				// them.
				errCode = XDR.Translator.Serializer.LoadInt(stream);

				roomId = XDR.Translator.Serializer.LoadUInt(stream);

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				xpnAddr = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				ticket = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Creates a room on the room server with a create ticket (XR_CreateRoom).
		/// </summary>
		sealed class ReqArg_XR_CreateRoom_1 : XRPC.IMessage
		{
			public const int nMsgID = 28851377;

			private bool bSubMessageFlag = false;
			public UInt64 usn;
			public String ticket;
			public String title;
			public UInt32 maxUsers;
			/// <summary>
			/// password is a plain UTF-8 string, written and read like the title.
			/// </summary>
			public String password;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XR_CreateRoom_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(ticket, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(title, "utf-8");

				nLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);

				nLength += XDR.Translator.Serializer.GetStringLength(password, "utf-8");

				// Example: usn 8 + empty ticket 4 + title "Room" 8 + maxUsers 4 + empty password 4
				// + count 4 = 32 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveULong(stream, usn);

				// Here the ticket is a string, sent as UTF-8 bytes after a length prefix.
				XDR.Translator.Serializer.SaveString(stream, ticket, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, title, "utf-8");

				XDR.Translator.Serializer.SaveUInt(stream, maxUsers);

				XDR.Translator.Serializer.SaveString(stream, password, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XR_CreateRoom_1.Load() - Invalid message identifier");
				}

				usn = XDR.Translator.Serializer.LoadULong(stream);

				ticket = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				title = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				maxUsers = XDR.Translator.Serializer.LoadUInt(stream);

				// A null password on the sending side arrives here as an empty string, since both
				// travel as length zero.
				password = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Joins a room with a join ticket and its password (XR_JoinRoom), or restores it (XR_RestoreRoom).
		/// </summary>
		sealed class ReqArg_XR_JoinRoom_1 : XRPC.IMessage
		{
			public const int nMsgID = 46849633;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// roomId comes before usn; ReqArg_XL_JoinLobbyTicket_1 also puts its 4-byte id ahead
			/// of usn.
			/// </summary>
			public UInt32 roomId;
			public UInt64 usn;
			public String ticket;
			public String password;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XR_JoinRoom_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomId);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(ticket, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(password, "utf-8");

				// Example: an empty ticket and password and no payload give 4 + 8 + 4 + 4 + 4 = 24
				// bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveUInt(stream, roomId);

				XDR.Translator.Serializer.SaveULong(stream, usn);

				XDR.Translator.Serializer.SaveString(stream, ticket, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, password, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XR_JoinRoom_1.Load() - Invalid message identifier");
				}

				roomId = XDR.Translator.Serializer.LoadUInt(stream);

				usn = XDR.Translator.Serializer.LoadULong(stream);

				ticket = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				password = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Answer to a join or restore of a room: the room and its users, as parallel lists.
		/// </summary>
		sealed class AnsArg_XR_JoinRoom_1 : XRPC.IMessage
		{
			public const int nMsgID = 195747681;

			private bool bSubMessageFlag = false;
			public Int32 errCode;
			public UInt32 roomId;
			public UInt32 roomNo;
			public String title;
			public UInt32 maxUsers;
			public UInt32 roomState;
			public UInt32 gameState;
			/// <summary>
			/// Eight per-user lists follow, usnList through avatarIdList, each written with its own
			/// count; index i describes one user only when all eight are filled to the same length.
			/// </summary>
			public List<UInt64> usnList = new List<UInt64>();
			public List<String> userIdList = new List<String>();
			public List<String> nickList = new List<String>();
			public List<Byte> ageList = new List<Byte>();
			public List<Byte> genderList = new List<Byte>();
			public List<UInt32> xpnIdList = new List<UInt32>();
			public List<UInt32> p2pXpnIdList = new List<UInt32>();
			public List<String> avatarIdList = new List<String>();
			public List<Byte> contentData = new List<Byte>();

			public AnsArg_XR_JoinRoom_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetIntLength(errCode);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomId);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomNo);

				nLength += XDR.Translator.Serializer.GetStringLength(title, "utf-8");

				nLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomState);

				nLength += XDR.Translator.Serializer.GetUIntLength(gameState);

				// Example: an empty title, no users and no payload give 12 + 4 + 12 + 9 counts × 4
				// = 64 bytes. Each user with empty strings adds 8 + 4 + 4 + 1 + 1 + 4 + 4 + 4 =
				// 30.
				nLength += 4;

				foreach(var elem in usnList)
				{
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
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in genderList)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				nLength += 4;

				foreach(var elem in xpnIdList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
				}

				nLength += 4;

				foreach(var elem in p2pXpnIdList)
				{
					nLength += XDR.Translator.Serializer.GetUIntLength(elem);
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

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveInt(stream, errCode);

				XDR.Translator.Serializer.SaveUInt(stream, roomId);

				XDR.Translator.Serializer.SaveUInt(stream, roomNo);

				XDR.Translator.Serializer.SaveString(stream, title, "utf-8");

				XDR.Translator.Serializer.SaveUInt(stream, maxUsers);

				XDR.Translator.Serializer.SaveUInt(stream, roomState);

				XDR.Translator.Serializer.SaveUInt(stream, gameState);

				// Users are written field by field across the whole list, so one user's data is
				// spread through the message.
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

				// xpnIdList and p2pXpnIdList are UInt32 lists written after the gender bytes, in
				// that order.
				stream.Write(System.Net.IPAddress.HostToNetworkOrder(xpnIdList.Count));

				foreach (var elem in xpnIdList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(p2pXpnIdList.Count));

				foreach (var elem in p2pXpnIdList)
				{
					XDR.Translator.Serializer.SaveUInt(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(avatarIdList.Count));

				foreach (var elem in avatarIdList)
				{
					XDR.Translator.Serializer.SaveString(stream, elem, "utf-8");
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("AnsArg_XR_JoinRoom_1.Load() - Invalid message identifier");
				}

				errCode = XDR.Translator.Serializer.LoadInt(stream);

				roomId = XDR.Translator.Serializer.LoadUInt(stream);

				roomNo = XDR.Translator.Serializer.LoadUInt(stream);

				title = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				maxUsers = XDR.Translator.Serializer.LoadUInt(stream);

				roomState = XDR.Translator.Serializer.LoadUInt(stream);

				gameState = XDR.Translator.Serializer.LoadUInt(stream);

				// Each list is cleared just before its count is read. A load that throws partway
				// through leaves the earlier lists refilled and the later ones holding the
				// previous message's data.
				usnList.Clear();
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

				xpnIdList.Clear();
				Int32 xpnIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < xpnIdListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					xpnIdList.Add(newElem);
				}

				p2pXpnIdList.Clear();
				Int32 p2pXpnIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < p2pXpnIdListLen; ++i)
				{
					UInt32 newElem = XDR.Translator.Serializer.LoadUInt(stream);
					p2pXpnIdList.Add(newElem);
				}

				avatarIdList.Clear();
				Int32 avatarIdListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < avatarIdListLen; ++i)
				{
					String newElem = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
					avatarIdList.Add(newElem);
				}

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// One room user and a payload: the pushes XR_OnJoinRoomUser and XR_OnLeaveRoomUser.
		/// </summary>
		sealed class ReqArg_XR_OnRoomUser_1 : XRPC.IMessage
		{
			public const int nMsgID = 237015889;

			private bool bSubMessageFlag = false;
			public UInt64 usn;
			public String userId;
			public String nick;
			public Byte age;
			public Byte gender;
			/// <summary>
			/// xpnId and p2pXpnId are separate UInt32 fields, written after gender and before
			/// avatarId.
			/// </summary>
			public UInt32 xpnId;
			public UInt32 p2pXpnId;
			public String avatarId;
			public List<Byte> contentData = new List<Byte>();

			public ReqArg_XR_OnRoomUser_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				nLength += XDR.Translator.Serializer.GetULongLength(usn);

				nLength += XDR.Translator.Serializer.GetStringLength(userId, "utf-8");

				nLength += XDR.Translator.Serializer.GetStringLength(nick, "utf-8");

				nLength += XDR.Translator.Serializer.GetByteLength(age);

				nLength += XDR.Translator.Serializer.GetByteLength(gender);

				nLength += XDR.Translator.Serializer.GetUIntLength(xpnId);

				nLength += XDR.Translator.Serializer.GetUIntLength(p2pXpnId);

				nLength += XDR.Translator.Serializer.GetStringLength(avatarId, "utf-8");

				// Example: empty strings and no payload give 8 + 4 + 4 + 1 + 1 + 4 + 4 + 4 + 4 =
				// 34 bytes.
				nLength += 4;

				foreach(var elem in contentData)
				{
					nLength += XDR.Translator.Serializer.GetByteLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveULong(stream, usn);

				XDR.Translator.Serializer.SaveString(stream, userId, "utf-8");

				XDR.Translator.Serializer.SaveString(stream, nick, "utf-8");

				XDR.Translator.Serializer.SaveByte(stream, age);

				XDR.Translator.Serializer.SaveByte(stream, gender);

				XDR.Translator.Serializer.SaveUInt(stream, xpnId);

				XDR.Translator.Serializer.SaveUInt(stream, p2pXpnId);

				XDR.Translator.Serializer.SaveString(stream, avatarId, "utf-8");

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));

				foreach (var elem in contentData)
				{
					XDR.Translator.Serializer.SaveByte(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XR_OnRoomUser_1.Load() - Invalid message identifier");
				}

				// usn is loaded as a signed Int64 and cast, so values above Int64.MaxValue arrive
				// intact.
				usn = XDR.Translator.Serializer.LoadULong(stream);

				userId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				nick = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				age = XDR.Translator.Serializer.LoadByte(stream);

				gender = XDR.Translator.Serializer.LoadByte(stream);

				xpnId = XDR.Translator.Serializer.LoadUInt(stream);

				p2pXpnId = XDR.Translator.Serializer.LoadUInt(stream);

				avatarId = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				contentData.Clear();
				Int32 contentDataLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < contentDataLen; ++i)
				{
					Byte newElem = XDR.Translator.Serializer.LoadByte(stream);
					contentData.Add(newElem);
				}

			}
		}
		/// <summary>
		/// Push XR_OnUpdateRoomProperty: the room's properties as they now stand.
		/// </summary>
		sealed class ReqArg_XR_OnUpdateRoomProperty_1 : XRPC.IMessage
		{
			public const int nMsgID = 85951441;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// There is no payload list: the message is the title followed by three UInt32s.
			/// </summary>
			public String title;
			public UInt32 maxUsers;
			public UInt32 roomState;
			public UInt32 gameState;

			public ReqArg_XR_OnUpdateRoomProperty_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				// Example: the title "abc" gives 7 + 12 = 19 bytes, and an empty title gives 16.
				nLength += XDR.Translator.Serializer.GetStringLength(title, "utf-8");

				nLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);

				nLength += XDR.Translator.Serializer.GetUIntLength(roomState);

				nLength += XDR.Translator.Serializer.GetUIntLength(gameState);

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				XDR.Translator.Serializer.SaveString(stream, title, "utf-8");

				XDR.Translator.Serializer.SaveUInt(stream, maxUsers);

				XDR.Translator.Serializer.SaveUInt(stream, roomState);

				XDR.Translator.Serializer.SaveUInt(stream, gameState);
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XR_OnUpdateRoomProperty_1.Load() - Invalid message identifier");
				}

				title = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));

				maxUsers = XDR.Translator.Serializer.LoadUInt(stream);

				roomState = XDR.Translator.Serializer.LoadUInt(stream);

				gameState = XDR.Translator.Serializer.LoadUInt(stream);

			}
		}
		/// <summary>
		/// Push XR_OnNotifyNetworkStatus: the network status of each user of the room.
		/// </summary>
		sealed class ReqArg_XR_OnNotifyNetworkStatus_1 : XRPC.IMessage
		{
			public const int nMsgID = 142485041;

			private bool bSubMessageFlag = false;
			/// <summary>
			/// usnList and statusList are written as two separate lists: all usn values first, then
			/// all statuses.
			/// </summary>
			public List<UInt64> usnList = new List<UInt64>();
			public List<Int32> statusList = new List<Int32>();

			public ReqArg_XR_OnNotifyNetworkStatus_1()
			{
				bSubMessageFlag = true;
			}

			public override int GetLength()
			{
				int nLength = 0;

				if (!bSubMessageFlag)
					nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);

				// Example: three users give 4 + 3×8 + 4 + 3×4 = 44 bytes.
				nLength += 4;

				foreach(var elem in usnList)
				{
					nLength += XDR.Translator.Serializer.GetULongLength(elem);
				}

				nLength += 4;

				foreach(var elem in statusList)
				{
					nLength += XDR.Translator.Serializer.GetIntLength(elem);
				}

				return nLength;
			}

			public override void Save(System.IO.BinaryWriter stream)
			{
				if (!bSubMessageFlag)
					stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(usnList.Count));

				foreach (var elem in usnList)
				{
					XDR.Translator.Serializer.SaveULong(stream, elem);
				}

				stream.Write(System.Net.IPAddress.HostToNetworkOrder(statusList.Count));

				foreach (var elem in statusList)
				{
					XDR.Translator.Serializer.SaveInt(stream, elem);
				}
			}

			public override void Load(System.IO.BinaryReader stream)
			{
				if (!bSubMessageFlag)
				{
					Int32 nMessageID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());

					if (nMsgID != nMessageID)
						throw new XDR.XDRException("ReqArg_XR_OnNotifyNetworkStatus_1.Load() - Invalid message identifier");
				}

				// Both lists are cleared and refilled independently, so a count mismatch between
				// them is kept exactly as received.
				usnList.Clear();
				Int32 usnListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < usnListLen; ++i)
				{
					UInt64 newElem = XDR.Translator.Serializer.LoadULong(stream);
					usnList.Add(newElem);
				}

				statusList.Clear();
				Int32 statusListLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
				for (int i = 0; i < statusListLen; ++i)
				{
					// statusList entries are signed Int32, so negative status values round-trip.
					Int32 newElem = XDR.Translator.Serializer.LoadInt(stream);
					statusList.Add(newElem);
				}

			}
		}
	}
}
