/*
 * Screen anchor values for a banner ad, with fixed integers from 0 for Top to 6 for Center.
 */
#region

using System;

#endregion

namespace GoogleMobileAds.Api
{
    /// <summary>
    ///     Enum used by BannerView to specify ad location.
    /// </summary>
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6
    };
}
