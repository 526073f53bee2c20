/*
 * Abstract connection between two Items, visible only while both endpoints are; assignments to
 * Visible are ignored.
 */
using System.Drawing;

namespace SCAN.UITools {
	public abstract class Link {
		public Item Start { get; set; }
		public Item End { get; set; }
		public virtual bool Visible {
			get { return Start.Visible && End.Visible; }
			set { }
		}

		public Link(Item s, Item e) {
			Start = s;
			End = e;
		}
		public abstract void Draw(Graphics g);
	}
}
