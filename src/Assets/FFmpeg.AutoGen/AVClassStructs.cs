using System;

namespace FFmpeg.AutoGen
{
    /// <summary>
    /// This mirrors the native AVClass field for field. Adding, removing or reordering fields
    /// shifts every later offset and corrupts reads.
    /// </summary>
    public unsafe struct AVClass
    {
        public sbyte* class_name;

        /// <summary>
        /// item_name, child_next, child_class_next, get_category and query_ranges are native
        /// function pointers stored as IntPtr; invoke them only through matching unmanaged
        /// delegates.
        /// </summary>
        public IntPtr item_name;

        public AVOption* option;

        public int version; // LIBAVUTIL_VERSION with which this structure was created.

        /**
 * Offset in the structure where log_level_offset is stored.
 * 0 means there is no such variable
 */
        public int log_level_offset_offset;

        /**
 * Offset in the structure where a pointer to the parent context for logging is stored.
 * For example a decoder could pass its AVCodecContext to logging and
 * then point parent_log_context_offset to AVCodecContext.
 */
        public int parent_log_context_offset;

        /**
 * Return next AVOptions-enabled child or NULL
 */
        public IntPtr child_next;

        /**
 * Return an AVClass corresponding to the next potential
 * AVOptions-enabled child.
 *
 * The difference between child_next and this is that
 * child_next iterates over _already existing_ objects, while
 * child_class_next iterates over _all possible_ children.
 */
        public IntPtr child_class_next;

        public AVClassCategory category;

        public IntPtr get_category; // callback to return the category, might be different from category if it is user dependent

        public IntPtr query_ranges;
    }
}
