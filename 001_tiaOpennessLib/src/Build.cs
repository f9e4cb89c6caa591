/*
 * Tracks one build's progress and state so bound views can follow it. The constructor fills a
 * fixed, ordered table of named stages, each with a progress percentage and an optional log
 * message. Update looks up a stage by name, reports its percentage through the background worker,
 * copies it into the observable progress property and logs the message. SetState records the new
 * state, writes the status bar text, and sets the retry and completion flags.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using MVVMLib.Core;
using MVVMLib.Services;

namespace tiaOpennessLib
{
	public class Build : ObservableObject
	{
		private int _progress;
		private bool _isComplete;

		public enum BuildState
		{
			NotStarted,
			Building,
			WaitingForPermission,
			WaitingForUserInput,
			Cancelled,
			Failed,
			Complete
		}

		/// <summary>
		/// Stages are found by name, so a duplicate name would always resolve to its first entry.
		/// </summary>
		private IList<BuildStage> buildStages = new List<BuildStage>();
		public BackgroundWorker bgWorker { get; } = new BackgroundWorker();

		public Build(string projectName)
		{
			SetBuildStages();
			log = new LogFileController(projectName);
		}

		/// <summary>
		/// Percentages go from 5 at "start" to 100 at "dispose tia". Stages created without a
		/// message log nothing when they are reached.
		/// </summary>
		private void SetBuildStages()
		{
			buildStages.Add(new BuildStage("start", 5));
			buildStages.Add(new BuildStage("create tia", 20, "TIA Portal instance created"));
			buildStages.Add(new BuildStage("create project", 35, "Project created"));
			buildStages.Add(new BuildStage("create plc", 60, "PLC created"));
			buildStages.Add(new BuildStage("create s120", 70, "S120 drive systems created"));
			buildStages.Add(new BuildStage("create v90", 70, "V90 drive systems created"));
			buildStages.Add(new BuildStage("network devices", 75, "Networking complete"));
			buildStages.Add(new BuildStage("create technology objects", 90, "Technology objects created"));
			buildStages.Add(new BuildStage("configure technology objects", 96, "Technology objects configured"));
			buildStages.Add(new BuildStage("create TO function blocks", 97, "Function blocks for technology objects created"));
			buildStages.Add(new BuildStage("configure drive gsd", 96, "Drive GSDs configured"));
			buildStages.Add(new BuildStage("create function blocks", 97, "Control function blocks created"));
			buildStages.Add(new BuildStage("save project", 98, "Project saved"));			
			buildStages.Add(new BuildStage("close project", 99, "Project closed"));
			buildStages.Add(new BuildStage("dispose tia", 100, "TIA Portal instance disposed"));
		}

		/// <summary>
		/// Matches the name exactly and is case-sensitive; returns null when no stage has that
		/// name.
		/// </summary>
		public BuildStage GetBuildStage(string name)
		{
			return buildStages.FirstOrDefault(x=>x.name==name);
		}

		/// <summary>
		/// The name must match a stage, because the result is used without a null check. Example:
		/// "create plc" reports 60, sets progress to 60 and logs "PLC created". "start" reports 5
		/// and logs nothing, because its message is empty.
		/// </summary>
		public void Update(string buildStageName)
		{
			var buildStage = GetBuildStage(buildStageName);

			bgWorker.ReportProgress(buildStage.progress);
			this.progress = buildStage.progress;

			if(!string.IsNullOrEmpty(buildStage.successMessage))
				log.Add(buildStage.successMessage, false, false);				
		}

		public LogFileController log { get; }

		public BuildState buildState { get; set; } = BuildState.NotStarted;

		private bool _retryAvailable;

		/// <summary>
		/// The setters of progress, isComplete and retryAvailable raise PropertyChanged only when
		/// the value actually changes.
		/// </summary>
		public int progress
		{
			get
			{
				return _progress;
			}
			set
			{
				if (_progress == value) return;
				_progress = value;
				RaisePropertyChanged(nameof(progress));
			}
		}

		public bool isComplete
		{
			get
			{
				return _isComplete;
			}
			set
			{
				if (_isComplete == value) return;
				_isComplete = value;
				RaisePropertyChanged(nameof(isComplete));
			}
		}

		public bool retryAvailable
		{
			get
			{
				return _retryAvailable;
			}
			set
			{
				if (_retryAvailable == value) return;
				_retryAvailable = value;
				RaisePropertyChanged(nameof(retryAvailable));
			}
		}

		/// <summary>
		/// The property is assigned first so that the switch reads the new state. retryAvailable is
		/// cleared for NotStarted and Building, set for Cancelled, and left as it was for every
		/// other state. isComplete is only ever set to true here and is never cleared. The second
		/// argument to statusBar.Set is "status", "warning" or "error".
		/// </summary>
		public void SetState(BuildState BuildState, StatusBar statusBar)
		{
			buildState = BuildState;

			switch (buildState)
			{
				case BuildState.NotStarted:
					retryAvailable = false;
					statusBar.Set("","status");
				break;
				case BuildState.Building:
					retryAvailable = false;
					statusBar.Set("Building...","status");
				break;
				case BuildState.Complete:					
					isComplete = true;
					statusBar.Set("Build complete","status");
				break;
				case BuildState.WaitingForPermission:
					statusBar.Set("Awaiting permission from TIA Portal... ", "warning");				
				break;
				case BuildState.WaitingForUserInput:
					statusBar.Set("Awaiting input from user... ", "warning");
				break;
				case BuildState.Cancelled:
					retryAvailable = true;
					statusBar.Set("Build cancelled", "warning");
				break;
				case BuildState.Failed:
					statusBar.Set("Build failed", "error");
				break;
				default:
					statusBar.Set("Unknown build state", "error");
				break;
			}		
		}
	}
}
