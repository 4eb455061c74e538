/*
 * Stand-in for the updater library's event argument types, enums, delegates and exceptions, as the
 * program's Updater uses them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.Controller
{
    public delegate void CheckForUpdateCompletedEventHandler(object sender, CheckForUpdateCompletedEventArgs e);
    public delegate void DownloadUpdateProgressChangedEventHandler(object sender, DownloadUpdateProgressChangedEventArgs e);
    public delegate void UpdateFoundEventHandler(object sender, UpdateFoundEventArgs e);
    public delegate void UpdateStartingEventHandler(object sender, UpdateStartingEventArgs e);

    /// <summary>
    /// Result is true when an update was found and selected.
    /// </summary>
    public class CheckForUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly bool mResult;

        public CheckForUpdateCompletedEventArgs(bool result, Exception error, bool cancelled)
            : base(error, cancelled, null)
        {
            mResult = result;
        }

        public bool Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return mResult;
            }
        }
    }

    public class DownloadUpdateProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public DownloadUpdateProgressChangedEventArgs(int progressPercentage, long downloadedBytes)
            : base(progressPercentage, null)
        {
            DownloadedBytes = downloadedBytes;
        }

        public long DownloadedBytes { get; private set; }
    }

    /// <summary>
    /// Raised when the feed lists updates newer than the installed version; a handler may change
    /// SelectedUpdate, or set it to null to take none.
    /// </summary>
    public class UpdateFoundEventArgs : EventArgs
    {
        public UpdateFoundEventArgs(IList<UpdateInformation> availableUpdates, UpdateInformation selectedUpdate)
        {
            AvailableUpdates = availableUpdates;
            SelectedUpdate = selectedUpdate;
        }

        public IList<UpdateInformation> AvailableUpdates { get; private set; }

        public UpdateInformation SelectedUpdate { get; set; }
    }

    public class UpdateStartingEventArgs : EventArgs
    {
        public UpdateStartingEventArgs()
        {
            Response = UpdateStartingResponse.Continue;
        }

        public UpdateStartingResponse Response { get; set; }
    }

    public enum UpdateStartingResponse
    {
        Continue,
        UserAborted
    }

    public enum ApplyUpdateOptions
    {
        None,
        PromptForPermission
    }

    public enum UpdateElevationType
    {
        None,
        AutoElevate
    }

    [Serializable]
    public class UpdateException : Exception
    {
        public UpdateException(string message) : base(message) { }
        public UpdateException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Thrown by ApplyUpdate when the running program refuses to shut down for the update.
    /// </summary>
    [Serializable]
    public class InstanceShutdownException : UpdateException
    {
        public InstanceShutdownException(string message) : base(message) { }
    }
}
