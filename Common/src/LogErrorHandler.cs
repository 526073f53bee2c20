namespace Common
{
    /// <summary>
    /// エラーログハンドラデリゲート
    /// </summary>
    /// <param name="message">メッセージ</param>
    public delegate void LogErrorHandler(string message);
}
