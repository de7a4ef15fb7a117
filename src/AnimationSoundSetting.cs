/*
 * Asset that stores a sound effect name and a volume curve, exposed read-only and set only through
 * serialized data.
 */
using UnityEngine;

/// <summary>
/// アニメ再生時の音情報管理クラス
/// </summary>
public class AnimationSoundSetting : ScriptableObject
{
    #region パラメータ
    [SerializeField]
    private string seName;

    [SerializeField]
    private AnimationCurve volumeCurve;
    #endregion

    #region プロパティ
    public string SeName { get { return seName; } }
    public AnimationCurve VolumeCurve{ get { return volumeCurve; } }
    #endregion
}
