namespace CRI.Adx2
{
  /// <summary> インゲーム用VOICE定義 </summary>
  public enum SoundVOICE : int
  {
    VO_HANTEI_C001_001 = 0,
  };
}
