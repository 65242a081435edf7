/*
 * Drives a custom installer bootstrapper on the WiX Burn engine. Run starts detection, then polls
 * for up to thirty seconds until the view model's IsDetectComplete turns true or the model's
 * result stops being None or Ok. It then validates the machine before showing the window and
 * pumping the dispatcher. Failures go through HandleError, which shows at most one error box and
 * shuts the dispatcher down. Run ends by passing the model's result to Engine.Quit. The static
 * Model, View and Dispatcher are assigned in Run and used by the static planning, closing and
 * logging helpers, so those helpers depend on Run having set them first.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using GardeLix.Model;
using GardeLix.Resources;
using GardeLix.ViewModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace GardeLix
{
	public class VBA : BootstrapperApplication
	{
		/// <summary>
		/// Upper bound, in seconds, on the polling loop in Run, which follows a fixed two-second
		/// sleep, so detection gets about 32 seconds in all.
		/// </summary>
		private const int MAX_WAIT_TIME = 30;
		/// <summary>
		/// Set once an error box has been shown or the user declined to continue, so HandleError
		/// shows no second box.
		/// </summary>
		private static bool errorMsgShownBefore = false;
		public static BAModel Model
		{
			get;
			private set;
		}

		public static MainWindow View
		{
			get;
			private set;
		}

		public static Dispatcher Dispatcher
		{
			get;
			private set;
		}

		protected override void Run()
		{
			Engine.Log(LogLevel.Standard, "[s]:[VBA] Launching customized Melnolia bootstrapper.");
			// Captured here so later Invoke calls marshal onto this thread, which Dispatcher.Run
			// pumps below.
			Dispatcher = Dispatcher.CurrentDispatcher;
			// Must be assigned before the logging calls below, since every logging helper goes
			// through Model.Engine.
			Model = new BAModel(this);
			MainViewModel viewModel = new MainViewModel();

			LogVerbose("[VBA] Start to detect");
			Engine.Detect();
			Thread.Sleep(2000);

			// The condition is checked before each one-second sleep, so the loop ends early once
			// detection completes or the result turns bad.
			for (int wSec = 1; wSec <= MAX_WAIT_TIME && (viewModel.IsDetectComplete == false && this.IsResultOk()); wSec++)
			{
				LogVerbose(string.Format("[VBA] Detecting system for {0} second(s)", wSec));
				Thread.Sleep(1000);
			}

			// Validation runs only after detection finished; if it sets the result to Cancel, the
			// next branch handles it.
			if (viewModel.IsDetectComplete && this.ValidateInitialState())
			{
				if (Model.Display == Display.Full || Model.Display == Display.Passive)
				{
					LogVerbose("[VBA] Running in UI mode:" + Model.Display);
					View = new MainWindow(viewModel);
					View.Show();
				}

				// Blocks pumping messages until InvokeShutdown is called, for example by
				// HandleError; in other display modes no window is shown but the loop still runs.
				Dispatcher.Run();
			}
			else if (!this.IsResultOk())
			{

				// Falls back to the default text when the model's message is empty or only
				// whitespace.
				string message = string.IsNullOrEmpty(Model.Message.Trim()) ? Strings.InstallationErrorDefaultMsg : Model.Message;
				HandleError(message);

			}
			else if (!viewModel.IsDetectComplete)
			{
				HandleError(Strings.DetectionFailedHelpMsg);
			}
			else
			{
				HandleError(Strings.InstallationErrorDefaultMsg);
			}

			LogStandard("[VBA] Engin shutdown.");
			// None and Ok both exit with 0; any other result is cast to its integer value as the
			// exit code.
			if (Model.Result == Result.None || Model.Result == Result.Ok)
			{
				Engine.Quit(0);
			}
			else
			{
				Engine.Quit((int)Model.Result);
			}
		}

		/// <summary>
		/// Shows msg in an error box only on the first call and only in Full or Passive display,
		/// but always shuts the dispatcher down and logs msg.
		/// </summary>
		private static void HandleError(string msg)
		{
			if (false == errorMsgShownBefore)
			{
				errorMsgShownBefore = true;
				if (Display.Full == Model.Display || Display.Passive == Model.Display)
				{
					Model.Engine.CloseSplashScreen();
					// Invoke runs the box on the dispatcher thread and waits until it is
					// dismissed.
					Dispatcher.Invoke(new Action(() =>
						{
							MessageBox.Show(msg, Strings.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
						}));

				}
			}
			Dispatcher.InvokeShutdown();
			LogStandard("[VBA] " + msg);
		}

		private bool IsResultOk()
		{
			return Model.Result == Result.None || Model.Result == Result.Ok;
		}

		/// <summary>
		/// Throws when the engine has no numeric variable of that name instead of returning a
		/// default.
		/// </summary>
		private long GetNumericVariable(string name)
		{
			if (!Model.Engine.NumericVariables.Contains(name))
			{
				throw new Exception(string.Format(Strings.CodingError, "variable name", name));
			}
			return Model.Engine.NumericVariables[name];
		}

		/// <summary>
		/// A missing variable is read as 0, so an absent variable and a zero value both mean not
		/// present.
		/// </summary>
		private bool isCompExist(string name)
		{
			long val = 0;
			try
			{
				val = GetNumericVariable(name);
			}
			catch
			{
				val = 0;
			}

			return val != 0;
		}

		private bool IsSDKMissing(string ver)
		{
			bool missing = false;
			// Missing only when VS<ver>DEVENV is nonzero and VS<ver> is zero or absent; for ver
			// 2010 it checks VS2010DEVENV and VS2010.
			if (isCompExist("VS" + ver + "DEVENV") && !isCompExist("VS" + ver))
			{
				missing = true;
			}
			return missing;
		}

		private bool ValidateInitialState()
		{
			// Short-circuits, so the SDK check and its prompt run only when no old installer was
			// found.
			return ValidateOldInstaller() && ValidateVSSDK();
		}

		private bool ValidateOldInstaller()
		{
			// Any of the four variables being nonzero sets the result to Cancel, which sends Run
			// into its error branch.
			if (Engine.NumericVariables["OldADOInstaller32"] != 0
				|| Engine.NumericVariables["OldADOInstaller64"] != 0
				|| Engine.NumericVariables["OldODBCInstaller32"] != 0
				|| Engine.NumericVariables["OldODBCInstaller64"] != 0)
			{
				LogStandard("[VBA] Older Installer exists. Need to uninstall them before install with this installer.");
				Model.SetResult(Result.Cancel, "You already have the DRARORO Melnolia Components installed on your system from a previous installer. Please remove it, and then install using this installer.");
				return false;
			}

			LogVerbose("[VBA] There is no older installer detected. Continue.");
			return true;
		}

		//Warn when a Visual Studio SDK is missing and let the user decide whether to continue
		private bool ValidateVSSDK()
		{
			string[] versions = { "2008", "2010", "2012", "2013" };
			List<string> missList = new List<string>(versions.Length);
			foreach (string ver in versions)
			{
				if (IsSDKMissing(ver))
				{
					missList.Add(ver);
				}
			}

			string msg = string.Empty;
			if (missList.Count > 0)
			{
				StringBuilder strBldr = new StringBuilder();
				strBldr.Append("Visual Studio SDK for ");
				strBldr.Append(missList[0]);
				// Builds an English list: one version gives "2008", two give "2008 and 2010", and
				// three give "2008, 2010, and 2012".
				for (int i = 1; i < missList.Count; i++)
				{
					if (missList.Count > 2)
					{
						strBldr.Append(", ");
					}
					else
					{
						strBldr.Append(" ");
					}

					if (i == missList.Count - 1)
					{
						strBldr.Append("and ");
					}

					strBldr.Append(missList[i]);
				}

				if (missList.Count == 1)
				{
					strBldr.Append(" is");
				}
				else
				{
					strBldr.Append(" are");
				}
				strBldr.Append(" missing. ");
				strBldr.Append(Strings.VisualStudioSDKMissing);

				msg = strBldr.ToString();
			}

			// Defaults to Yes, so other display modes and the case with nothing missing both
			// continue without asking.
			MessageBoxResult ret = MessageBoxResult.Yes;
			// The plugin may be installed only when no SDK is missing, which is exactly when msg
			// is empty.
			Model.canInstallVSPlugin = string.IsNullOrEmpty(msg);
			if (Display.Full == Model.Display || Display.Passive == Model.Display)
			{
				if (!Model.canInstallVSPlugin)
				{
					Dispatcher.Invoke(new Action(() =>
						{
							ret = MessageBox.Show(msg, Strings.MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
						}));

				}

				if (MessageBoxResult.No == ret)
				{
					// Records the refusal as already reported so HandleError shows no second box.
					errorMsgShownBefore = true;
				}
			}

			if (MessageBoxResult.Yes == ret)
			{
				LogVerbose("[VBA] Missing detected, but user choose to continue.");
				Model.SetResult(Result.Ok);
				return true;
			}
			else
			{
				LogVerbose("[VBA] Missing detected, wish not to continue.");
				Model.SetResult(Result.Cancel, "Setup is interrupted by user.");
				return false;
			}
		}

		/// <summary>
		/// Nonnegative status codes count as success and negative ones as failure.
		/// </summary>
		public static bool Succeeded(int status)
		{
			return status >= 0;
		}

		public static void Plan(LaunchAction planAction)
		{
			//Double check planAction. Also ensure all packages are selected.
			if (Model.PackageSelection.SelectedPackages.Count == 0)
			{
				// With nothing selected, a Repair or Modify becomes an Install of every package;
				// other actions pass through unchanged.
				if (planAction == LaunchAction.Repair || planAction == LaunchAction.Modify)
				{
					planAction = LaunchAction.Install;
					Model.PackageSelection.SelectAllPackage();
				}
			}

			Model.PlannedAction = planAction;
			Model.Engine.Plan(Model.PlannedAction);
		}

		public static void Close()
		{
			Model.OrderedClose = true;
			if (null != View)
			{
				View.Close();
			}
		}

		public static void PlanLayout()
		{
			// Without a layout directory on the command line, planning starts from the current
			// directory; Full display lets the user pick a folder, and cancelling the picker
			// closes the window instead of planning.
			if (string.IsNullOrEmpty(Model.Command.LayoutDirectory))
			{
				Model.LayoutDirectory = Directory.GetCurrentDirectory();
				if (Model.Display == Display.Full)
				{
					Dispatcher.Invoke(new Action(() =>
						{
							System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
							dlg.RootFolder = Environment.SpecialFolder.MyComputer;
							dlg.SelectedPath = Model.LayoutDirectory;

							System.Windows.Forms.DialogResult ret = dlg.ShowDialog();

							if (System.Windows.Forms.DialogResult.OK == ret)
							{
								Model.LayoutDirectory = dlg.SelectedPath;
								Plan(Model.LaunchInAction);
							}
							else
							{
								Close();
							}
						}));
				}
				else
				{
					Plan(Model.LaunchInAction);
				}
			}
			else
			{
				Model.LayoutDirectory = Model.Command.LayoutDirectory;
				Plan(Model.LaunchInAction);
			}
		}

		/// <summary>
		/// Log a debugging message.
		/// </summary>
		/// <param name="msg">Message to log.</param>
		[DebuggerStepThrough]
		[Conditional("DEBUG")]
		public static void LogDebug(string msg)
		{
			// The Conditional attribute removes this method's calls from builds without DEBUG.
			Log(LogLevel.Verbose, "[d]:" + msg);
		}

		/// <summary>
		/// Log a verbose message.
		/// </summary>
		/// <param name="msg">Message to log.</param>
		[DebuggerStepThrough]
		public static void LogVerbose(string msg)
		{
			Log(LogLevel.Verbose, "[v]:" + msg);
		}

		/// <summary>
		/// Log a message.
		/// </summary>
		/// <param name="msg">Message to log.</param>
		[DebuggerStepThrough]
		public static void LogStandard(string msg)
		{
			Log(LogLevel.Standard, "[s]:" + msg);
		}

		/// <summary>
		/// Log a message.
		/// </summary>
		/// <param name="level">Level to log message at.</param>
		/// <param name="msg">Message to log.</param>
		[DebuggerStepThrough]
		public static void Log(LogLevel level, string msg)
		{
			Model.Engine.Log(level, String.Format("{0}", msg));
		}
	}
}
