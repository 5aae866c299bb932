#region


#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    ///     GoogleMobileAds client.
    /// </summary>
    public interface IMobileAdsClient
    {
      /// <summary>
      ///   Initialize the Google Mobile Ads client library.
      /// </summary>
      void Initialize(string appId);

      /// <summary>
      ///     Sets the app volume, allowing the user of the client to choose their own value that the Mobile
      ///     Ads SDK will use as an app volume.
      /// </summary>
      /// <param name="volume">
      ///     The app volume to be used by the Mobile Ads SDK, From Admob Doc:
      ///     Volume: A floating point number, ranging from 0.0 to 1.0, representing the app's volume. 0.0 is
      ///     silent, and 1.0 is full volume. Defaults to 1.0. Use this method to mute your app's volume if your
      ///     app includes additional audio controls.
      /// </param>
      void SetApplicationVolume(float volume);

      /// <summary>
      ///     Gets or sets a value indicating whether or not the video ad is currently muted.
      /// </summary>
      /// <param name="muted">
      ///     If set to <c>true</c> muted.
      /// </param>
      void SetApplicationMuted(bool muted);

      /// <summary>
      ///   Gets whether the iOS app should be forced to pause when going into the background.
      /// </summary>
      /// <param name='pause'>
      /// Whether the iOS app should be forced to pause when going into the background.
      /// </param>
      void SetiOSAppPauseOnBackground(bool pause);

      }
}
