/*
 * Wraps another IGuiRunnerCallback and forwards each event to it, so that a missing or throwing
 * callback never interrupts the code raising the event. Every method checks the wrapped reference
 * for null, calls the same method with the same arguments, and catches any exception, logging it
 * through the shared class logger instead of rethrowing it. The two methods that return a value
 * give back a fixed fallback when there is no callback or it throws: -1 for OnOpenDefect and null
 * for OnBeforeRecording. The wrapped callback is set only in the constructor and no other state is
 * kept, so the methods need no particular call order.
 */
using NLog;
using WeltaRa.Api.Ifc;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using System;
using System.Collections.Generic;




namespace WeltaRa.Api.Impl
{
	public class SafeGuiCallbackInvoker : IGuiRunnerCallback
	{
		/// <summary>
		/// Static, so one logger is shared by every wrapper instance; each swallowed exception is
		/// written here at error level together with the exception object.
		/// </summary>
		public static Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Assigned only in the constructor and may be null; every method tests it before
		/// forwarding.
		/// </summary>
		private IGuiRunnerCallback _callback;
		
		/// <summary>
		/// A null callback is accepted rather than rejected, which turns every event into a no-op
		/// that returns the fallback value where a result is expected.
		/// </summary>
		public SafeGuiCallbackInvoker(IGuiRunnerCallback callback)
		{
			this._callback=callback;
		}
		
		

		
		
		#region IGuiRunnerCallback Members

		public void OnInitStarted(IGuiInitializerContext context)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnInitStarted(context);
				}
			}
			catch (Exception e)
			{
				// The exception is logged and dropped, so the caller of OnInitStarted returns
				// normally even when the wrapped handler fails; the same pattern repeats in every
				// method below.
				Logger.ErrorException("error while calling callback onInitStarted",e);
			}
		}

		public void OnShowStartupForm(IGuiInitializerContext context)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnShowStartupForm(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onShowStartupForm", e);
			}
		}

		public void OnInitFailed(IGuiInitializerContext context)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnInitFailed(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onInitFailed", e);
			}
		}

		public void OnTerminateGui(IGuiInitializerContext context)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnTerminateGui(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onTerminateGui", e);
			}
		}

		public void OnTerminateBackground(IGuiInitializerContext context)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnTerminateBackground(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onTerminateBackground", e);
			}
		}

		public void OnSaveStarted(IGuiInitializerContext context, String testName)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnSaveStarted(context, testName);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onSaveStarted", e);
			}
		}

		public void OnSaveFinished(IGuiInitializerContext context, int ticketId, int testScenarioId, int taskId)
		{
			try
			{
				if (_callback!=null)
				{
					this._callback.OnSaveFinished(context, ticketId, testScenarioId, taskId);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onSaveFinished", e);
			}
		}

		public int OnOpenDefect(IGuiInitializerContext context, DefectData defect, LaunchMode launchMode)
		{
			// Starts at -1 and is only overwritten by a successful call, so -1 comes back both
			// when no callback is set and when it throws, and a caller cannot tell those apart
			// from a callback that itself returns -1.
			int result = -1;

			try
			{
				if (_callback != null)
				{
					result = this._callback.OnOpenDefect(context, defect, launchMode);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callbackonOpenDefect onOpenDefect", e);
			}

			return result;
		}

		public void OnUploadScreenshotFinished(IGuiInitializerContext context)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnUploadScreenshotFinished(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onUploadScreenshotFinished", e);
			}
		}

		public void OnRecordingFailed(IGuiInitializerContext context, RecorderFailureReason failureReason, string message)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnRecordingFailed(context, failureReason, message);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback onRecordingFailed", e);
			}
		}

		public void OnWaitingForUserInput(IGuiInitializerContext context)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnWaitingForUserInput(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback OnWaitingForUserInput", e);
			}
		}

		public void OnUserInputReceived(IGuiInitializerContext context)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnUserInputReceived(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback OnUserInputReceived", e);
			}
		}

		public void OnRecordingStarted(IGuiInitializerContext context)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnRecordingStarted(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback OnRecordingStarted", e);
			}
		}

		public void OnRecordingStopped(IGuiInitializerContext context)
		{
			try
			{
				if (_callback != null)
				{
					this._callback.OnRecordingStopped(context);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback OnRecordingStopped", e);
			}
		}

		public WeltaRa.WebSite.WebApplicationDetails OnBeforeRecording(IGuiInitializerContext context, List<WeltaRa.WebSite.WebApplicationDetails> oracleAppplicationDetails)
		{
			try
			{
				if (_callback != null)
				{
					// Returning from inside the try passes the callback's own result straight
					// through, including a null it may return; control reaches the final return
					// only when the callback is null or the call threw.
					return this._callback.OnBeforeRecording(context, oracleAppplicationDetails);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorException("error while calling callback OnBeforeRecording", e);
			}

			// For example, if the wrapped callback throws, the exception is logged in the catch
			// above and null is returned here, just as when no callback was supplied.
			return null;
		}

		#endregion
	}
}
