/*
 * Keeps an item's position in two linked forms: doubles x and y, and integers relativeX and
 * relativeY equal to those doubles times scale, truncated. Each public setter updates its own side
 * and recomputes the other, so the two stay in step. Changing Scale recomputes only the integer
 * side from the unchanged doubles. Subclasses supply hit testing and drawing.
 */
using System.Drawing;

namespace SCAN.UITools {
	public abstract class Item {
		protected double scale;
		protected int relativeX;
		protected int relativeY;

		public abstract bool OnPoint(int x, int y);
		public abstract void Draw(Graphics g);

		protected virtual double x { get; set; }
		protected virtual double y { get; set; }
		public virtual string Key { get; set; }

		/// <summary>
		/// Example: with scale 2, setting X to 2.5 gives relativeX (int)5.0 = 5, and setting
		/// RelativeX to 7 gives x 3.5.
		/// </summary>
		public double X {
			get { return x; }
			set {
				if (x != value) {
					x = value;
					relativeX = (int)(x * scale);
				}
			}
		}
		public double Y {
			get { return y; }
			set {
				if (y != value) {
					y = value;
					relativeY = (int)(y * scale);
				}
			}
		}
		public int RelativeX {
			get { return relativeX; }
			set {
				if (relativeX != value) {
					relativeX = value;
					x = relativeX / scale;
				}
			}
		}
		public int RelativeY {
			get { return relativeY; }
			set {
				if (relativeY != value) {
					relativeY = value;
					y = relativeY / scale;
				}
			}
		}
		public double Scale {
			get { return scale; }
			set {
				if (scale != value) {
					scale = value;
					relativeX = (int)(x * scale);
					relativeY = (int)(y * scale);
				}
			}
		}
		public virtual bool Visible { get; set; }

		/// <summary>
		/// Scale is assigned after the doubles because its setter derives relativeX and relativeY
		/// from them; the field scale starts at 0, so any nonzero s triggers that step.
		/// </summary>
		public Item(string key, double x = 1, double y = 1, double s = 1) {
			Key = key;
			this.x = x;
			this.y = y;
			Scale = s;
		}
		public void SetRelativePosition(int x, int y) {
			relativeX = x;
			relativeY = y;
			this.x = x / scale;
			this.y = y / scale;
		}
		public virtual bool InRectangle(int xmin, int ymin, int xmax, int ymax) {
			return (xmin <= relativeX && relativeX <= xmax && ymin <= relativeY && relativeY <= ymax);
		}
	}
}
