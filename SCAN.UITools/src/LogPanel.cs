/*
 * Shows the strings in a list as lines of a read-only, multiline text box inside a user control.
 * Callers add lines through LogList, and its Changed event runs logListChanged, which appends only
 * the entries not yet shown (counted by textLines) or, when MaximumLines is positive and exceeded,
 * drops the oldest entries and rebuilds the whole box. Nothing reaches the box until Load sets
 * loaded, and Load then runs the handler once to show lines added earlier. Updates to the box go
 * through Invoke. Font and colour settings are copied to the inner box, which is resized to match
 * the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace SCAN.UITools
{
    public partial class LogPanel : UserControl
    {
        /// <summary>
        /// Created and subscribed to logListChanged in the constructor; callers reach it only
        /// through LogList.
        /// </summary>
        private ListWithChangedEvent<string> logList;
        private bool scroll;
        /// <summary>
        /// Zero or less means no limit; a positive value caps how many entries the list keeps.
        /// </summary>
        private int maximumLines;
        /// <summary>
        /// Number of list entries already written to the box; appending starts at this index, so it
        /// must be reset whenever the list or box is cleared or rebuilt.
        /// </summary>
        private int textLines;
        /// <summary>
        /// Set in Load; lines added before it are shown then.
        /// </summary>
        private bool loaded = false;

        [DefaultValue(typeof(Font), "MS UI Gothic, 9pt")]
        [Browsable(true)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // Copied to the inner box so its text follows the control's font.
                this.textBox1.Font = value;
            }
        }

        [DefaultValue(typeof(Color), "White")]
        [Browsable(true)]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                this.textBox1.ForeColor = value;
            }
        }

        [DefaultValue(typeof(Color), "Black")]
        [Browsable(true)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                this.textBox1.BackColor= value;
            }
        }

        /// <summary>
        /// Lines added here reach the box through the Changed event, or at Load for lines added
        /// before it.
        /// </summary>
        [Browsable(false)]
        public IList<string> LogList
        {
            get
            {
                return logList;
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool ScrollWhenItemChanged
        {
            get
            {
                return scroll;
            }
            set
            {
                scroll = value;
                // Before Load the box has not been filled yet, so the jump to the end waits until
                // then.
                if (scroll && loaded)
                {
                    textBox1.Invoke(new Action(()=>
                        {
                            // Placing the caret after the last character and scrolling to it
                            // brings the newest line into view.
                            textBox1.SelectionStart = textBox1.Text.Length;
                            textBox1.ScrollToCaret();
                        })
                    );
                }
            }
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public int MaximumLines
        {
            get
            {
                return maximumLines;
            }
            set { maximumLines = value; }
        }

        public LogPanel()
        {
            // 黒地に白
            InitializeComponent();
            logList = new ListWithChangedEvent<string>();
            logList.Changed += logListChanged;
            maximumLines = 0;
            this.ForeColor = Color.White;
            this.BackColor = Color.Black;
            textLines = 0;
        }

        /// <summary>
        /// Clear log list
        /// </summary>
        public void Clear()
        {
            // Rerun on the control's thread so the list, counter and box are reset together.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.Clear()));
                return;
            }
            // Detached so clearing the list does not run the handler; the counter and box are
            // reset directly instead.
            logList.Changed -= logListChanged;
            logList.Clear();
            textLines = 0;
            textBox1.Text = "";
            logList.Changed += logListChanged;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // When scrolling is on, showing the control again moves the view back to the newest
            // line.
            if (scroll)
            {
                textBox1.Invoke(new Action(()=>
                    {
                        textBox1.SelectionStart = textBox1.Text.Length;
                        textBox1.ScrollToCaret();
                    }
                ));
            }
        }

        private void logListChanged(object sender, EventArgs e)
        {
            // Lines added before Load stay in the list; LogPanel_Load calls this method to show
            // them.
            if (!loaded)
            {
                return;
            }
            // Detached so the RemoveAt calls below do not run this handler again; the finally
            // block reattaches it whatever happens.
            logList.Changed -= logListChanged;
            StringBuilder strBuilder = new StringBuilder();

            try
            {
                if (maximumLines > 0)
                {
                    // With maximumLines 100 and 103 entries, the 3 oldest are dropped and the box
                    // is rebuilt from the 100 left, so textLines becomes 100.
                    int removed = logList.Count - maximumLines;
                    if (removed > 0)
                    {
                        // After trimming, the box holds exactly maximumLines lines, so later
                        // appends start after them.
                        textLines = maximumLines;
                        for (int i = 0; i < removed; i++)
                        {
                            logList.RemoveAt(0);
                        }
                        foreach (string s in logList)
                        {
                            strBuilder.Append(s);
                            strBuilder.Append(Environment.NewLine);
                        }

                        // The whole text is replaced rather than appended, because the dropped
                        // lines must also leave the box.
                        textBox1.Invoke(new Action(() =>
                            {
                                textBox1.Text = strBuilder.ToString();
                                if (scroll)
                                {
                                    textBox1.Invoke(new Action(() =>
                                    {
                                        textBox1.SelectionStart = textBox1.Text.Length;
                                        textBox1.ScrollToCaret();
                                    }));
                                }
                            }));
                        return;
                    }
                }

                // An empty list resets the counter and empties the box.
                if (logList.Count == 0)
                {
                    textLines = 0;
                    textBox1.Invoke(new Action(() => textBox1.Text = ""));
                }
                else
                {
                    // With textLines 5 and Count 8, entries 5, 6 and 7 are appended and textLines
                    // ends at 8.
                    for (; textLines < logList.Count; textLines++)
                    {
                        strBuilder.Append(logList[textLines]);
                        strBuilder.Append(Environment.NewLine);
                    }

                    textBox1.Invoke(new Action(() =>
                    {
                        // AppendText adds at the end and brings it into view, while reassigning
                        // Text rebuilds the whole content.
                        if (scroll)
                        {
                            textBox1.AppendText(strBuilder.ToString());
                        }
                        else
                        {
                            textBox1.Text += strBuilder.ToString();
                        }
                    }));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                logList.Changed += logListChanged;
            }
        }

        private void LogPanel_Load(object sender, EventArgs e)
        {
            // Set before the call below, or the handler would return at once.
            loaded = true;
            textBox1.Size = this.Size;
            logListChanged(logList, e);
        }

        private void textBox1_SizeChanged(object sender, EventArgs e)
        {
        }

        private void LogPanel_SizeChanged(object sender, EventArgs e)
        {
            textBox1.SizeChanged -= textBox1_SizeChanged;
            // Keeps the inner box filling the control; the box's own SizeChanged handler is
            // detached during the change.
            textBox1.Size = this.Size;
            textBox1.SizeChanged += textBox1_SizeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Handlers are detached here only when components is not null.
                logList.Changed -= logListChanged;
                textBox1.SizeChanged -= textBox1_SizeChanged;
                this.SizeChanged -= LogPanel_SizeChanged;
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
