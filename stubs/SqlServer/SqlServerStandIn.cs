// Stands in for SQL Server, which can't run here: a TDS listener on 127.0.0.1 that accepts any
// login and speaks just as much of the protocol as System.Data.SqlClient needs for
// LaxVotableParser.loadTable (SQL batches, sp_executesql with NVARCHAR parameters, begin, commit
// and rollback), running every statement on a SQLite file through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

public class SqlServerStandIn
{
    /// <summary>
    /// dotnet run --project stubs/SqlServer -- &lt;port&gt; &lt;sqlite file&gt;
    /// </summary>
    public static void Main(string[] args)
    {
	TcpListener listener = Start(int.Parse(args[0]), args[1]);
	Console.WriteLine("SQL Server stand-in on " + listener.LocalEndpoint + ", data in " + args[1]);
	Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Listens on 127.0.0.1 (port 0 takes a free one) and serves each client on its own thread
    /// until the listener is stopped.
    /// </summary>
    public static TcpListener Start(int port, string file)
    {
	TcpListener listener = new TcpListener(IPAddress.Loopback, port);
	listener.Start();
	new Thread(() => {
	    try
	    {
		while ( true )
		{
		    TcpClient client = listener.AcceptTcpClient();
		    new Thread(() => {
			try { Serve(client, file); } catch ( Exception ex ) { Console.Error.WriteLine(ex.Message); }
		    }) { IsBackground = true }.Start();
		}
	    } catch ( Exception ) {}
	}) { IsBackground = true }.Start();
	return listener;
    }

    static void Serve(TcpClient client, string file)
    {
	using ( client )
	using ( SqliteConnection db = new SqliteConnection("Data Source=" + file) )
	{
	    db.Open();
	    NetworkStream ns = client.GetStream();
	    byte type;
	    byte[] msg;
	    while ( (msg = ReadMessage(ns, out type)) != null )
	    {
		MemoryStream reply = new MemoryStream();
		BinaryWriter w = new BinaryWriter(reply);
		int pos = type == 0x01 || type == 0x03 || type == 0x0E ? BitConverter.ToInt32(msg, 0) : 0; // ALL_HEADERS
		switch ( type )
		{
		    case 0x12: // pre-login: version 15.0, encryption not supported, no MARS
			w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
			    15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
			break;
		    case 0x10: // login: collation Latin1_General CI_AS (code page 1252), packet size, LOGINACK
			w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
			w.Write(new byte[] { 0xE3, 19, 0, 4 });
			BVarChar(w, "4096");
			BVarChar(w, "4096");
			string name = "SQLite stand-in";
			w.Write((byte) 0xAD);
			w.Write((ushort) (10 + 2 * name.Length));
			w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
			BVarChar(w, name);
			w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
			Done(w, 0xFD, 0, 0);
			break;
		    case 0x01: // SQL batch
			Run(w, db, Encoding.Unicode.GetString(msg, pos, msg.Length - pos), null, 0xFD, null);
			break;
		    case 0x03: // RPC: sp_executesql, by id or by name
			int nameLength = BitConverter.ToUInt16(msg, pos);
			pos += 4 + (nameLength == 0xFFFF ? 2 : 2 * nameLength);
			List<SqliteParameter> ps = new List<SqliteParameter>();
			while ( pos < msg.Length )
			{
			    string pname = Encoding.Unicode.GetString(msg, pos + 1, 2 * msg[pos]);
			    pos += 2 + 2 * msg[pos];
			    if ( msg[pos] != 0xE7 ) throw new NotSupportedException("parameter type " + msg[pos]);
			    ps.Add(new SqliteParameter(pname, (object) ReadNVarChar(msg, ref pos) ?? DBNull.Value));
			}
			// The first two are the statement and its parameter declarations.
			Run(w, db, (string) ps[0].Value, ps.GetRange(2, ps.Count - 2), 0xFE, null);
			break;
		    case 0x0E: // transaction manager: begin 5, commit 7, rollback 8
			int request = BitConverter.ToUInt16(msg, pos);
			byte[] descriptor = { 8, 1, 0, 0, 0, 0, 0, 0, 0 };
			byte[] env = new byte[] { 0xE3, 11, 0, (byte) (request == 5 ? 8 : request == 7 ? 9 : 10) };
			Run(w, db, request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", null, 0xFD,
			    request == 5 ? Concat(env, descriptor, new byte[] { 0 }) : Concat(env, new byte[] { 0 }, descriptor));
			break;
		    default:
			return;
		}
		Send(ns, reply.ToArray());
	    }
	}
    }

    /// <summary>
    /// Runs one statement; on success writes env (if any) and DONE with the row count, on failure an
    /// ERROR token and DONE with the error bit, so that the client throws SqlException.
    /// </summary>
    static void Run(BinaryWriter w, SqliteConnection db, string sql, List<SqliteParameter> ps, byte doneToken, byte[] env)
    {
	try
	{
	    SqliteCommand c = db.CreateCommand();
	    c.CommandText = sql.Replace("(max)", ""); // SQLite takes no (max) length and needs none
	    if ( ps != null ) c.Parameters.AddRange(ps);
	    int n = c.ExecuteNonQuery();
	    if ( env != null ) w.Write(env);
	    Done(w, doneToken, 0x10, Math.Max(n, 0));
	} catch ( SqliteException ex )
	{
	    string server = "stand-in";
	    w.Write((byte) 0xAA);
	    w.Write((ushort) (15 + 2 * ex.Message.Length + 2 * server.Length));
	    w.Write(ex.Message.Contains("already exists") ? 2714 : 50000); // 2714: SQL Server's "already an object named"
	    w.Write(new byte[] { 1, 16 });
	    w.Write((ushort) ex.Message.Length);
	    w.Write(Encoding.Unicode.GetBytes(ex.Message));
	    BVarChar(w, server);
	    BVarChar(w, "");
	    w.Write(1);
	    Done(w, doneToken, 0x02, 0);
	}
    }

    /// <summary>
    /// NVARCHAR TYPE_INFO and value: a USHORT length, or for nvarchar(max) PLP chunks. Null is
    /// returned for a null value.
    /// </summary>
    static string ReadNVarChar(byte[] msg, ref int pos)
    {
	bool plp = BitConverter.ToUInt16(msg, pos + 1) == 0xFFFF;
	pos += 8; // type, max length, collation
	if ( !plp )
	{
	    int length = BitConverter.ToUInt16(msg, pos);
	    pos += 2;
	    if ( length == 0xFFFF ) return null;
	    pos += length;
	    return Encoding.Unicode.GetString(msg, pos - length, length);
	}
	ulong total = BitConverter.ToUInt64(msg, pos);
	pos += 8;
	if ( total == ulong.MaxValue ) return null;
	MemoryStream text = new MemoryStream();
	int chunk;
	while ( (chunk = BitConverter.ToInt32(msg, pos)) != 0 )
	{
	    text.Write(msg, pos + 4, chunk);
	    pos += 4 + chunk;
	}
	pos += 4;
	return Encoding.Unicode.GetString(text.ToArray());
    }

    /// <summary>
    /// Joins the packets of one message (8-byte headers, the last with status bit 1). Null at the end
    /// of the stream.
    /// </summary>
    static byte[] ReadMessage(Stream s, out byte type)
    {
	MemoryStream msg = new MemoryStream();
	byte[] header = new byte[8];
	type = 0;
	do
	{
	    if ( s.ReadAtLeast(header, 8, false) < 8 ) return null;
	    type = header[0];
	    byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
	    s.ReadExactly(body);
	    msg.Write(body);
	} while ( (header[1] & 1) == 0 );
	return msg.ToArray();
    }

    /// <summary>
    /// Sends a reply as tabular-result packets of at most 4096 bytes.
    /// </summary>
    static void Send(Stream s, byte[] data)
    {
	int offset = 0;
	byte packet = 1;
	do
	{
	    int n = Math.Min(4088, data.Length - offset);
	    s.Write(new byte[] { 4, (byte) (offset + n == data.Length ? 1 : 0), (byte) ((n + 8) >> 8), (byte) (n + 8), 0, 0, packet++, 0 });
	    s.Write(data, offset, n);
	    offset += n;
	} while ( offset < data.Length );
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
	w.Write(token);
	w.Write(status);
	w.Write((ushort) 0);
	w.Write(count);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
	w.Write((byte) s.Length);
	w.Write(Encoding.Unicode.GetBytes(s));
    }

    static byte[] Concat(params byte[][] parts)
    {
	MemoryStream m = new MemoryStream();
	foreach ( byte[] part in parts ) m.Write(part);
	return m.ToArray();
    }
}
