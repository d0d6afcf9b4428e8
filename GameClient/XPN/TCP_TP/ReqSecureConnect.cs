/*
 * Serializes a message holding two byte lists, n and e. The wire layout is an optional 4-byte
 * big-endian message ID, left out when the sub-message flag is set, then for each list a 4-byte
 * big-endian count followed by every byte written through Translator.Serializer. GetLength, Save
 * and Load must follow this same layout and field order.
 */
namespace XPN.TCP_TP
{
	using System;
	using System.Collections.Generic;
	
	using System.Net;
	
	using System.IO;
	
	using XDR;
	using Translator = XDR.Translator;
	
	internal sealed class ReqSecureConnect : IMessage
	{
		public const Int32 nMsgID = 238636794;
		public List<Byte> n = new List<Byte>();
		public List<Byte> e = new List<Byte>();
		
		/// <summary>
		/// Defaults to false, so a standalone message writes and expects its ID; an enclosing
		/// message sets it to true to leave the ID out.
		/// </summary>
		private Boolean bSubMessageFlag;
		
		public ReqSecureConnect()
		{
			bSubMessageFlag = false;
		}
		
		public override Int32 GetID()
		{
			return nMsgID;
		}
		
		public override String GetName()
		{
			return "ReqSecureConnect";
		}
		
		/// <summary>
		/// Counts the optional ID, then a fixed 4 bytes plus the serialized size of each byte for
		/// each list; this must match what Save writes.
		/// </summary>
		public override Int32 GetLength()
		{
			Int32 nMessageLength = 0;
			if (!bSubMessageFlag)
				nMessageLength += Translator.Serializer.GetIntLength(nMsgID);
			
			nMessageLength += 4;	// byte count
			foreach (Byte each in n)
				nMessageLength += Translator.Serializer.GetByteLength(each);
			
			nMessageLength += 4;	// byte count
			foreach (Byte each in e)
				nMessageLength += Translator.Serializer.GetByteLength(each);
			
			return nMessageLength;
		}
		
		public override void Save(BinaryWriter stream)
		{
			if (!bSubMessageFlag)
				stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
			
			// Writes the list's element count before its bytes; Load reads this count to know how
			// many bytes to read.
			stream.Write(IPAddress.HostToNetworkOrder(n.Count));
			foreach (Byte each in n)
				Translator.Serializer.SaveByte(stream, each);
			
			stream.Write(IPAddress.HostToNetworkOrder(e.Count));
			foreach (Byte each in e)
				Translator.Serializer.SaveByte(stream, each);
			
		}
		
		/// <summary>
		/// Throws XDRException if the ID read does not match, before any field is changed. The
		/// lists are cleared before reading, so reusing an instance replaces their contents rather
		/// than appending. A count of zero or below reads no bytes for that list.
		/// </summary>
		public override void Load(BinaryReader stream)
		{
			if (!bSubMessageFlag)
			{
				Int32 nReceivedMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
				if (nMsgID != nReceivedMsgID)
					throw new XDRException("ReqSecureConnect.Load() - Invalid message identifier");
			}
			n.Clear();
			Int32 nLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			for (Int32 i=0; i<nLen; ++i)
			{
				Byte each = Translator.Serializer.LoadByte(stream);
				n.Add(each);
			}
			
			e.Clear();
			Int32 eLen = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			for (Int32 i=0; i<eLen; ++i)
			{
				Byte each = Translator.Serializer.LoadByte(stream);
				e.Add(each);
			}
			
		}
		
		public override void SetSubMessageFlag(Boolean bSubMessageFlag)
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}
		
		public override Boolean GetSubMessageFlag()
		{
			return bSubMessageFlag;
		}
	};
}
