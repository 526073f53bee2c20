/*
 * Lists four log rotation periods, implicitly numbered 0 to 3.
 */
namespace Common {
    /// <summary>
    /// ログのローテートモード
    /// </summary>
    public enum RotateMode {
        TopOfMonth,
        TopOfWeek,
        TopOfDay,
        TopOfHour,
    }
}
