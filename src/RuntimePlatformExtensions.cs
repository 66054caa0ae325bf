/*
 * Turns a Unity RuntimePlatform into a single-bit Platforms flag.
 */
using UnityEngine;

public static class RuntimePlatformExtensions
{
    public static Platforms ToPlatformMask(this RuntimePlatform platform)
    {
        // The enum's integer value picks the bit, e.g. 3 gives 8.
        return (Platforms)(1L << (int)platform);
    }
}
