/*
 * Base class for a labelled field control that lays out an optional label, a value control and an
 * optional unit from left to right, and that moves its value as a fixed-length block of bytes.
 * Subclasses supply the three child controls, Value and Length by overriding the virtual members.
 * The defaults return null or -1, so a bare instance has nothing to show or copy. Visibility
 * changes and OnLoad both rerun SetControls, which recomputes child positions and, under AutoSize,
 * the width. GetValue, VerifyValue and SetValue take a buffer and a ref offset, so several
 * controls can be read or written one after another in the same buffer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SCAN.UITools {
	public class ControlBase : UserControl {
		/// <summary>
		/// Starts as a delegate to DefaultHandler, so OnValueChanged can invoke it without a null
		/// check even when nobody has subscribed; removing every subscriber still leaves that
		/// default in place.
		/// </summary>
		private EventHandler evHandler;

		/// <summary>
		/// Backing flags for LabelVisible and UnitVisible; OnLoad also pushes them onto the child
		/// controls.
		/// </summary>
		protected bool labelVisible;
		protected bool unitVisible;

		private int adjustPosition;

		private System.ComponentModel.IContainer components;

		public virtual byte[] Value {
			get { return null; }
			set { }
		}
		public virtual int Length {
			get { return -1; }
			set { }
		}

		[DefaultValue("Label")]
		[Browsable(true)]
		public virtual string Label {
			get {
				if(LabelControl == null) return null;
				else return LabelControl.Text;
			}
			set {
				if(LabelControl != null) LabelControl.Text = value;
			}
		}
		[Browsable(true)]
		[DefaultValue("Unit")]
		public virtual string Unit {
			get {
				if(UnitControl == null) return null;
				else return UnitControl.Text;
			}
			set {
				if(UnitControl != null) UnitControl.Text = value;
			}
		}

		[DefaultValue(true)]
		[Browsable(true)]
		public virtual bool LabelVisible {
			get {
				// Reports false whenever there is no label control, whatever the flag holds;
				// because of this, SetControls never touches a null LabelControl.
				if(LabelControl == null) return false;
				else return labelVisible;
			}
			set {
				// Only a real change updates the child and reruns the layout through
				// OnLabelVisibleChanged.
				if(labelVisible != value) {
					labelVisible = value;
					if(LabelControl != null) LabelControl.Visible = value;
					OnLabelVisibleChanged(null);
				}
			}
		}
		[Browsable(true)]
		[DefaultValue(true)]
		public virtual bool UnitVisible {
			get {
				if(UnitControl == null) return false;
				else return unitVisible;
			}
			set {
				if(unitVisible != value) {
					unitVisible = value;
					if(UnitControl != null) UnitControl.Visible = value;
					OnUnitVisibleChanged(null);
				}
			}
		}

		[Browsable(false)]
		public virtual bool Adjust { get; set; }
		[Browsable(false)]
		public virtual int AdjustPosition {
			get {
				return adjustPosition;
			}
			set {
				adjustPosition = value;
			}
		}
		protected virtual Control LabelControl {
			get { return null; }
		}
		protected virtual Control UnitControl {
			get { return null; }
		}
		protected virtual Control ValueControl {
			get { return null; }
		}


		public event EventHandler ValueChanged {
			add { evHandler += value; }
			remove { evHandler -= value; }
		}


		public ControlBase() {
			InitializeComponent();

			evHandler = new EventHandler(DefaultHandler);

			Adjust = true;
			AdjustPosition = 0;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			labelVisible = true;
			unitVisible = true;
		}


		/// <summary>
		/// Writes Value into buffer at offset and advances offset by its length. It fails without
		/// writing when buffer is null, when fewer than Length bytes remain (Length 4, buffer 10,
		/// offset 8 leaves 2), when Value is null, or when Value's length differs from Length.
		/// </summary>
		public virtual bool GetValue(byte[] buffer, ref int offset) {
			if(buffer == null) return false;
			if(buffer.Length - offset < Length) return false;
			byte[] v = Value;
			if(v == null) return false;
			if(v.Length != Length) return false;
			Array.Copy(v, 0, buffer, offset, v.Length);
			offset += v.Length;
			return true;
		}

		/// <summary>
		/// Copies Length bytes from buffer at offset into Value and advances offset. The caller
		/// checks the bytes with VerifyValue first.
		/// </summary>
		public virtual void SetValue(byte[] buffer, ref int offset) {
			byte[] v = new byte[Length];
			Array.Copy(buffer, offset, v, 0, v.Length);
			Value = v;
			offset += v.Length;
		}

		/// <summary>
		/// Advances offset by Length when that many bytes remain from offset. On false, offset
		/// does not change.
		/// </summary>
		public virtual bool VerifyValue(byte[] buffer, ref int offset) {
			if(buffer.Length - offset < Length) return false;
			offset += Length;
			return true;
		}


		protected virtual void SetControls() {
			// Each visible child's Left is the running x plus its left margin, and x then moves
			// past its width and right margin. Example: a label with margins 3/3 and width 50 gets
			// Left 3 and x becomes 56, so a value control with left margin 3 sits at 59. The final
			// x becomes the control's width under AutoSize.
			int x = 0;

			if(LabelVisible) {
				LabelControl.Left = LabelControl.Margin.Left + x;
				x = LabelControl.Left + LabelControl.Width + LabelControl.Margin.Right;
			}

			if(ValueControl != null) {
				ValueControl.Left = ValueControl.Margin.Left + x;
				x = ValueControl.Left + ValueControl.Width + ValueControl.Margin.Right;
				// Records the left edge of the value control as AdjustPosition.
				AdjustPosition = ValueControl.Left;
			}

			if(UnitVisible) {
				UnitControl.Left = UnitControl.Margin.Left + x;
				x = UnitControl.Left + UnitControl.Width + UnitControl.Margin.Right;
			}
			if(AutoSize) {
				Width = x;
			}

		}
		protected virtual void OnLabelVisibleChanged(EventArgs e) {
			SetControls();
		}
		protected virtual void OnUnitVisibleChanged(EventArgs e) {
			SetControls();
		}

		/// <summary>
		/// Applies the stored flags once the children exist, since the setters skip that while a
		/// child is null, and then lays the children out.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if(LabelControl != null) LabelControl.Visible = labelVisible;
			if(UnitControl != null) UnitControl.Visible = unitVisible;

			SetControls();
		}

		protected void OnValueChanged(EventArgs e) {
			// Invokes the combined delegate: DefaultHandler first, then the subscribers in the
			// order they were added.
			evHandler(this, e);
		}
		protected virtual void DefaultHandler(object sender, EventArgs e) {
		}


		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	}
}
