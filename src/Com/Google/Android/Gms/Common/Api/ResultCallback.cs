namespace Com.Google.Android.Gms.Common.Api {


    /**
     * used to receive notifications when a PendingResult is completed.
     * Register with setResultCallback on a PendingResult object
     * @param <R> {Result} the result for which to listen
     */
    public interface ResultCallback<R> where R : Result {
        /**
         * called when the PendingResult is completed.
         * @param result {Result} the result that is returned.
         */
        void onResult(R arg_Result_1) ;

    }  // ResultCallback
}  // namespace
