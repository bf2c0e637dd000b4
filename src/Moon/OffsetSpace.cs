/*
 * Names the two spaces an offset can be expressed in: world or local.
 */
namespace Moon
{
    public enum OffsetSpace
    {
        World,
        Local
    }
}
