namespace Moon {
    /// <summary>
    /// FilteredRandomRange only calls GetInRange through this interface.
    /// </summary>
    public interface IRng {
        uint GetNext();
        float GetNextFloat();
        uint GetInRange(uint min, uint max);
        float GetFloatInRange(float min, float max);
    }
}
