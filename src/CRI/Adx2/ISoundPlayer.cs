/*
 * Declares the contract for a sound player built on CRI Atom playback, plus the category, mode and
 * cue enums and the callback delegate that callers use with it. A player holds its category, cue
 * sheet name and cue name as settable state. Play starts a cue with optional start offset, fade,
 * delay, volume, pitch and start and stop callbacks. Pause, resume, stop, volume, pitch, AISAC and
 * seek calls then drive it. Queries report the CRI playback status and an unsigned playback ID,
 * the same type that Play and SetTime return.
 */
using UnityEngine;

namespace CRI.Adx2
{
  /// <summary>
  /// サウンドプレイヤーの機能定義
  /// </summary>
  public interface ISoundPlayer
  {
    /// <summary> 種別 </summary>
    SoundCategory Category { get; set; }
    /// <summary> キューシート名 </summary>
    string SheetName { get; set; }
    /// <summary> キュー名 </summary>
    string CueName { get; set; }

    /// <summary> 再生 </summary>
    uint Play(string cueName, string sheetName, int blockId = -1, float startTime = 0.0f, float fadeTime = 0.0f, float delayTime = 0.0f, float sourceVolume = 1.0f, float categoryVolume = 1.0f, float pitch = 0.0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null);
    void Pause(bool prep = false);
    void Resume();
    /// <summary>
    /// Both stop methods default fadeTime to -1, which no real fade duration takes, so an
    /// implementation can tell an omitted argument from an explicit fade of 0.
    /// </summary>
    void Stop(float fadeTime = -1.0f);
    void SetPlayToTheLast();
    void ForceStop(float fadeTime = -1.0f);
 
    // 音量変更
    float GetSourceVolume();
    float GetVolume();
    /// <summary>
    /// Sets source and category volume in one call, the same pair that Play takes as sourceVolume
    /// and categoryVolume; time defaults to 0.
    /// </summary>
    void SetVolume(float sourceVolume, float categoryVolume, float time = 0.0f);

    // ピッチ
    float GetPitch();
    /// <summary>
    /// Unlike SetVolume and SetAisac, time has no default here, so every caller must pass it.
    /// </summary>
    void SetPitch(float pitch, float time);

    /// <summary>
    /// Addresses an AISAC control by its name string; time defaults to 0 as in SetVolume.
    /// </summary>
    void SetAisac(string controlName, float value, float time = 0.0f);
    // 再生位置
    float GetTime();
    /// <summary>
    /// Returns uint, the same result type as Play.
    /// </summary>
    uint SetTime(float time);
    // 再生時間
    float GetLength();
    // 再生しているかどうか
    bool IsPlaying(bool isUpdatable = false);
    bool IsFinished();
    uint GetPlaybackID();
    CriAtomExPlayback.Status GetStatus();
  }

