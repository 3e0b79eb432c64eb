/*
 * Drives the TCP command server with a real socket client running on a background task, while the
 * test thread keeps the player loop going. Messages are sent with TcpClientExample.Send as an id
 * plus JSON. Receive returns a value whose text starts with that id, or null once the server has
 * closed the connection. The tests cover a full session with load, unknown and disconnect
 * commands, a frame over the size limit, and a new server taking the same port after the old
 * handler is destroyed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TcpCommandTests
{
    private static string RunClient(int port, Func<Stream, string> session)
    {
        // The client runs on the thread pool so that this thread can keep stepping frames for the
        // server.
        var client = Task.Run(() =>
        {
            using var tcp = new TcpClient("127.0.0.1", port);
            var stream = tcp.GetStream();
            // Reads give up after 20000 ms, so a server that stays silent fails the test instead
            // of hanging it.
            stream.ReadTimeout = 20000;
            return session(stream);
        });
        // Keeps stepping frames until the client session ends, with a limit of 20000.
        PlayerLoop.RunUntil(() => client.IsCompleted, 20000);
        return client.Result;
    }

    [Fact]
    public void AClientSessionLoadsASceneAndEndsTheApp()
    {
        var scene = MainScene.Create();
        TcpClientExample.StartServer(scene, 8813);
        PlayerLoop.Step();
        // Backslashes are turned into forward slashes so the paths can go into the JSON string
        // below without escaping.
        var jscene = Path.Combine(Program.Samples, "Sample_Room.jscene").Replace('\\', '/');
        var folder = Path.Combine(Program.Samples, "Sample_Room").Replace('\\', '/');

        var replies = RunClient(8813, stream =>
        {
            var hello = TcpClientExample.Receive(stream);
            TcpClientExample.Send(stream, 7, $"{{\"command\":\"load_scene\",\"jscene\":\"{jscene}\",\"resource_path\":\"{folder}\"}}");
            var loaded = TcpClientExample.Receive(stream);
            TcpClientExample.Send(stream, 8, "{\"command\":\"fly\"}");
            var unknown = TcpClientExample.Receive(stream);
            TcpClientExample.Send(stream, 9, "{\"command\":\"disconnect\"}");
            var closed = TcpClientExample.Receive(stream);
            // A null reply after disconnect means the server closed the connection; it is shown as
            // "closed".
            return $"{hello}\n{loaded}\n{unknown}\n{closed?.ToString() ?? "closed"}";
        }).Split('\n');

        Assert.Contains("Server sends hello", replies[0]);
        Assert.StartsWith("(7, ", replies[1]);
        // The load reply echoes id 7, reports 3 objects and replyCode "0". The unknown "fly"
        // command gets replyCode "-1" under its id 8.
        Assert.Contains("\"objects\":3", replies[1]);
        Assert.Contains("\"replyCode\":\"0\"", replies[1]);
        Assert.StartsWith("(8, ", replies[2]);
        Assert.Contains("\"replyCode\":\"-1\"", replies[2]);
        Assert.Equal("closed", replies[3]);

        // A client that hangs up by itself ends its session too.
        RunClient(8813, stream => TcpClientExample.Receive(stream).ToString());
        // The next client is served, and close_app ends the program.
        var next = RunClient(8813, stream =>
        {
            var hello = TcpClientExample.Receive(stream);
            TcpClientExample.Send(stream, 1, "{\"command\":\"close_app\"}");
            return hello.ToString();
        });
        Assert.Contains("Server sends hello", next);
        // close_app is expected to set Application.isQuitting within a limit of 200.
        PlayerLoop.RunUntil(() => Application.isQuitting, 200);
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void AnOversizedFrameIsRefusedAndEndsTheSession()
    {
        var scene = MainScene.Create();
        var handler = TcpClientExample.StartServer(scene, 8814);
        // With a 16-byte limit, the command's JSON is too long: the reply carries the refusal
        // under id 5, and the session is then closed.
        handler.MaxDataSize = 16;
        PlayerLoop.Step();
        var replies = RunClient(8814, stream =>
        {
            TcpClientExample.Receive(stream);
            TcpClientExample.Send(stream, 5, "{\"command\":\"a command longer than sixteen bytes\"}");
            var refused = TcpClientExample.Receive(stream);
            var after = TcpClientExample.Receive(stream);
            return $"{refused}\n{after?.ToString() ?? "closed"}";
        }).Split('\n');
        Assert.StartsWith("(5, ", replies[0]);
        Assert.Contains("Message is bigger than MaxDataSize: ", replies[0]);
        Assert.Equal("closed", replies[1]);
    }

    [Fact]
    public void TheMainSceneOpenedAgainServesOnTheSamePort()
    {
        // Going back to the menu destroys the handler; the next main scene listens on its port.
        var first = TcpClientExample.StartServer(MainScene.Create(), 8815);
        PlayerLoop.Step();
        // After the handler's object is destroyed and a frame runs, nothing listens on 8815, so
        // connecting throws SocketException.
        UnityEngine.Object.Destroy(first.gameObject);
        PlayerLoop.Step();
        Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 8815));
        // A new main scene's server must accept clients on the same port again.
        TcpClientExample.StartServer(MainScene.Create(), 8815);
        PlayerLoop.Step();
        Assert.Contains("Server sends hello", RunClient(8815, stream => TcpClientExample.Receive(stream).ToString()));
    }
}
