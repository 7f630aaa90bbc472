// Stands in for the bridge to the Android ad SDK, an ad service that isn't rebuilt here: it shows no ad.

public class CallAndroidUtil
{
    public static CallAndroidUtil GetInstance { get; } = new CallAndroidUtil();
    public void CallAndroid(string name) { }
}
