/*
 * Shows a one-byte code as the interval it stands for, with IBAttribute.ConvertToInterval doing
 * the mapping both for display and for the Interval search. The arrows move the underlying code,
 * while typed text is read as an interval and snapped to a code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Common;

namespace SCAN.UITools
{
    /// <summary>
    /// 1バイトの間隔コードを、そのコードが表す間隔で表示するアップダウンです。
    /// 矢印はコードを1つずつ進めます。
    /// </summary>
    public class IntervalUpDown : NumericUpDown
    {
        private int minimumInterval = 1;
        private int maximumInterval = 1081343;

        /// <summary>
        /// 間隔コードを取得/設定します。
        /// </summary>
        [Browsable(false)]
        public new byte Value
        {
            get { return (byte)base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// 間隔を取得/設定します。設定すると、その間隔以上になる最小のコードが選ばれます。
        /// </summary>
        [DefaultValue(1)]
        public int Interval
        {
            get { return (int)IBAttribute.ConvertToInterval(Value); }
            set
            {
                // Clamps to the interval limits, then walks the codes up from Minimum and stops at
                // the first code whose interval is not below the target, or at Maximum when none
                // reaches it.
                int interval = Math.Max(minimumInterval, Math.Min(maximumInterval, value));
                decimal code = Minimum;
                while (code < Maximum && IBAttribute.ConvertToInterval((byte)code) < interval)
                {
                    code++;
                }
                base.Value = code;
            }
        }

        /// <summary>
        /// 間隔の最小値を取得/設定します。
        /// </summary>
        [DefaultValue(1)]
        public int MinimumInterval
        {
            get { return minimumInterval; }
            set { minimumInterval = value; }
        }

        /// <summary>
        /// 間隔の最大値を取得/設定します。
        /// </summary>
        [DefaultValue(1081343)]
        public int MaximumInterval
        {
            get { return maximumInterval; }
            set { maximumInterval = value; }
        }

        /// <summary>
        /// コードではなく、コードが表す間隔を表示します。
        /// </summary>
        protected override void UpdateEditText()
        {
            // Marks the text change as coming from code, so the up-down does not take it for user
            // typing.
            ChangingText = true;
            Text = IBAttribute.ConvertToInterval(Value).ToString();
        }

        /// <summary>
        /// 入力されたテキストを間隔として読みます。
        /// </summary>
        protected override void ValidateEditText()
        {
            int interval;
            bool parsed = int.TryParse(Text, out interval);
            // Clears the edit flag first; text that is not a whole number leaves the code as it
            // was, and UpdateEditText then puts back the interval of the chosen code, which can be
            // larger than what was typed.
            UserEdit = false;
            if (parsed)
            {
                Interval = interval;
            }
            UpdateEditText();
        }
    }
}
