/*
 * Mirrors FFmpeg's native bitstream filter entry; its callbacks stay opaque IntPtr function
 * pointers.
 */
using System;

namespace FFmpeg.AutoGen
{
    public unsafe struct AVBitStreamFilter
    {
        public sbyte* name;
        public int priv_data_size;

        public IntPtr filter;

        public IntPtr close;

        public AVBitStreamFilter* next;
    }
}
