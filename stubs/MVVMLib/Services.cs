// Stand-in for MVVMLib.Services, the maker's MVVM helper library that can't be had here:
// the status bar text, the build log, and the licence check (which always refuses, see below).
using System;
using System.IO;
using System.Text;
using MVVMLib.Core;

namespace MVVMLib.Services
{
    /// <summary>
    /// Text and type ("status", "warning" or "error") shown in the main window's status bar.
    /// </summary>
    public class StatusBar : ObservableObject
    {
        public string text { get; private set; } = "";
        public string type { get; private set; } = "status";

        public void Set(string Text, string Type)
        {
            text = Text;
            type = Type;
            RaisePropertyChanged(nameof(text));
            RaisePropertyChanged(nameof(type));
        }
    }

    /// <summary>
    /// The log of one build. Entries may arrive from the build's worker thread.
    /// </summary>
    public class LogFileController : ObservableObject
    {
        private readonly object sync = new object();
        private readonly StringBuilder log = new StringBuilder();
        private bool lineOpen;

        public LogFileController(string projectName)
        {
            this.projectName = projectName;
        }

        public string projectName { get; }

        public string text
        {
            get { lock (sync) return log.ToString(); }
        }

        /// <summary>
        /// keepLineOpen leaves the line for the next entry to finish, as "Awaiting permission..."
        /// is finished by "Permission granted"; timeStamp puts the time before an entry that
        /// starts a line.
        /// </summary>
        public void Add(string message, bool keepLineOpen = false, bool timeStamp = true)
        {
            lock (sync)
            {
                if (!lineOpen && timeStamp)
                    log.Append(DateTime.Now.ToString("HH:mm:ss")).Append("  ");
                log.Append(message);
                if (!keepLineOpen)
                    log.AppendLine();
                lineOpen = keepLineOpen;
            }
            RaisePropertyChanged(nameof(text));
        }

        public void AddWithEndOfSection(string message)
        {
            Add(message);
            Add(new string('-', 60), false, false);
        }

        /// <summary>
        /// Writes the log so far to name.log in the folder given.
        /// </summary>
        public void CreateLogFile(string name, string path)
        {
            File.WriteAllText(Path.Combine(path, name + ".log"), text);
        }
    }

    /// <summary>
    /// Stand-in for the licence check, whose activation service can't be had here: it always
    /// refuses. Nothing is registered, no code is sent and no code matches.
    /// </summary>
    public class SoftwareRegistration
    {
        public SoftwareRegistration(string productName, string version)
        {
            this.productName = productName;
            this.version = version;
        }

        public string productName { get; }
        public string version { get; }

        public bool CheckSoftwareRegistration() => false;

        public bool SendEmailActivationCode(string email) => false;

        public bool CheckActivationCodeMatchesEmail(string email, string code) => false;

        public void SetActivationRegistryKeys()
        {
        }
    }
}
