using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.AssetBundle;

namespace ValdeNor.UI
{
	/// <summary>
	/// 通常ログインボーナスに出すキャラクターの画像
	/// </summary>
	public class NormalLoginBonusChara : MonoBehaviour
	{
		[SerializeField] private Image charaImage = null;

		/// <summary>
		/// Loads the character's bust-up image. The returned observable completes once loading
		/// ends; a failed load leaves the image empty and still completes.
		/// </summary>
		public IObservable<Unit> Init(int characterId)
		{
			Subject<Unit> subject = new Subject<Unit>();

			AssetLoader.LoadAsObservable<Sprite>(AssetPath.CharaBustUp(characterId), true, (ex, retry, critical, ignore) =>
			{
				ignore();
			}).Subscribe(sprite =>
			{
				charaImage.sprite = sprite;
				subject.OnNext(Unit.Default);
				subject.OnCompleted();
			}, ex =>
			{
				subject.OnNext(Unit.Default);
				subject.OnCompleted();
			}).AddTo(this);

			return subject.AsObservable();
		}
	}
}
