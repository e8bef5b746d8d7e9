// Stand-in for the Vibration helper script: there is no device, so each request is recorded.
using System.Collections.Generic;

public static class Vibration
{
    public static readonly List<long> requests = new List<long>();

    public static void Vibrate(long milliseconds) => requests.Add(milliseconds);
}
