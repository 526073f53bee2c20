using System;

namespace Common
{
    /// <summary>
    /// ログイベントハンドラデリゲート
    /// </summary>
    /// <param name="time">時間</param>
    /// <param name="label">ラベル</param>
    /// <param name="msg">ログ</param>
    public delegate void LogEventHandler(DateTime time,string label,string msg);
}
