/*
 * Declares an enum whose only named member, Unsupported, has the value 0.
 */
namespace ML
{
    public enum THDChannel
    {
        Unsupported
    };
}
