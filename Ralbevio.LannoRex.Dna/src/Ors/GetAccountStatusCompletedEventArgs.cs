/*
 * Carries the outcome of an asynchronous account status request to its completion handler. It
 * holds the returned status object, while the error, cancellation flag and user state are kept by
 * AsyncCompletedEventArgs.
 */
namespace Ralbevio.LannoRex.Dna.Ors {
    using System;


    /// <summary> Passed to <see cref="AccountServiceClient.GetAccountStatusAsync">GetAccountStatus</see>. </summary>
    public class GetAccountStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private OrsAccountStatus mResult;
        /// <summary> Represents an "OrsAccountStatus" object returned by <see cref="AccountServiceClient.GetAccountStatusAsync">GetAccountStatus</see>. </summary>
        public GetAccountStatusCompletedEventArgs(OrsAccountStatus result, System.Exception error, bool cancelled, object userState) : 
                base(error, cancelled, userState) {
            this.mResult = result;
        }

        /// <summary> Represents an "OrsAccountStatus" object returned by <see cref="AccountServiceClient.GetAccountStatusAsync">GetAccountStatus</see>. </summary>
        public OrsAccountStatus Result {
            // Returns the stored status without calling RaiseExceptionIfNecessary, so it can be
            // read even when Error is set or the call was cancelled.
            get {
                return mResult;
            }
        }
    }
}
