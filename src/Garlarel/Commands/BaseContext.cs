/*
 * Holds a TCP command handler and a packet id as an execution context.
 */
using Garlarel.Network;

namespace Garlarel.Commands
{
    public class BaseContext : IExecutionContext
    {
        public TCPCommandHandler TCP;
        public int PacketId;
    }
}
