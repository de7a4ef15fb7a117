namespace Game.Require
{
    /// <summary>
    /// 常駐カメラの種類
    /// </summary>
    public enum GameCameraType
    {
        UI,
        PopUp,
    }
}
