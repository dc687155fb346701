/// <summary>
/// One no-argument notification about signing in to Google Play Services.
/// </summary>
public interface IPsdkCrossDevicePersistencyInternal
{
    void OnSignedInToGooglePlayServices();
}
