namespace FFmpeg.AutoGen
{
    /// <summary>
    /// The layout must match the native struct, since FFmpeg reads it through a pointer.
    /// </summary>
    public unsafe struct AVBufferSinkParams
    {
        public AVPixelFormat* pixel_fmts; // list of allowed pixel formats, terminated by AV_PIX_FMT_NONE
    }
}
