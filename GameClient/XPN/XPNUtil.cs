/*
 * Holds three small helpers for the XPN transport layer. XPNAddress splits an address string on
 * ';' and each piece on '=' into a key/value table that GetValue looks up. XPNMemory fills a fixed
 * byte array from its end toward index 0, so each write lands in front of the previous one.
 * XPNStream uses one MemoryStream for both directions: Write appends at the end while the read
 * position stays put, reads consume from the front, and Reset drops the consumed prefix.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;

namespace XPN
{
    /// <summary>
    /// Parses a ';'-separated list of key=value pairs in which every key must be unique.
    /// </summary>
    class XPNAddress
    {
        private Dictionary<string, string> keyValues_;
        private string fullAddr_;
        private bool isValid_;

        public XPNAddress(string addr)
        {
            // The result of SetAddress is discarded here, so a parse failure is not reported to
            // whoever constructs the object.
            SetAddress(addr);
        }
        
        public bool SetAddress(string addr)
        {
            // Each call starts a fresh table, so pairs from an earlier address never mix with the
            // new one; on failure the pairs read before the rejected piece stay in it.
            keyValues_ = new Dictionary<string, string>();

            StringTokenizer st = new StringTokenizer(addr, ";");

            fullAddr_ = addr;

            // The first piece is read with the "XPN:/" argument and is then parsed like every
            // later piece.
            string nextToken = st.GetFilteredNextToken("XPN:/");
            if (false == ParseKeyValues(nextToken))
                return false;

            while (st.HasMoreTokens())
            {
                nextToken = st.GetNextToken();
                if (false == ParseKeyValues(nextToken))
                    return false;
            }

            isValid_ = true;
            return true; 
        }
        public bool ParseKeyValues(string keyValue)
        {
            StringTokenizer st = new StringTokenizer(keyValue, "=");
            // Any piece whose '=' split does not give exactly two tokens rejects the whole
            // address.
            if (2 != st.GetTokenCount())
                return false;

            string key = st.GetNextToken();
            string val = st.GetNextToken();

            // A repeated key rejects the whole address rather than overwriting the first value.
            if (keyValues_.ContainsKey(key))
                return false;

            keyValues_[key] = val;
            return true;
        }
        public string GetValue(string key)
        {
            string value;
            if (false == keyValues_.TryGetValue(key, out value))
                return null;
            return value;
        }
        /// <summary>
        /// Only XTCP has a name; any other transport type gives null.
        /// </summary>
        public static string GetTransportTypeString(TransportType transportType)
        {
            switch (transportType)
            {
                case TransportType.XTCP:
                    return "XTCP";
                default:
                    return null;
            }
        }
    }
    /// <summary>
    /// Fixed-size buffer written from its end toward index 0: with length 10, writing 3 bytes puts
    /// them at 7..9, and writing 2 more puts those at 5..6, so the last write ends up first.
    /// </summary>
    class XPNMemory
    {
        private byte[] byteArray_;
        private uint writtenLen_;

        public XPNMemory(uint len)
        {
            byteArray_ = new byte[len];
        }
        public bool Write(byte[] byteArray, uint bufLen)
        {
            if (byteArray_ == null || byteArray == null)
            {
                return false;
            }

            // A write larger than the free space in front of the written data is rejected and
            // nothing changes.
            if (bufLen > byteArray_.Length - writtenLen_)
            {
                return false;
            }

            writtenLen_ += bufLen;

            // pos is the start of the newly claimed region, directly before the previously written
            // bytes.
            uint pos = (uint)byteArray_.Length - writtenLen_;

            Array.Copy(byteArray, 0, byteArray_, pos, bufLen);
            return true;
        }
        public bool WriteByte(byte b)
        {
            if (byteArray_.Length <= writtenLen_)
            {
                return false;
            }

            ++writtenLen_;
            uint offset = (uint)byteArray_.Length - writtenLen_;
            byteArray_[offset] = b;
            return true;
        }
        public byte[] GetByteArray()
        {
            return byteArray_;
        }
        public uint GetWrittenLength()
        {
            return writtenLen_;
        }
        /// <summary>
        /// Index where the written data begins: array length minus bytes written.
        /// </summary>
        public uint GetPosition()
        {
            return (uint)(byteArray_.Length - writtenLen_);
        }
    }
    public class XPNStream
    {
        private MemoryStream memStream_;
        private BinaryReader binaryReader_;

        public XPNStream()
        {
            memStream_ = new MemoryStream();
            binaryReader_ = new BinaryReader(memStream_);
        }
        ~XPNStream()
        {
            binaryReader_.Close();
            memStream_.Close();
        }
        /// <summary>
        /// Reads a big-endian 32-bit value without consuming it; with fewer than 4 bytes left the
        /// position is restored and 0 is returned, which a caller cannot tell apart from a stored
        /// zero.
        /// </summary>
        public Int32 PeekInt()
        {
            try
            {
                long position = binaryReader_.BaseStream.Position;

                try
                {
                    int result = binaryReader_.ReadInt32();
                    binaryReader_.BaseStream.Position = position;
                    return IPAddress.NetworkToHostOrder(result);
                }
                catch (System.IO.EndOfStreamException)
                {
                    binaryReader_.BaseStream.Position = position;
                    return 0;
                }
            }
            catch (ObjectDisposedException)
            {
                return 0;
            }
        }
        public uint PeekUInt()
        {
            try
            {
                long position = binaryReader_.BaseStream.Position;
                uint result = binaryReader_.ReadUInt32();
                binaryReader_.BaseStream.Position = position;
                return (uint)IPAddress.NetworkToHostOrder((int)result);
            }
            catch (ObjectDisposedException)
            {
                return 0;
            }
        }
        /// <summary>
        /// All-or-nothing read: if fewer than len bytes are available, the position is rewound so
        /// the partial data stays for a later call, and false is returned.
        /// </summary>
        public bool Read(byte[] byteArray, uint len)
        {
            long position = binaryReader_.BaseStream.Position;
            int length = (int)len;
            int readLen = binaryReader_.Read(byteArray, 0, length);

            if (readLen < length)
            {
                if (position != binaryReader_.BaseStream.Position)
                {
                    binaryReader_.BaseStream.Position = position;
                }
                return false;
            }

            return true;
        }
        public BinaryReader GetBinaryReader()
        {
            return binaryReader_;
        }
        public uint GetAvailableBytes()
        {
            return (uint)(memStream_.Length - memStream_.Position);
        }
        /// <summary>
        /// Appends at the end and restores the read position, so newly received bytes queue behind
        /// the unread ones.
        /// </summary>
        public void Write(byte[] bytes, int len)
        {
            long position = memStream_.Position;

            memStream_.Seek(0, SeekOrigin.End);
            memStream_.Write(bytes, 0, len);
            memStream_.Position = position;

        }
        /// <summary>
        /// Compacts the stream: returns at once if nothing has been read, otherwise copies the
        /// unread tail into a new stream at position 0 and swaps in the new stream and reader.
        /// Example: length 20 and position 12 give a new 8-byte stream at position 0.
        /// </summary>
        public void Reset()
        {
            if (memStream_.Position <= 0)
                return;

            MemoryStream memNewStream = new MemoryStream();
            BinaryReader binNewReader = new BinaryReader(memNewStream);

            if (memStream_.Length > memStream_.Position)
            {
                // Only the bytes from Position up to Length are taken from the underlying buffer.
                memNewStream.Write(memStream_.GetBuffer(), (int)memStream_.Position, (int)(memStream_.Length - memStream_.Position));
                memNewStream.Position = 0;
            }

            memStream_.Close();
            binaryReader_.Close();

            memStream_ = memNewStream;
            binaryReader_ = binNewReader;
        }


    }
}
