/*
 * The steps of the update cycle run by Updater; its Status moves through them and StatusText maps
 * each to its Updater_Status_* text.
 */
namespace Ralbevio.LannoRex.Dna
{
    internal enum UpdateStatus
    {
        Idle,
        Checking,
        NoUpdate,
        UpdateAvailableForDownload,
        Downloading,
        DownloadPaused,
        ReadyToApply,
        ApplyUpdateInitiated,
        Error
    }
}
