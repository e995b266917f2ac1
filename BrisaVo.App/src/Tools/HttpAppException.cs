/*
 * Raised by HttpTool with one of its result codes.
 */
namespace BrisaVo.App.Tools
{
    /// <summary>
    /// Exception for http layer
    /// </summary>
    public class HttpAppException : AppException
    {
        public HttpAppException(string code) : base(code)
        { }
    }
}
