/*
 * Hosts one tab per string key, and each tab holds a LogPanel that collects log lines for that
 * key. The tabs dictionary maps keys to pages, and the panel is reached as the page's Controls[0].
 * Font, colours, scroll behaviour and line limit are kept in fields. AddKey copies them into each
 * new panel, and each setter pushes its value to all existing panels. AddLog, ClearLog and
 * RemoveKey look a page up by key and return false when the key is unknown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SCAN.UITools {
	public class MultiLogView : UserControl {
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Key-to-page map; pages appear in tabControl1 in the order AddKey added them.
		/// </summary>
		internal Dictionary<string, TabPage> tabs;

		private TabControl tabControl1;

		private Font logFont;
		private Color logColor;
		private Color logBackColor;
		private bool scroll;
		private int maximumLines;

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.tabControl1 = new TabControl();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			tabControl1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
			tabControl1.Location = new Point(0, 0);
			tabControl1.Margin = new Padding(0);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(300, 200);
			tabControl1.TabIndex = 0;
			// 
			// MultiLogView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(tabControl1);
			this.Name = "MultiLogView";
			this.Size = new System.Drawing.Size(300, 200);
			this.ResumeLayout(false);

		}


		[Browsable(false)]
		public int Count {
			get {
				return tabs.Count;
			}
		}
		[Browsable(false)]
		public string SelectedKey {
			get {
				if(tabs.Count == 0) return null;
				TabPage p = tabControl1.SelectedTab;
				if(p == null) return null;
				foreach(var kvp in tabs) {
					if(kvp.Value == p) {
						return kvp.Key;
					}
				}
				return null;
			}
			set {
				// A null or unknown key leaves the current selection unchanged.
				if(value != null) {
					TabPage p = null;
					if(tabs.TryGetValue(value, out p)) {
						tabControl1.SelectedTab = p;
					}
				}
			}
		}
		[Browsable(false)]
		public ICollection<String> Keys {
			get {
				return tabs.Keys;
			}
		}

		[Browsable(true)]
		[DefaultValue(typeof(Font), "MS UI Gothic, 9pt")]
		public Font LogFont {
			get {
				return logFont;
			}
			set {
				logFont = value;
				// Changes every existing panel; panels created later pick the value up in AddKey.
				foreach(var p in tabs.Values) {
					p.Controls[0].Font = value;
				}
			}
		}
		[DefaultValue(typeof(Color), "White")]
		[Browsable(true)]
		public Color LogColor {
			get {
				return logColor;
			}
			set {
				// Color.Empty is ignored and the previous colour is kept.
				if(value != Color.Empty) {
					logColor = value;
					foreach(var p in tabs.Values) {
						p.Controls[0].ForeColor = value;
					}
				}
			}
		}
		[Browsable(true)]
		[DefaultValue(typeof(Color), "Black")]
		public Color LogBackColor {
			get {
				return logBackColor;
			}
			set {
				if(value != Color.Empty) {
					logBackColor = value;
					foreach(var p in tabs.Values) {
						p.Controls[0].BackColor = value;
					}
				}
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		public bool ScrollWhenItemChanged {
			get {
				return scroll;
			}
			set {
				// Only a real change is pushed to the panels.
				if(value != scroll) {
					scroll = value;
					foreach(var p in tabs.Values) {
						(p.Controls[0] as LogPanel).ScrollWhenItemChanged = value;
					}
				}
			}
		}
		[DefaultValue(0)]
		[Browsable(true)]
		public int MaximumLines {
			get {
				return maximumLines;
			}
			set {
				// Stored and pushed to every panel; AddKey passes it on to new panels.
				maximumLines = value;
				foreach(var p in tabs.Values) {
					(p.Controls[0] as LogPanel).MaximumLines = value;
				}
			}
		}


		public MultiLogView() {
			InitializeComponent();

			tabs = new Dictionary<string, TabPage>();

			scroll = false;
			// Matches the DefaultValue declared on LogFont.
			logFont = new Font("MS UI Gothic", 9F, GraphicsUnit.Point);
			logColor = Color.White;
			logBackColor = Color.Black;
		}

		public bool AddKey(string key) {
			// A duplicate key is refused and the existing tab is left untouched.
			if(tabs.ContainsKey(key)) return false;
			TabPage p = new global::System.Windows.Forms.TabPage();
			LogPanel logPanel = new LogPanel();
			p.Text = key;
			p.Location = new System.Drawing.Point(4, 21);
			// Sizes the page to the tab control minus 4 px on each side and a 21 px header strip;
			// the 300x200 default gives 292x175.
			p.Size = new System.Drawing.Size(tabControl1.Width - 4 - 4, tabControl1.Height - 21 - 4);
			p.Controls.Add(logPanel);

			logPanel.ForeColor = logColor;
			logPanel.BackColor = logBackColor;
			logPanel.Font = logFont;
			logPanel.ScrollWhenItemChanged = scroll;
			logPanel.MaximumLines = maximumLines;
			logPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			// Offsets the panel by its own margins and anchors it on all four sides, so it follows
			// the page when it is resized.
			logPanel.Location = new System.Drawing.Point(logPanel.Margin.Left, logPanel.Margin.Top);
			logPanel.Size = new System.Drawing.Size(p.ClientSize.Width - logPanel.Margin.Left, p.ClientSize.Height - logPanel.Margin.Top);


			tabControl1.Controls.Add(p);
			tabs.Add(key, p);
			return true;
		}
		public void ClearKey() {
			// Disposes each page, then empties the map and the tab control's collection, so no key
			// is left pointing at a disposed page.
			foreach(var p in tabs.Values) {
				p.Dispose();
			}
			tabs.Clear();
			tabControl1.Controls.Clear();
		}
		public bool ContainKey(string key) {
			return tabs.ContainsKey(key);
		}
		public bool RemoveKey(string key) {
			if(tabs.ContainsKey(key)) {
				// Detaches the page from the tab control, disposes it, then drops the key from the
				// map.
				tabControl1.Controls.Remove(tabs[key]);
				tabs[key].Dispose();
				tabs.Remove(key);
				return true;
			}
			return false;
		}

		public bool AddLog(string key, string log) {
			if(tabs.ContainsKey(key)) {
				// A page whose first control is not a LogPanel yields false, and nothing is added.
				LogPanel p = (tabs[key].Controls[0] as LogPanel);
				if(p == null) return false;
				p.LogList.Add(log);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A null key clears every panel and returns true even when there are no tabs. A named key
		/// returns false when it is unknown or when its page holds no LogPanel.
		/// </summary>
		public bool ClearLog(string key = null) {
			if(key == null) {
				foreach(var p in tabs.Values) {
					LogPanel lp = (p.Controls[0] as LogPanel);
					if(lp != null) lp.Clear();
				}
				return true;
			}
			else {
				if(tabs.ContainsKey(key)) {
					LogPanel p = (tabs[key].Controls[0] as LogPanel);
					if(p == null) return false;
					p.Clear();
					return true;
				}
				return false;
			}
		}
	}
}
