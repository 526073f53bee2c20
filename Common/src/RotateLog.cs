/*
 * Writes timestamped log lines to a text file named after the current hour, day or month, and
 * switches to a new file at each period boundary. The constructor zips leftover text files, opens
 * the current file and arms a one-shot timer. Each timer callback calls RotateFile, which reopens
 * the writer and arms the timer for the following boundary. Write and rotation share sw and
 * firstWrite under syncObj, so a line is never written while the writer is being replaced. Closed
 * files are zipped on a background thread, and zips more than the configured number of rotation
 * units old are deleted. Write, reopening during rotation and compression report failures through
 * LogError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Ionic.Zip;
using System.Threading;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// Must be disposed to stop the timer and close the writer; until then the timer keeps rotating
    /// on its own thread.
    /// </summary>
    public class RotateLog : IDisposable
    {
        //書き込み時刻フォーマット
        public static readonly string LogTimeFormat = "yyyy/MM/dd HH:mm:ss.fff";

        //日時フォーマット情報
        public static readonly DateTimeFormatInfo LogTimeFormatInfo;

        /// <summary>
        /// Runs once before the type is first used and fills LogTimeFormatInfo with custom long
        /// date and time patterns.
        /// </summary>
        static RotateLog()
        {
            LogTimeFormatInfo = new DateTimeFormatInfo();
            LogTimeFormatInfo.LongDatePattern = "?yyyy?MM?dd?";
            LogTimeFormatInfo.LongTimePattern = "?HH:mm:fffff";
        }

        //ログ保存ディレクトリ名
        private string DirectoryName;

        //ファイル名の日時フォーマット
        private string DatePattern;

        //書き込みファイル名
        private string CurrentFileName;

        //ファイル名を開始した日時
        private DateTime CurrentTime;

        //ファイル名を開始した日時文字列
        private string CurrentTimeString;

        //何時に新しいファイルを追加するか
        private RotateMode Mode;

        //ログ出力ストリーム
        private System.IO.StreamWriter sw;

        //最初の書き込みを実施したかどうか
        private bool firstWrite = true;

        //排他用オブジェクト
        object syncObj = new object();

        //ログファイル保持数
        private int MaximumFiles;


        //書き込みエラーイベント
        public event LogErrorHandler LogError = ((s) => { });

        //タイマーイベント
        Timer rotateTimer = null;

        //ログ変化イベント
        public event EventHandler LogChanged;

        //エラーレポート
        private static LogErrorHandler _errorhandler;

        #region constructor

        /// <summary>
        /// ログローテータオブジェクト
        /// </summary>
        /// <param name="directory">ログ保存ディレクトリ名</param>
        /// <param name="mode">ローテートモード (指定しない場合は日ごと)</param>
        /// <param name="maximumFiles">ログ保持数(0の場合は無限)</param>
        public RotateLog(string directory, RotateMode mode = RotateMode.TopOfDay, int maximumFiles = 0)
        {
            //パラメタチェック
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            // Zero turns off pruning in RemoveOldFiles; negative values are rejected here.
            if (maximumFiles < 0)
            {
                throw new ArgumentOutOfRangeException("maximumFiles");
            }

            //ディレクトリが存在しなかった場合には作る
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            this.DirectoryName = directory;
            this.Mode = mode;

            this.MaximumFiles = maximumFiles;


            //フォーマットの切替
            switch (mode)
            {
                // The same pattern names new files and parses them back in CheckFilename. Weekly
                // and daily modes share the day pattern, so a weekly file is named for the day it
                // was opened.
                case RotateMode.TopOfMonth:
                    this.DatePattern = "yyyy-MM";
                    break;
                case RotateMode.TopOfWeek:
                case RotateMode.TopOfDay:
                    this.DatePattern = "yyyy-MM-dd";
                    break;
                case RotateMode.TopOfHour:
                    this.DatePattern = "yyyy-MM-dd HH";
                    break;
                default:
                    // Any other RotateMode value is rejected, so Mode is always one of the four
                    // values that GetNextRotateTime and CheckFilename handle.
                    throw new ArgumentException("Invalid mode");
            }

            //現在の時刻
            CurrentTime = DateTime.Now;

            //ファイル名
            CurrentTimeString = CurrentTime.ToString(DatePattern);

            // Paths are later built by plain concatenation, so the directory must end with a
            // separator.
            if (!DirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                DirectoryName += Path.DirectorySeparatorChar;
            }

            CurrentFileName = DirectoryName + CurrentTimeString + ".txt";

            //残っている生ログはzipファイルに変換する（起動時念のため）
            foreach (string oldfile in Directory.GetFiles(DirectoryName, "*.txt"))
            {
                if (oldfile != CurrentFileName)
                {
                    string CompressName = oldfile;
                    // Removing the last three characters drops "txt" but keeps the dot, so
                    // "name.txt" becomes "name.zip" in the same directory.
                    CompressName = CompressName.Remove(CompressName.Length - 3);
                    CompressName = CompressName + "zip";
                    CompressFile(oldfile, CompressName);
                }
            }

            //開始時刻のファイルをオープン
            sw = new StreamWriter(CurrentFileName, true, Encoding.UTF8);
            // AutoFlush sends each WriteLine to the file at once, so no explicit Flush is needed
            // for lines to reach disk.
            sw.AutoFlush = true;

            //ローテーション起動タイマー起動
            SetRotateTimer(GetNextRotateTime(CurrentTime));

            //以前のファイルを削除（古いもの）
            RemoveOldFiles();
        }

        #endregion

        //書き込み
        public void Write(DateTime time, string label, string msg)
        {
            // The exception is captured inside the lock and reported after it is released, so
            // LogError handlers run without holding syncObj.
            Exception ex = null;

            // The line is formatted before locking to keep the critical section short. Fields are
            // joined with commas as time, label and message, with no quoting.
            string line = string.Format("{0},{1},{2}", time.ToString(RotateLog.LogTimeFormat), label, msg);

            lock (syncObj)
            {
                // sw is null only after a failed reopen in RotateFile, which also resets
                // firstWrite. The first call after that still reaches WriteLine, and its exception
                // is reported once through LogError. Later calls return silently until the next
                // rotation.
                if ((sw == null) && !firstWrite)
                    return;

                firstWrite = false;

                //書き込み試行（リトライ無し）
                try
                {
                    sw.WriteLine(line);
                }
                catch (Exception e)
                {
                    ex = e;
                }
            }


            //失敗したらエラー
            if (ex != null)
            {
                LogError(string.Format("ログ書込み失敗 {0}\n{1}\n{2}", CurrentFileName, ex.ToString(), line));
            }
        }

        /// <summary>
        /// ファイルを圧縮
        /// </summary>
        /// <param name="filename">圧縮対象ファイル</param>
        /// <param name="compressname">圧縮後ファイル</param>
        protected void CompressFile(string filename, string compressname)
        {
            //圧縮して保存
            try
            {
                using (var zip = new ZipFile())
                {
                    // An empty directory path stores the file at the archive root under its own
                    // name.
                    zip.AddFile(filename, "");
                    zip.Save(compressname);
                }
            }
            catch (Exception e)
            {
                // The raw file is kept when zipping failed, so its lines are not lost.
                LogError(string.Format("ファイル圧縮失敗:{0}->{1}\n{2}", filename, compressname, e.ToString()));
                return;
            }

            //圧縮されていない生ファイルを削除
            try
            {
                File.Delete(filename);
            }
            catch (Exception e)
            {
                // A failed delete leaves both the text file and its zip, and the leftover scan in
                // the constructor will pick up the text file again.
                LogError(string.Format("ファイル削除失敗:{0}\n{1}", filename, e.ToString()));
            }
        }

        /// <summary>
        /// ローテートタイマーを設定し直す
        /// </summary>
        /// <param name="next">次回のローテーション時刻</param>
        protected void SetRotateTimer(DateTime next)
        {
            //タイマー解放
            if (rotateTimer != null)
            {
                // Any earlier timer is disposed first, so at most one rotation is pending. The new
                // one-shot timer fires after next minus CurrentTime, so callers update CurrentTime
                // before calling this. For example, hourly mode at 10:25:30.500 gives 2,069,500 ms
                // until 11:00.
                rotateTimer.Dispose();
                rotateTimer = null;
            }

            //次回実施日時を決定し、タイマーオブジェクトを作る
            rotateTimer = new System.Threading.Timer
            (
                // Rotation replaces the writer, so it holds the lock that Write takes.
                (o) => { lock (syncObj) { RotateFile(next); } },
                null,
                (long)((next - CurrentTime).TotalMilliseconds),
                Timeout.Infinite
            );
        }

        /// <summary>
        /// 次回のローテーションタイミングを計算する
        /// </summary>
        /// <param name="current">計算を開始する時刻</param>
        /// <returns>次回のローテーション時刻</returns>
        protected DateTime GetNextRotateTime(DateTime current)
        {
            // Truncates current to the start of its period and then advances one period. The
            // result is therefore always later than current.
            DateTime ret = current;

            switch (Mode)
            {
                //各時間
                case RotateMode.TopOfHour:
                    // For example, 10:25:30.500 becomes 10:00:00.000 and then 11:00:00.000.
                    ret = ret.AddMilliseconds(-ret.Millisecond);
                    ret = ret.AddSeconds(-ret.Second);
                    ret = ret.AddMinutes(-ret.Minute);
                    ret = ret.AddHours(1);
                    break;

                //各日
                case RotateMode.TopOfDay:
                    ret = ret.AddMilliseconds(-ret.Millisecond);
                    ret = ret.AddSeconds(-ret.Second);
                    ret = ret.AddMinutes(-ret.Minute);
                    ret = ret.AddHours(-ret.Hour);
                    ret = ret.AddDays(1);
                    break;

                //各週
                case RotateMode.TopOfWeek:
                    ret = ret.AddMilliseconds(-ret.Millisecond);
                    ret = ret.AddSeconds(-ret.Second);
                    ret = ret.AddMinutes(-ret.Minute);
                    ret = ret.AddHours(-ret.Hour);
                    // DayOfWeek counts Sunday as 0, so a Wednesday (3) advances 4 days and a
                    // Sunday a full 7, always landing on the next Sunday at midnight.
                    ret = ret.AddDays(7 - (int)ret.DayOfWeek);
                    break;

                //各月
                case RotateMode.TopOfMonth:
                    ret = ret.AddMilliseconds(-ret.Millisecond);
                    ret = ret.AddSeconds(-ret.Second);
                    ret = ret.AddMinutes(-ret.Minute);
                    ret = ret.AddHours(-ret.Hour);
                    // The day is moved to the 1st before the month is added, so AddMonths never
                    // has to clamp a day such as the 31st. For example, the 15th becomes the 1st
                    // and then the 1st of the next month.
                    ret = ret.AddDays(1 - ret.Day);
                    ret = ret.AddMonths(1);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// ローテートするかどうかをチェック
        /// </summary>
        protected void CheckRotateDate()
        {
            // Rotates whenever the formatted period of now differs from the open file's,
            // independent of the timer. It passes now, not the boundary, as the new start time.
            DateTime now = DateTime.Now;

            lock (syncObj)
            {
                if (!now.ToString(DatePattern).Equals(CurrentTimeString))
                {
                    RotateFile(now);
                }
            }
        }

        //ファイルローテーション
        protected void RotateFile(DateTime time)
        {
            // Callers hold syncObj when calling this. The old name and period are copied to locals
            // so the background zip thread keeps them after the fields change below.
            string oldFilename = CurrentFileName;
            string oldTime = CurrentTimeString;

            //今まで開いていたファイルをクローズ
            if (sw != null)
            {
                sw.Close();
            }
            sw = null;
            firstWrite = true;

            //開始時刻を更新
            CurrentTime = time;
            // The timer passes the boundary itself, so the new name belongs to the period just
            // started. For example, an hourly timer for 11:00 opens the file for hour 11.
            CurrentTimeString = time.ToString(DatePattern);
            CurrentFileName = DirectoryName + CurrentTimeString + ".txt";

            //次回のタイマーを起動する
            SetRotateTimer(GetNextRotateTime(time));

            //開始時刻のファイルをオープン
            try
            {
                sw = new StreamWriter(CurrentFileName, true, Encoding.UTF8);
                sw.AutoFlush = true;
                // LogChanged is raised only when the new file opened, and its handlers run while
                // the caller still holds syncObj.
                OnLogChanged(null);
            }
            catch (Exception e)
            {
                sw = null;
                LogError(string.Format("新しいログファイルのオープンに失敗{0}\n{1}", CurrentFileName, e.ToString()));
            }

            //古いファイルを処理
            Thread t = new Thread(() =>
            {
                //まずzip化する
                int cnt = 0;
                string newFilename;
                // Picks the first unused archive name so an existing zip for the same period is
                // kept. For example, when "P.zip" and "P_1.zip" exist, it uses "P_2.zip".
                for (; ; )
                {
                    newFilename = null;

                    if (cnt == 0)
                    {
                        newFilename = DirectoryName + oldTime + ".zip";
                    }
                    else
                    {
                        newFilename = DirectoryName + oldTime + string.Format("_{0:d}", cnt) + ".zip";
                    }

                    if (!File.Exists(newFilename))
                    {
                        //無かったら終了
                        break;
                    }

                    cnt++;
                }

                //zip圧縮
                CompressFile(oldFilename, newFilename);

                //古いファイルを処理する
                RemoveOldFiles();
            }
            );
            // Compression and pruning run outside the lock on their own thread, so Write is not
            // held up while the old file is zipped. The thread is not joined.
            t.Start();
        }

        /// <summary>
        /// ログファイル保持数をチェックして超えている場合には削除する
        /// </summary>
        protected bool RemoveOldFiles()
        {
            // Returns false if any selected zip could not be deleted.
            bool allSucceeded = true;

            // The limit is applied as an age, not a count: a zip is removed when its name is more
            // than MaximumFiles rotation units older than now.
            if (MaximumFiles > 0)
            {
                LinkedList<string> forDelete = new LinkedList<string>();

                foreach (var file in Directory.GetFiles(DirectoryName, "*.zip"))
                {
                    // Names that do not parse, such as numbered "_1" archives, give -1 and are
                    // never selected.
                    int days = CheckFilename(file);
                    if ((days != -1) && (days > MaximumFiles))
                    {
                        //削除リストに載せる
                        forDelete.AddLast(file);
                    }
                }

                foreach (var file in forDelete)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        // A failed delete is skipped; the file still matches on the next call, so
                        // it is tried again then.
                        allSucceeded = false;
                    }
                }
            }

            return allSucceeded;
        }

        /// <summary>
        /// ファイル名の日時が現在からどの程度離れているかをチェックする
        /// </summary>
        /// <param name="filename">チェックしたいファイル</param>
        /// <returns>ローテート単位での経過数（解析できない場合は-1）</returns>
        protected int CheckFilename(string filename)
        {
            // Parses the bare name with the same DatePattern used to create it and returns whole
            // elapsed units, truncated toward zero. A parse failure is swallowed and leaves -1.
            int ret = -1;

            //ファイル拡張子を剥がす
            var barefilename = Path.GetFileNameWithoutExtension(filename);

            //パース
            DateTime newer = DateTime.Now;
            DateTime older = DateTime.Now;
            try
            {
                //パース
                older = DateTime.ParseExact(barefilename, DatePattern, null);

                switch (Mode)
                {
                    case RotateMode.TopOfHour:

                        {
                            var span = newer - older;
                            ret = (int)span.TotalHours;
                        }
                        break;

                    case RotateMode.TopOfDay:

                        {
                            var span = newer - older;
                            // For example, a daily file parsed as midnight and checked 8 days 5
                            // hours later yields 8.
                            ret = (int)span.TotalDays;
                        }
                        break;

                    case RotateMode.TopOfWeek:

                        // The cast applies to TotalDays before the division, so 20.9 days becomes
                        // 20 and then 2 weeks.
                        ret = (int)(newer - older).TotalDays / 7;
                        break;

                    case RotateMode.TopOfMonth:

                        // Counts month boundaries regardless of day. For example, December to
                        // February of the next year gives 1 × 12 + 2 − 12 = 2.
                        ret = (newer.Year - older.Year) * 12 + newer.Month - older.Month;
                        break;
                }
            }
            catch
            {
            }

            //終了
            return ret;
        }

        ///<summary>
        /// ログ生成のイベントを起こす
        /// </summary>
        protected void OnLogChanged(EventArgs e)
        {
            if (LogChanged != null)
            {
                LogChanged(this, e);
            }
        }


        public void Dispose()
        {
            // Stops the timer before closing the writer so no further rotation is scheduled. A zip
            // thread that has already started keeps running.
            if (rotateTimer != null)
            {
                rotateTimer.Dispose();
                rotateTimer = null;
            }

            if (sw != null)
            {
                sw.Close();
                sw = null;
            }
        }
    }
}
