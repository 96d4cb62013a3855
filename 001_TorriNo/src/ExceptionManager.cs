/*
 * Reports an exception by showing an ExceptionReporter built from it and the settings as a modal
 * dialog, then disposes the reporter.
 */
using System;

namespace TorriNo
{
    public class ExceptionManager
    {
        public void ProcessError(Exception exception, AppSettings appSettings)
        {
            using (var reporter = new ExceptionReporter(appSettings, exception))
            {
                reporter.ShowDialog();
            }
        }
    }
}
