/*
 * Mirrors FFmpeg's native reference to a reference-counted buffer, exposing its data pointer and
 * size.
 */
namespace FFmpeg.AutoGen
{
    public unsafe struct AVBufferRef
    {
        public AVBuffer* buffer;
        public sbyte* data;
        public int size;
    }
}