  /// <summary> インゲーム用サウンド種別定義 </summary>
  public enum SoundCategory : int
  {
    BGM = 0,
    ENV = 1,
    MUSIC = 2,
    SE = 3,
    VOICE = 4,
    /// <summary>
    /// Max equals the number of real categories (5), so it can size an array indexed by the
    /// contiguous values 0 to 4; it is not a category to play.
    /// </summary>
    Max = 5,
  }
  /// <summary> インゲーム用サウンドモード </summary>
  public enum SoundMode : int
  {
    /// <summary>
    /// Only MENU has an explicit value, so DANCE is 1 and MAX is 2, the number of modes.
    /// </summary>
    MENU = 0,
    DANCE,
    MAX
  }
  /// <summary> インゲーム用BGM定義 </summary>
  public enum SoundBGM : int
  {
    /// <summary>
    /// Values are explicit and not contiguous, so they cannot size or index a dense array.
    /// </summary>
    BGM_ADV_001 = 0,
    BGM_ADV_002 = 1,
    BGM_ADV_003 = 2,
    BGM_ADV_AKARUI_GUITAR = 3,
    BGM_ADV_COMICAL_1 = 4,
    BGM_ADV_COMICAL_2 = 5,
    BGM_ADV_COMICAL_3 = 6,
    BGM_ADV_COMICAL_4 = 7,
    BGM_ADV_COMICAL_NONBIRI = 8,
    BGM_ADV_FUSION = 9,
    BGM_ADV_GAKUENCHO = 10,
    BGM_ADV_GAME = 11,
    BGM_ADV_GENKI = 12,
    BGM_ADV_GENKI_2 = 13,
    BGM_ADV_KIZOKU_1 = 14,
    BGM_ADV_KIZOKU_2 = 15,
    BGM_ADV_KIZOKU_3 = 16,
    BGM_ADV_KIZOKU_4 = 17,
    BGM_ADV_KIZOKU_5 = 18,
    BGM_ADV_MAEMUKI = 19,
    BGM_ADV_MEMORY_OR = 20,
    BGM_ADV_MEMORY_PIANO_1 = 21,
    BGM_ADV_MEMORY_PIANO_2 = 22,
    BGM_ADV_MEMORY_SUSPENS = 23,
    BGM_ADV_NONBIRI = 24,
    BGM_ADV_OCHI = 25,
    BGM_ADV_OCHITSUKI_GUITAR = 26,
    BGM_ADV_OCHITSUKI_YASASHII = 27,
    BGM_ADV_OJISAN_1 = 28,
    BGM_ADV_SAICHU = 29,
    BGM_ADV_SAWAYAKA_1 = 30,
    BGM_ADV_SAWAYAKA_2 = 31,
    BGM_ADV_SAWAYAKA_3 = 32,
    BGM_ADV_SAWAYAKA_4 = 33,
    BGM_ADV_SAWAYAKA_5 = 34,
    BGM_ADV_SAWAYAKA_GENKI = 35,
    BGM_ADV_YASASHI_CUTIE = 36,
    BGM_ADV_YASASHI_KAWAII = 37,
    BGM_ADV_YASASHI_OCYAME = 38,
    BGM_ADV_YASASHI_SAWAYAKA = 39,
    BGM_ADV_YASASHI_SHIZUKA = 40,
    BGM_DANCE_001 = 41,
    BGM_DANCE_002 = 42,
    BGM_MENU_001 = 43,
    BGM_MENU_002 = 44,
    BGM_MENU_003 = 45,
    BGM_MENU_004 = 46,
    BGM_MENU_005 = 47,
    BGM_MENU_006 = 48,
    BGM_MENU_007 = 49,
    /// <summary>
    /// Values 50 to 52 are unused, because BGM_MENU_007 is 49 and this entry jumps to 53.
    /// </summary>
    BGM_MENU_RESULT = 53,
    VALDENOR_SYMPHONY = 54,
    SO_DANCE = 55,
    BGM_INTA = 56,
    YASASHI_SAWAYAKA_0 = 57,
    BGM_DANCE_001_SHICHO = 58,
    BGM_DANCE_002_SHICHO = 59,
    BGM_DANCE_003_SHICHO = 60,
    BGM_DANCE_004_SHICHO = 61,
    BGM_DANCE_005_SHICHO = 62,
    BGM_ACTION_A = 63,
    BGM_ACTION_PLAY = 64,
    BGM_ACTION_B = 65,
    BGM_001_BASS = 66,
    BGM_001_DRUM = 67,
    BGM_001_GUITAR = 68,
    BGM_001_PAD = 69,
    BGM_001_PIANO = 70,
    BGM_001_STRINGS = 71,
    BGM_001_SYNTH = 72,
    BGM_ACTION_C = 73,
    BGM_DANCE_006_SHICHO = 74,
    BGM_ADV_007 = 75,
    BGM_ACTION_STOP = 76,
    BGM_ACTION_D = 77,
    BGM_ACTION_E = 78,
    BGM_ACTION_HOME = 79,
    BGM_DANCE_003 = 80,
    /// <summary>
    /// A second range starts at 1000 here, far past BGM_DANCE_003 at 80.
    /// </summary>
    BGM_INTA_HOME = 1000,
    BGM_INTA_A = 1001,
    BGM_INTA_B = 1002,
    BGM_INTA_C = 1003,
    BGM_INTA_D = 1004,
    BGM_INTA_E = 1005,
  };
  /// <summary> インゲーム用ENV定義 </summary>
  public enum SoundENV : int
  {
    /// <summary>
    /// Values run contiguously from 0 to 14, giving 15 entries.
    /// </summary>
    ENV_ADV_001 = 0,
    ENV_ADV_002 = 1,
    ENV_ADV_003 = 2,
    ENV_ADV_004 = 3,
    ENV_ADV_005 = 4,
    ENV_ADV_006 = 5,
    ENV_ADV_007 = 6,
    ENV_ADV_008 = 7,
    ENV_ADV_009 = 8,
    ENV_ADV_010 = 9,
    ENV_ADV_011 = 10,
    ENV_ADV_012 = 11,
    ENV_ADV_013 = 12,
    ENV_ADV_014 = 13,
    ENV_ADV_015 = 14,
  };
  /// <summary> インゲーム用MUSIC定義 </summary>
  public enum SoundMUSIC : int
  {
    /// <summary>
    /// These names repeat three SoundBGM names but have values 0, 1 and 2 instead of 41, 42 and 80,
    /// so casting an int between the two enums picks a different entry.
    /// </summary>
    BGM_DANCE_001 = 0,
    BGM_DANCE_002 = 1,
    BGM_DANCE_003 = 2,
  };
  /// <summary> インゲーム用SEタイプ定義 </summary>
  public enum SoundSE : int
  {
    SE_ADV_0001 = 0,
    SE_ADV_0002 = 1,
    SE_ADV_0003 = 2,
    SE_ADV_0004 = 3,
    SE_ADV_0005 = 4,
    SE_ADV_0006 = 5,
    SE_ADV_0007 = 6,
    SE_ADV_0008 = 7,
    SE_ADV_1001 = 8,
    SE_ADV_1002 = 9,
    SE_ADV_1003 = 10,
    SE_ADV_1004 = 11,
    SE_ADV_1005 = 12,
    SE_ADV_1006 = 13,
    SE_ADV_1007 = 14,
    SE_ADV_1008 = 15,
    SE_ADV_1009 = 16,
    SE_ADV_1010 = 17,
    SE_ADV_1011 = 18,
    SE_ADV_1012 = 19,
    SE_ADV_1013 = 20,
    SE_ADV_1014 = 21,
    SE_ADV_1015 = 22,
    SE_ADV_1016 = 23,
    SE_ADV_1017 = 24,
    SE_ADV_1018 = 25,
    SE_ADV_1019 = 26,
    SE_ADV_1020 = 27,
    /// <summary>
    /// These entries run in descending name order against ascending values: SE_ADV_ENV_011 is 28
    /// and SE_ADV_ENV_001 is 38.
    /// </summary>
    SE_ADV_ENV_011 = 28,
    SE_ADV_ENV_010 = 29,
    SE_ADV_ENV_009 = 30,
    SE_ADV_ENV_008 = 31,
    SE_ADV_ENV_007 = 32,
    SE_ADV_ENV_006 = 33,
    SE_ADV_ENV_005 = 34,
    SE_ADV_ENV_004 = 35,
    SE_ADV_ENV_003 = 36,
    SE_ADV_ENV_002 = 37,
    SE_ADV_ENV_001 = 38,
    SE_KILLER_TRICK_010 = 39,
    SE_KILLER_TRICK_011 = 40,
    SE_KILLER_TRICK_022 = 41,
    SE_KILLER_TRICK_023 = 42,
    SE_KILLER_TRICK_026 = 43,
    SE_KILLER_TRICK_028 = 44,
    SE_KILLER_TRICK_030 = 45,
    SE_KILLER_TRICK_032 = 46,
    SE_KILLER_TRICK_CUT_IN = 47,
    SE_OPN_DEMO = 48,
    SE_END_DEMO = 49,
    SE_TEST = 50,
    SE_SYS_CANCEL = 51,
    SE_SYS_DECIDE = 52,
    SE_SYS_HANASU = 53,
    SE_SYS_MOTSU = 54,
    SE_SYS_STATUS_UP_CHARA = 55,
    SE_SYS_STATUS_UP_HEART = 56,
    SE_SYS_STATUS_UP_PLAYEREX = 57,
    SE_SYS_TAP = 58,
    SE_SYS_TELOP_RANK_UP = 59,
    SE_SYS_TELOP_CARD_LVUP = 60,
    SE_SYS_TELOP_GET = 61,
    SE_SYS_TELOP_SOUL_LVUP = 62,
    SE_SYS_YOKO_SLIDE_KAKAKA = 63,
    SE_DANCE_CLAP = 64,
    SE_DANCE_CLAP_GOOD = 65,
    SE_DANCE_CLAP_GREAT = 66,
    SE_DANCE_CLAP_PERFECT = 67,
    SE_DANCE_DOUJI = 68,
    SE_DANCE_HOLD = 69,
    SE_DANCE_HOLD_END = 70,
    SE_OPN_001_DEMO = 71,
    SE_OPN_010_DEMO = 72, 
    SE_SYS_TELOP_PIRON = 73,
    SE_SYS_TELOP_PE = 74,
    SE_DANCE_SKILL_HATSU = 75,
    SE_SYS_TITLE_START = 76,
    SE_SYS_VS_LINE = 77,
    SE_SYS_VS_WHOOSH = 78,
    SE_SYS_VS_VERSUS = 79,
    SE_SYS_BATTLE_START = 80,
    SE_DANCE_KILLER_ICON_DERU = 81,
    SE_DANCE_KILLER_LOGO = 82,
    /// <summary>
    /// Value 83 is skipped, because SE_DANCE_KILLER_LOGO is 82 and this entry is 84, so SE values
    /// are not a dense range.
    /// </summary>
    SE_DANCE_KILLER_FACE_SLIDE = 84,
    SE_DANCE_KILLER_COUNTDOWN = 85,
    SE_DANCE_KILLER_KIRAN = 86,
    SE_DANCE_KILLER_COMBO = 87,
    SYS_WORKS_SELECT = 88,
    SYS_HIKARI_EFF = 89,
    SE_001 = 90,
  };

  /// <summary>
  /// Parameterless callback type that Play takes as its optional startCallback and stopCallback,
  /// both defaulting to null.
  /// </summary>
  public delegate void SoundPlayerDelegate();
}
