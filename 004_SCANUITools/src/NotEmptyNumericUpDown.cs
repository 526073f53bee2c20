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
            // Refill a blank box with Value before base handling; UserEdit false marks it
            // unedited.
            if (string.IsNullOrEmpty(Text))
            {
                Text = Value.ToString();
                UserEdit = false;
            }
            base.OnLostFocus(e);
        }
    }
}
