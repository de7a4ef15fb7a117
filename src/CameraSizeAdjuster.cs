/*
 * Widens an orthographic camera once, in Awake, so that a 1334 by 750 design area stays fully in
 * view on screens narrower than that ratio. Wider screens keep the authored size.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSizeAdjuster : MonoBehaviour 
{
    [SerializeField] private Camera camera;

    private const float width = 1334f;
    private const float height = 750f;

    private void Awake()
    {
        // カメラ取得
        if (camera == null)
        {
            camera = GetComponent<Camera>();
        }

        // 比率を求める
        float aspect = (float)width / height;

        // 数字をいっぱいに写す大きさ
        float defaultOrthographicSize = camera.orthographicSize;

        // 比率を調整
        float adjasutmentAspect = aspect * ((float)Screen.height / (float)Screen.width);

        // 調整値が１未満だったら調整しない
        if (adjasutmentAspect > 1)
        {
            // Example: a 1024x768 screen gives 1.7787 * 0.75 ≈ 1.33, so a size of 5 becomes about
            // 6.67.
            camera.orthographicSize = defaultOrthographicSize * adjasutmentAspect;
        }
    }
}
