using UnityEngine;

namespace jp.co.evvirix.Permission
{
    /// <summary>
    /// Si rect transform size.
    /// </summary>
    internal interface IRectTransformSize
    {
        /// <summary>
        /// アラート画面のHeightの最大値
        /// </summary>
        /// <returns>The max size delta.</returns>
        Vector2 GetMaxSizeDelta();
    }
}
