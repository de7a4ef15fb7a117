/*
 * Extension that puts an object and all of its descendants on one layer given by name.
 */
using UnityEngine;

namespace GameObjectExtension
{
    /// <summary>
    /// GameObjectの拡張
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>自身と子のレイヤーを名前で設定する</summary>
        public static void SetLayer(this Component component, string layerName)
        {
            // NameToLayer returns -1 for a name not defined in the project, and the loop then
            // assigns that value as is.
            var layer = LayerMask.NameToLayer(layerName);
            // The list includes the component's own Transform and inactive children, so the whole
            // hierarchy changes.
            foreach (var child in component.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = layer;
            }
        }
    }
}
