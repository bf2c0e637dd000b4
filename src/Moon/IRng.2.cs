namespace Moon
{
    /// <summary>
    /// Source of random values; callers depend only on this contract, not on any particular
    /// generator.
    /// </summary>
    public interface IRng
    {
        uint GetNext();
        float GetNextFloat();
        uint GetInRange( uint min, uint max );
        float GetFloatInRange( float min, float max );
    }
}
