/*
 * Holds shared error and trace reporting plus small helpers. The HandleError overloads reduce an
 * exception or message to one string. That string is shown in a message box and passed to Tracer
 * only when its level passes CurrentErrorLevelToShow. TraceMessage filters against
 * CurrentTraceLevelToShow the same way. Both levels start at None, so nothing is shown or traced
 * through them until Tracer.WantTracing(true, ...) assigns them. The other helpers build temporary
 * file paths, read embedded resource text and trim WBS numbers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace RalraTor.OrgChart.Tools
{
	public class Tools
	{
		internal static enumErrorLevelToShow CurrentErrorLevelToShow = enumErrorLevelToShow.None;
		internal static enumTraceLevelToShow CurrentTraceLevelToShow = enumTraceLevelToShow.None;

		public const int NullNumberValue = -999;
		internal const string Delimiter = "|~|";

		internal static string ErrorMessageCaption = "Error";

		internal enum enumErrorLevel
		{
			Information = 1,
			Warning = 2,
			Critical = 3
		}

		internal enum enumErrorLevelToShow
		{
			All = 1,
			CriticalAndWarning = 2,
			CriticalOnly = 3,
			None = 99
		}

		internal enum enumTraceLevel
		{
			Detailed = 1,
			HighLevel = 2
		}

		internal enum enumTraceLevelToShow
		{
			All = 1,
			HighLevelOnly = 2,
			None = 99
		}

		#region Error handling

		/// <summary>
		/// Takes the message from the innermost exception. When showCallStack is set, it appends
		/// the stack trace of the exception passed in, not the inner one.
		/// </summary>
		internal static void HandleError(enumErrorLevel errorLevel, string callingFunction, Exception ex, bool showCallStack)
		{
			Exception inner = ex;
			while (!(inner.InnerException == null)) {
                inner = inner.InnerException;
            }

			string message = inner.Message;
			if (showCallStack) {
                message = message + "\n" + ex.StackTrace;
            }

			HandleError(errorLevel, callingFunction, message);
		}

		internal static void HandleError(enumErrorLevel errorLevel, string callingFunction, Exception ex)
		{
			HandleError(errorLevel, callingFunction, ex, false);
		}

		internal static void HandleError(enumErrorLevel errorLevel, string callingFunction, string errorMessage)
		{
			HandleError(errorLevel, "Error in " + callingFunction + ": " + errorMessage);
		}

		internal static void HandleError(enumErrorLevel errorLevel, string errorMessage)
		{
			// All shows every level, CriticalAndWarning drops Information, and CriticalOnly keeps
			// only Critical. None matches no branch, so nothing is shown. The trace entry is
			// written only for messages that pass this filter.
			if (CurrentErrorLevelToShow == enumErrorLevelToShow.All || (CurrentErrorLevelToShow == enumErrorLevelToShow.CriticalAndWarning && errorLevel != enumErrorLevel.Information) || (CurrentErrorLevelToShow == enumErrorLevelToShow.CriticalOnly && errorLevel == enumErrorLevel.Critical)) {
				string message = errorMessage;
				MessageBox.Show(message, ErrorMessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				Tracer.AddMessage(string.Format("ERROR: {0}", message));
			}
		}

		#endregion

		#region Others, alphabetical

		internal static void NotImplemented(string functionName)
		{
			MessageBox.Show(functionName + " not implemented");
		}

		public static string TemporaryFileName(string fileName, string extension)
		{
			//Creates, but does not store, a temporary file name

			string defaultExtension = "tmp";
			string tempFolder = System.IO.Path.GetTempPath();
			string testFileName = "tmp" + DateTime.Now.Ticks;
			string tempFullName = System.IO.Path.Combine(tempFolder, testFileName + "." + defaultExtension);

			// With neither argument, the result stays tmp<ticks>.tmp in the temp folder. With only
			// an extension, it is tmp<ticks> plus that extension without any leading dot. With a
			// file name, the loop below picks a name not yet on disk.
			if (!string.IsNullOrEmpty(fileName) || !string.IsNullOrEmpty(extension)) {
				if (string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(extension)) {
					string res = extension;
					if (res.StartsWith(".")) {
						res = res.Substring(1);
					}
					tempFullName = System.IO.Path.Combine(tempFolder, testFileName + "." + res);
				} else {
					string res = string.IsNullOrEmpty(extension) ? defaultExtension : extension;
					if (res.StartsWith(".")) {
						res = res.Substring(1);
					}

					int ctr = 0;
					string additional = string.Empty;
					// Tries the bare name first, then the suffixes _001, _002 and so on. For
					// fileName "report" and extension ".csv", an existing report.csv gives
					// report_001.csv. The file itself is never created.
					while (true) {
						tempFullName = System.IO.Path.Combine(tempFolder, fileName + additional + "." + res);
						if (!File.Exists(tempFullName)) {
							break;
						}
						ctr = ctr + 1;
						additional = string.Format("_{0:000}", ctr);
					}
				}
			}

			return tempFullName;
		}

        internal static string GetResourceText(string resourceName)
		{
			// Reads internal resource by name and returns text

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			string[] resourceList = assembly.GetManifestResourceNames();

			for (int i = 0; i < resourceList.Length; i++) {
				// Names are matched case-insensitively, and the first match is read whole. Null
				// comes back when no resource name matches.
				if (string.Compare(resourceName, resourceList[i], StringComparison.OrdinalIgnoreCase) == 0) {
					using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resourceList[i]))) {
						if (reader != null) {
							return reader.ReadToEnd();
						}
					}
				}
			}

			return null;
		}

		internal static void TraceMessage(enumTraceLevel messageLevel, string traceMessage)
		{
			// HighLevelOnly lets only HighLevel messages through, and None lets nothing through.
			if (CurrentTraceLevelToShow == enumTraceLevelToShow.All || (CurrentTraceLevelToShow == enumTraceLevelToShow.HighLevelOnly && messageLevel == enumTraceLevel.HighLevel)) {
				Tracer.AddMessage(traceMessage);
			}
		}

		internal static string WBS_GetParent(string thisWBS)
		{
			//Gets the WBS Number for the parent. e.g Sent in 5.3.2 returns 5.3

			string res = string.Empty;
			// Cuts at the last dot: 5.3.2 gives 5.3, and a number with no dot, such as 5, gives an
			// empty string.
			int iPos = thisWBS.LastIndexOf('.');

			if (iPos < 0) {
				res = string.Empty;
			} else {
				res = thisWBS.Substring(0, iPos);
			}

			return res;
		}

		#endregion
	}
}
