/*
 * JSON packet types for the TCP channel; each has the packetId field from BasePacket.
 */
namespace Garlarel.Network.DTOs
{
	public class BasePacket
	{
		public int packetId;
	}
	
	public class Command : BasePacket 
	{ 
		/// <summary>
		/// HandleClientAsync's messages are dispatched on this value.
		/// </summary>
		public string command;
	}
	
	public class Response : BasePacket 
	{ 
		public string replyCode;
		public string replyText;
		public int actionId;
	}
	
	public class Hello : BasePacket 
	{ 
		public string greetings;
	}
}
