/*
 * Response payload for registering a serial number, with a success flag, an error kind and any
 * returned MXD file name and bytes.
 */
namespace ZENREVEX.Server.Entities.Registration
{
    public enum RegisterSnError
    {
        /// <summary>
        /// None is the first member and so has value zero, which makes it the default Error of a
        /// new RegisterResult.
        /// </summary>
        None, ServerError, SnDoesNotExist, MxdNotFound, Forbidden, AlreadyRegistered
    }
    public class RegisterResult
    {
        public bool Ok { get; set; }
        public RegisterSnError Error { get; set; }
        public string MxdFileName { get; set; }
        public byte[] MxdFileData { get; set; }
    }
}
