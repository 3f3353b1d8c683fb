/*
 * Wraps one MemoryStream with a BinaryWriter and a BinaryReader that share its position, so a
 * message is written field by field and read back in the same order. Numbers are little-endian and
 * strings carry a length prefix. Because reads and writes move the same cursor, position must be
 * set back before reading what was just written. readUTF also reshapes Arabic text for display
 * when the language is AR.
 */
using System;
using System.Text;
using System.IO;
using RTLService;

namespace TorleVan.Net
{
    public class ByteBuffer
    {
        public static int MAX_DATA_LENGTH = 1024 * 400;
        public static string EMPTY_STRING = string.Empty;

        public MemoryStream stream;
        public BinaryWriter writer;
        public BinaryReader reader;

        /// <summary>
        /// GetBuffer returns the whole backing array, which can be longer than length because of
        /// spare capacity; byteArry copies only the first length bytes.
        /// </summary>
        public byte[] buffer
        {
            get { return stream.GetBuffer(); }
        }

        public byte[] byteArry
        {
            get { return stream.ToArray(); }
        }

        public int length
        {
            get { return (int) stream.Length; }
        }

        public int position
        {
            get { return (int) stream.Position; }
            set { stream.Seek(value, SeekOrigin.Begin); }
        }

        /// <summary>
        /// Copies the full contents of both buffers regardless of their positions, source first,
        /// into a new buffer whose position starts at 0.
        /// </summary>
        public static ByteBuffer append(ByteBuffer srcBuffer, ByteBuffer data)
        {
            byte[] dest = ByteKit.merge(srcBuffer.byteArry, data.byteArry);
            return new ByteBuffer(dest);
        }

        public ByteBuffer()
        {
            stream = new MemoryStream(512);
            writer = new BinaryWriter(stream);
            reader = new BinaryReader(stream);
        }

        public ByteBuffer(byte[] bytes)
        {
            // The stream is non-resizable over the given array and publicly visible so GetBuffer
            // works; writing past the array's end throws.
            stream = new MemoryStream(bytes, 0, bytes.Length, true, true);
            writer = new BinaryWriter(stream);
            reader = new BinaryReader(stream);
        }

        /// <summary>
        /// Copies bytes from start up to but not including end, so (data, 2, 5) holds three bytes.
        /// </summary>
        public ByteBuffer(byte[] bytes, int start, int end)
        {
            if (end <= start)
                return;

            byte[] b = new byte[(end - start)];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = bytes[start + i];
            }
            stream = new MemoryStream(b);
            writer = new BinaryWriter(stream);
            reader = new BinaryReader(stream);
        }

        /// <summary>
        /// The finalizer disposes the shared stream once the buffer is collected.
        /// </summary>
        ~ByteBuffer()
        {
            if (stream != null)
            {
                stream.Dispose();
            }
        }

        public byte[] getClip(int start, int length)
        {
            byte[] arr = new byte[length];

            for (int i = 0; i < length; ++i)
            {
                arr[i] = byteArry[start + i];
            }
            return arr;
        }

        /// <summary>
        /// Reads from the current position without moving it; like the other overload, it throws if
        /// the clip runs past length.
        /// </summary>
        public byte[] getClip(int length)
        {
            int start = position;
            byte[] arr = new byte[length];

            for (int i = 0; i < length; ++i)
            {
                arr[i] = byteArry[start + i];
            }
            return arr;
        }


        public void writeBool(bool b)
        {
            writer.Write(b);
        }

        public void writeByte(sbyte b)
        {
            writer.Write(b);
        }
        public void writeByte_(byte b)
        {
            writer.Write(b);
        }

        public void writeShort(short s)
        {
            writer.Write(s);
        }
        public void writeShort_(ushort s)
        {
            writer.Write(s);
        }

        public void writeInt(int i)
        {
            writer.Write(i);
        }
        public void writeInt_(uint i)
        {
            writer.Write(i);
        }

        public void writeFloat(float f)
        {
            writer.Write(f);
        }

        public void writeLong(long l)
        {
            writer.Write(l);
        }
        public void writeLong_(ulong l)
        {
            writer.Write(l);
        }

        /// <summary>
        /// BinaryWriter prefixes the string with its UTF-8 byte count as a 7-bit encoded integer,
        /// which readUTF reads back.
        /// </summary>
        public void writeUTF(string s)
        {
            writer.Write(s);
        }

        public bool readBool()
        {
            return reader.ReadBoolean();
        }

        public sbyte readByte()
        {
            return reader.ReadSByte();
        }
        public byte readByte_()
        {
            return reader.ReadByte();
        }

        public short readShort()
        {
            return reader.ReadInt16();
        }
        public ushort readShort_()
        {
            return reader.ReadUInt16();
        }

        public int readInt()
        {
            return reader.ReadInt32();
        }
        public uint readInt_()
        {
            return reader.ReadUInt32();
        }

        public float readFloat()
        {
            return reader.ReadSingle();
        }

        public long readLong()
        {
            return reader.ReadInt64();
        }
        public ulong readLong_()
        {
            return reader.ReadUInt64();
        }

        public string readUTF(bool state = false)
        {
            string ret = reader.ReadString();

            // For Arabic, RTL.Convert reorders the text and then the lines are put in reverse
            // order: "a\nb\nc" becomes "c\nb\na", with the last piece added without a trailing
            // newline.
            if (Localization.language.Equals("AR"))
            {
                ret = RTL.Convert(ret, RTL.NumberFormat.VISUAL);
                if (ret.IndexOf('\n') != -1)
                {
                    var rets = ret.ToString().Split('\n');
                    if (rets.Length > 1)
                    {
                        ret = "";
                        for (var i = rets.Length; i > 0; i--)
                        {
                            if (i == 1)
                            {
                                ret += rets[i - 1];
                            }
                            else
                            {
                                ret = ret + rets[i - 1] + '\n';    
                            }
                            
                        }
                    }
                }
            }

            return ret;
        }

        /** 
         * 读取数据包头（数据包长度）
         * 
         * @return
         * */

        public int readHead()
        {
            return readInt();
        }

        /**
         * @params len	长度必须是当前buffer的数据长度
         * 写入数据包头(数据包长度)，必须是第一个
         * */

        public void writeHead(int len)
        {
            // Writes four bytes at the current position, the same size readHead reads.
            writeInt(len);
        }
    }
}
