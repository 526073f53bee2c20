using System.IO;
using System.Text;
using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// 簡易ログ出力クラス
    /// </summary>
    public class Log
    {
        #region メンバ
        private static readonly string LogTimeFormat;
        private static DateTimeFormatInfo LogTimeFormatInfo;
        private StreamWriter sw;
        private readonly object syncObj = new object();

        /// <summary>
        /// ログ出力先
        /// </summary>
        [Flags]
        public enum LogOutput
        {
            /// <summary>
            /// なし
            /// </summary>
            None = 0,
            /// <summary>
            /// コンソール
            /// </summary>
            Console = (1 << 0),
            /// <summary>
            /// ファイル
            /// </summary>
            File = (1 << 1),
            /// <summary>
            /// コンソールとファイル
            /// </summary>
            Both = Console | File,
        }

        #endregion

        /// <summary>
        /// 日時表現を初期化
        /// </summary>
        static Log()
        {
            LogTimeFormat = "yyyy/MM/dd HH:mm:ss.fff";
            LogTimeFormatInfo = new DateTimeFormatInfo();
            // The question marks are literal pattern characters and are used only as given for
            // TryParse; writing uses LogTimeFormat instead.
            LogTimeFormatInfo.LongDatePattern = "?yyyy?MM?dd?";
            LogTimeFormatInfo.LongTimePattern = "?HH:mm:fffff";
        }

        /// <summary>
        /// ログの日時文字列を解析する
        /// DateTime.TryParse(文字列, 構文解析儀, DateTimeStyles.None, out 結果);
        /// </summary>
        /// <param name="s">日時文字列</param>
        /// <param name="t">解析結果</param>
        /// <returns>解析に成功した場合はtrue</returns>
        public static bool TryParseLogTime(string s, out DateTime t)
        {
            return DateTime.TryParse(s, LogTimeFormatInfo, DateTimeStyles.None, out t);
        }
        
        /// <summary>
        /// ログ書き込み（ファイル書き出し）を初期化
        /// ファイル名が空の場合、ファイルには出力しない
        /// </summary>
        public Log(string fiename, bool Overwrite = true)
        {
            sw = null;
            if (!string.IsNullOrEmpty(fiename))
            {
                sw = new StreamWriter(
                    fiename,
                    !Overwrite,
                    System.Text.Encoding.GetEncoding(932));
                // AutoFlush makes each line reach the file immediately, so log lines are not lost
                // if Close is never called.
                sw.AutoFlush = true;
            }
        }

        /// <summary>
        /// ログ出力ストリーム（StreamWriter）を閉じる
        /// </summary>
        public void Close()
        {
            lock (syncObj)
            {
                if (this.sw != null)
                {
                    try
                    {
                        sw.Close();
                    }
                    finally
                    {
                        sw = null;
                    }
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="msg">メッセージ文字列</param>
        public void Write(string msg, LogOutput output = LogOutput.Both)
        {
            Write(DateTime.Now, msg, output);
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="label">ラベル名（メッセージ内容）</param>
        /// <param name="msg">メッセージ内容</param>
        public void Write(string label, string msg, LogOutput output = LogOutput.Both)
        {
            Write(DateTime.Now, label, msg, output);
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="time">ロギング時刻</param>
        /// <param name="label">ラベル名</param>
        /// <param name="msg">メッセージ内容</param>
        public void Write(DateTime time, string label, string msg, LogOutput output = LogOutput.Both)
        {
            Write(time, string.Format("{0},{1}", label, msg), output);
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="time">書き込み時刻</param>
        /// <param name="msg">メッセージ内容</param>
        public void Write(DateTime time, string msg, LogOutput output = LogOutput.Both)
        {
            // Line format is "yyyy/MM/dd HH:mm:ss.fff,label,msg".
            string str = string.Format("{0},{1}", time.ToString(LogTimeFormat), msg);
            //ログにファイル出力を行うとき
            if ((sw != null) && ((output & LogOutput.File) != 0))
            {
                write(str);
            }
            // ログにコンソール出力を行うとき
            if ((output & LogOutput.Console) != 0)
            {
                Console.WriteLine(str);
            }
        }

        /// <summary>
        /// 実際にファイルへの書き込みを行う
        /// 失敗した場合はファイル出力を停止する
        /// </summary>
        /// <param name="msg">メッセージ文字列</param>
        private void write(string msg)
        {
            // Close takes the same lock, so a writer that waited for it finds sw cleared and skips.
            lock (syncObj)
            {
                if (sw == null)
                {
                    return;
                }
                try
                {
                    sw.WriteLine(msg);
                }
                catch (Exception)
                {
                    //書き込み失敗
                    Console.WriteLine(DateTime.Now + "E,ログ出力失敗.ログ出力を停止しますm(__)m....");
                    try
                    {
                        // Close flushes first and releases the file even when that flush fails.
                        sw.Close();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // After a failure sw is cleared, so all later file output is skipped
                        // silently and console output continues.
                        sw = null;
                    }
                }
            }
        }
    }
}
