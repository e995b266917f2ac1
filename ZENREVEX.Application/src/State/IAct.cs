/*
 * An action identified by a string code with an untyped argument.
 */
namespace ZENREVEX.Application.State
{
    public interface IAct
    {
        string Code { get; }
        object Argument { get; }
    }

}
