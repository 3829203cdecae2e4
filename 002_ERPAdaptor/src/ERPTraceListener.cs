/*
 * The accounting link's trace log. ERPAdaptor.ALFTrace creates one listener over ERPDiagnostics.log;
 * the activity plug-ins pick up the same listener with GetInstance. Each line carries the time and
 * the calling method, so an empty WriteLine("") records that a method was entered, and the
 * params overload records the values a method was called with. ALFTraceListener is the listener's
 * earlier name, under which the activity plug-ins still type their ALFTrace.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace ERPAdaptor.Diagnostics
{
    public class ALFTraceListener : TextWriterTraceListener
    {
        public ALFTraceListener(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Writes the calling method with the given values, separated by commas.
        /// </summary>
        public void WriteLine(params object[] values)
        {
            StringBuilder sb = new StringBuilder();
            if (values != null)
            {
                foreach (object value in values)
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(value == null ? "null" : value.ToString());
                }
            }
            ((TraceListener)this).WriteLine(sb.ToString());
        }

        public override void WriteLine(string message)
        {
            lock (this)
            {
                base.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}", DateTime.Now, TraceConstants.CallerOf(typeof(ALFTraceListener)), message));
                Flush();
            }
        }

        public void WriteException(string message)
        {
            ((TraceListener)this).WriteLine("EXCEPTION " + message);
        }

        public void WriteException(Exception ex)
        {
            WriteException(ex.ToString());
        }
    }

    public class ERPTraceListener : ALFTraceListener
    {
        private static bool bOPCOTrace = false;
        private static ERPTraceListener instance;

        public ERPTraceListener(Stream stream) : base(stream)
        {
            instance = this;
        }

        /// <summary>
        /// The trace switch handed to the activity plug-ins when they start.
        /// </summary>
        public static bool OPCOTrace
        {
            get { return bOPCOTrace; }
            set { bOPCOTrace = value; }
        }

        /// <summary>
        /// The listener created last, or null while none has been created.
        /// </summary>
        public static ERPTraceListener GetInstance()
        {
            return instance;
        }
    }

    public static class TraceConstants
    {
        /// <summary>
        /// The type and method that read this property.
        /// </summary>
        public static string TraceLocation
        {
            get { return CallerOf(typeof(TraceConstants)); }
        }

        /// <summary>
        /// The first method on the stack that is not declared in the given type or one derived
        /// from it.
        /// </summary>
        internal static string CallerOf(Type skip)
        {
            foreach (StackFrame frame in new StackTrace(1, false).GetFrames())
            {
                MethodBase method = frame.GetMethod();
                if (method != null && method.DeclaringType != null && !skip.IsAssignableFrom(method.DeclaringType))
                {
                    return method.DeclaringType.Name + "." + method.Name;
                }
            }
            return string.Empty;
        }
    }
}
