/// <summary>
/// Three custom feed kinds numbered from 1: popup, video ad and in-app product.
/// </summary>
public enum CustomFeedType
{
    Popup = 1,
    VideoAD = 2,
    InAppProduct = 3,
}
