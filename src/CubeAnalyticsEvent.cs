/*
 * Custom accepts an event name and a data dictionary and performs no action with either.
 */
using System.Collections.Generic;

public class CubeAnalyticsEvent 
{
    public static void Custom(string eventName, Dictionary<string, object> eventData)
    {
    }
}
