using UnityEngine;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// Script command codes are grouped by hundreds: 1–12 audio, 20s background, 50s stills, 100s
    /// characters, 200s messages, 400s screen and camera, 500s filters, 800s tutorial, 900s waits.
    /// Values are fixed numbers, so renumbering changes which command an existing code selects.
    /// </summary>
    public enum CommandId
    {
        // BGM
        PlayBgm = 1,

        // SE
        PlaySe = 3,

        // ボイス
        PartVoice = 5,

        // 環境音
        PlayEnv = 6,

        // Bgm音量
        VolumeBgm = 7,
        
        // Bgmピッチ
        PitchBgm = 8,

        // Se音量
        VolumeSe = 9,

        // Se終了待機
        WaitSe = 10,

        // Env音量
        VolumeEnv = 11,
        
        // Envピッチ
        PitchEnv = 12,

        // 背景画像表示
        SetBgImage = 20,
        
        // 背景色変更
        SetBgColor = 21,

        // 背景画像非表示
        HideBgImage = 22,

        // 静止画表示
        ShowStill = 50,

        // 静止画非表示
        HideStill = 51,

        // ダンスバトル
        DanceBattle = 60,
        
        // キャラ変更
        SetChara = 101,

        // キャラ表示
        ShowChara = 102,

        // キャラ非表示
        HideChara = 103,

        // 表情変更
        ChangeFace = 104,

        // 立ち絵ポーズ
        PoseChara = 105,
        // キャラ回転
        RotateChara = 108,

        // LookAt
        LookAt = 114,

        // キャラ保存
        StoreChara = 115,
        
        // キャラ読込
        LoadChara = 116,

        // メッセージ
        ShowMessage = 201,

        // フェードイン
        FadeIn = 401,

        // フェードアウト
        FadeOut = 402,
        
        // ウィンドウ振動
        ShakeWindow = 404,

        // カメラズーム
        CameraZoom = 406,
        // カメラリセット
        CameraReset = 407,

        // 2dキャラ表示
        ShowChara2d = 408,
        // 2dキャラ非表示
        HideChara2d = 409,

        // カメラ振動
        ShakeCamera = 410,

        // 画面非表示
        HideWindow = 411,
        // 画面表示
        ShowWindow = 412,

        // フィルタ完全解除
        FilterCancel = 500,

        // フィルタ
        Filter = 501,

        /// <summary>
        /// Tutorial commands sit in the 800 block next to the scenario commands, so one script can
        /// drive both.
        /// </summary>
        TutorialNameInput = 800,
        TutorialNaviDialog = 801,
        TutorialConfirmDialog = 802,
        TutorialTeamSelect = 803,
        TutorialFocusUI = 804,
        TutorialCheckPoint = 805,

        // 待機
        Wait = 901,
        
        // スキップ境界区切り
        Separator = 1000,
    }

    /// <summary>
    /// Says what the runner does after a command finishes: continue at once, or hold until a tap.
    /// </summary>
    public enum PostCommand
    {
        /// <summary> 次の行へ進む </summary>
        GoAhead = 0,
        
        /// <summary> タップまで待機 </summary>
        WaitTap = 1,
    }
}
