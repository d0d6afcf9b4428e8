/*
 * A list of strings as a nested message: a 4-byte big-endian count, then each string as
 * length-prefixed UTF-8. The constructor turns the sub-message flag on, so no ID is written or
 * expected unless SetSubMessageFlag(false) is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;

sealed class StrList : IMessage
{
	public const int nMsgID = 192022186;

	private bool bSubMessageFlag = false;
	public List<String> strList = new List<String>();

	public StrList()
	{
		bSubMessageFlag = true;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "StrList";
	}

	public override int GetLength()
	{
		int nLength = 0;

		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);

		// Example: ["ab", ""] takes 4 + 6 + 4 = 14 bytes; an empty string still costs its 4-byte
		// length.
		nLength += 4;

		foreach(var elem in strList)
		{
			nLength += Serializer.GetStringLength(elem, "utf-8");
		}

		return nLength;
	}

	public override void Save(BinaryWriter stream)
	{
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));

		stream.Write(IPAddress.HostToNetworkOrder(strList.Count));

		foreach (var elem in strList)
		{
			Serializer.SaveString(stream, elem, "utf-8");
		}
	}

	public override void Load(BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nMessageID;

			nMessageID = IPAddress.NetworkToHostOrder(stream.ReadInt32());

			if (nMsgID != nMessageID)
				throw new XDRException("StrList.Load() - Invalid message identifier");
		}
		// Cleared first, so a reused instance holds only the strings just loaded.
		strList.Clear();
		int strListLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());

		for (int i = 0; i < strListLen; ++i)
		{
			String sTemp;

			sTemp = DRADAVIO.Client.DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			strList.Add(sTemp);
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
