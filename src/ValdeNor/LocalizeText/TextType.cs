using System;
namespace ValdeNor.LocalizeText
{
	/// <summary>
	/// 言語ファイルの型で管理するクラス
	/// </summary>
	public class TextType
	{
		/// <summary>
		/// シーン種類
		/// </summary>
		public enum ActionValueRecovery
		{
			/// <summary>
			/// アクション値回復アイテム使用確認のタイトル
			/// </summary>
			UseConfirmTitle = 372,

			/// <summary>
			/// アクション値回復アイテム使用確認の本文
			/// </summary>
			UseConfirm = 373,

			/// <summary>
			/// アクション値
			/// </summary>
			ActionValue = 374,

			/// <summary>
			/// 現在のアクション値
			/// </summary>
			Attention = 375,

			/// <summary>
			/// アイテム所持数0
			/// </summary>
			ItemCountZeroTitle = 376,

            /// <summary>
            /// 商店画面への遷移
            /// </summary>
            TransitShopConfirm = 377,

            /// <summary>
            /// アクション値回復アイテム使用結果のタイトル
            /// </summary>
            UseResultTitle = 378,

            /// <summary>
            /// アクション値回復アイテム使用結果の本文
            /// </summary>
            UseResult = 379,

			/// <summary>
			/// アクション値回復アイテム不足
			/// </summary>
			NotEnough = 380,
		}

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum AdrenalinBurst
        {
            /// <summary>
            /// アドレナリンバーストゲージ初回貯まったポップアップメッセージ
            /// </summary>
            FirstBurst = 450,

		    /// <summary>
		    /// アドレナリンバーストゲージ貯まったポップアップメッセージ
		    /// </summary>
		    Burst = 451,
        }

        /// <summary>
		/// シーン種類
		/// </summary>
		public enum AutoOption
        {
			/// <summary>
			/// タイトル
			/// </summary>
			Title = 395,

			/// <summary>
			/// UI表示設定
			/// </summary>
			ShowUI = 396,

			/// <summary>
			/// ライバル設定
			/// </summary>
			UseKillerTrick = 397,

			/// <summary>
			/// ライバル表示設定
			/// </summary>
			ShowRival = 398,

