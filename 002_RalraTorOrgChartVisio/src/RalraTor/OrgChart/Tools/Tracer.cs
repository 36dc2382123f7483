/*
 * Writes timestamped lines to a trace file through a TextWriterTraceListener registered with
 * System.Diagnostics.Trace. WantTracing records the file name and the display levels used by
 * Tools. The file is created only on the first AddMessage, which opens the listener lazily.
 * CloseTracing flushes and releases the listener.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace RalraTor.OrgChart.Tools
{
	public static class Tracer
	{

		static bool _WantTracing = false;
		static string _FileName = string.Empty;
		static string _ApplicationInformation = string.Empty;
		static TextWriterTraceListener _TraceListener = null;

		public static bool TracingOn {
			get { return _WantTracing; }
		}

		// Returns a unique trace filename
		public static string DefaultFileName {
			get { 
				return System.IO.Path.Combine(System.Environment.GetFolderPath(
					   System.Environment.SpecialFolder.ApplicationData),
					   RalraTor.OrgChart.Visio.Resource.AuthorCompany, "OCVLog" + DateTime.Now.Ticks + ".txt");
			}
		}

		// Call with wantTracing=true at program start to turn tracing ON.
		// Do not call with wantTracing=false to turn OFF (If already ON)
		internal static void WantTracing(bool wantTracing, string fileName, Tools.enumErrorLevelToShow errorLevelToShow, Tools.enumTraceLevelToShow traceLevelToShow)
		{
			// Acts only on a change of state, so a second call with true keeps the first file name
			// and levels.
			if (wantTracing != _WantTracing) {
				_WantTracing = wantTracing;
				if (wantTracing) {
					// DefaultFileName builds a new tick-stamped name on each read, so the name is
					// captured here once and reused.
					_FileName = string.IsNullOrEmpty(fileName) ? DefaultFileName : fileName;
					Tools.CurrentErrorLevelToShow = errorLevelToShow;
					Tools.CurrentTraceLevelToShow = traceLevelToShow;
				} else {
					CloseTracing();
				}
			}
		}
		
		private static void setUpTracing()
		{
			// Sets up debug tracing if Tracer.Tracing = True and if tracing hasn't already been set up

			if (_WantTracing && _TraceListener == null) {
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_FileName));
				// File.Create overwrites any existing file at this path.
				Stream stream = System.IO.File.Create(_FileName);
				_TraceListener = new TextWriterTraceListener(stream);
				System.Diagnostics.Trace.Listeners.Add(_TraceListener);

				if (!string.IsNullOrEmpty(_ApplicationInformation)) {
					AddMessage(_ApplicationInformation);
				}
			}
		}

		public static void AddMessage(long startTicks, string message)
		{
			DateTime d = DateTime.Now;
			if (_TraceListener == null) {
				setUpTracing();
			}

			// If tracing is off, setUpTracing leaves the listener null and the message is dropped.
			if (_TraceListener != null) {
				if (startTicks < 0) {
					System.Diagnostics.Trace.WriteLine(string.Format("{0:00}:{1:00}:{2:00}:{3:000}: {4}", d.Hour, d.Minute, d.Second, d.Millisecond, message));
				} else {
					// Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds. A
					// start 15,000,000 ticks earlier prints 1.500 seconds.
					System.Diagnostics.Trace.WriteLine(string.Format("{0:00}:{1:00}:{2:00}:{3:000}: {4}: {5:0.000} seconds", d.Hour, d.Minute, d.Second, d.Millisecond, message, ((d.Ticks - startTicks)/10000000.0)));
				}
				// Flushing after each line puts every message in the file as soon as it is
				// written.
				Trace.Flush();
			}
		}

		public static void AddMessage(string message)
		{
			AddMessage(-1, message);
		}

		public static void CloseTracing()
		{
			if (_TraceListener != null) {
				Trace.Flush();
				_TraceListener.Close();
				_TraceListener = null;
			}
		}

	}
}
