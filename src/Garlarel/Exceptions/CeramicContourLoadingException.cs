/*
 * Error for contour loading that records the byte position given with the failure.
 */
using System;

namespace Garlarel.Exceptions
{
    public class CeramicContourLoadingException : CeramicExceptionBase
    {
        /// <summary>
        /// Byte position passed in by whoever throws; it is set by both constructors.
        /// </summary>
        public long ByteNumber { get; private set; }

        public CeramicContourLoadingException(string message, long byteNumber) : base(message)
        {
            ByteNumber = byteNumber;
        }

        public CeramicContourLoadingException(string message, Exception innerException, long byteNumber) : base(message, innerException)
        {
            ByteNumber = byteNumber;
        }
    }
}
