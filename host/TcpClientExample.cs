// The host example's TCP side: the server command puts LoadingTypeManager and TCPCommandHandler on
// their GameObjects and runs the loop until close_app; the client command speaks the handler's
// framing (int packet id, long length, UTF-8 JSON) and prints every reply.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Garlarel.Network;
using Garlarel.SceneLoading;
using UnityEngine;

public static class TcpClientExample
{
    public static string Address => Environment.GetEnvironmentVariable("HOST_TCP_ADDRESS") ?? "127.0.0.1";
    /// <summary>
    /// Read again on each use; a value that is not an integer makes int.Parse throw a
    /// FormatException.
    /// </summary>
    public static int Port => int.Parse(Environment.GetEnvironmentVariable("HOST_TCP_PORT") ?? "8800");

    public static TCPCommandHandler StartServer(MainScene scene, int port)
    {
        var network = new GameObject("Network");
        // Kept inactive until the handler's loader, settings, IP and port are all set, then
        // enabled at the end.
        network.SetActive(false);
        var handler = network.AddComponent<TCPCommandHandler>();
        handler.SceneLoader = scene.SceneLoader;
        handler.settings = scene.Settings;
        handler.IP = Address;
        handler.Port = port;
        MainScene.Inspect(network.AddComponent<LoadingTypeManager>(), "_commandHandler", handler);
        network.SetActive(true);
        return handler;
    }

    public static int Serve()
    {
        var scene = MainScene.Create();
        StartServer(scene, Port);
        Console.WriteLine($"Serving on {Address}:{Port}");
        // Steps the player loop about every 5 ms until the quit flag is set; one more step runs
        // after that.
        while (!Application.isQuitting)
        {
            PlayerLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        PlayerLoop.Step();
        Console.WriteLine("close_app: server ended");
        return 0;
    }

    /// <summary>
    /// Frame layout: a 4-byte packet id, an 8-byte length, then the UTF-8 bytes in BitConverter's
    /// machine byte order. For example, "{}" sends a 12-byte header with length 2, then 2 bytes.
    /// </summary>
    public static void Send(Stream stream, int packetId, string json)
    {
        var data = Encoding.UTF8.GetBytes(json);
        stream.Write(BitConverter.GetBytes(packetId));
        stream.Write(BitConverter.GetBytes((long)data.Length));
        stream.Write(data);
    }

    /// <summary>One reply frame, or null when the server closed the connection.</summary>
    public static (int packetId, string json)? Receive(Stream stream)
    {
        // 12 bytes: a 4-byte id at offset 0 and an 8-byte length at offset 4.
        var header = new byte[12];
        if (!ReadFully(stream, header))
            return null;
        var data = new byte[BitConverter.ToInt64(header, 4)];
        if (!ReadFully(stream, data))
            return null;
        return (BitConverter.ToInt32(header, 0), Encoding.UTF8.GetString(data));
    }

    /// <summary>
    /// Stream.Read may return fewer bytes than asked, so this loops until the buffer is full. A
    /// read of 0 means the peer closed, and false makes Receive return null.
    /// </summary>
    private static bool ReadFully(Stream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                return false;
        return true;
    }

    /// <summary>Sends each command as its own packet, numbered from 1, and prints the replies.</summary>
    public static int Client(string[] commands)
    {
        using var client = new TcpClient();
        client.Connect(Address, Port);
        var stream = client.GetStream();
        stream.ReadTimeout = 30000;
        // The server sends one frame on connect, and it is read before any command is sent.
        Console.WriteLine($"received {Receive(stream)}");
        for (int i = 0; i < commands.Length; i++)
        {
            Console.WriteLine($"sent {i + 1}: {commands[i]}");
            Send(stream, i + 1, commands[i]);
            // These commands get no reply, so no read is attempted and the loop moves on.
            if (commands[i].Contains("\"disconnect\"") || commands[i].Contains("\"close_app\""))
                continue;
            try
            {
                var reply = Receive(stream);
                Console.WriteLine(reply == null ? "connection closed" : $"received {reply}");
            }
            catch (IOException)
            {
                Console.WriteLine("no reply");
            }
        }
        return 0;
    }
}
