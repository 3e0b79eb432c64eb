/*
 * Base of the project's loading errors.
 */
using System;

namespace Garlarel.Exceptions
{
    public class CeramicExceptionBase : Exception
    {
        public CeramicExceptionBase(string message) : base(message)
        {
        }

        public CeramicExceptionBase(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A texture file that could not be read as an image.
    /// </summary>
    public class TextureLoadingException : CeramicExceptionBase
    {
        public TextureLoadingException(string message) : base(message)
        {
        }
    }
}

namespace Garlarel.SceneManagement.Loading
{
    using Garlarel.Exceptions;

    /// <summary>
    /// A scene file that is not valid JSON or lacks the scene container; it keeps the text and the
    /// 1-based line and position of the fault.
    /// </summary>
    public class CeramicSceneLoadingException : CeramicExceptionBase
    {
        public string SceneContent { get; }
        public int LineNumber { get; }
        public int LinePosition { get; }

        public CeramicSceneLoadingException(string message, string sceneContent, int lineNumber, int linePosition) : base(message)
        {
            SceneContent = sceneContent;
            LineNumber = lineNumber;
            LinePosition = linePosition;
        }

        public CeramicSceneLoadingException(string message, Exception innerException, string sceneContent, int lineNumber, int linePosition) : base(message, innerException)
        {
            SceneContent = sceneContent;
            LineNumber = lineNumber;
            LinePosition = linePosition;
        }
    }
}
