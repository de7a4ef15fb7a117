namespace ValdeNor.User
{
	/// <summary>
	/// チュートリアル進行度 (the server's TutorialProgress and TutorialManager.Progress).
	/// 0 is a user whose tutorial is over or was never started (TerminateTutorial sets it);
	/// the tutorial steps record 3 (name), 4 (team) and checkpoints 6 to 9 between these values.
	/// </summary>
	public enum TutorialProgressType
	{
		/// <summary>チュートリアル外 (終了済み)</summary>
		Beginning = 0,
		/// <summary>ユーザー作成直後 (規約同意、名前入力前)</summary>
		User_Create = 1,
		/// <summary>初回ダウンロード完了、チュートリアルストーリーから</summary>
		FirstLobby = 2,
		/// <summary>チュートリアルダンスの最後のチェックポイント (ストーリーから再開する範囲の終わり)</summary>
		TutorialMission = 8,
		/// <summary>チュートリアルガチャ画面へ</summary>
		TutorialGacha = 9,
		/// <summary>ガチャを引いて結果待ち</summary>
		TutorialGashaWait = 10,
		/// <summary>ガチャ結果から (カード結果以降)</summary>
		TutorialGacha2 = 11,
	}
}