			/// <summary>
			/// ライバル表示設定の注釈
			/// </summary>
			Attention = 399,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Boot
		{
			/// <summary>
			/// グロニカバージョン(+ホットフィックスバージョン)
			/// </summary>
			Attention = 86,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum CardDetail
		{
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 173,

			/// <summary>
			/// シーンの説明文
			/// </summary>
			SceneDescription = 174,

			/// <summary>
			/// スキルツリー開放比率
			/// </summary>
			SkillTreeOpeningRatio = 175,

			/// <summary>
			/// 限界突破段階数
			/// </summary>
			LimitBreakingStage = 176,

			/// <summary>
			/// サクラのしずくを使用する
			/// </summary>
			UseLevelUpItem = 177,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum CardList
		{
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 153,

			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitleTeam = 154,

			/// <summary>
			/// シーンの説明文
			/// </summary>
			SceneDescription = 155,

			/// <summary>
			/// 所持数
			/// </summary>
			NumberOfPossession = 156,

			/// <summary>
			/// パラメータ
			/// </summary>
			DisplayInformationParameter = 157,

			/// <summary>
			/// ドリームのキセキ
			/// </summary>
			DisplayInformationLimit = 158,

			/// <summary>
			/// スキルツリー
			/// </summary>
			DisplayInformationSkillTree = 159,

			/// <summary>
			/// センタースキル
			/// </summary>
			DisplayInformationCenterSkill = 160,

			/// <summary>
			/// ソートの条件
			/// </summary>
			PopupSortCondition = 161,

			/// <summary>
			/// レア度[高い順]
			/// </summary>
			SortRarityHigh = 162,

			/// <summary>
			/// レア度[低い順]
			/// </summary>
			SortRarityLow = 163,

			/// <summary>
			/// 入手日時[新しい順]
			/// </summary>
			SortObtainedNew = 164,

			/// <summary>
			/// 入手日時[古い順]
			/// </summary>
			SortObtainedOld = 165,

			/// <summary>
			/// 総合[高い順]
			/// </summary>
			SortOverallValueHigh = 166,

			/// <summary>
			/// 総合[低い順]
			/// </summary>
			SortOverallValueLow = 167,

			/// <summary>
			/// Undocumented sort labels; their IDs fill the gap between SortOverallValueLow (167)
			/// and SortLevelHigh (171), so they must stay 168 to 170.
			/// </summary>
			SortActive = 168,

			SortStylish = 169,

			SortElegant = 170,

			/// <summary>
			/// レベル[高い順]
			/// </summary>
			SortLevelHigh = 171,

			/// <summary>
			/// レベル[低い順]
			/// </summary>
			SortLevelLow = 172,
		}

		/// <summary>
		/// Only Sora has an explicit value, and the rest count up by one, so the names take 62 to
		/// 79 (Tsukumo = 79). Inserting or reordering a name shifts every later ID, and appending
		/// one would reach 80, the ID already used by TeamName.MerryPanic.
		/// </summary>
		public enum CharacterFirstName
		{
			Sora=62,
			Reiji,
			Mahiru,
			Noel,
			Akira,
			Kei,
			Ginko,
			Rentaro,
			Kento,
			Soma,
			Seito,
			Nozomu,
			Mitsukuni,
			Oboro,
			Yukari,
			Shiki,
			Ageha,
			Tsukumo,
		}

		/// <summary>
		/// Only AsahiSora is explicit, so the names take 44 to 61 and end just below
		/// CharacterFirstName's 62. The order must match CharacterFirstName, and inserting or
		/// appending a name shifts IDs or collides with Sora = 62.
		/// </summary>
		public enum CharacterFullName
		{
			AsahiSora=44,
			YanoReiji,
			HinataMahiru,
			GekkoinNoel,
			ShidoAkira,
			KagemiyaKei,
			HabashiriGinko,
			AtagoRentaro,
			TsubakiKento,
			YagamiSoma,
			TsubakiSeito,
			MikiNozomu,
			MinamotoMitsukuni,
			KiriyamaOboro,
			WakakusaYukari,
			JanomeShiki,
			KurenaiAgeha,
			BusujimaTsukumo,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Common
		{
			/// <summary>
			/// はい
			/// </summary>
			Yes = 0,

			/// <summary>
			/// いいえ
			/// </summary>
			No = 1,

			/// <summary>
			/// 開く
			/// </summary>
			Open = 2,

			/// <summary>
			/// 閉じる
			/// </summary>
			Close = 3,

			/// <summary>
			/// 確認
			/// </summary>
			Confirm = 4,

			/// <summary>
			/// ＯＫ
			/// </summary>
			OK = 5,

			/// <summary>
			/// キャンセル
			/// </summary>
			Cancel = 6,

			/// <summary>
			/// アップデート
			/// </summary>
			Update = 7,
		}

		/// <summary>
		/// The number on each member is the text ID, not an ordinal. DanceBattle takes 225 to 236
		/// and DanceBattleResult continues at 237, so a new member here needs an unused ID.
		/// </summary>
		public enum DanceBattle
		{
			NameInGame = 225,								// ゲーム内で使われる名前
			PauseTitle = 226,								// 一時停止のタイトル
			Description = 227,								// 説明文
			PauseStoryTitle = 228,							// 一時停止のタイトル(ストーリーの時)
			StoryDescription = 229,							// 説明文(ストーリーの時)
			PauseTutorialTitle = 230,						// 一時停止のタイトル(チュートリアルの時)
			TutorialDescription = 231,						// 説明文(チュートリアルの時)
			AttrBody = 232,									// フィジカルの属性名
			AttrTechnique = 233,							// テクニックの属性名
			AttrSpirit = 234,								// スピリットの属性名
			Advantage = 235,								// 属性の有利
			Draw = 236,										// 属性の同じ
		}

		/// <summary>
		/// Continues directly after DanceBattle (236). Reward starts at 240, leaving 237 to 239 for
		/// this enum only.
		/// </summary>
		public enum DanceBattleResult
		{
			SceneTitle = 237,								// シーンのタイトル
			SceneDescription = 238,							// シーンの説明文
			LimitBoost = 239,								// 限界突破効果表示
		}

		/// <summary>
		/// A single ID sits between GachaCardDetails-style blocks; 146 follows Story's 145 and
		/// precedes UnitMake's 147.
		/// </summary>
		public enum Dancer
		{
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 146,
		}

		/// <summary>
		/// The IDs continue from PresentBox (415) and run up to Option's 419, so this block cannot
		/// grow without renumbering.
		/// </summary>
		public enum Download
		{
			/// <summary>
			/// ダウンロードサイズポップアップ
			/// </summary>
			DownloadSizePopup= 416,

			/// <summary>
			/// ダウンロードサイズをポップアップで表示するタイトル
			/// </summary>
			DownloadSizeTitle = 417,

			/// <summary>
			/// リトライの案内
			/// </summary>
			Retry = 418,
		}

		/// <summary>
		/// Sits between LoginBonus (424) and TutorialCompletePopup (429). Each enum holds a
		/// contiguous ID range, so a new entry needs an ID outside every existing range.
		/// </summary>
		public enum DressingRoom
		{
			/// <summary>
			/// 衣装変更に画面遷移して良いか確認
			/// </summary>
			ChangeCostumeTitle = 425,

			/// <summary>
			/// 着替えるボタンの表示
			/// </summary>
			DressingRoomTitle = 426,

			/// <summary>
			/// ダンサー目覚め進行画面を開くボタンの表示
			/// </summary>
			DancerTreeButton = 427,

			/// <summary>
			/// 着せ替え非開放解放の説明
			/// </summary>
			NotOpenCostume = 428,
		}

		/// <summary>
		/// Starts at 381, directly after ActionValueRecovery.NotEnough (380), and ends at 387, just
		/// before UserName's 388.
		/// </summary>
		public enum Errand
        {
			NameErrand = 381,
			Completion = 382,								// 完了
			HourMinutes = 383,								// 時間：分
			MinutesSeconds = 384,							// 分：秒
			Seconds = 385,									// 秒
			AboutErrand = 386,								// ファッション発掘依頼説明
			ErrandRestriction = 387,						// ファッション発掘依頼制限
        }

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum FirstCardSelect
		{
            /// <summary>
            /// チーム名
            /// </summary>
            TeamName = 446,

			/// <summary>
			/// 学年
			/// </summary>
			Grade = 447,

			/// <summary>
			/// 身長
			/// </summary>
			Height = 448,

			/// <summary>
			/// 誕生日
			/// </summary>
			Birthday = 449,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Gacha
		{
			/// <summary>
			/// 通常ガチャタイプ
			/// </summary>
			GachaTypeDefault = 336,

			/// <summary>
			/// イベントガチャタイプ
			/// </summary>
			GachaTypeEvent = 337,

			/// <summary>
			/// 回収ガチャタイプ
			/// </summary>
			GachaTypeBirthday = 338,

			/// <summary>
			/// 補填ガチャタイプ
			/// </summary>
			GachaTypeCompensation = 339,

			/// <summary>
			/// ポイントガチャタイプ
			/// </summary>
			GachaTypePoint = 340,

			/// <summary>
			/// 1回引くボタン
			/// </summary>
			ButtonOnce = 341,

			/// <summary>
			/// 10回引くボタン
			/// </summary>
			ButtionTens = 342,

			/// <summary>
			/// 有償スターストーン1回引くボタン
			/// </summary>
			ButtonOncePaidStar = 343,

			/// <summary>
			/// 有償スターストーン10回ボタン
			/// </summary>
			ButtonTensPaidStar = 344,
			
			/// <summary>
			/// 引くチケットの表示
			/// </summary>
			CostTypeTikect = 345,
			
			/// <summary>
			/// もう一度引く
			/// </summary>
			ButtonOneMore = 346,
			
			/// <summary>
			/// 4凸時の確認画面
			/// </summary>
			ConfirmFourOrMore = 347,

			/// <summary>
			/// 5凸時の確認画面
			/// </summary>
			ConfirmFive = 348,

            /// <summary>
            /// 日付更新でリセットされるガチャ
            /// </summary>
            DailyReset = 349,

            /// <summary>
            /// 日付更新してから挑戦できるガチャタイトルに常時表示するテキスト
            /// </summary>
            DailyDiscount = 350,

			/// <summary>
			/// スターストーン半額の告知
			/// </summary>
			Discount = 351,

            /// <summary>
            /// スターストーン半額の説明
            /// </summary>
            DiscountOnce = 352,

            /// <summary>
            /// ガシャ報酬タイトル
            /// </summary>
            RewardTitle = 353,

			/// <summary>
			/// ドリームスイッチに交換して獲得
			/// </summary>
			ConversionItem = 354,

			/// <summary>
			/// スターストーン不足
			/// </summary>
			ConfirmationNotEnoughStar = 355,


			/// <summary>
			/// スターストーン
			/// </summary>
			ConfirmationStar = 356,

			/// <summary>
			/// 有償スターストーン
			/// </summary>
			ConfirmationPaidStar = 357,

			/// <summary>
			/// チケット
			/// </summary>
			ConfirmationTicket = 358,

			/// <summary>
			/// 獲得履歴
			/// </summary>
			History = 359,

			/// <summary>
			/// 有償スターストーン
			/// </summary>
			PaidStar = 360,

			/// <summary>
			/// 無料スターストーン
			/// </summary>
			FreeStar = 361,
		}

		/// <summary>
		/// Takes 370 and 371, between GachaHistory (369) and ActionValueRecovery (372).
		/// </summary>
		public enum GachaCardDetails
		{
			/// <summary>
			/// アイテムの表示
			/// </summary>
			TabFormat = 370,

			/// <summary>
			/// カード以外の注釈
			/// </summary>
			Annotation = 371,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum GachaHistory
		{
			/// <summary>
			/// 新カードの強調表示
			/// </summary>
			NewCard = 367,

			/// <summary>
			/// 排出率UP対象カードの強調表示
			/// </summary>
			LimitUpCard = 368,

            /// <summary>
            /// UP枠以外のカードの強調表示
            /// </summary>
            LimitOverCard = 369,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum GachaRate
		{
			/// <summary>
			/// 通常タブ表示
			/// </summary>
			TabNameNomal = 362,

			/// <summary>
			/// 10連チケット
			/// </summary>
			TabNameTensBonus = 363,

			/// <summary>
			/// 注釈の表示
			/// </summary>
			NomalCaution = 364,

			/// <summary>
			/// 注釈の表示
			/// </summary>
			NomalCautionPaidOnly = 365,
			
			/// <summary>
			/// 10連チケット
			/// </summary>
			TensBonusCaution = 366,
		}

		/// <summary>
		/// Takes 439 to 445. Menu.BackTitle is 438 and FirstCardSelect starts at 446, so there is
		/// no free ID on either side.
		/// </summary>
		public enum Inquiry
		{
			Title = 439,									// お問い合わせ画面のタイトル
			Message = 440,									// お問い合わせ画面の本文
			SendingMessage = 441,							// 送信中の本文
			SucceededTitle = 442,							// 送信成功時のタイトル
			SucceededMessage = 443,							// 送信成功時の本文
			FailedTitle = 444,								// 送信失敗時のタイトル
			FailedMessage = 445,							// 送信失敗時の本文
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Item
		{
			/// <summary>
			/// 所持数
			/// </summary>
			NumberOfPossessions = 85,
		}

        /// <summary>
        /// The unsuffixed Stamina and Errand entries supply the Android channel names. The Title
        /// and Text entries supply each notification's own title and body, as read by
        /// LocalNotificationManager.
        /// </summary>
        public enum LocalNotification
        {
            /// <summary>
            /// Changing these IDs changes what the notification channels and messages display. The
            /// channels are registered once in Awake, so a changed channel name only appears after
            /// that runs again.
            /// </summary>
            Stamina = 432,				// スタミナの残量
            StaminaTitle = 433,			// スタミナの残量(プッシュ通知タイトル)
            StaminaText = 434,			// スタミナの残量(プッシュ通知メッセージ)
			Errand = 435,				// ファッション発掘依頼
			ErrandTitle = 436,          // ファッション発掘依頼(プッシュ通知タイトル)
            ErrandText = 437,           // ファッション発掘依頼(プッシュ通知メッセージ)
        }

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum LoginBonus
        {
			/// <summary>
			/// Nログイン日数
			/// </summary>
			Day = 421,

			/// <summary>
			/// x回目の入店
			/// </summary>
			EntranceAnniversary = 422,
			
			/// <summary>
			/// n年m月d日にAさん、おかえりなさい！の文字
			/// </summary>
			AcquisitionMessage = 423,				

			/// <summary>
			/// 明日 x日：
			/// </summary>
			GetTextTomorrow = 424,				
		}

		/// <summary>
		/// 452 is the highest ID in this file. A new enum can start above it without overlapping
		/// any existing range.
		/// </summary>
		public enum Maintenance
		{
			/// <summary>
			/// サーバーメンテナンスの注意
			/// </summary>
			Recommend = 452,

		}

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum Menu
        {
            /// <summary>
            /// タイトルに戻る
            /// </summary>
            BackTitle = 438,
        }

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum Mission
        { 
			/// <summary>
			/// イベント残り日数
			/// </summary>
			RemainingDay = 326,

			/// <summary>
			/// イベント残り時間
			/// </summary>
			RemainingHourAndMiniute = 327,

			/// <summary>
			/// イベント残り時間
			/// </summary>
			RemainingEndSoon = 328,

			/// <summary>
			/// デイリー残り時間
			/// </summary>
			RemainingDaily = 329,

            /// <summary>
            /// ウィークリー残り時間
            /// </summary>
            RemainingWeekly = 330,


            /// <summary>
            /// デイリー更新
            /// </summary>
            ResetDaily = 331,

			/// <summary>
			/// ウィークリー更新
			/// </summary>
			ResetWeekly = 332,

			/// <summary>
			/// 報酬受け取り
			/// </summary>
			RewardTitle = 333,

            /// <summary>
            /// 終了タイトル
            /// </summary>
            AchievementText = 334,

            /// <summary>
            /// 終了確認ダイアログの表示文
            /// </summary>
            NotAchievedText = 335,
        }

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum NetworkError
		{
			/// <summary>
			/// ネットワーク未接続でエラー
			/// </summary>
			NotConnected = 9,

			/// <summary>
			/// タイムアウトエラー
			/// </summary>
			TimeOut = 10,

			/// <summary>
			/// 不正なリクエストエラー
			/// </summary>
			RequestError = 11,

			/// <summary>
			/// サーバーとの通信が途切れてしまったエラー
			/// </summary>
			NoResponse = 12,

			/// <summary>
			/// サーバーとの通信でエラー
			/// </summary>
			WWWError = 13,

			/// <summary>
			/// 不正な文字を含んでいることを通知
			/// </summary>
			InappropriateExpression = 14,

			/// <summary>
			/// リクエスト中に別のリクエストを送信し追加リクエストが発生
			/// </summary>
			Busy = 15,

			/// <summary>
			/// RequestHttpインスタンス作成時にネットワークエラー
			/// </summary>
			CreateHttpRequest = 16,

			/// <summary>
			/// リクエストヘッダーのバージョンチェックエラー
			/// </summary>
			NoRequest = 17,

			/// <summary>
			/// 改ざん判定用hash値が異常
			/// </summary>
			ResponseHashError = 18,

			/// <summary>
			/// パース中にエラー
			/// </summary>
			ParseError = 19,


			/// <summary>
			/// サーバーで再利用不可能なエラー
			/// </summary>
			CommonCriticalError = 20,

			/// <summary>
			/// BOOT通信未完了で通信ができない
			/// </summary>
			NotFinishedBootConnection = 21,

			/// <summary>
			/// 認証パラメータの検証エラー
			/// </summary>
			InvalidAuthParameter = 22,


			/// <summary>
			/// 仮登録完了しているデータが既に存在する
			/// </summary>
			AlreadyRegistered = 23,

			/// <summary>
			/// ローカルファイルが見つからない
			/// </summary>
			CoundNotFindLocalFile = 24,

			/// <summary>
			/// サーバーから返ってきたレスポンスヘッダーのハッシュが空
			/// </summary>
			ResponseHashEmpty = 25,

			/// <summary>
			/// サーバーが利用不可能
			/// </summary>
			Unavailable = 26,

			/// <summary>
			/// リクエスト中止
			/// </summary>
			Abort = 27,

			/// <summary>
			/// ミッションのタイムアウトエラー
			/// </summary>
			MissionTimeOut = 28,

			/// <summary>
			/// ネットワークエラーのリトライ
			/// </summary>
			Retry = 29,

			/// <summary>
			/// サーバダウンロード中メンテナンス
			/// </summary>
			ClientUpdate = 30,

			/// <summary>
			/// アップデート促進テキスト
			/// </summary>
			ClientUpdateTitle = 31,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Option
		{
			/// <summary>
			/// デフォルト設定に戻す
			/// </summary>
			RestoreDefaultSettings = 419,

			/// <summary>
			/// サンプルテキスト
			/// </summary>
			SampleText = 420,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum PresentBox
		{
			/// <summary>
			/// 警告ウィンドウのタイトル
			/// </summary>
			WarningTitle = 400,
			
			/// <summary>
			/// ネットワークエラーが発生しました。
			/// ネットワーク状況をご確認後、
			/// もう一度お試しください。
			/// </summary>
			NetworkError = 401,
			
			/// <summary>
			/// 受け取り失敗
			/// アイテム最大数に達したため
			/// 受け取れない紅茶があります
			/// </summary>
			ItemLimitExceeded = 402,

			/// <summary>
			/// 履歴
			/// </summary>
			PresentHistory = 403,

			/// <summary>
			/// タイトル
			/// </summary>
			Title = 404,

			/// <summary>
			/// 受け取っていない贈り物はありません
			/// </summary>
			NonPresent = 405,

			/// <summary>
			/// 受け取った贈り物の履歴はありません
			/// </summary>
			NonHistory = 406,

			/// <summary>
			/// カード所持数限界突破
			/// </summary>
			CardLimitExceeded = 407,

			/// <summary>
			/// 一括受け取り時にエラーが発生しました。
			/// 所持アイテム最大数に達したため
			/// 受け取れない紅茶があります。
			/// </summary>
			AllReceiveItemLimit = 408,

			/// <summary>
			/// 一括受け取り時にエラーが発生しました。
			/// カードの所持上限に達したため
			/// 受け取れないカードがあります。
			/// </summary>
			AllReceiveCardLimit = 409,

			/// <summary>
			/// ノンリミ
			/// </summary>
			NonLimit = 410,

			/// <summary>
			/// 本日で期限切れの贈り物
			/// </summary>
			TodayLimit = 411,

			/// <summary>
			/// Undocumented expiry labels. They must keep 412 and 413, between TodayLimit (411) and
			/// Ascending (414).
			/// </summary>
			MoreLimit = 412,

			FewLimit = 413,

			/// <summary>
			/// 昇順
			/// </summary>
			Ascending = 414,

			/// <summary>
			/// 降順
			/// </summary>
			Descending = 415,
		}

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum RegistTransfer
        {
            /// <summary>
            /// タイトル
            /// </summary>
            TransferTitle = 260,

            /// <summary>
            /// 引き継ぎを一時中断
            /// </summary>
            Suspension = 261,

            /// <summary>
            /// 登録
            /// </summary>
            RegisterTransferData = 262,

			/// <summary>
			/// 設定完了時のタイトル
			/// </summary>
			FinishedSettingTitle = 263,
            
			/// <summary>
            /// 設定完了時の本文
            /// </summary>
            FinishedSetting = 264,
			
			/// <summary>
			/// 宿の登録を解除
			/// </summary>
			Deregistration = 265,

            /// <summary>
            /// iOSストア アプリダウンロードの注意
            /// </summary>
            SigninAttentionOniOS = 266,

            /// <summary>
            /// Androidストア アプリダウンロードの注意
            /// </summary>
            SigninAttentionOnAndroid = 267,

			/// <summary>
			/// 引き継ぎ説明文
			/// </summary>
			SettingDescription = 268,

			/// <summary>
			/// 引き継ぎ登録時の注意
			/// </summary>
			SettingAttention = 269,

			/// <summary>
			/// 引き継ぎ登録完了時の説明文
			/// </summary>
			SettingFinishedDescription = 270,
            
			/// <summary>
			/// KONAMIユーザーIDで登録
			/// </summary>
			LinkedInGarvetraID = 271,
			
			/// <summary>
			/// GameCenterで登録
			/// </summary>
			LinkedInGameCenter = 272,
            
			/// <summary>
			/// Google＋で登録
			/// </summary>
			LinkedInGooglePlay = 273,
            
			/// <summary>
			/// Mail登録状況
			/// </summary>
			CurrentLinkedStatus = 274,

			/// <summary>
			/// iOS 引き継ぎ解除説明文
			/// </summary>
			DeregisteriOS = 275,

			/// <summary>
			/// Android 引き継ぎ解除説明文
			/// </summary>
			DeregisterAndroid = 276,

			/// <summary>
			/// 登録データを上書きしていいか
			/// </summary>
			ConfirmOverwrite = 277,
		}

        /// <summary>
        /// Takes 240 to 245, between DanceBattleResult (239) and SoulLink (246).
        /// </summary>
        public enum Reward
        {
            /// <summary>
            /// メインストーリーの開催項目
            /// </summary>
            OpenMainStory = 240,

			/// <summary>
			/// 絆レベルアップ
			/// </summary>
			SoulLink = 241,

			/// <summary>
			/// シナリオ、ライブ開放
			/// </summary>
			Story= 242,

			/// <summary>
			/// スキルツリーのパラメータ上昇
			/// </summary>
			SkillTreeParameterCount = 243,

            /// <summary>
            /// プレゼント
            /// </summary>
            GetTextPresent = 244,

            /// <summary>
            /// 報酬
            /// </summary>
            GetText = 245,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Shop
		{
			/// <summary>
			/// スターストーン購入
			/// </summary>
			StarPurchase = 280,

			/// <summary>
			/// アイテム購入
			/// </summary>
			ItemPurchase = 281,

			/// <summary>
			/// 購入処理完了
			/// </summary>
			PurchaseProcessingComplete = 282,

			/// <summary>
			/// 購入処理完了
			/// </summary>
			PurchaseProcessingDescription = 283,

			/// <summary>
			/// Undocumented. It shares the purchase-message run 282 to 285, so its ID is fixed at
			/// 284.
			/// </summary>
			PurchaseCancelDescription = 284,

			/// <summary>
			/// 購入処理完了
			/// </summary>
			NoInterruptionProcessingDescription = 285,

			/// <summary>
			/// 上限到達
			/// </summary>
			OverLimit = 286,

			/// <summary>
			/// 上限到達
			/// </summary>
			OverLimitDescription = 287,

			/// <summary>
			/// スターストーン不足
			/// </summary>
			StarLackDescription = 288,

			/// <summary>
			/// １６歳未満
			/// </summary>
			UnderSixteen = 289,

			/// <summary>
			/// ２０歳未満
			/// </summary>
			UnderTwenty = 290,

			/// <summary>
			/// Undocumented counterpart to UnderSixteen and UnderTwenty. Its ID is fixed at 291.
			/// </summary>
			OverTwenty = 291,

			/// <summary>
			/// 年齢確認
			/// </summary>
			AgeVerification = 292,

			/// <summary>
			/// 年齢確認
			/// </summary>
			AgeVerificationDescription = 293,

			/// <summary>
			/// 購入確認
			/// </summary>
			ItemPurchaseConfirmation = 294,
			
			/// <summary>
			/// アイテム最大数に達しましたため、
			/// 受取紅茶として配信
			/// </summary>
			ItemLimitExceeded = 295,

			/// <summary>
			/// 購入完了
			/// </summary>
			PurchaseCompleted = 296,

			/// <summary>
			/// 購入可能期間
			/// </summary>
			AvailablePurchases = 297,

			/// <summary>
			/// 有効期限
			/// </summary>
			PurchaseDeadline = 298,

			/// <summary>
			/// 交換可能期間
			/// </summary>
			ExchangeDeadline = 299,

			/// <summary>
			/// 獲得日時
			/// </summary>
			DateAndTimeOfAcquisition = 300,

			/// <summary>
			/// 購入日時
			/// </summary>
			PurchaseDateAndTime = 301,

			/// <summary>
			/// 引き継ぎ日時
			/// </summary>
			TakeoverDateAndTime = 302,

			/// <summary>
			/// ショップ無償スターストーン
			/// </summary>
			ShopFreeStar = 303,

			/// <summary>
			/// ショップ有償スターストーン
			/// </summary>
			ShopPaidStar = 304,

			/// <summary>
			/// ショップ有償スターストーン＋無償スターストーン
			/// </summary>
			ShopPaidStarAndFreeStar = 305,

			/// <summary>
			/// ショップ引き継ぎ情報
			/// </summary>
			ShopTakeoverStar = 306,
			
			/// <summary>
			/// 購入処理再審査タイトル
			/// </summary>
			RestartPurchaseProcessingTitle = 307,
            
			/// <summary>
			/// 購入処理再審査注釈
			/// </summary>
			RestartPurchaseProcessing = 308,
			
			/// <summary>
			/// 購入制限
			/// </summary>
			BillingLimitationTitle = 309,
			
			/// <summary>
			/// iOS 購入制限
			/// </summary>
			BillingLimitationIOS = 310,
			
			/// <summary>
			/// Android 購入制限
			/// </summary>
			BillingLimitationAndroid = 311,


			/// <summary>
			/// ストアエラー
			/// </summary>
			ShopStoreError = 312,

			/// <summary>
			/// ストアの接続に失敗
			/// </summary>
			StoreConnectionFailure = 313,

			/// <summary>
			/// ストアエラーコード
			/// </summary>
			ShopErrorCode = 314,
            
			/// <summary>
			/// 保留状態のトランザクション
			/// </summary>
			ApprovalPendingTitle = 315,
			
			/// <summary>
			/// 保留状態のトランザクション
			/// </summary>
			ApprovalPending = 316,
			
			/// <summary>
			/// このあとショップに戻ります
			/// </summary>
			GetBackIntoTheShop = 317,

			/// <summary>
			/// スターストーン購入可能数上限
			/// </summary>
			StarPurchaseUpperLimit = 318,

			/// <summary>
			/// スターストーン購入可能数上限
			/// </summary>
			StarPurchaseUpperLimitMessage = 319,

			/// <summary>
			/// 有償スターストーン所持上限
			/// </summary>
			StarPossessionLimit = 320,

			/// <summary>
			/// 有償スターストーン所持上限
			/// </summary>
			StarPossessionLimitMessage = 321,

			/// <summary>
			/// Undocumented store messages that close the Shop range at 325; Mission starts at 326.
			/// </summary>
			StoreMessageTitle = 322,

			StorePaymentCompletedMessage = 323,

			StoreInformationGetErrorTitle = 324,

			StoreInformationGetError = 325,
		}

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum SkillTree
        {
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 178,

			/// <summary>
			/// シーンの説明文
			/// </summary>
			SceneDescription = 179,

			/// <summary>
			/// 開放条件
			/// </summary>
			OpenConditionTitle = 180,
			
			/// <summary>
			/// 開放に必要な数[/]
			/// </summary>
			OpenCondition = 181,

			/// <summary>
			/// 開放に必要な数[+]
			/// </summary>
			OpenConditionLimit = 182,

			/// <summary>
			/// 消費資源
			/// </summary>
			OpenUseTitle = 183,
			
			/// <summary>
			/// 消費数[/]
			/// </summary>
			OpenUseText = 184,

			/// <summary>
			/// 消費数[虹の雫]
			/// </summary>
			OpenUseRainbow = 185,

			/// <summary>
			/// 消費数[碧の雫]
			/// </summary>
			OpenUseAqua = 186,

			/// <summary>
			/// 所持数[碧の雫]
			/// </summary>
			PossessionStardust = 187,

			/// <summary>
			/// 開放内容を伝えるatostart
			/// </summary>
			PopupOpenContent = 188,

			/// <summary>
			/// 必要な碧の雫
			/// </summary>
			PopupRequiredStardust = 189,

			/// <summary>
			/// 必要な虹の雫
			/// </summary>
			PopupRequiredStars = 190,

            /// <summary>
            /// 必要なイベントアイテム
            /// </summary>
            PopupRequiredEventItem = 191,

            /// <summary>
            /// 虹の雫 消費数
            /// </summary>
            UseRainbow = 192,

			/// <summary>
			/// 足りない
			/// </summary>
			NotEnough = 193,

			/// <summary>
			/// はい
			/// </summary>
			PopupYes = 194,

			/// <summary>
			/// Undocumented. It holds 195, between PopupYes (194) and OpenRewardDetails (196).
			/// </summary>
			OpenKillerTrickDetails = 195,

			/// <summary>
			/// 報酬
			/// </summary>
			OpenRewardDetails = 196,

			/// <summary>
			/// 報酬
			/// </summary>
			PopupRewardTitle = 197,

            /// <summary>
            /// 解放コストの報酬
            /// </summary>
            PopupRewardName = 198,

            /// <summary>
			/// チーム編成へボタン
			/// </summary>
			PopupTeamFormation = 199,

            /// <summary>
            /// 着せ替えへボタン
            /// </summary>
            PopupDressingRoom = 200,

			/// <summary>
			/// 名刺へ戻る
			/// </summary>
			PopupCardDetails = 201,

            /// <summary>
            /// ダンサー目覚めへボタン
            /// </summary>
            PopupDancerDetails = 202,

			/// <summary>
			/// かくされたおはなし
			/// </summary>
			PopupReadStory = 203,
        }

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum SkillTreeReward
        {
			/// <summary>
			/// アクティブの最大値アップ
			/// </summary>
			Active = 204,

			/// <summary>
			/// スタイリッシュの最大値アップ
			/// </summary>
			Stylish = 205,

			/// <summary>
			/// エレガントの最大値アップ
			/// </summary>
			Elegant = 206,

			/// <summary>
			/// イラスト変化
			/// </summary>
			IllustChange = 207,

			/// <summary>
			/// ボイス変化
			/// </summary>
			Voice = 208,

			/// <summary>
			/// 必殺技獲得
			/// </summary>
			KillerTrick = 209,

			/// <summary>
			/// アナザーストーリー開放
			/// </summary>
			CharaStory= 210,

			/// <summary>
			/// 着せ替え開放
			/// </summary>
			Costume = 211,

			/// <summary>
			/// TL称号開放
			/// </summary>
			Title= 212,

			/// <summary>
			/// プレイヤーアイコン開放
			/// </summary>
			Icon= 213,
		}

		/// <summary>
		/// No comments, but the IDs are explicit: 246 to 251, ending just before TransferData's
		/// 252.
		/// </summary>
		public enum SoulLink
		{
			SceneTitle = 246,
			SceneDescription = 247,
			PopupPresentTitle = 248,
			PopupPresent = 249,
			PopupLevelLimit = 250,
			SoulLinkLevel = 251,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum TeamSelect
        {
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 214,

            /// <summary>
            /// シーンの説明文
            /// </summary>
            SceneDescription = 215,

			/// <summary>
			/// 絆
			/// </summary>
			SoulLink = 216,

            /// <summary>
            /// アイテム
            /// </summary>
            Item = 217,

			/// <summary>
			/// Undocumented. It holds 218 in TeamSelect's run 214 to 224.
			/// </summary>
			Rival = 218,

            /// <summary>
            /// 選択したアイテム一覧ポップアップ
            /// </summary>
            PopupItemSet = 219,

			/// <summary>
			/// ボタン
			/// </summary>
			Use = 220,

			/// <summary>
			/// ボタン
			/// </summary>
			Buy = 221,

            /// <summary>
            /// 解除ボタン
            /// </summary>
            ResetSelectItem = 222,

            /// <summary>
            /// 解除ポップアップメッセージ
            /// </summary>
            ResetDescription = 223,

			/// <summary>
			/// 着せ替えへボタン
			/// </summary>
			TransitEdit = 224,

		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Title
		{
			/// <summary>
			/// 各種規約
			/// </summary>
			VariousTerms = 87,

			/// <summary>
			/// キャッシュクリア_ポップアップ内容
			/// </summary>
			CacheClearTitle = 88,

			/// <summary>
			/// キャッシュクリア_ポップアップ内容
			/// </summary>
			CacheClearResult = 89,

			/// <summary>
			/// キャッシュクリア_本文
			/// </summary>
			CacheClearAttention = 90,

			/// <summary>
			/// 利用規約リンク
			/// </summary>
			TermsOfService = 91,

			/// <summary>
			/// 利用規約リンク
			/// </summary>
			TermsOfServiceOnInherit = 92,
			
			/// <summary>
			/// 必須
			/// </summary>
			ConsentRequired = 93,

			/// <summary>
			/// 利用規約リンク
			/// </summary>
			TermsOfAgreement = 94,

			/// <summary>
			/// コンテンツ使用許諾
			/// </summary>
			ContentUsageAgreement = 95,

			/// <summary>
			/// ゲーム内通貨について
			/// </summary>
			IngameCurrency = 96,

			/// <summary>
			/// プライバシー保護の方針
			/// </summary>
			PrivacyProtection = 97,

			/// <summary>
			/// ゲーム開始ボタン
			/// </summary>
			GameStart = 98,

			/// <summary>
			/// 引き継ぎボタン
			/// </summary>
			DataTakeover = 99,

			/// <summary>
			/// はじめから
			/// </summary>
			FromTheBeginning = 100,

			/// <summary>
			/// プレイヤーIDの表示
			/// </summary>
			PlayerID = 101,

            /// <summary>
            /// KONAMIコーポレートサイト
            /// </summary>
            GarvetraInfo = 102,
        }

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum StorySelect
        {
			/// <summary>
			/// シーンのタイトル
			/// </summary>
			SceneTitle = 103,

			/// <summary>
			/// メインストーリーの解説
			/// </summary>
			CommentaryMain = 104,

			/// <summary>
			/// 必殺技ストーリーの解説
			/// </summary>
			CommentaryKillerTrick = 105,

			/// <summary>
			/// 絆ストーリーの解説
			/// </summary>
			CommentarySoulLink = 106,

			/// <summary>
			/// カードストーリーの解説
			/// </summary>
			CommentaryCard = 107,

			/// <summary>
			/// イベントストーリーの解説
			/// </summary>
			CommentaryEvent = 108,

			/// <summary>
			/// ステージストーリーの解説
			/// </summary>
			CommentaryStill = 109,

			/// <summary>
			/// メインストーリーのタブ表示
			/// </summary>
			TabMain = 110,

			/// <summary>
			/// 必殺技ストーリーのタブ表示
			/// </summary>
			TabKillerTrick = 111,

			/// <summary>
			/// 絆ストーリーのタブ表示
			/// </summary>
			TabSoulLink = 112,

			/// <summary>
			/// カードストーリーのタブ表示
			/// </summary>
			TabCard = 113,

			/// <summary>
			/// Undocumented event tab label. It holds 114, between TabCard (113) and TabStill
			/// (115).
			/// </summary>
			TabEvent = 114,

			/// <summary>
			/// ステージストーリーのタブ表示
			/// </summary>
			TabStill = 115,

			/// <summary>
			/// メインストーリー章タイトル
			/// </summary>
			MainChapterTitle = 116,

			/// <summary>
			/// メインストーリーシナリオタイトル
			/// </summary>
			MainScenarioTitle = 117,

			/// <summary>
			/// 必殺技ストーリーのキャラクターが開放されていない
			/// </summary>
			NotCharacterScenario = 118,

			/// <summary>
			/// 絆レベルが開放されていない
			/// </summary>
			SoulLinkLevelCaution = 119,

			/// <summary>
			/// ステージストーリーが開放されていない
			/// </summary>
			NotStill = 120,


			/// <summary>
			/// メインストーリー開放時のポップアップタイトル
			/// </summary>
			OpenMainStoryTitle = 121,

			/// <summary>
			/// メインストーリー開放時のポップアップ注釈
			/// </summary>
			OpenMainStory = 122,

			/// <summary>
			/// イベントストーリー開放時のポップアップタイトル
			/// </summary>
			OpenEventStoryTitle = 123,

			/// <summary>
			/// イベントストーリー開放時のポップアップ注釈
			/// </summary>
			OpenEventStory = 124,

			/// <summary>
			/// プレイ確認ポップアップの表示文
			/// </summary>
			PopupPlayConfirmation = 125,

			/// <summary>
			/// プレイ確認ポップアップの『はい』ボタンの表示
			/// </summary>
			PopupYes = 126,

			/// <summary>
			/// メインストーリー開放条件章
			/// </summary>
			OpenConditionChapter = 127,

			/// <summary>
			/// メインストーリー開放条件タイトル
			/// </summary>
			OpenConditionTitle = 128,

			/// <summary>
			/// メインストーリー開放条件既読タイトル
			/// </summary>
			OpenReadTitle = 129,

			/// <summary>
			/// 必殺技ストーリー開放条件注釈の絆レベル
			/// </summary>
			OpenConditionLevel = 130,

			/// <summary>
			/// 必殺技ストーリー開放条件注釈の既読
			/// </summary>
			OpenConditionRead = 131,

            /// <summary>
            /// 必殺技ストーリー開放条件絆レベル
            /// </summary>
            OpenConditionSkillTree = 132,

			/// <summary>
			/// 必殺技ストーリー開放条件絆レベル
			/// </summary>
			OpenConditionSoulLink = 133,

            /// <summary>
            /// 必殺技ストーリー開放条件必殺技
            /// </summary>
            OpenConditionSoulLinkKillerTrick = 134,

			/// <summary>
			/// シナリオリストの詳細ボタン
			/// </summary>
			ScenarioDetailsButton = 135,

			/// <summary>
			/// シナリオリストの詳細からダンサーのページへ遷移
			/// </summary>
			ScenarioDetailsDancer = 136,

			/// <summary>
			/// Undocumented. It holds 137 in StorySelect's run 103 to 143.
			/// </summary>
			ScenarioDetailsSynopsis = 137,

			/// <summary>
			/// 期限切れイベントストーリーの注意
			/// </summary>
			EventEnd = 138,

			/// <summary>
			/// Undocumented. It holds 139, between EventEnd (138) and ChangeEventScene (140).
			/// </summary>
			OpenEventFirstUnread = 139,

			/// <summary>
			/// タブによってシーンタイトルを変化
			/// </summary>
			ChangeEventScene = 140,

			/// <summary>
			/// イベントポイント必須の注意
			/// </summary>
			OpenEventPoint = 141,

			/// <summary>
			/// イベントポイント必須の注意
			/// </summary>
			OpenEventExchange = 142,

			/// <summary>
			/// 前イベント既読必須
			/// </summary>
			OpenEventConditionRead = 143,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum Story
		{
			/// <summary>
			/// ストーリー一部の確認ポップアップのタイトル
			/// </summary>
			PopupSkipTitle = 144,

			/// <summary>
			/// ストーリー一部の確認ポップアップの本文
			/// </summary>
			PopupStorySkip = 145,
		}

		/// <summary>
		/// This nested enum is named System. Inside TextType an unqualified System resolves to it
		/// rather than to the System namespace, so code here has to write global::System to reach
		/// the namespace.
		/// </summary>
		public enum System
        {
			/// <summary>
			/// ゲームバージョン
			/// </summary>
			Version = 8,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum SystemError
		{
			/// <summary>
			/// 失敗
			/// </summary>
			DownloadAsset = 32,

			/// <summary>
			/// ムービーストリーミングエラー
			/// </summary>
			MovieDownload = 33,

			/// <summary>
			/// 他機器でログインしたのためにシリアルが切り替わったので失敗
			/// </summary>
			FailedBind = 34,

			/// <summary>
			/// Undocumented. It holds 35 in SystemError's run 32 to 43.
			/// </summary>
			NotNetworkReachable = 35,

			/// <summary>
			/// Billingが未管理のアプリケーションIDのためエラー
			/// </summary>
			IAPAppNotKnown = 36,

			/// <summary>
			/// 商品情報が正しく取得できないためにエラー
			/// </summary>
			IAPPurchasingUnavailable = 37,

			/// <summary>
			/// iOSで商品情報の取得失敗
			/// </summary>
			IAPNoProductsAvailable = 38,

			/// <summary>
			/// iOSで決済失敗
			/// </summary>
			IAPPurchaseFailed = 39,

			/// <summary>
			/// 検証エラー
			/// </summary>
			IAPValidationFailed = 40,

			/// <summary>
			/// キャンセル
			/// </summary>
			IAPUserCancelled = 41,

			/// <summary>
			/// 消費数エラー
			/// </summary>
			InvalidItemCount = 42,

			/// <summary>
			/// Web表示エラー
			/// </summary>
			WebViewTimeOut = 43,
		}

        /// <summary>
        /// シーン種類
        /// </summary>
        public enum TeamName
        {
			/// <summary>
			/// メリーパニック
			/// </summary>
			MerryPanic = 80,

			/// <summary>
			/// エトワール
			/// </summary>
			Etoile = 81,

			/// <summary>
			/// 劇団ベル
			/// </summary>
			TheaterBell = 82,

			/// <summary>
			/// 三編世界
			/// </summary>
			Sanzensekai = 83,

			/// <summary>
			/// トクシック
			/// </summary>
			Toxic = 84,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum TransferData
		{
			/// <summary>
			/// 引継
			/// </summary>
			TransferData = 252,

			/// <summary>
			/// 引き継ぎの外部メニューの名称
			/// </summary>
			TransferDataTitle = 253,

            /// <summary>
            /// KONAMIユーザーIDで引き継ぐ
            /// </summary>
            TransferByGarvetraID = 254,

            /// <summary>
            /// GameCenterで引き継ぐ
            /// </summary>
            TransferByGameCenter = 255,

            /// <summary>
            /// Google＋で引き継ぐ
            /// </summary>
            TransferByGooglePlay = 256,

			/// <summary>
			/// 引き継ぐ方法文
			/// </summary>
			TransferMethod = 257,

			/// <summary>
			/// 引き継ぐ説明文
			/// </summary>
			TransferDescription = 258,

			/// <summary>
			/// エラーが発生し引き継ぎが正常に行われませんでした。
			/// </summary>
			FinishedTransfer = 259,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum TransferError
		{
			/// <summary>
			/// 決済ページのタイトル取得失敗
			/// </summary>
			FailedGetPageTitle = 278,

			/// <summary>
			/// 決済ページの取得失敗
			/// </summary>
			FailedGetPage = 279,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum TutorialCompletePopup
		{
			/// <summary>
			/// こんなきもち
			/// </summary>
			Title = 429,

			/// <summary>
			/// 本文
			/// </summary>
			Description = 430,

			/// <summary>
			/// 決定ボタン
			/// </summary>
			Decide = 431,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum UnitMake
        {
			/// <summary>
			/// シーンタイトル
			/// </summary>
			SceneTitle = 147,

            /// <summary>
            /// カード変更
            /// </summary>
            CardChange = 148,

            /// <summary>
            /// メンバー結成入学式
            /// </summary>
            FavoriteTeamTitle = 149,

            /// <summary>
            /// メンバー結成入学式ダンサー
            /// </summary>
            FavoriteTeam = 150,

            /// <summary>
            /// イラスト変更
            /// </summary>
            IllustChange = 151,

            /// <summary>
            /// メンバーチーム名
            /// </summary>
            TeamName = 152,
		}

		/// <summary>
		/// シーン種類
		/// </summary>
		public enum UserName
		{

			/// <summary>
			/// 注意
			/// </summary>
			SettingAttention = 388,

			/// <summary>
			/// 注意タイトル
			/// </summary>
			AttentionTitle = 389,

			/// <summary>
			/// 未入力
			/// </summary>
			NoName = 390,

			/// <summary>
			/// エラー
			/// </summary>
			NGName = 391,

			/// <summary>
			/// ブランク不可文字
			/// </summary>
			FirstInput = 392,

			/// <summary>
			/// 文字数制限の説明
			/// </summary>
			CharaterLimit = 393,

			/// <summary>
			/// 設定済み
			/// </summary>
			ReName = 394,
		}
	}
}
