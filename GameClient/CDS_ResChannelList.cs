/*
 * Encodes and decodes the answer to a channel-list request: contextid, error, table, a string list
 * of columns and a list of StrList rows, each row a nested message. Rows go through Serializer's
 * message helpers, which force the sub-message flag on for the call, so a row carries no ID of its
 * own. The enclosing message writes its own ID first unless its flag is set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;

sealed class CDS_ResChannelList : IMessage
{
	public const int nMsgID = 43526346;

	private bool bSubMessageFlag = false;
	public Int32 contextid;
	public Int32 error;
	public String table;
	public List<String> columns = new List<String>();
	public List<StrList> chnDataList = new List<StrList>();

	public CDS_ResChannelList()
	{
		bSubMessageFlag = false;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "CDS_ResChannelList";
	}

	public override int GetLength()
	{
		int nLength = 0;

		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);

		nLength += Serializer.GetIntLength(contextid);

		nLength += Serializer.GetIntLength(error);

		nLength += Serializer.GetStringLength(table, "utf-8");

		nLength += 4;

		foreach(var elem in columns)
		{
			nLength += Serializer.GetStringLength(elem, "utf-8");
		}

		// Rows are counted without their ID. Example: ID, contextid and error (12), table "t" (5),
		// columns ["a","b"] (4+10), the row count (4) and one row ["x","y"] (14) give 49.
		nLength += 4;

		foreach(var elem in chnDataList)
		{
			nLength += Serializer.GetMessageLength(elem);
		}

		return nLength;
	}

	public override void Save(BinaryWriter stream)
	{
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));

		Serializer.SaveInt(stream, contextid);

		Serializer.SaveInt(stream, error);

		Serializer.SaveString(stream, table, "utf-8");

		stream.Write(IPAddress.HostToNetworkOrder(columns.Count));

		foreach (var elem in columns)
		{
			Serializer.SaveString(stream, elem, "utf-8");
		}

		stream.Write(IPAddress.HostToNetworkOrder(chnDataList.Count));

		foreach (var elem in chnDataList)
		{
			Serializer.SaveMessage(stream, elem);
		}
	}

	public override void Load(BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nMessageID;

			nMessageID = IPAddress.NetworkToHostOrder(stream.ReadInt32());

			if (nMsgID != nMessageID)
				throw new XDRException("CDS_ResChannelList.Load() - Invalid message identifier");
		}
		contextid = Serializer.LoadInt(stream);

		error = Serializer.LoadInt(stream);

		table = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));

		columns.Clear();
		int columnsLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());

		for (int i = 0; i < columnsLen; ++i)
		{
			String sTemp;

			sTemp = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			columns.Add(sTemp);
		}

		chnDataList.Clear();
		int chnDataListLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());

		for (int i = 0; i < chnDataListLen; ++i)
		{
			// A new StrList is created for each row, so rows loaded earlier are neither shared nor
			// overwritten.
			StrList newElem = new StrList();
			Serializer.LoadMessage(stream, newElem);
			chnDataList.Add(newElem);
		}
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
