/*
 * Runs a TCP server that takes framed JSON commands and carries them out on Unity's main thread.
 * The accept loop serves one client at a time, and HandleClientAsync reads frames of a 4-byte
 * packet id, an 8-byte payload length and a UTF-8 payload. Each message is queued with its packet
 * id. Update dequeues one message per frame and dispatches on its "command" field. Replies use the
 * same framing through SendData.
 */
using System;
using System.IO;
using Garlarel.Capsules;
using System.Net;
using System.Net.Sockets;
using Garlarel.Network.DTOs;
using Newtonsoft.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.Network
{
	public class TCPCommandHandler : MonoBehaviour
	{
		public SceneLoader SceneLoader;
		public Settings settings;
		
		public string IP = "127.0.0.1";
		public int Port = 8800;
		/// <summary>
		/// 2^30 bytes; a larger declared length is refused.
		/// </summary>
		public long MaxDataSize = 1073741824;
		/// <summary>
		/// 12 bytes: an int packet id followed by a long payload length, read with BitConverter in
		/// this machine's byte order.
		/// </summary>
		public int HeaderSizeInBytes = sizeof(int) + sizeof(long);

		TcpListener _tcpListener;
		TcpClient _connectedTcpClient;
		bool _isRunning;

		/// <summary>
		/// Filled by the network loop and LoadScene, and drained one item per frame by Update.
		/// </summary>
		Queue<(int packetId, string message)> _messageQueue;

		CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// Set by the disconnect command and invoked by HandleClientAsync after a read returns, so
		/// closing the client happens between reads.
		/// </summary>
		private Action _endAsyncOperation;

		private async void Start()
		{
			_messageQueue = new Queue<(int, string)>();
			_cancellationTokenSource = new CancellationTokenSource();
			await Run();
		}

		public async Task Run()
		{ 
			_isRunning = true;
			await ListenForIncommingRequestsAsync();
		}

		public void LoadScene(string jscene, string folder)
		{
			if (File.Exists(jscene) && Directory.Exists(folder))
			{
				// Builds a load_scene message by hand with full paths and forward slashes. It is
				// queued under packet id 0 only when both paths exist; otherwise nothing happens.
				string loadSceneCommand = "\"command\":\"load_scene\"," +
					"\"jscene\":\"" + Path.GetFullPath(jscene).Replace('\\', '/') + "\"," +
					"\"resource_path\":\"" + Path.GetFullPath(folder).Replace('\\', '/') + "\"";
				_messageQueue.Enqueue((0, "{" + loadSceneCommand + "}"));
			}
		}
		
		/// <summary>
		/// Stopping the listener ends a wait for clients and frees the port. A fresh token source
		/// replaces the cancelled one, so later reads and writes are not cancelled at once.
		/// </summary>
		public void Stop()
		{
			_isRunning = false;
			_tcpListener?.Stop();
			_cancellationTokenSource.Cancel();
			_cancellationTokenSource = new CancellationTokenSource();
		}

		private async Task ListenForIncommingRequestsAsync()
		{
			try
			{
				_tcpListener = new TcpListener(IPAddress.Parse(IP), Port);
				_tcpListener.Start();
				Debug.Log("Server started");

				while (_isRunning)
				{
					try
					{
						Debug.Log("Waiting for clients.");
						var client = await _tcpListener.AcceptTcpClientAsync();
						// The using disposes the client once HandleClientAsync returns or throws.
						// The loop then waits for the next client, so a failed client does not
						// stop the server.
						using (_connectedTcpClient = client)
						{
							Debug.Log("New client connected.", gameObject);
							await HandleClientAsync();
						}
					}
					catch (Exception e)
					{
						Debug.LogException(e, gameObject);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e, gameObject);
			}
			finally
			{
				_tcpListener?.Stop();
			}
		}
		
		private async Task HandleClientAsync()
		{
			// Sends a hello packet before reading, so the client knows the connection is served.
			SendData(new Hello { greetings = "Server sends hello" }, 0);
			using (var stream = _connectedTcpClient.GetStream())
			{
				var client = _connectedTcpClient;
				while (_isRunning)
				{
					if (!client.Connected)
					{
						break;
					}

					byte[] bytes = new byte[HeaderSizeInBytes];
					int headerLength = await ReadFullyAsync(stream, bytes, bytes.Length, _cancellationTokenSource.Token);
					_endAsyncOperation?.Invoke();
					// Zero bytes read means the client closed the connection, and a partial header
					// means the stream ended mid-frame; either way the session ends.
					if (headerLength < bytes.Length)
						break;
					int packetId = BitConverter.ToInt32(bytes, 0);
					// The length starts at byte 4, right after the int packet id.
					long dataSize = BitConverter.ToInt64(bytes, sizeof(int));

					// The int.MaxValue bound is needed because the buffer and the decoding below
					// use int lengths. A bad length gets a -1 reply, and the return ends the
					// session.
					if (dataSize <= 0 || dataSize > MaxDataSize || dataSize > int.MaxValue)
					{
						SendData(
							new Response
							{ 
								replyCode = "-1", 
								replyText = $"Message is bigger than MaxDataSize: {dataSize}" 
							}, 
							packetId
							);
						return;
					}

					if(!client.Connected){
						break;
					}

					string data;
					using (var received = new MemoryStream())
					{
						var token = _cancellationTokenSource.Token;
						// Reads in chunks of at most 81920 bytes; a 100-byte payload gets a
						// 100-byte chunk.
						var chunk = new byte[(int)Math.Min(dataSize, 81920L)];
						long remaining = dataSize;
						while (remaining > 0)
						{
							int read = await stream.ReadAsync(chunk, 0, (int)Math.Min(remaining, chunk.Length), token);
							if (read == 0)
								break;
							received.Write(chunk, 0, read);
							remaining -= read;
						}
						_endAsyncOperation?.Invoke();

						if (received.Length == 0)
							continue;
						// A payload cut short ends the session instead of queueing a partial
						// message.
						if (remaining > 0)
							break;

						// GetBuffer avoids a copy, and the explicit length skips the unused tail
						// of the buffer.
						data = Encoding.UTF8.GetString(received.GetBuffer(), 0, (int)received.Length);
					}

					_messageQueue.Enqueue((packetId, data));
				}
			}
		}

		/// <summary>
		/// Loops until count bytes are read or the stream reports end, and returns how many bytes
		/// arrived.
		/// </summary>
		private static async Task<int> ReadFullyAsync(Stream stream, byte[] buffer, int count, CancellationToken token)
		{
			int total = 0;
			while (total < count)
			{
				int read = await stream.ReadAsync(buffer, total, count - total, token);
				if (read == 0)
					break;
				total += read;
			}
			return total;
		}

		private void OnDestroy()
		{
			Stop();
		}

		/// <summary>
		/// Writes the packet id, the payload length as a long, and the JSON body, matching the
		/// incoming framing, one after another. Returns false when no client is connected, the
		/// stream cannot be written, or an exception is logged.
		/// </summary>
		public bool SendData(BasePacket packet, int packetID)
		{
			if(_connectedTcpClient == null)
				return false;
			
			try
			{
				NetworkStream stream = _connectedTcpClient.GetStream();
				if (stream.CanWrite)
				{
					var responseJson = JsonConvert.SerializeObject(packet);
					var responseData = Encoding.UTF8.GetBytes(responseJson);
					byte[] ba = BitConverter.GetBytes(packetID);
					stream.Write(ba, 0, ba.Length);
					ba = BitConverter.GetBytes((long)responseData.Length);
					stream.Write(ba, 0, ba.Length);
					stream.Write(responseData, 0, responseData.Length);
                    return true;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}

            return false;
		}

		private async void Update()
		{
			// Only one message is handled per frame, so commands run in arrival order on the main
			// thread.
			if (_messageQueue.Count > 0)
			{
				var (packetID, message) = _messageQueue.Dequeue();
				Debug.Log("Got message: " + message + ".");

				var command = JsonConvert.DeserializeObject<Command>(message);
				// The packet id comes from the frame header, not from the JSON, and replies use
				// it.
				command.packetId = packetID;

				switch (command.command)
				{
					case "load_scene":
						var cmd = JsonConvert.DeserializeObject<Commands.LoadSceneCommand>(message);
						await cmd.ExecuteAsync(new Commands.BaseContext() { TCP = this, PacketId = packetID }, settings);
						return;
					case "disconnect":
						_cancellationTokenSource.Cancel();
						_cancellationTokenSource = new CancellationTokenSource();
						// The client is closed from the network loop after its next read returns,
						// and the handler removes itself once it has run. It closes the client that
						// asked, so a session that already ended cannot take a later client with it.
						var disconnecting = _connectedTcpClient;
						_endAsyncOperation += () => 
						{ 
							disconnecting?.Close();
							if (_connectedTcpClient == disconnecting)
								_connectedTcpClient = null;
							Debug.Log("Connection closed.");
							_endAsyncOperation = null;
						};
						break;
					case "close_app":
						Application.Quit();
						break;
					default:
						Debug.LogError($"Unknown command: {command.command}.", gameObject);
						SendData(new Response { replyCode = "-1", replyText = "Unknown command" }, packetID);
						break;
				}
			}
		}
	}
}
