// Stands in for the bridge to the Android ad SDK, an ad service that isn't rebuilt here: it records each
// request and shows no ad.
using System.Collections.Generic;

public class CallAndroidUtil
{
    public static CallAndroidUtil GetInstance { get; } = new CallAndroidUtil();
    public readonly List<string> requests = new List<string>();
    public void CallAndroid(string name) => requests.Add(name);
}
