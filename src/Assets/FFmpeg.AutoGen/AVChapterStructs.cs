namespace FFmpeg.AutoGen
{
    public unsafe struct AVChapter
    {
        public int id; // unique ID to identify the chapter

        public AVRational time_base; // time base in which the start/end timestamps are specified

        /// <summary>
        /// These count time_base units; for example, time_base 1/1000 with start 5000 means 5
        /// seconds.
        /// </summary>
        public long start;
        public long end; // chapter start/end time in time_base units

        public AVDictionary* metadata;
    }
}
