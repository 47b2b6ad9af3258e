// Stand-in for the Chartboost ads SDK: an interstitial is "shown" by printing it, then the display
// and close events are raised, as a shown-and-closed ad would raise them.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation GameOver = new CBLocation("Game Over");
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("[ad] interstitial shown at " + location);
            if (didDisplayInterstitial != null) didDisplayInterstitial(location);
            Debug.Log("[ad] interstitial closed at " + location);
            if (didCloseInterstitial != null) didCloseInterstitial(location);
        }
    }
}
