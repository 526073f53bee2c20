/*
 * Shows the fields of one IB code inside a titled group box and converts them to and from a single
 * byte array. Setting IbCode runs SetControlList, which builds a new field list from a
 * hand-written case or, for codes without one, from IBAttribute. SetControls then arranges the
 * visible fields in a grid and resizes the group box and panel through SetSize, but only once the
 * Load event has set loaded. GetValue and SetValue walk the whole field list in order with one
 * running offset. A VariableLengthDataControl that changes length triggers a relayout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

using Common;

namespace SCAN.UITools
{
    public partial class IbInputPanel : UserControl
    {
        /// <summary>
        /// Position of the first field inside the group box. Every new row restarts at InitLeft,
        /// and InitTop is counted into the height that SetControls passes to SetSize.
        /// </summary>
        private static readonly int InitLeft = 6;
        private static readonly int InitTop = 18;

        #region カスタム プロパティ

        /// <summary>
        /// IB値を設定/取得します。
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(IBCode), "PhyChannel")]
        public IBCode IbCode
        {
            get { return this.ibCode; }
            set
            {
                // ibCode is assigned inside SetControlList, only after the new list was built. A
                // code with no case and no IBAttribute makes it return false, and the property
                // then silently keeps its old code and fields.
                if (this.ibCode != value)
                {
                    SetControlList(value);
                }
            }
        }

        /// <summary>
        /// 各コントロールのボーダースタイルを設定/取得します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(typeof(BorderStyle), "None")]
        public BorderStyle ChildStyle
        {
            get { return this.childStyle; }
            set
            {
                if (this.childStyle != value)
                {
                    this.childStyle = value;
                    // Applies the new style to every field, hidden ones included. SetControls sets
                    // it again on each layout, so fields created for a later IbCode get it too.
                    foreach (ControlBase ctrl in this.ctrlList)
                    {
                        ctrl.BorderStyle = this.childStyle;
                    }
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// 行数を設定/取得します。
        /// このプロパティで設定された行数は、デフォルトのレイアウトにも反映されます。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(1)]
        public int AlignmentLines
        {
            get { return this.alignmentLines; }
            set
            {
                // Zero and negative values are ignored, since SetControls divides the visible
                // field count by this value to get the column count.
                if (this.alignmentLines != value && value > 0)
                {
                    this.alignmentLines = value;
                    SetControls();
                }
            }
        }

        /// <summary>
        /// Attributeが設定されている場合は、ここからAttributeを取得できます。
        /// </summary>
        [Browsable(false)]
        public IBAttribute Attribute
        {
            get { return this.attr; }
        }

        /// <summary>
        /// 表示テキストを取得/設定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue("Text")]
        public override string Text
        {
            get { return groupBox1.Text; }
            set
            {
                this.groupBox1.Text = value;
                // The title affects the minimum width, so the size is recomputed with the current
                // content size, the group box less the margins that SetSize adds.
                SetSize(this.groupBox1.Width - 6, this.groupBox1.Height - 6);
            }
        }

        /// <summary>
        /// このパネル上のコントロール数を取得します。
        /// </summary>
        [Browsable(false)]
        public int FieldCount
        {
            // Counts all fields, hidden ones included, so it can be larger than the number shown.
            get { return this.ctrlList.Count; }
        }

        #endregion カスタム プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public IbInputPanel()
        {
            InitializeComponent();
            // ctrlList must exist before SetControlList, which unhooks handlers on the old list.
            // loaded stays false so that no layout happens before the Load event.
            this.adjust = true;
            this.ctrlList = new List<ControlBase>();
            this.childStyle = BorderStyle.None;
            this.alignmentLines = 1;
            this.loaded = false;
            SetControlList(IBCode.PhyChannel);
        }

        #endregion コンストラクタ

        #region オーバーライド メソッド

        /// <summary>
        /// OnAutoSizeChangedメソッドをオーバーライドしました。
        /// </summary>
        /// <param name="e">パラメータ。</param>
        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);

            // The null check skips layout when AutoSize changes before the constructor has created
            // the list. Otherwise the group box follows the panel's AutoSize and the fields are
            // laid out again.
            if (this.ctrlList != null)
            {
                this.groupBox1.AutoSize = this.AutoSize;
                SetControls();
            }
        }

        #endregion オーバーライド メソッド

        #region パブリック メソッド

        /// <summary>
        /// 入力値からバイト配列を生成します。エラーがあればnullを返します。
        /// </summary>
        /// <returns>生成されたバイト配列</returns>
        public byte[] GetValue()
        {
            // Stays null if any field reports failure or anything throws, so a caller gets either
            // a complete array or nothing.
            byte[] value = null;

            try
            {
                int l = 0;

                // The array length is the sum of all field lengths, including hidden ones. For
                // example, NwkChannelPage gives 1 + 1 + 1 = 3 bytes.
                foreach (ControlBase c in ctrlList)
                {
                    l += c.Length;
                }

                value = new byte[l];

                // Each field writes its bytes at offset and moves it on, so the fields land back
                // to back in list order.
                int offset = 0;
                foreach (ControlBase c in ctrlList)
                {
                    if (!c.GetValue(value, ref offset))
                    {
                        value = null;
                        break;
                    }
                }
            }
            catch
            {
                // An exception from any field also yields null instead of propagating to the
                // caller.
                value = null;
            }

            return value;
        }

        /// <summary>
        /// バイト配列からコントロールを設定します。与えられたバイト列が設定規格からずれていればfalseを返します。
        /// </summary>
        /// <param name="value">バイト配列</param>
        /// <returns>設定に成功したかどうか</returns>
        public bool SetValue(byte[] value)
        {
            int index = 0;
            // A null array is rejected before any field is touched.
            if (value == null)
            {
                return false;
            }

            // The first pass only checks every field against the array, so a mismatch returns
            // false with no field changed.
            foreach (ControlBase cb in ctrlList)
            {
                if (!cb.VerifyValue(value, ref index))
                {
                    return false;
                }
            }

            // The second pass starts again at 0 and writes the fields in the same order. Bytes
            // left over after the last field are not checked and are ignored.
            index = 0;
            foreach (ControlBase cb in ctrlList)
            {
                cb.SetValue(value, ref index);
            }
            return true;
        }

        #endregion パブリック メソッド

        #region 非パブリック メソッド

        private void SetSize(int w, int h)
        {
            int minw = this.groupBox1.Text.Length * 12 + 20;   // タイトルが文字化けしないような最小幅

            if (w < minw)
            {
                w = minw;
            }
            // The group box gets 6 pixels more than the content and the panel 12 more. For the
            // title "Text", minw = 4 * 12 + 20 = 68, so a content width of 50 becomes 68, the
            // group box becomes 74 wide and the panel 80.
            this.groupBox1.Width = w + 6;
            this.groupBox1.Height = h + 6;
            this.Width = w + 12;
            this.Height = h + 12;

            this.Refresh();
        }

        /// <summary>
        /// Rebuilds the group box content from scratch and passes the resulting extent to SetSize.
        /// width ends as the furthest right edge and top as the bottom of the last row, both
        /// measured from the group box origin, so they include InitLeft and InitTop. With no
        /// visible field, column is 0, no loop runs, and SetSize gets width 0 and height InitTop,
        /// so only the title width counts.
        /// </summary>
        private void SetControls()
        {
            if (!this.IsDisposed)
            {
                int height = 0;
                int width = 0;
                int top = InitTop;
                int left = InitLeft;
                // Clearing first also removes the fields of a list that SetControlList has
                // replaced and that are no longer in ctrlList.
                this.groupBox1.Controls.Clear();

                // Only visible fields are laid out. Hidden ones stay in this.ctrlList, so GetValue
                // and SetValue still read and write their bytes. NwkChannelPage relies on this for
                // its hidden leading byte.
                List<ControlBase> ctrlList = (from c in this.ctrlList where c.Visible select c).ToList();
                // The column count is the visible count divided by alignmentLines, rounded up: 5
                // fields on 2 lines give 5 / 2 = 2, and 2 * 2 = 4 < 5, so 3 columns. Fields fill
                // rows left to right, with field i going to column i % column.
                int column = ctrlList.Count / this.alignmentLines;
                if (column * this.alignmentLines < ctrlList.Count)
                {
                    column++;
                }

                // In aligned mode each column has one fixed width, and the AdjustPosition points
                // of its Adjust fields line up vertically across rows. NwkRrecConfig switches this
                // mode off.
                if (this.adjust)
                {
                    int[] adjPos = new int[column];
                    int[] adjMinSize = new int[column];
                    for (int i = 0; i < column; i++)
                    {
                        adjPos[i] = 0;
                        adjMinSize[i] = 0;
                    }

                    // 桁の開始位置を揃えるための調整位置計算
                    int ln = 0;
                    // adjPos holds, per column, the largest AdjustPosition among its Adjust
                    // fields: the x offset inside the column where all those points are placed.
                    foreach (ControlBase item in ctrlList)
                    {
                        if ((item.Adjust && (adjPos[ln] < item.AdjustPosition)))
                        {
                            adjPos[ln] = item.AdjustPosition;
                        }
                        ln++;

                        if (ln == column)
                        {
                            ln = 0;
                        }
                    }

                    // 桁の最低幅を求める
                    ln = 0;
                    // A field's width in its column is its own width plus the shift that aligns
                    // it. For a column with A (AdjustPosition 30, width 100) and B (AdjustPosition
                    // 50, width 90), adjPos is 50, A needs 100 + 20 = 120 and B needs 90, so the
                    // column is 120 wide.
                    foreach (ControlBase item in ctrlList)
                    {
                        int size;
                        if (item.Adjust)
                        {
                            size = item.Width + adjPos[ln] - item.AdjustPosition;
                        }
                        else
                        {
                            size = item.Width;
                        }
                        if (adjMinSize[ln] < size)
                        {
                            adjMinSize[ln] = size;
                        }
                        ln++;

                        if (ln == column)
                        {
                            ln = 0;
                        }
                    }

                    ln = 0;
                    foreach (ControlBase item in ctrlList)
                    {
                        item.Top = top;
                        if (item.Adjust)
                        {
                            // Shifts the field right so its AdjustPosition lands at adjPos for
                            // this column. In the example above, A starts 20 pixels in and B
                            // starts at the column start.
                            item.Left = left + adjPos[ln] - item.AdjustPosition;
                        }
                        else
                        {
                            item.Left = left;
                        }
                        item.BorderStyle = this.childStyle;
                        this.groupBox1.Controls.Add(item);

                        if (height < item.Height)
                        {
                            height = item.Height;
                        }

                        // minLeftにitemのAdjustPosition分のギャップがあるので、(-AdjustPosition)は打ち消す
                        left += adjMinSize[ln];

                        ln++;

                        if (width < left)
                        {
                            width = left;
                        }

                        // At the end of a row, top moves down by the tallest field in it, and
                        // height restarts at -1 so that the next row's first field sets it.
                        if (ln == column)
                        {
                            ln = 0;
                            top += height;
                            height = -1;
                            left = InitLeft;
                        }
                    }

                    // A last row with fewer fields than columns was not added to top inside the
                    // loop, so it is added here.
                    if (ln != 0)
                    {
                        top += height;
                    }
                }
                else
                {
                    // Unaligned mode places each field right after the previous one in its row, so
                    // columns in different rows do not line up.
                    int ln = 0;
                    foreach (ControlBase item in ctrlList)
                    {
                        item.Top = top;
                        item.Left = left;
                        item.BorderStyle = this.childStyle;
                        this.groupBox1.Controls.Add(item);

                        if (height < item.Height)
                        {
                            height = item.Height;
                        }

                        left += item.Width;

                        if (width < left)
                        {
                            width = left;
                        }

                        ln++;

                        if (ln == column)
                        {
                            ln = 0;
                            top += height;
                            height = -1;
                            left = InitLeft;
                        }
                    }

                    // Same handling of a partly filled last row as in the aligned branch.
                    if (ln != 0)
                    {
                        top += height;
                    }
                }
                // Passes only the content extent; SetSize adds the margins and enforces the
                // minimum title width.
                SetSize(width, top);
            }
        }

        /// <summary>
        /// Builds a complete new field list for ib and only then swaps it in, so a failed call
        /// leaves fields, handlers, ibCode and attr untouched. Each case adds fields in byte order,
        /// which GetValue and SetValue follow. Codes without a case fall back to IBAttribute:
        /// length 0 gives one VariableLengthDataControl, any other length gives one DataControl of
        /// that many bytes, and no attribute returns false.
        /// </summary>
        private bool SetControlList(IBCode ib)
        {
            MultiByteControl ctrl = null;
            IntervalControl ict = null;
            FlagControl fc = null;
            EnumListControl elc = null;
            DataControl dc = null;
            VariableLengthDataControl vldc = null;

            List<ControlBase> newCtrlList = new List<ControlBase>();
            // Alignment is switched back on for every code; only NwkRrecConfig turns it off below.
            this.adjust = true;

            switch (ib)
            {
                /********* 共通IB *********/
                case IBCode.PhyChannel:
                    // One 1-byte field in hex without a label or unit; several codes below repeat
                    // this setup.
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.PhyTxPower:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    ctrl.Minimum = 0;
                    // Limits the single byte to 0 through 7.
                    ctrl.Maximum = 7;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.PhyCcaThreshold:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.PhySniffThreshhold:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.PhyAnntenaMode:
                    elc = new EnumListControl();
                    // A list with a single entry, value 0.
                    elc.Add(0, "Ant. 0");
                    elc.LabelVisible = false;
                    newCtrlList.Add(elc);
                    break;
                case IBCode.PhyPreambleConfig:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "Length";
                    ctrl.Step = 4;
                    ctrl.Unit = "bit";
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "Detection";
                    ctrl.Step = 4;
                    ctrl.Unit = "bit";
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.MacPanId:
                    // A 2-byte hex field limited to 0xffff; MacShortAddress and NwkSsid use the
                    // same setup.
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.MacShortAddress:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.MacIeeeAddress:
                    // Eight hex bytes separated by colons with LittleEndian set, starting from the
                    // preset text.
                    dc = new DataControl();
                    dc.Length = 8;
                    dc.LabelVisible = false;
                    dc.SplitChar = ':';
                    dc.LittleEndian = true;
                    dc.Text = "00:80:77:00:00:00:00:00";
                    newCtrlList.Add(dc);
                    break;
                case IBCode.MacAckTimeout:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                /******** LLC *********/
                case IBCode.NwkNodeType:
                    elc = new EnumListControl();
                    elc.Add(0, "Gw");
                    elc.Add(1, "Bs");
                    elc.Add(2, "Router");
                    elc.LabelVisible = false;
                    elc.Adjust = false;
                    newCtrlList.Add(elc);
                    break;
                case IBCode.NwkAddress:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = "Addr";
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = " PAN";
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkHelloConfig:
                    ict = new IntervalControl();
                    ict.Label = "Inteval";
                    ict.Unit = "[s]";
                    newCtrlList.Add(ict);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Maximum = 0x80;
                    ctrl.Label = "Random spread ±";
                    ctrl.Unit = "/256 ";
                    newCtrlList.Add(ctrl);
                    fc = new FlagControl();
                    fc.Add(0, "Proactive");
                    fc.Add(1, "Reactive");
                    newCtrlList.Add(fc);
                    break;
                case IBCode.NwkRrecConfig:
                    // The fields of this code are placed one after another without column
                    // alignment.
                    this.adjust = false;
                    ict = new IntervalControl();
                    ict.Label = "Inteval";
                    ict.Unit = "[s]";
                    newCtrlList.Add(ict);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Maximum = 0x80;
                    ctrl.Label = "Random spread ±";
                    ctrl.Unit = "/256 ";
                    newCtrlList.Add(ctrl);
                    fc = new FlagControl();
                    fc.Add(0, "Proactive");
                    fc.Add(1, "Reactive");
                    fc.Add(2, "Optimize");
                    fc.Add(3, "Aggregate");
                    newCtrlList.Add(fc);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "NOR";
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkUpRetransmitConfig:
                case IBCode.NwkDownRetransmitConfig:
                    // Both retransmit codes share one layout: an Off/On list, then two single-byte
                    // fields.
                    elc = new EnumListControl();
                    elc.Add(0, "Off");
                    elc.Add(1, "On");
                    elc.Label = "Retransmit";
                    newCtrlList.Add(elc);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "Link retransmit";
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "Backoff";
                    ctrl.Unit = "[ms]";
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkLinkMetricConfig:
                    elc = new EnumListControl();
                    elc.Add(0, "Packet error rate");
                    elc.Add(1, "Rssi");
                    elc.Add(2, "Hop count");
                    elc.LabelVisible = false;
                    newCtrlList.Add(elc);
                    break;
                case IBCode.NwkBroadCastJitter:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Unit = "[ms]";
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkSleepCycle:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.LabelVisible = false;
                    ctrl.Step = 20;
                    ctrl.Unit = "[ms]";
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkUpDataStat:
                case IBCode.NwkDownDataStat:
                case IBCode.NwkRrecStat:
                case IBCode.NwkHelloStat:
                    // The four statistics codes share five 4-byte counters, 20 bytes in all, each
                    // capped at 0xffffffff.
                    ctrl = new MultiByteControl();
                    ctrl.Label = "送信・中継成功";
                    ctrl.UnitVisible = false;
                    ctrl.Length = 4;
                    ctrl.Maximum = 0xffffffff;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "受信";
                    ctrl.UnitVisible = false;
                    ctrl.Length = 4;
                    ctrl.Maximum = 0xffffffff;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "送信要求";
                    ctrl.UnitVisible = false;
                    ctrl.Length = 4;
                    ctrl.Maximum = 0xffffffff;
                    ctrl.Maximum = 0xffffffff;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "受信通知";
                    ctrl.UnitVisible = false;
                    ctrl.Length = 4;
                    ctrl.Maximum = 0xffffffff;
                    ctrl.Maximum = 0xffffffff;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "送信・中継失敗";
                    ctrl.UnitVisible = false;
                    ctrl.Length = 4;
                    ctrl.Maximum = 0xffffffff;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkTurtleConfig:
                    // An Off/On list followed by a 2-byte delay of up to 0xffff.
                    elc = new EnumListControl();
                    elc.Add(0, "Off");
                    elc.Add(1, "On");
                    elc.LabelVisible = false;
                    newCtrlList.Add(elc);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "Delay";
                    ctrl.Maximum = 0xffff;
                    ctrl.Length = 2;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkFixParent:
                    // Four fields in this order: the on/off switch, the 2-byte hex parent, the
                    // parent type list, and the 2-byte hex parent's parent.
                    elc = new EnumListControl();
                    elc.Add(0, "Off");
                    elc.Add(1, "On");
                    elc.Label = "Paret fix";
                    newCtrlList.Add(elc);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = "Parent";
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    elc = new EnumListControl();
                    elc.Add(0, "Gw");
                    elc.Add(1, "Bs");
                    elc.Add(2, "Router");
                    elc.Label = "Parent type";
                    newCtrlList.Add(elc);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = "Parent's parent";
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkNeighborRemoveWhenFail:
                    elc = new EnumListControl();
                    elc.Add(0, "Off");
                    elc.Add(1, "On");
                    elc.LabelVisible = false;
                    newCtrlList.Add(elc);
                    break;
                case IBCode.NwkRrecAggreageTime:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.LabelVisible = false;
                    ctrl.Unit = "[s]";
                    ctrl.Minimum = 1;
                    newCtrlList.Add(ctrl);
                    break;
                /******** APP *********/
                case IBCode.NwkChannelPage:
                    // NwkChannelPage starts with a hidden one-byte field preset to 2, followed by
                    // two channel bytes. The value is therefore always three bytes long.
                    ctrl = new MultiByteControl();
                    ctrl.Value = new byte[] { 2 };
                    ctrl.Visible = false;
                    newCtrlList.Add(ctrl);
                    elc = new EnumListControl();
                    elc.Label = "チャネル1";
                    elc.Add(29, "29(927.3 MHz)");
                    elc.Add(30, "30(927.7 MHz)");
                    elc.Value = new byte[] { 29 };
                    newCtrlList.Add(elc);
                    elc = new EnumListControl();
                    elc.Label = "チャネル2";
                    elc.Add(29, "29(927.3 MHz)");
                    elc.Add(30, "30(927.7 MHz)");
                    elc.Value = new byte[] { 30 };
                    newCtrlList.Add(elc);
                    break;
                case IBCode.NwkSsid:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.LabelVisible = false;
                    ctrl.Hexadecimal = true;
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkMasterKey:
                    dc = new DataControl();
                    dc.LabelVisible = false;
                    // A 16-byte block shown in big-endian order.
                    dc.Length = 16;
                    dc.LittleEndian = false;
                    newCtrlList.Add(dc);
                    break;
                case IBCode.NwkKeySN:
                    // Length is not set here, so the field keeps MultiByteControl's own default
                    // length.
                    ctrl = new MultiByteControl();
                    ctrl.UnitVisible = false;
                    ctrl.LabelVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkHelloReqConfig:
                    ctrl = new MultiByteControl();
                    ctrl.Label = "Interval";
                    ctrl.Length = 2;
                    ctrl.Unit = "[s]";
                    ctrl.Minimum = 1;
                    ctrl.Maximum = 30000;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Label = "Spread";
                    ctrl.Length = 2;
                    ctrl.Unit = "[s]";
                    ctrl.Minimum = 1;
                    ctrl.Maximum = 30000;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkGwSwithConfig:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = "Time to switch GW";
                    ctrl.Unit = "[s]";
                    // Only the first field is set to little-endian; the other two keep the
                    // control's default order.
                    ctrl.LittleEndian = true;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.Label = "Path cost threshold";
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    ctrl = new MultiByteControl();
                    ctrl.Length = 1;
                    ctrl.Label = "Hop count threshold";
                    ctrl.UnitVisible = false;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.NwkForceSecurity:
                    elc = new EnumListControl();
                    elc.LabelVisible = false;
                    elc.Add(0, "無し強制");
                    elc.Add(1, "有り強制");
                    elc.Add(2, "上位設定");
                    newCtrlList.Add(elc);
                    break;
                case IBCode.NwkRrecCacheTime:
                    ctrl = new MultiByteControl();
                    ctrl.LabelVisible = false;
                    ctrl.UnitVisible = true;
                    ctrl.Unit = "[ms]";
                    ctrl.Length = 4;
                    ctrl.Maximum = int.MaxValue;
                    // Four bytes, limited to the range 3000 up to int.MaxValue.
                    ctrl.Minimum = 3000;
                    newCtrlList.Add(ctrl);
                    break;
                case IBCode.MeshAplResponseJitter:
                    ctrl = new MultiByteControl();
                    ctrl.Length = 2;
                    ctrl.Maximum = 0xffff;
                    ctrl.LittleEndian = true;
                    ctrl.LabelVisible = false;
                    ctrl.Unit = "[s]";
                    newCtrlList.Add(ctrl);
                    break;
                default:
                    break;
            }

            // An empty list means the switch had no case for ib, so the field is derived from the
            // attribute table instead.
            if (newCtrlList.Count == 0)
            {
                IBAttribute attr = IBAttribute.GetAttribute(ib);
                if (attr == null)
                {
                    return false;
                }

                ControlBase valueCtrl = null;
                // An attribute length of 0 selects the variable-length control, whose
                // LengthChanged later drives relayout through SetHandler.
                if (attr.Length == 0)
                {
                    vldc = new VariableLengthDataControl();
                    valueCtrl = vldc;
                }
                else
                {
                    dc = new DataControl();
                    dc.Length = (int)attr.Length;
                    valueCtrl = dc;
                }

                this.attr = attr;
                valueCtrl.LabelVisible = false;
                newCtrlList.Add(valueCtrl);
            }
            else
            {
                // Hand-built codes still take attr from the table, because the title below comes
                // from attr.Description.
                this.attr = IBAttribute.GetAttribute(ib);
            }

            this.ibCode = ib;
            this.groupBox1.Text = this.attr.Description;

            // Handlers come off the old list before it is replaced and go on the new one, so a
            // removed VariableLengthDataControl no longer triggers a relayout.
            UnsetHandler(this.ctrlList);
            this.ctrlList = newCtrlList;
            SetHandler(this.ctrlList);

            // Before Load only the list is stored; IbInputPanel_Load lays it out later.
            if (this.loaded) SetControls();

            return true;
        }

        private void IbInputPanel_Load(object sender, EventArgs e)
        {
            // This is the first layout; from now on SetControlList lays out each new list straight
            // away.
            this.loaded = true;
            SetControls();
        }

        private void SetHandler(System.Collections.IEnumerable ctrl)
        {
            // Only VariableLengthDataControl fields are hooked, since only they report a length
            // change. UnsetHandler removes the same handler, and Dispose calls it for the last
            // list.
            foreach (object o in ctrl)
            {
                VariableLengthDataControl subject = o as VariableLengthDataControl;
                if (subject != null)
                {
                    subject.LengthChanged += new EventHandler(ControlSizeChanged);
                }
            }
        }

        private void UnsetHandler(System.Collections.IEnumerable ctrl)
        {
            foreach (object o in ctrl)
            {
                VariableLengthDataControl subject = o as VariableLengthDataControl;
                if (subject != null)
                {
                    subject.LengthChanged -= new EventHandler(ControlSizeChanged);
                }
            }
        }

        private void ControlSizeChanged(object sender, EventArgs e)
        {
            // Keeps the parent's scroll position across the relayout. AutoScrollPosition reads
            // back negative offsets but is set with positive ones, hence the sign flip.
            ScrollableControl sc = this.Parent as ScrollableControl;
            Point oldPos = new Point(0, 0);

            if (sc != null)
            {
                Point p = sc.AutoScrollPosition;
                oldPos = new Point(-p.X, -p.Y);
            }

            SetControls();

            if (sc != null)
            {
                // Restored after SetSize has resized the panel inside the parent.
                sc.AutoScrollPosition = oldPos;
            }
        }

        #endregion 非パブリック メソッド

        #region 非公開メンバー

        /// <summary>
        /// Changed only by a successful SetControlList.
        /// </summary>
        private IBCode ibCode;
        private BorderStyle childStyle;
        private int alignmentLines;
        /// <summary>
        /// Column alignment flag, set per code by SetControlList and read by SetControls.
        /// </summary>
        private bool adjust;
        private IBAttribute attr;
        private List<ControlBase> ctrlList;
        /// <summary>
        /// False until Load; while false, SetControlList builds lists without laying them out.
        /// </summary>
        private bool loaded;
        #endregion 非公開メンバー
    }
}
