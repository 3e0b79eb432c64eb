/*
 * Error for mesh loading with a byte position, printed by CeramicMeshViewer when a download fails.
 */
using System;

namespace Garlarel.Exceptions
{
    public class CeramicMeshLoadingException : CeramicExceptionBase
    {
        public long ByteNumber { get; private set; }

        /// <summary>
        /// The byte number defaults to 0 when a caller leaves it out.
        /// </summary>
        public CeramicMeshLoadingException(string message, long byteNumber = 0) : base(message)
        {
            ByteNumber = byteNumber;
        }

        public CeramicMeshLoadingException(string message, Exception innerException, long byteNumber = 0) : base(message, innerException)
        {
            ByteNumber = byteNumber;
        }
    }
}
