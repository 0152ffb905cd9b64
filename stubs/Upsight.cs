// Stand-in for the Upsight Unity SDK (Upsight, UpsightManager): a preloaded placement "shows" its
// content by printing a line; any other request fails through UpsightManager.contentRequestFailedEvent.
using System;
using System.Collections.Generic;

public static class Upsight
{
    private static HashSet<string> ready = new HashSet<string>();

    public static void init(string appToken, string secret)
    {
        UnityEngine.Debug.Log("Upsight: init, app token '" + appToken + "', secret '" + secret + "'");
    }

    public static void requestAppOpen()
    {
        UnityEngine.Debug.Log("Upsight: app open");
    }

    public static void preloadContentRequest(string placement)
    {
        UnityEngine.Debug.Log("Upsight: preload placement '" + placement + "'");
        if (!string.IsNullOrEmpty(placement))
        {
            ready.Add(placement);
        }
    }

    /// <summary>
    /// Only a preloaded placement shows here; the SDK would fetch content for any placement.
    /// </summary>
    public static void sendContentRequest(string placement)
    {
        UnityEngine.Debug.Log("Upsight: content request for placement '" + placement + "'");
        if (!string.IsNullOrEmpty(placement) && ready.Contains(placement))
        {
            UnityEngine.Debug.Log("Upsight: content shown for placement '" + placement + "'");
        }
        else
        {
            UpsightManager.raiseContentRequestFailed(placement, "no content");
        }
    }
}

public static class UpsightManager
{
    public static event Action<string, string> contentRequestFailedEvent;

    internal static void raiseContentRequestFailed(string placement, string error)
    {
        UnityEngine.Debug.Log("Upsight: content request failed for placement '" + placement + "': " + error);
        contentRequestFailedEvent?.Invoke(placement, error);
    }
}
