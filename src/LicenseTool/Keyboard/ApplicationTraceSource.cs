/*
 * Wraps one shared TraceSource so any code can log through TraceEvent, which writes the event and
 * then flushes the source's listeners at once.
 */
namespace Bririvia.Keyboard
{
    public static class ApplicationTraceSource
    {
        static ApplicationTraceSource()
        {
        }

        public static System.Diagnostics.TraceSource TraceSource
        {
            get
            {
                return s_source;
            }
        }

        /// <summary>
        /// 指定したソースのトレースを出力する
        /// </summary>
        /// <param name="type">トレースのレベル</param>
        /// <param name="id">トレースメッセージを識別する番号</param>
        /// <param name="message">トレースメッセージ</param>
        public static void TraceEvent(System.Diagnostics.TraceEventType type, int id, string message)
        {
            s_source.TraceEvent(type, id, message);
            // Flushing on every call sends each event out to the listeners right away rather than
            // when their buffers fill.
            s_source.Flush();
        }

        private static readonly System.Diagnostics.TraceSource s_source = new System.Diagnostics.TraceSource("bririvia.Game");
    }
}
