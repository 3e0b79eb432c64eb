// The host example's small HTTP server: serves the files of one folder on loopback, answering GET
// with the file and HEAD with its Content-Length, and 404 with a short error page for anything
// missing.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class HttpFolderServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _root;
    private static readonly byte[] NotFound = System.Text.Encoding.UTF8.GetBytes("Not found");
    public string Prefix { get; }

    public HttpFolderServer(string root, int port)
    {
        _root = Path.GetFullPath(root);
        Prefix = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(Prefix);
        _listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            var path = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'))));
            var response = context.Response;
            var found = path.StartsWith(_root) && File.Exists(path);
            var data = found ? File.ReadAllBytes(path) : NotFound;
            if (!found)
                response.StatusCode = 404;
            response.ContentLength64 = data.Length;
            if (context.Request.HttpMethod != "HEAD")
                await response.OutputStream.WriteAsync(data, 0, data.Length);
            response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
