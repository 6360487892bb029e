/*
 * Mirrors FFmpeg's native bitstream filter context so unsafe C# can read it through pointers;
 * field order must match the native layout.
 */
namespace FFmpeg.AutoGen
{
    public unsafe struct AVBitStreamFilterContext
    {
        public void* priv_data;
        public AVBitStreamFilter* filter;
        public AVCodecParserContext* parser;
        public AVBitStreamFilterContext* next;
    }
}
