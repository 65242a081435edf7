// Stands in for the Melnolia database server: message framing shared by both sides of the proxy
// (the provider's protocol and PostgreSQL's v3 protocol frame messages alike: type byte,
// big-endian length that counts itself, body).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelnoliaServer
{
    /// <summary>One framed message: type byte and body (without the length field).</summary>
    internal sealed class Message
    {
        public char Type;
        public byte[] Body;

        public Message(char type, byte[] body)
        {
            Type = type;
            Body = body;
        }
    }

    /// <summary>Buffered reader of framed messages from a socket.</summary>
    internal sealed class MessageReader
    {
        private readonly NetworkStream m_net;
        private readonly byte[] m_buffer = new byte[65536];
        private int m_pos;
        private int m_count;

        public MessageReader(NetworkStream net)
        {
            m_net = net;
        }

        /// <summary>True when more bytes can be read without blocking.</summary>
        public bool HasMore
        {
            get { return m_pos < m_count || m_net.DataAvailable; }
        }

        private void Fill()
        {
            m_pos = 0;
            m_count = m_net.Read(m_buffer, 0, m_buffer.Length);
            if (m_count <= 0)
                throw new EndOfStreamException();
        }

        private byte ReadByte()
        {
            if (m_pos >= m_count)
                Fill();
            return m_buffer[m_pos++];
        }

        private byte[] ReadBytes(int length)
        {
            byte[] result = new byte[length];
            int done = 0;
            while (done < length)
            {
                if (m_pos >= m_count)
                    Fill();
                int n = Math.Min(length - done, m_count - m_pos);
                Buffer.BlockCopy(m_buffer, m_pos, result, done, n);
                m_pos += n;
                done += n;
            }
            return result;
        }

        private int ReadInt32()
        {
            return (ReadByte() << 24) | (ReadByte() << 16) | (ReadByte() << 8) | ReadByte();
        }

        /// <summary>Reads a typed message.</summary>
        public Message Read()
        {
            char type = (char)ReadByte();
            int length = ReadInt32();
            if (length < 4)
                throw new IOException("Bad message length " + length);
            return new Message(type, ReadBytes(length - 4));
        }

        /// <summary>Reads an untyped first packet (startup, SSL, cancel, load balance request).</summary>
        public byte[] ReadPacket()
        {
            int length = ReadInt32();
            if (length < 8 || length > 1 << 20)
                throw new IOException("Bad packet length " + length);
            return ReadBytes(length - 4);
        }
    }

    /// <summary>Buffered writer of framed messages; Flush sends them.</summary>
    internal sealed class MessageWriter
    {
        private readonly BufferedStream m_out;

        public MessageWriter(NetworkStream net)
        {
            m_out = new BufferedStream(net, 65536);
        }

        public void Write(Message m)
        {
            m_out.WriteByte((byte)m.Type);
            WriteInt32(m.Body.Length + 4);
            m_out.Write(m.Body, 0, m.Body.Length);
        }

        public void WriteRaw(byte[] data)
        {
            m_out.Write(data, 0, data.Length);
        }

        /// <summary>Writes an untyped first packet (startup, cancel request): its length, counting itself, and body.</summary>
        public void WritePacket(byte[] body)
        {
            WriteInt32(body.Length + 4);
            WriteRaw(body);
        }

        private void WriteInt32(int v)
        {
            m_out.WriteByte((byte)(v >> 24));
            m_out.WriteByte((byte)(v >> 16));
            m_out.WriteByte((byte)(v >> 8));
            m_out.WriteByte((byte)v);
        }

        public void Flush()
        {
            m_out.Flush();
        }
    }

    /// <summary>Reads fields from a message body.</summary>
    internal sealed class BodyReader
    {
        private readonly byte[] m_body;
        public int Position;

        public BodyReader(byte[] body, int position = 0)
        {
            m_body = body;
            Position = position;
        }

        public bool AtEnd { get { return Position >= m_body.Length; } }

        public byte Byte() { return m_body[Position++]; }

        public short Int16()
        {
            short v = (short)((m_body[Position] << 8) | m_body[Position + 1]);
            Position += 2;
            return v;
        }

        public int Int32()
        {
            int v = (m_body[Position] << 24) | (m_body[Position + 1] << 16) | (m_body[Position + 2] << 8) | m_body[Position + 3];
            Position += 4;
            return v;
        }

        public string CString()
        {
            int end = Array.IndexOf(m_body, (byte)0, Position);
            if (end < 0)
                end = m_body.Length;
            string s = Encoding.UTF8.GetString(m_body, Position, end - Position);
            Position = Math.Min(end + 1, m_body.Length);
            return s;
        }

        public byte[] Bytes(int length)
        {
            byte[] b = new byte[length];
            Buffer.BlockCopy(m_body, Position, b, 0, length);
            Position += length;
            return b;
        }
    }

    /// <summary>Builds a message body field by field.</summary>
    internal sealed class BodyBuilder
    {
        private readonly MemoryStream m_body = new MemoryStream();

        public BodyBuilder Byte(int v) { m_body.WriteByte((byte)v); return this; }

        public BodyBuilder Int16(int v) { return Byte(v >> 8).Byte(v); }

        public BodyBuilder Int32(int v) { return Byte(v >> 24).Byte(v >> 16).Byte(v >> 8).Byte(v); }

        public BodyBuilder Int64(long v) { return Int32((int)(v >> 32)).Int32((int)v); }

        public BodyBuilder Bytes(byte[] b) { m_body.Write(b, 0, b.Length); return this; }

        public BodyBuilder CString(string s) { return Bytes(Encoding.UTF8.GetBytes(s)).Byte(0); }

        public Message ToMessage(char type) { return new Message(type, m_body.ToArray()); }

        public byte[] ToArray() { return m_body.ToArray(); }
    }
}
