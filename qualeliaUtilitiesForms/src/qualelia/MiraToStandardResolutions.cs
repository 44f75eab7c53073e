namespace qualelia
{
    /// <summary>
    /// Standard icon sizes; each member's value is its size in pixels.
    /// </summary>
    public enum MiraToStandardResolutions
    {
        Size16 = 16,
        Size24 = 24,
        Size32 = 32,
        Size48 = 48,
        Size64 = 64,
        Size128 = 128,
        Size256 = 256,
    }
}
