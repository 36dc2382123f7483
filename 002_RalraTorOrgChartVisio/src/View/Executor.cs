/*
 * Runs add-in commands either inline inside one Visio undo scope or alongside a StatusWindow.
 * RunCommand calls the delegate synchronously and closes the undo scope it opened. It reports
 * failures through Tools.HandleError instead of throwing. The shared static ActionCancelled flag
 * decides whether a successful run is committed, and it is cleared afterwards. The private worker
 * path starts a BackgroundWorker whose DoWork only queues the delegate onto the status window's
 * dispatcher, then queues the window's Close once the worker completes.
 */
using System;
using System.Windows;
using System.ComponentModel;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.UI;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.View
{
	public class Executor
	{
		/// <summary>
		/// Hands the layout to the status window and returns true without waiting for it; undoTitle
		/// is not passed on.
		/// </summary>
		public static bool RunLayoutPageCommandWithDialog(OwDocument owdoc, string statusInfo, string undoTitle)
		{
			StatusWindow sw = new StatusWindow();
			sw.StartLayoutPageProcess(owdoc, statusInfo);
	    	
			return true;
		}
		
		public static bool RunCommandWithDialog(Microsoft.Office.Interop.Visio.Application visApp, Action commandProcedure, string statusInfo, string undoTitle)
		{
			StatusWindow sw = new StatusWindow();
			sw.StartProcess(commandProcedure, statusInfo);
	    	
			return true;
		}

		public static bool RunCommand(Microsoft.Office.Interop.Visio.Application visApp, Action commandProcedure, string statusInfo, string undoTitle)
		{
	      	int scopeId;				// Value to be returned when the scope is exited
			// Every change made by commandProcedure lands in this one scope, so the whole command
			// becomes a single undo step.
			scopeId = visApp.BeginUndoScope(undoTitle);
	          
			try
			{
				commandProcedure();
				// Commits unless ActionCancelled was set during the command, in which case Visio
				// discards the changes; the flag is then cleared so the next command starts
				// uncancelled.
				visApp.EndUndoScope(scopeId, !ActionCancelled);
	
				ActionCancelled = false;
				return true;
			}
			catch(Exception ex)
			{
				// Oops. Some problem here
				Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.Executor.RunCommand: " + commandProcedure.Method.Name, ex);
				// The scope is still closed so none is left open; passing true keeps whatever the
				// command changed before it threw.
				visApp.EndUndoScope(scopeId, true);
				return false;
			}
		}

		public static bool ActionCancelled;

		private Microsoft.Office.Interop.Visio.Application _visApp;
		
		private Executor(){}	// Internal use only.

		private static void _runCommand(Microsoft.Office.Interop.Visio.Application visApp, Action commandProcedure, string statusInfo, string undoTitle)
		{
			// Builds an instance bound to visApp only to start the worker process for this one
			// command.
			new Executor(){_visApp = visApp}._startProcess(commandProcedure);
		}
		
		#region BackgroundWorker...
		
		private BackgroundWorker _bw = null;
		private dynamic _sw = null;	// A StatusWindow; typed late so that the class loads where WPF is missing.
		
		private void _startProcess(Action workToDo)
		{
			this._sw = new StatusWindow();

			this._bw = new BackgroundWorker();
			this._bw.WorkerSupportsCancellation = false;	// We use a cancel button instead...
			this._bw.WorkerReportsProgress = true;
			this._bw.DoWork += new DoWorkEventHandler(this._doWork);
			this._bw.ProgressChanged += new ProgressChangedEventHandler(this._progressChanged);
			this._bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this._runWorkerCompleted);

			if(! this._bw.IsBusy)
			{
				this._bw.RunWorkerAsync(workToDo);
				this._sw.Show();
			}
		}

		/// <summary>
		/// Runs on a pool thread but only posts the delegate, so the worker finishes quickly while
		/// the real work waits in the window's dispatcher queue.
		/// </summary>
		private void _doWork(object sender, DoWorkEventArgs e)
		{
			// This is called on the actual dowork thread.
			Action workToDo = e.Argument as Action;

			// the work itself runs once, on the window's (UI) thread
			this._sw.Dispatcher.BeginInvoke(new Action(workToDo), null);
		}

		private void _progressChanged(object sender, ProgressChangedEventArgs e)
		{
		}

		/// <summary>
		/// Close is posted to the same dispatcher at the same default priority, so it is queued
		/// behind the work item posted in _doWork.
		/// </summary>
		private void _runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Restore UI
			this._sw.Dispatcher.BeginInvoke(
				new Action(
					delegate()
					{
						this._sw.Close();
					}),
				null
			);
		}
		
		#endregion
	}
}
