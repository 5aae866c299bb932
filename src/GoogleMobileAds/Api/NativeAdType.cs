/*
 * Native ad formats; CustomTemplate is the only one, with value 0.
 */
#region


#endregion

namespace GoogleMobileAds.Api
{
    /// <summary>
    ///     The type of native ad format.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    };
}
