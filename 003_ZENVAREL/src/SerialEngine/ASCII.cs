namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// ASCII control characters.
    /// </summary>
    public static class ASCII
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
    }
}
