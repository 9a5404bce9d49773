/*
 * Builds and parses binary packets with a 6-byte header: a 4-byte total length, then a 2-byte
 * packet ID, then the payload. ByteData appends big-endian values to a growable list when writing,
 * and reads them from a byte array using a cursor when parsing. Packet wraps one ByteData and
 * wraps its methods. A writing Packet puts a zero length first, the caller appends fields, and
 * pack() then writes the final byte count into the first four bytes. A reading Packet takes the
 * length and ID from the array and leaves the cursor at the payload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Network
{
    public class ByteData
    {
        /// <summary>
        /// Output buffer for writing. It is allocated only by Packet's writing constructor, so the
        /// add methods need that constructor to have run first.
        /// </summary>
        public List<byte>   m_createData;
        /// <summary>
        /// Input buffer for parsing; m_pos is the next byte to read and m_length is the exclusive
        /// limit that every read is checked against.
        /// </summary>
        public byte[]       m_readData;
        public int          m_pos;
        public int          m_length;
        /// <summary>
        /// Once a read runs past m_length this flag stays false; only construction and pack() set
        /// it back to true.
        /// </summary>
        public bool         m_valid;

        /// <summary>
        /// Returns the bytes most significant first whatever the host order; for example, int 10
        /// gives 0A 00 00 00 from BitConverter on a little-endian host, which is reversed to 00 00
        /// 00 0A.
        /// </summary>
        public static byte[] GetBytesEndianess(short val)
        {
            byte[] data = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return data;
        }

        public static byte[] GetBytesEndianess(int val)
        {
            byte[] data = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return data;
        }

        public static byte[] GetBytesEndianess(long val)
        {
            byte[] data = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return data;
        }

        public static byte[] GetBytesEndianess(float val)
        {
            byte[] data = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return data;
        }

        public static byte[] GetBytesEndianess(double val)
        {
            byte[] data = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);
            return data;
        }

        public void addByte(byte val)
        {
            m_createData.Add(val);
        }

        public void addInt16(short val)
        {
            byte[] addData = GetBytesEndianess(val);
            m_createData.AddRange(addData);
        }

        public void addInt32(int val)
        {
            byte[] addData = GetBytesEndianess(val);
            m_createData.AddRange(addData);
        }

        public void addInt64(long val)
        {
            byte[] addData = GetBytesEndianess(val);
            m_createData.AddRange(addData);
        }

        public void addFloat(float val)
        {
            byte[] addData = GetBytesEndianess(val);
            m_createData.AddRange(addData);
        }

        public void addDouble(double val)
        {
            byte[] addData = GetBytesEndianess(val);
            m_createData.AddRange(addData);
        }

        /// <summary>
        /// Null or empty strings append nothing. The UTF-8 bytes get no length prefix or
        /// terminator, so the reader has to learn the byte count some other way, for example from
        /// getStringLen written beforehand.
        /// </summary>
        public void addString(string val)
        {
            if (string.IsNullOrEmpty(val))
                return;

            byte[] addData = Encoding.UTF8.GetBytes(val);
            m_createData.AddRange(addData);
        }

        public void addBytes(byte[] val)
        {
            byte[] addData = val;
            m_createData.AddRange(addData);
        }
//=================================================================

        public byte readByte()
        {
            // On overrun the read returns 0 without moving m_pos and marks the data invalid, so
            // later reads go on from the same position.
            if (m_pos + 1 > m_length)
            {
                m_valid = false;
                return 0;
            }
            byte val = m_readData[m_pos];
            m_pos += 1;
            return val;
        }

        public short readInt16()
        {
            if (m_pos + 2 > m_length)
            {
                m_valid = false;
                return 0;
            }

            // The swap to host order is done in place in m_readData, so afterwards those bytes are
            // stored little-endian, and reading the same position again would reverse them once
            // more.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(m_readData, m_pos, 2);
            short val = BitConverter.ToInt16(m_readData, m_pos);
            m_pos += 2;
            return val;
        }

        public int readInt32()
        {
            if (m_pos + 4 > m_length)
            {
                m_valid = false;
                return 0;
            }

            if (BitConverter.IsLittleEndian)
                Array.Reverse(m_readData, m_pos, 4);
            int val = BitConverter.ToInt32(m_readData, m_pos);
            m_pos += 4;
            return val;
        }

        public long readInt64()
        {
            if (m_pos + 8 > m_length)
            {
                m_valid = false;
                return 0;
            }

            if (BitConverter.IsLittleEndian)
                Array.Reverse(m_readData, m_pos, 8);
            long val = BitConverter.ToInt64(m_readData, m_pos);
            m_pos += 8;
            return val;
        }

        public float readFloat()
        {
            if (m_pos + 4 > m_length)
            {
                m_valid = false;
                return 0;
            }

            if (BitConverter.IsLittleEndian)
                Array.Reverse(m_readData, m_pos, 4);
            float val = BitConverter.ToSingle(m_readData, m_pos);
            m_pos += 4;
            return val;
        }

        public double readDouble()
        {
            if (m_pos + 8 > m_length)
            {
                m_valid = false;
                return 0;
            }

            if (BitConverter.IsLittleEndian)
                Array.Reverse(m_readData, m_pos, 8);
            double val = BitConverter.ToDouble(m_readData, m_pos);
            m_pos += 8;
            return val;
        }

        /// <summary>
        /// len is a byte count, not a character count; a multi-byte UTF-8 character adds more than
        /// one to it.
        /// </summary>
        public string readString(int len)
        {
            if (m_pos + len > m_length)
            {
                m_valid = false;
                return string.Empty;
            }

            string val = Encoding.UTF8.GetString(m_readData, m_pos, len);
            m_pos += len;
            return val;
        }

        /// <summary>
        /// Returns a new array, so callers don't share storage with m_readData; on overrun they get
        /// an empty array.
        /// </summary>
        public byte[] readBytes(int len)
        {
            if (m_pos + len > m_length)
            {
                m_valid = false;
                return new byte[0];
            }

            byte[] val = new byte[len];
            Array.Copy(m_readData, m_pos, val, 0, len);
            m_pos += len;
            return val;
        }

//=================================================================
        public void overwrite(byte[] arr, int offset)
        {
            int len = arr.Length;
            // A patch that would go past the current end is dropped without any signal.
            if (offset + len > m_createData.Count)
                return;

            for (int i=0; i<len; ++i)
                m_createData[offset + i] = arr[i];
        }
    }
    
    public abstract class Packet
    {
        /// <summary>
        /// dataLen is the expected payload size; minLen is added so the header fits without the
        /// list growing.
        /// </summary>
        protected Packet(PacketID id, int dataLen)
        {
            bd = new ByteData();
            bd.m_valid = true;
	        // The list starts empty, so the 4-byte placeholder below goes to offset 0, where
	        // pack() overwrites it, and the ID goes to offsets 4–5.
	        bd.m_createData = new List<byte>(dataLen + minLen);
	        m_id = id;

	        addInt32(0); // Placeholder for when length is known
	        addInt16((short)m_id);
        }

        /// <summary>
        /// Parses the header from the start of fromData, so the array has to begin with the length
        /// field.
        /// </summary>
        protected Packet(byte[] fromData)
        {
            bd = new ByteData();
            bd.m_valid = true;
	        bd.m_readData = fromData;
	        bd.m_pos = 0;
            // A temporary limit of 4 lets the length read pass its bounds check before the real
            // length is known.
            bd.m_length = 4;
	        // The stored length counts the whole packet including the header, and it becomes the
	        // read limit even if the array is longer or shorter.
	        bd.m_length = readInt32();
            m_id = (PacketID)readInt16();
            // After the two header reads the cursor is already at 6; this sets it directly to the
            // payload start.
            bd.m_pos = minLen;
        }

// // // // // PUBLIC MEM VAR // // // // //

        public ByteData     bd;

        /// <summary>
        /// 4 bytes of length plus 2 bytes of ID.
        /// </summary>
        public static short minLen = 6; // byte len + packet ID len

// // // // // PROTECTED MEM VAR // // // // //

        protected bool          m_isValid { get { return bd.m_valid; } }

        protected PacketID      m_id;

// // // // // PUBLIC METHOD FUNCTIONS // // // // //

        public PacketID id()
        {
	        return m_id;
        }

        // Returns validity of data.
        public bool isValid()
        {
	        return m_isValid;
        }

	    /// <summary>
	    /// Writes the current byte count over the placeholder. For example, one addInt32 after the
	    /// header gives 4+2+4 = 10. It returns the live list, not a copy, and calling it again
	    /// after more adds rewrites the length.
	    /// </summary>
	    public List<byte> pack()
        {
            bd.overwrite(ByteData.GetBytesEndianess(bd.m_createData.Count), 0); 
	        bd.m_valid = true;
	        return bd.m_createData;
        }

        public void addByte(byte val)
        {
	        bd.addByte(val);
        }

        public void addInt16(short val)
        {
	        bd.addInt16(val);
        }

        public void addInt32(int val)
        {
	        bd.addInt32(val);
        }

        public void addInt64(long val)
        {
	        bd.addInt64(val);
        }

        public void addFloat(float val)
        {
	        bd.addFloat(val);
        }

        public void addDouble(double val)
        {
	        bd.addDouble(val);
        }

        public void addString(string val)
        {
	        bd.addString(val);
        }

        public void addBytes(byte[] val)
        {
	        bd.addBytes(val);
        }

        public byte readByte()
        {
	        return bd.readByte();
        }

        public short readInt16()
        {
	        return bd.readInt16();
        }

        public int readInt32()
        {
	        return bd.readInt32();
        }

        public long readInt64()
        {
	        return bd.readInt64();
        }

        public float readFloat()
        {
	        return bd.readFloat();
        }

        public double readDouble()
        {
	        return bd.readDouble();
        }

        public string readString(int len)
        {
	        return bd.readString(len);
        }

        public byte[] readBytes(int len)
        {
	        return bd.readBytes(len);
        }

        /// <summary>
        /// Gives the UTF-8 byte count that readString expects as len, with 0 for null or empty; the
        /// value is cast to short.
        /// </summary>
        public short getStringLen(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            return (short)Encoding.UTF8.GetByteCount(s);
        }
    }
}
