/*
 * Names the two operations a command line may request, matched ignoring case.
 */
namespace Rebex.Samples
{
    public enum Operation
    {
        Encrypt,
        Decrypt
    }
}
