// Stand-in for SQL Server, which these machines lack: a small TDS listener that the real
// Microsoft.Data.SqlClient talks to (Encrypt=False). Each stored-procedure call (RPC) is handed to
// PostgreSQL through Npgsql as SELECT * FROM <proc>(<param> => @p0, ...), and the result sets, row
// counts and errors go back as TDS tokens. Nothing else of SQL Server is offered.
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace Jalronor.PeerReview.Stubs;

/// <summary>
/// Each accepted connection runs ServeAsync on its own task. ReadMessageAsync joins TDS packets
/// until the end-of-message bit, the packet type picks a writer that fills an in-memory reply, and
/// WriteMessageAsync cuts that reply into packets of the connection's packet size. That size starts
/// at 4096 and changes only when a LOGIN7 message arrives. The NpgsqlDataSource is the one object
/// shared between connections, and each RPC opens its own PostgreSQL connection from it.
/// </summary>
public class SqlServerStandIn
{
    // SQL_Latin1_General_CP1_CI_AS
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);
    private readonly NpgsqlDataSource _postgres;

    public SqlServerStandIn(string postgresConnection)
    {
        _postgres = NpgsqlDataSource.Create(postgresConnection);
    }

    public async Task RunAsync(IPEndPoint endpoint)
    {
        var listener = new TcpListener(endpoint);
        listener.Start();
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var connection = client;
        var stream = client.GetStream();
        int packetSize = 4096;
        try
        {
            while (true)
            {
                var (type, message) = await ReadMessageAsync(stream);
                if (message == null)
                {
                    return;
                }
                var reply = new MemoryStream();
                var writer = new BinaryWriter(reply);
                switch (type)
                {
                    case 0x12: // PRELOGIN
                        WritePreLogin(writer);
                        break;
                    case 0x10: // LOGIN7: credentials are not checked
                        packetSize = BitConverter.ToInt32(message, 8);
                        WriteLoginAck(writer, packetSize);
                        break;
                    case 0x03: // RPC
                        await ExecuteRpcAsync(writer, message);
                        break;
                    case 0x06: // attention
                        WriteDone(writer, 0xFD, 0x20, 0);
                        break;
                    default:
                        WriteError(writer, 50000, "Only stored-procedure calls are supported.", "");
                        WriteDone(writer, 0xFD, 0x02, 0);
                        break;
                }
                await WriteMessageAsync(stream, reply.ToArray(), packetSize);
            }
        }
        catch (IOException)
        {
            // the client went away
        }
    }

    private static async Task<(byte Type, byte[]? Message)> ReadMessageAsync(NetworkStream stream)
    {
        var header = new byte[8];
        var message = new MemoryStream();
        do
        {
            if (await stream.ReadAtLeastAsync(header, 8, throwOnEndOfStream: false) < 8)
            {
                return (0, null);
            }
            var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            await stream.ReadExactlyAsync(payload);
            message.Write(payload);
        }
        while ((header[1] & 0x01) == 0);
        return (header[0], message.ToArray());
    }

    private static async Task WriteMessageAsync(NetworkStream stream, byte[] data, int packetSize)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(packetSize - 8, data.Length - offset);
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(offset + length == data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            await stream.WriteAsync(packet);
            offset += length;
        }
        while (offset < data.Length);
    }

    private static void WritePreLogin(BinaryWriter writer)
    {
        // VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        var header = new byte[5];
        for (int token = 0; token < options.Length; token++)
        {
            header[0] = (byte)token;
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(1), (ushort)offset);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(3), (ushort)options[token].Length);
            writer.Write(header);
            offset += options[token].Length;
        }
        writer.Write((byte)0xFF);
        foreach (var option in options)
        {
            writer.Write(option);
        }
    }

    private static void WriteLoginAck(BinaryWriter writer, int packetSize)
    {
        // The database reported here is always PeerReview, whatever database LOGIN7 named; SQL
        // Server reports the database the login actually opened.
        WriteEnvChange(writer, 1, "PeerReview", "master");
        writer.Write((byte)0xE3);
        writer.Write((ushort)(3 + Collation.Length));
        writer.Write((byte)7);
        writer.Write((byte)Collation.Length);
        writer.Write(Collation);
        writer.Write((byte)0);
        WriteEnvChange(writer, 4, packetSize.ToString(), packetSize.ToString());

        const string program = "PeerReview SQL Server stand-in";
        writer.Write((byte)0xAD);
        writer.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        writer.Write((byte)1);
        writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        WriteBVarChar(writer, program);
        writer.Write(new byte[] { 16, 0, 0, 0 });
        WriteDone(writer, 0xFD, 0, 0);
    }

    private async Task ExecuteRpcAsync(BinaryWriter writer, byte[] message)
    {
        var reader = new BinaryReader(new MemoryStream(message));
        reader.BaseStream.Position = reader.ReadUInt32(); // skip ALL_HEADERS
        string procedure = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadUInt16() * 2));
        reader.ReadUInt16(); // option flags
        try
        {
            await using var command = new NpgsqlCommand();
            var arguments = new List<string>();
            while (reader.BaseStream.Position < message.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2)).TrimStart('@');
                // Only the default bit of the status byte is read, so an output parameter (bit
                // 0x01) goes to PostgreSQL as a plain input and no value comes back for it; SQL
                // Server returns output values in RETURNVALUE tokens.
                bool useDefault = (reader.ReadByte() & 0x02) != 0;
                var (value, type) = ReadValue(reader);
                if (useDefault)
                {
                    continue; // the function's DEFAULT applies
                }
                arguments.Add($"\"{name.ToLowerInvariant()}\" => @p{command.Parameters.Count}");
                command.Parameters.Add(new NpgsqlParameter($"p{command.Parameters.Count}", type) { Value = value });
            }
            command.CommandText = $"SELECT * FROM \"{procedure.ToLowerInvariant()}\"({string.Join(", ", arguments)})";
            await using var connection = await _postgres.OpenConnectionAsync();
            command.Connection = connection;
            await using var result = await command.ExecuteReaderAsync();
            if (result.FieldCount != 1 || result.GetDataTypeName(0) != "void")
            {
                await WriteResultSetAsync(writer, result);
            }
            // The return status is always 0 here; SQL Server sends the value the procedure
            // returned.
            writer.Write((byte)0x79); // RETURNSTATUS
            writer.Write(0);
            WriteDone(writer, 0xFE, 0, 0);
        }
        catch (Exception e)
        {
            var (number, text) = Translate(e, procedure);
            WriteError(writer, number, text, procedure);
            WriteDone(writer, 0xFE, 0x02, 0);
        }
    }

    private static (object Value, NpgsqlDbType Type) ReadValue(BinaryReader reader)
    {
        byte type = reader.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6F: // DATETIMN
                reader.ReadByte();
                var bytes = reader.ReadBytes(reader.ReadByte());
                return type switch
                {
                    0x68 => (bytes.Length == 0 ? DBNull.Value : bytes[0] != 0, NpgsqlDbType.Boolean),
                    0x6F => (bytes.Length == 0 ? DBNull.Value : bytes.Length == 4
                        ? SqlEpoch.AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                        : SqlEpoch.AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(BitConverter.ToUInt32(bytes, 4) * 10 / 3.0), NpgsqlDbType.Timestamp),
                    _ => bytes.Length switch
                    {
                        0 => (DBNull.Value, NpgsqlDbType.Integer),
                        1 => ((int)bytes[0], NpgsqlDbType.Integer),
                        2 => ((int)BitConverter.ToInt16(bytes), NpgsqlDbType.Integer),
                        4 => (BitConverter.ToInt32(bytes), NpgsqlDbType.Integer),
                        _ => (BitConverter.ToInt64(bytes), NpgsqlDbType.Bigint)
                    }
                };
            case 0xE7: // NVARCHAR
            case 0xA7: // BIGVARCHAR
                ushort maxLength = reader.ReadUInt16();
                reader.ReadBytes(5); // collation
                byte[]? data;
                if (maxLength == 0xFFFF)
                {
                    data = ReadPlp(reader);
                }
                else
                {
                    ushort length = reader.ReadUInt16();
                    data = length == 0xFFFF ? null : reader.ReadBytes(length);
                }
                var encoding = type == 0xE7 ? Encoding.Unicode : Encoding.Latin1;
                return (data == null ? DBNull.Value : encoding.GetString(data), NpgsqlDbType.Text);
            default:
                throw new NotSupportedException($"TDS type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    private static byte[]? ReadPlp(BinaryReader reader)
    {
        if (reader.ReadUInt64() == ulong.MaxValue)
        {
            return null;
        }
        var data = new MemoryStream();
        for (int chunk = reader.ReadInt32(); chunk != 0; chunk = reader.ReadInt32())
        {
            data.Write(reader.ReadBytes(chunk));
        }
        return data.ToArray();
    }

    private static async Task WriteResultSetAsync(BinaryWriter writer, NpgsqlDataReader result)
    {
        var types = new Type[result.FieldCount];
        writer.Write((byte)0x81); // COLMETADATA
        writer.Write((ushort)result.FieldCount);
        for (int i = 0; i < result.FieldCount; i++)
        {
            types[i] = result.GetFieldType(i);
            writer.Write(0u); // user type
            writer.Write((ushort)0x0001); // nullable
            if (types[i] == typeof(int) || types[i] == typeof(long))
            {
                writer.Write(new byte[] { 0x26, (byte)(types[i] == typeof(int) ? 4 : 8) });
            }
            else if (types[i] == typeof(bool))
            {
                writer.Write(new byte[] { 0x68, 1 });
            }
            else if (types[i] == typeof(DateTime))
            {
                writer.Write(new byte[] { 0x6F, 8 });
            }
            else
            {
                writer.Write((byte)0xE7);
                writer.Write((ushort)0xFFFF); // nvarchar(max)
                writer.Write(Collation);
            }
            WriteBVarChar(writer, result.GetName(i));
        }

        long rows = 0;
        while (await result.ReadAsync())
        {
            writer.Write((byte)0xD1); // ROW
            for (int i = 0; i < types.Length; i++)
            {
                object value = result.GetValue(i);
                if (types[i] == typeof(int) || types[i] == typeof(long) || types[i] == typeof(bool) || types[i] == typeof(DateTime))
                {
                    writer.Write((byte)(value is DBNull ? 0 : types[i] == typeof(int) ? 4 : types[i] == typeof(bool) ? 1 : 8));
                    switch (value)
                    {
                        case int number: writer.Write(number); break;
                        case long number: writer.Write(number); break;
                        case bool flag: writer.Write(flag); break;
                        case DateTime time:
                            writer.Write((time.Date - SqlEpoch).Days);
                            writer.Write((uint)Math.Round((time - time.Date).TotalMilliseconds * 0.3));
                            break;
                    }
                }
                else if (value is DBNull)
                {
                    writer.Write(ulong.MaxValue); // PLP NULL
                }
                else
                {
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
                    writer.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        writer.Write(text.Length);
                        writer.Write(text);
                    }
                    writer.Write(0); // PLP terminator
                }
            }
            rows++;
        }
        WriteDone(writer, 0xFF, 0x10, rows); // DONEINPROC with DONE_COUNT
    }

    // PostgreSQL errors in SQL Server's words, where the callers look for them.
    private static (int Number, string Message) Translate(Exception error, string procedure) => error switch
    {
        PostgresException { SqlState: PostgresErrorCodes.UniqueViolation } e =>
            (2627, $"Violation of UNIQUE KEY constraint '{e.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{e.TableName}'. " +
                   $"The duplicate key value is ({Regex.Match(e.Detail ?? "", @"\)=\((.*)\) already exists").Groups[1].Value})."),
        PostgresException { SqlState: PostgresErrorCodes.UndefinedFunction } => (2812, $"Could not find stored procedure '{procedure}'."),
        PostgresException e => (50000, e.MessageText),
        _ => (50000, error.Message)
    };

    private static void WriteError(BinaryWriter writer, int number, string message, string procedure)
    {
        const string server = "127.0.0.1";
        writer.Write((byte)0xAA);
        writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + procedure.Length * 2 + 4));
        writer.Write(number);
        // State, class and line are always 1, 16 and 1 here, whatever failed; SQL Server fills
        // them from the actual error.
        writer.Write((byte)1); // state
        writer.Write((byte)16); // class
        writer.Write((ushort)message.Length);
        writer.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(writer, server);
        WriteBVarChar(writer, procedure);
        writer.Write(1); // line
    }

    private static void WriteDone(BinaryWriter writer, byte token, ushort status, long rows)
    {
        writer.Write(token);
        writer.Write(status);
        writer.Write((ushort)0); // current command
        writer.Write(rows);
    }

    private static void WriteEnvChange(BinaryWriter writer, byte type, string value, string oldValue)
    {
        writer.Write((byte)0xE3);
        writer.Write((ushort)(3 + 2 * (value.Length + oldValue.Length)));
        writer.Write(type);
        WriteBVarChar(writer, value);
        WriteBVarChar(writer, oldValue);
    }

    private static void WriteBVarChar(BinaryWriter writer, string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }
}
