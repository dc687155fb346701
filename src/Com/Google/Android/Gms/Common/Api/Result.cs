namespace Com.Google.Android.Gms.Common.Api {

    /**
     * An object representing the result of an API call.
     */
    public interface Result {
        /**
         * Returns a {@link com.google.android.gms.common.api.Status} indicating whether the result
         * was successful or not.
         *
         * @return {@link com.google.android.gms.common.api.Status}
         */
        Status getStatus();

    }  // Result
}  // namespace
