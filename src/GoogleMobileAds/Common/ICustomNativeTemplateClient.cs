#region

using System.Collections.Generic;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    ///     Interface for custom native ad.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        ///     Gets the template identifier.
        /// </summary>
        /// <returns>The template identifier.</returns>
        string GetTemplateId();

        /// <summary>
        ///     Gets the byte array representing the template image.
        /// </summary>
        /// <returns>The image byte array.</returns>
        /// <param name="key">A key specifying which image to return.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        ///     Gets all available text and image assets.
        /// </summary>
        /// <returns>Available asset.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        ///     Gets string data for a particular key.
        /// </summary>
        /// <returns>String data.</returns>
        /// <param name="key">A key specifying which string value to return.</param>
        string GetText(string key);
        /// <summary>
        ///     Performs a programmatic click on the underlying GMA SDK UI element corresponding to the
        ///     the assetName.
        /// </summary>
        /// <param name="assetName">The name of an asset.</param>
        void PerformClick(string assetName);

        /// <summary>
        ///     Records an impression on the CustomTemplateAd.
        /// </summary>
        void RecordImpression();
    }
}
