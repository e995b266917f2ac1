/*
 * Declares a class with no members or behaviour.
 */
namespace ZENREVEX.Application.Comm
{
    public class LicenseRepository
    {
    }
}
