using System;
using System.Windows.Forms;

namespace SCAN.UITools
{
    public class NotEmptyNumericUpDown : NumericUpDown
    {
        public NotEmptyNumericUpDown()
        {

        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Refill a blank box with Value, in hexadecimal when the box shows it, before base
            // handling; UserEdit false marks it unedited.
            if (string.IsNullOrEmpty(Text))
            {
                Text = Hexadecimal ? ((long)Value).ToString("X") : Value.ToString();
                UserEdit = false;
            }
            base.OnLostFocus(e);
        }
    }
}
