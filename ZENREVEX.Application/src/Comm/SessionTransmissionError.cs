/*
 * Stages whose failure FixSessionTransmitter reports through SessionTransmissionException.
 */
namespace ZENREVEX.Application.Comm
{
    public enum SessionTransmissionError
    {
        UploadTransmission,
        SessionProcessing,
        FixTransmission
    }
}
