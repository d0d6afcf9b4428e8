/*
 * Reads, writes and sizes primitive values in a fixed big-endian layout for the message classes.
 * Integers are byte-swapped with IPAddress host-to-network order, and floats and doubles by
 * reversing the BitConverter bytes. Strings are a 4-byte length followed by encoded bytes, and
 * nested messages are handled with the sub-message flag forced on for the duration of the call.
 * Each Get...Length returns the byte count its matching Save writes, which is how the message
 * GetLength methods add up.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

namespace XDR
{
    namespace Translator
    {
    	/**
    	* This class handles all data types serialization and de-serialization
    	* needed by the external and internal messages. It contains serialization
    	* and de-serialization routines, as well as some routined which help estimating
    	* the byte size of serialized data.
    	*/
    	public sealed class Serializer
    	{
    		public static int GetBooleanLength (bool b)
    		{
    			// Matches BinaryWriter.Write(bool), which writes one byte.
    			return 1;
    		}
    
    		public static void SaveBoolean (BinaryWriter stream, bool b)
    		{
    			stream.Write (b);
    		}
    
    		public static bool LoadBoolean (BinaryReader stream)
    		{
    			return stream.ReadBoolean ();
    		}
    
    		public static int GetByteLength (byte b)
    		{
    			return 1;
    		}
    
    		public static void SaveByte (BinaryWriter stream, byte b)
    		{
    			stream.Write (b);
    		}
    
    		public static byte LoadByte (BinaryReader stream)
    		{
    			return stream.ReadByte ();
    		}
    
    		public static int GetSByteLength (sbyte b)
    		{
    			return 1;
    		}
    
    		public static int GetSByteLength (sbyte[] b)
    		{
    			return b.Length;
    		}
    
    		public static void SaveSByte (BinaryWriter stream, sbyte b)
    		{
    			stream.Write (b);
    		}
    
    		public static void SaveSByte (BinaryWriter stream, sbyte[]b)
    		{
    			// Writes each element without a count, so the reader must already know the length.
    			for (int i = 0; i < b.Length; i ++)
    				SaveSByte (stream, b [i]);
    		}
    
    		public static sbyte LoadSByte (BinaryReader stream)
    		{
    			return stream.ReadSByte ();
    		}
    
    		public static void LoadSByte (BinaryReader stream, sbyte[]b)
    		{
    			// Fills the array the caller allocated; its length decides how many bytes are
    			// read.
    			for (int i = 0; i < b.Length; i ++) {
    				b [i] = LoadSByte (stream);
    			}
    		}
    
    		public static int GetUIntLength (UInt32 n)
    		{
    			return 4;
    		}
    
    		public static void SaveUInt (BinaryWriter stream, UInt32 n)
    		{
    			// In the default unchecked context the cast keeps the bit pattern, so values above
    			// Int32.MaxValue round-trip through LoadUInt's cast back.
    			stream.Write (IPAddress.HostToNetworkOrder ((int)(n)));
    		}
    
    		public static UInt32 LoadUInt (BinaryReader stream)
    		{
    			return (UInt32)IPAddress.NetworkToHostOrder (stream.ReadInt32 ());
    		}
    
    		public static int GetIntLength (Int32 n)
    		{
    			return 4;
    		}
    
    		public static void SaveInt (BinaryWriter stream, Int32 n)
    		{
    			stream.Write (IPAddress.HostToNetworkOrder (n));
    		}
    
    		public static Int32 LoadInt (BinaryReader stream)
    		{
    			return IPAddress.NetworkToHostOrder (stream.ReadInt32 ());
    		}
    
    		public static int GetULongLength (UInt64 l)
    		{
    			return 8;
    		}
    
    		public static void SaveULong (BinaryWriter stream, UInt64 l)
    		{
    			stream.Write (IPAddress.HostToNetworkOrder ((Int64) (l)));
    		}
    
    		public static UInt64 LoadULong (BinaryReader stream)
    		{
    			return (UInt64)IPAddress.NetworkToHostOrder (stream.ReadInt64 ());
    		}
    
    		public static int GetLongLength (Int64 l)
    		{
    			return 8;
    		}
    
    		public static void SaveLong (BinaryWriter stream, Int64 l)
    		{
    			stream.Write (IPAddress.HostToNetworkOrder (l));
    		}
    
    		public static Int64 LoadLong (BinaryReader stream)
    		{
    			return IPAddress.NetworkToHostOrder (stream.ReadInt64 ());
    		}
    
    		public static int GetFloatLength (float f)
    		{
    			return 4;
    		}
    
    		public static void SaveFloat (BinaryWriter stream, float f)
    		{
    			byte[] b = BitConverter.GetBytes (f);
    			// BitConverter gives host byte order; on a little-endian host the reversal yields
    			// big-endian bytes, like the integer fields.
    			Array.Reverse (b);
    			stream.Write (b);
    		}
    
    		public static float LoadFloat (BinaryReader stream)
    		{
    			byte[] b = stream.ReadBytes (4);
    			Array.Reverse (b);
    			return BitConverter.ToSingle (b, 0);
    		}
    
    		public static int GetDoubleLength (double d)
    		{
    			return 8;
    		}
    
    		public static void SaveDouble (BinaryWriter stream, double d)
    		{
    			byte[] b = BitConverter.GetBytes (d);
    			Array.Reverse (b);
    			stream.Write (b);
    		}
    
    		public static double LoadDouble (BinaryReader stream)
    		{
    			byte[] b = stream.ReadBytes (8);
    			Array.Reverse (b);
    			return BitConverter.ToDouble (b, 0);
    		}
    
    		public static int GetStringLength (String strValue, String encodingType)
    		{
    			// Null and empty both cost 4 bytes and are written as a zero length, so the reader
    			// cannot tell them apart.
    			if(strValue == null || strValue.Length == 0)
    			{
    				return 4;
    			}
    
    			// An empty encoding name selects Encoding.Default. Example with "utf-8": "héllo"
    			// encodes to 6 bytes, so the result is 10.
    			if(encodingType.Length == 0)
    				return 4 + Encoding.Default.GetBytes(strValue).Length;
    			else
    				return 4 + Encoding.GetEncoding(encodingType).GetBytes(strValue).Length;
    		}
    
    		public static void SaveString (BinaryWriter stream, String strValue, String encodingType)
    		{
    			if(strValue == null || strValue.Length == 0)
    			{
    				stream.Write (0);
    				return;
    			}
    
    			if(encodingType.Length == 0)
    			{
    				// The length prefix is the encoded byte count, not the character count.
    				stream.Write (IPAddress.HostToNetworkOrder(Encoding.Default.GetBytes(strValue).Length));
    				stream.Write (Encoding.Default.GetBytes(strValue));
    			}
    			else
    			{
    				stream.Write (IPAddress.HostToNetworkOrder(Encoding.GetEncoding(encodingType).GetBytes(strValue).Length));
    				stream.Write (Encoding.GetEncoding(encodingType).GetBytes(strValue));
    			}
    		}
    
    		public static String LoadString (BinaryReader stream, String encodingType)
    		{
    			int nLength = IPAddress.NetworkToHostOrder (stream.ReadInt32 ());
    
    			// A zero or negative length skips the read and returns an empty string, never
    			// null.
    			if (nLength > 0) {
    				byte[] bArr = stream.ReadBytes (nLength);
    				if(encodingType.Length == 0)
    					return Encoding.Default.GetString (bArr);
    				else
    					return Encoding.GetEncoding (encodingType).GetString (bArr);
    			}
    			return "";
    		}
    		
    		public static int GetMessageLength (XDR.IMessage Message)
    		{
    			// Sizes the message as a nested one, without an ID, and then restores the caller's
    			// flag.
    			bool bWasSubMsg = Message.GetSubMessageFlag ();
    			Message.SetSubMessageFlag (true);
    
    			int nRes = Message.GetLength();
    
    			Message.SetSubMessageFlag (bWasSubMsg);
    
    			return nRes;
    		}
    
    		public static void SaveMessage (BinaryWriter stream, XDR.IMessage Message)
    		{
    			bool bWasSubMsg = Message.GetSubMessageFlag ();
    			Message.SetSubMessageFlag (true);
    			// The finally block restores the flag even when Save throws, so a failed nested
    			// write leaves the message's flag as it was.
    			try {
    				Message.Save (stream);
    			} finally {
    				Message.SetSubMessageFlag (bWasSubMsg);
    			}
    		}
    
    		public static void LoadMessage (BinaryReader stream, XDR.IMessage Message)
    		{
    			bool bWasSubMsg = Message.GetSubMessageFlag ();
    			Message.SetSubMessageFlag (true);
    			try {
    				// The message Load methods check the ID only when the flag is off, so forcing
    				// it on here reads nested data without an ID check.
    				Message.Load (stream);
    			} finally {
    				Message.SetSubMessageFlag (bWasSubMsg);
    			}
    		}
    	}
    }
}
