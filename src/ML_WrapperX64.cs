/*
 * Declares the x64 native library's entry points for reading a board's ID and model number,
 * connecting, reading or writing one board register through a ref value, and disconnecting. Each
 * takes an instance number first.
 */
using System.Runtime.InteropServices;

namespace ML
{
    /// <summary>
    /// The instrument's native API, x64 entry points.
    /// </summary>
    public static class ML_WrapperX64
    {
        [DllImport("ML_x64.dll")]
        public static extern int apiReadBoardID(ushort instance, string iP);

        [DllImport("ML_x64.dll")]
        public static extern int apiReadModelNumber(ushort instance, string iP);

        /// <summary>
        /// With no marshalling attributes, the strings go as ANSI and the bool results come back as
        /// 4-byte Win32 BOOLs.
        /// </summary>
        [DllImport("ML_x64.dll")]
        public static extern bool api_Connect(ushort instance, string iP, bool FPGABased);

        [DllImport("ML_x64.dll")]
        public static extern bool api_AccessBoardRegister(ushort Instance, ushort Read_Write, ushort Index
                                                , ushort Reg, ref ushort Data);

        [DllImport("ML_x64.dll")]
        public static extern bool api_Disconnect(ushort instance);
    };
}
