/*
 * Encodes and decodes a channel-list request as big-endian bytes: contextid, table, keyType, the
 * keyData and columns string lists, then order. The message ID comes first unless the sub-message
 * flag is set. GetLength must count exactly the bytes Save writes, and Load must read the fields
 * in the same order Save writes them. Adding or moving a field therefore means changing all three
 * methods together.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;

sealed class CDS_ReqChannelList : IMessage
{
	public const int nMsgID = 204180842;

	private bool bSubMessageFlag = false;
	public Int32 contextid;
	public String table;
	public String keyType;
	public List<String> keyData = new List<String>();
	public List<String> columns = new List<String>();
	public String order;

	public CDS_ReqChannelList()
	{
		// Starts false, so the ID is written and checked; Serializer's GetMessageLength,
		// SaveMessage and LoadMessage set it true only for the length of their call.
		bSubMessageFlag = false;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "CDS_ReqChannelList";
	}

	public override int GetLength()
	{
		int nLength = 0;

		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);

		nLength += Serializer.GetIntLength(contextid);

		nLength += Serializer.GetStringLength(table, "utf-8");

		nLength += Serializer.GetStringLength(keyType, "utf-8");

		// Four bytes for the keyData count. Example with the ID: ID and contextid (8), table
		// "user" (8), empty keyType (4), keyData ["a","bc"] (4+5+6), no columns (4) and empty
		// order (4) give 43.
		nLength += 4;

		foreach(var elem in keyData)
		{
			nLength += Serializer.GetStringLength(elem, "utf-8");
		}

		nLength += 4;

		foreach(var elem in columns)
		{
			nLength += Serializer.GetStringLength(elem, "utf-8");
		}

		nLength += Serializer.GetStringLength(order, "utf-8");

		return nLength;
	}

	public override void Save(BinaryWriter stream)
	{
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));

		Serializer.SaveInt(stream, contextid);

		Serializer.SaveString(stream, table, "utf-8");

		Serializer.SaveString(stream, keyType, "utf-8");

		stream.Write(IPAddress.HostToNetworkOrder(keyData.Count));

		foreach (var elem in keyData)
		{
			Serializer.SaveString(stream, elem, "utf-8");
		}

		stream.Write(IPAddress.HostToNetworkOrder(columns.Count));

		foreach (var elem in columns)
		{
			Serializer.SaveString(stream, elem, "utf-8");
		}

		Serializer.SaveString(stream, order, "utf-8");
	}

	public override void Load(BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nMessageID;

			nMessageID = IPAddress.NetworkToHostOrder(stream.ReadInt32());

			// A mismatch throws before any field is assigned, so the object keeps its previous
			// contents.
			if (nMsgID != nMessageID)
				throw new XDRException("CDS_ReqChannelList.Load() - Invalid message identifier");
		}
		contextid = Serializer.LoadInt(stream);

		table = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));

		keyType = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));

		// The list is cleared first, so loading into a reused instance replaces the entries
		// instead of appending to them. A negative count read off the wire leaves the list empty
		// because the loop never runs.
		keyData.Clear();
		int keyDataLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());

		for (int i = 0; i < keyDataLen; ++i)
		{
			String sTemp;

			sTemp = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			keyData.Add(sTemp);
		}

		columns.Clear();
		int columnsLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());

		for (int i = 0; i < columnsLen; ++i)
		{
			String sTemp;

			sTemp = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			columns.Add(sTemp);
		}

		order = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
	}

	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
