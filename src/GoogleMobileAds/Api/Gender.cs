/*
 * Gender values for an ad request; Unknown is 0, the default value of this enum.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    ///     This enum is used in specifying the user's gender for an ad request.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    };
}
