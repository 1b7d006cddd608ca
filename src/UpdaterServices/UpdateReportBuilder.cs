/*
 * Collects the text report of one update run. InitializeNew clears all state and writes a settings
 * header with the update source. PublishMessage appends timestamped lines. PublishProgress tracks
 * percent and downloaded size, and PublishResult keeps the result text. BuildReport appends a
 * statistics block with times, completion, traffic and speed, and returns the whole text. Every
 * public member locks _syncRoot, so these calls may arrive from different threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public class UpdateReportBuilder : IUpdateProgressManagedObserver, IUpdaterReportBuilder
    {
        private readonly StringBuilder _builder = new StringBuilder();
		/// <summary>
		/// Holds the last downloaded size of each finished progress run. Their sum, plus the
		/// current run, is the reported traffic.
		/// </summary>
		private readonly List<long> _statistics = new List<long>(2);
		private string _updateResult = string.Empty;
		private object _syncRoot = new object();
		private DateTime _updateStartTime;
		private int _lastPercent;
		private uint _lastDownloadedSize;

		public void PublishResult(int code, string updateResultText)
        {
            lock (_syncRoot)
            {
                _updateResult = updateResultText;
            }
        }

		public void PublishMessage(int code, string messageText, string param1, string param2)
        {
            lock (_syncRoot)
            {
                _builder.AppendLine(FormatDateTime(DateTime.UtcNow) + "\t" + messageText + " " + param1 + " " + param2);
            }
        }

		public void PublishProgress(int percent, uint downloadedSize, uint downloadSpeed)
        {
            lock (_syncRoot)
            {
                // A drop in percent is taken as the start of a new progress run, so the previous
                // run's last size is kept. Example: 40% at 1000 bytes followed by 10% at 200
                // stores 1000.
                if (percent < _lastPercent)
                    _statistics.Add(_lastDownloadedSize);
                _lastPercent = percent;
                _lastDownloadedSize = downloadedSize;
            }
        }

        public void InitializeNew(UpdateSource updateSource)
        {
            lock (_syncRoot)
            {
                // A user-specified source shows its URI. Any other kind shows a fixed label.
                string updateSourceText = updateSource.UpdateSourceKind == UpdateSourceKind.UserSpecified ? updateSource.UpdateSourceUri : "Daldario Servers";
                _lastPercent = 0;
                _lastDownloadedSize = 0;
                // Clears the statistics and text left by any previous update, so one builder can
                // serve successive updates.
                _statistics.Clear();
                _builder.Clear();
                _builder.AppendLine("; --- Settings ---");
                _builder.AppendLine("; Update sources:");
                _builder.AppendLine("\t" + updateSourceText);
                _builder.AppendLine("; ------------------");
                _updateStartTime = DateTime.UtcNow;
            }
        }

        public string BuildReport()
        {
            lock (_syncRoot)
            {
                // Adds the current run's last size. Example: runs ending at 1000 and 300 bytes
                // over 10 seconds give traffic 1300 and speed 130 B/sec.
                _statistics.Add(_lastDownloadedSize);
                DateTime utcNow = DateTime.UtcNow;
                TimeSpan timeSpent = utcNow - _updateStartTime;
                long trafficSize = _statistics.Sum();
                double speed = trafficSize / timeSpent.TotalSeconds;
                _builder.AppendLine(";  --- Statistics ---");
                _builder.AppendLine("; Time Start:\t" + FormatDateTime(_updateStartTime));
                _builder.AppendLine("; Time Finish:\t" + FormatDateTime(utcNow));
                // The TimeSpan prints in its constant format, for example 00:01:05.
                _builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "; Total time spent:\t{0}", timeSpent));
                _builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "; Completion:\t{0}%", _lastPercent));
                _builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "; Estimated traffic size={0}", trafficSize));
                _builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "; Speed:\t{0} B/sec", speed));
                _builder.AppendLine("; " + _updateResult);
                _builder.AppendLine(";  ------------------");
                // Returns the accumulated text: the settings header, every published message, then
                // this statistics block.
                return _builder.ToString();
            }
        }

        /// <summary>
        /// 24-hour timestamps in the invariant culture. Every caller here passes UTC values.
        /// </summary>
        private string FormatDateTime(DateTime dateTime)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", dateTime);
        }
    }
}
