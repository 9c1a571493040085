/*
 * Declares an enum whose only named member, NRZ, has the value 0.
 */
namespace ML
{
    public enum SignalCoding
    {
        NRZ
    };
}
