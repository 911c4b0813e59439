/*
 * Declares enums for analytics log levels and gender values.
 */
namespace UnityEngine.Cloud.Analytics
{
    /// <summary>
    /// Levels rise numerically from None (0) to Info (3).
    /// </summary>
    public enum LogLevel
    {
        None = 0x00,
        Error = 0x01,
        Warning = 0x02,
        Info = 0x03
    }

    public enum Gender
    {
        Male,
        Female,
        Unknown
    }
}
