using System.Runtime.InteropServices;

namespace BrilaLix.hyperDroid.ClientCommon.Interop
{
    /// <summary>
    /// Windows calls that the framework does not wrap.
    /// </summary>
    public static class Kernel32
    {
        /// <summary>
        /// Known to Windows 8 and later: virtualization is enabled in the firmware.
        /// </summary>
        public const uint PF_VIRT_FIRMWARE_ENABLED = 21;

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsProcessorFeaturePresent(uint processorFeature);
    }
}
