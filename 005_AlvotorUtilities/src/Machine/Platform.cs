/*
 * Classifies the operating system from Environment.OSVersion.Platform, and tells a Mac from other
 * Unix systems by folders that exist on it.
 */
using System;
using System.IO;

namespace Alvotor.Utilities.Machine
{
    public static class Platform
    {
        public enum OS { Windows, Mac10x, UnixLinux, UnknownOS }

        public static OS GetOS()
        {
            switch (Environment.OSVersion.Platform)
            {
                // Every Windows family ID, the old ones included, maps to Windows.
                case PlatformID.Win32NT:
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.WinCE:
                    return OS.Windows;
                case PlatformID.MacOSX:
                    return OS.Mac10x;
                case PlatformID.Unix:
                    // Mono reports Unix on a Mac too; only a Mac has these folders.
                    return Directory.Exists("/System/Library/CoreServices") && Directory.Exists("/Applications") ? OS.Mac10x : OS.UnixLinux;
                // Any other PlatformID, such as Xbox, maps to UnknownOS.
                default:
                    return OS.UnknownOS;
            }
        }
    }
}
