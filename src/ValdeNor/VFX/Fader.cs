using UnityEngine;

namespace ValdeNor.VFX
{
	/// <summary>
	/// 画面のフェーダー。カットシーンのフェードトラックが対象にする
	/// </summary>
	public class Fader : MonoBehaviour
	{
	}
}
