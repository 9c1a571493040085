/*
 * Declares an enum with no named members, whose default value is 0.
 */
namespace ML
{
    public enum Si5436Mode
    {
    };
}
