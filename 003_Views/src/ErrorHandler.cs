using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace FilePort.Core.Helpers
{
    static class ErrorHandler
    {
        /// <summary>
        /// Reports an exception.
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <param name="log"><c>true</c> to write the exception to the trace log</param>
        /// <param name="show"><c>true</c> to show its message to the user as well</param>
        public static void HandleException(Exception ex, bool log, bool show)
        {
            if (log)
            {
                Trace.TraceError(ex.ToString());
            }
            if (show)
            {
                ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Kept apart, and never inlined, so that the log-only path loads no WPF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowMessage(string message)
        {
            System.Windows.MessageBox.Show(message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
