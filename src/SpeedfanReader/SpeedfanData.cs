/*
 * Copies sensor readings out of a named shared-memory block into static arrays. RefreshData opens
 * the mapping read-only, maps just enough bytes for SpeedfanSharedMem, marshals them into that
 * struct and then releases the view and the handle. RefreshMember then cuts the fixed 32-slot
 * arrays down to the counts given in the header. If the mapping cannot be opened or mapped, the
 * struct keeps its default value, so all counts are zero and the three arrays come out empty
 * rather than null.
 */
using System;
using System.Runtime.InteropServices;

namespace SpeedfanReader
{
    /// <summary>
    /// Pack = 1 removes padding, so the layout matches the block byte for byte: 18 header bytes
    /// plus three 32-entry Int32 arrays, 402 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct SpeedfanSharedMem
    {
        public ushort version;
        public ushort flags;
        public UInt32 MemSize;
        public UInt32 handle;
        public ushort NumTemps;
        public ushort NumFans;
        public ushort NumVolts;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Int32[] temps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Int32[] fans;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Int32[] volts;
    }

    static class SpeedfanData
    {
        [DllImport("kernel32.dll", EntryPoint = "OpenFileMapping", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr OpenFileMapping(
            Int32 wDesiredAccess,
            bool bInheritHandle,
            String lpName);

        [DllImport("kernel32.dll", EntryPoint = "MapViewOfFile", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr MapViewOfFile(
            IntPtr hFileMappingObject,
            UInt32 dwDesiredAccess,
            UInt32 dwFileOffsetHigh,
            UInt32 dwFileOffsetLow,
            UInt32 dwNumberOfBytesToMap);
        [DllImport("kernel32.dll", EntryPoint = "UnmapViewOfFile", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool UnmapViewOfFile(
            IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(
            IntPtr hHandle);

        /// <summary>
        /// Read access is used both to open the mapping and to map the view.
        /// </summary>
        private const int FILE_MAP_READ = 0x0004;

        /// <summary>
        /// Holds the last snapshot read; RefreshMember builds the public arrays from it.
        /// </summary>
        private static SpeedfanSharedMem SFSharedMem;

        public static void RefreshData()
        {
            // Resetting first means a failed open yields zero counts instead of keeping the
            // previous snapshot.
            SFSharedMem = new SpeedfanSharedMem();

            String strShareMemName = "SFSharedMemory_ALM";
            // Only this many bytes are mapped, which is enough for the struct read below.
            UInt32 uiSize = (UInt32)Marshal.SizeOf(SFSharedMem);

            IntPtr ipHandle = OpenFileMapping(FILE_MAP_READ, false, strShareMemName);

            try
            {
                if (ipHandle != IntPtr.Zero)
                {
                    IntPtr lpData = MapViewOfFile(ipHandle, FILE_MAP_READ, 0, 0, uiSize);

                    try
                    {
                        if (lpData != IntPtr.Zero)
                        {
                            // Copies the mapped bytes into a managed struct, so later changes to
                            // the block are not seen until the next refresh.
                            SFSharedMem = (SpeedfanSharedMem)Marshal.PtrToStructure(lpData, typeof(SpeedfanSharedMem));
                        }
                    }
                    finally
                    {
                        UnmapViewOfFile(lpData);
                    }
                }
            }
            finally
            {
                CloseHandle(ipHandle);
            }

            RefreshMember();

			GC.Collect();
        }
        private static void RefreshMember()
        {
            // Each array gets new storage sized by its count, so callers holding an old array keep
            // the old values; only the first NumTemps of the 32 slots are copied.
            _Temps = new Int32[SFSharedMem.NumTemps];
            for (int i = 0; i < SFSharedMem.NumTemps; i++)
            {
                _Temps[i] = SFSharedMem.temps[i];
            }

            _Fans = new Int32[SFSharedMem.NumFans];
            for (int i = 0; i < SFSharedMem.NumFans; i++)
            {
                _Fans[i] = SFSharedMem.fans[i];
            }

            _Volts = new Int32[SFSharedMem.NumVolts];
            for (int i = 0; i < SFSharedMem.NumVolts; i++)
            {
                _Volts[i] = SFSharedMem.volts[i];
            }

        }

        private static Int32[] _Temps;
        public static Int32[] Temps
        {
            get { return _Temps; }
        }

        private static Int32[] _Fans;
        public static Int32[] Fans
        {
            get { return _Fans; }
        }

        private static Int32[] _Volts;
        public static Int32[] Volts
        {
            get { return _Volts; }
        }

    }
}
