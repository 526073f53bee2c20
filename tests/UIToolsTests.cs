/*
 * Exercises the WinForms input controls of SCAN.UITools through their public members, with xUnit.
 * IbInputPanel is checked as a whole: it builds field controls for an IBCode, reads and writes a
 * byte value through them in order, and lays them out. The field controls, the hex text boxes, the
 * tabbed log view and the small helper types are then each checked alone. Tests that need real
 * layout, focus or tab selection put the control on a shown Form and pump messages with
 * Application.DoEvents before asserting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;
using SCAN.UITools;
using Xunit;

namespace Tests
{
    public class IbInputPanelTests
    {
        /// <summary>
        /// Yields one xUnit row per code in IBAttribute.AttributeList whose attribute length is not
        /// zero. Zero-length codes are left out because the theory builds a buffer one byte shorter
        /// than the value, and that would have length -1.
        /// </summary>
        public static IEnumerable<object[]> FixedLengthCodes()
        {
            return IBAttribute.AttributeList.Where(kv => kv.Value.Length != 0).Select(kv => new object[] { kv.Key });
        }

        [Theory]
        [MemberData(nameof(FixedLengthCodes))]
        public void EachCodeGivesAndTakesItsAttributeLength(IBCode code)
        {
            var panel = new IbInputPanel();
            panel.IbCode = code;
            IBAttribute attr = IBAttribute.GetAttribute(code);
            Assert.Equal(attr.Description, panel.Text);

            // A fresh panel's value must already have the attribute's length, round-trip through
            // SetValue, and reject a buffer one byte short. The last assert shows that a rejected
            // SetValue leaves the held value as it was.
            byte[] value = panel.GetValue();
            Assert.Equal((int)attr.Length, value.Length);
            Assert.True(panel.SetValue(value));
            Assert.False(panel.SetValue(new byte[value.Length - 1]));
            Assert.Equal(value, panel.GetValue());
        }

        [Fact]
        public void FieldsReadAndWriteTheValueInOrder()
        {
            var panel = new IbInputPanel();
            panel.IbCode = IBCode.NwkChannelPage;
            // The default bytes for this code are taken as given; changing only the last byte to
            // 0x1f is enough to fail validation.
            Assert.Equal(new byte[] { 0x02, 0x1d, 0x1e }, panel.GetValue());
            Assert.False(panel.SetValue(new byte[] { 0x02, 0x1d, 0x1f }));

            // Switching IbCode on the same panel rebuilds its fields, so the six-byte value must
            // then validate against the new code's layout.
            panel.IbCode = IBCode.NwkFixParent;
            byte[] parent = { 0x01, 0x34, 0x12, 0x02, 0x78, 0x56 };
            Assert.True(panel.SetValue(parent));
            Assert.Equal(parent, panel.GetValue());
            // The value read back from the fields must render through IBAttribute.ValueToString
            // the same way as bytes built by hand. The bytes 0x34, 0x12 show up as "1234".
            Assert.Equal("On, Parent 1234, Parent node Type Router", IBAttribute.ValueToString(IBCode.NwkFixParent, panel.GetValue()));

            panel.IbCode = IBCode.NwkHelloConfig;
            Assert.True(panel.SetValue(new byte[] { 0x21, 0x10, 0x03 }));
            Assert.Equal(new byte[] { 0x21, 0x10, 0x03 }, panel.GetValue());
            // Only the first byte differs from the accepted value above, so 0x80 there is what
            // fails validation.
            Assert.False(panel.SetValue(new byte[] { 0x80, 0x10, 0x03 }));
        }

        [Fact]
        public void AVariableLengthCodeTakesAnyLengthInItsRange()
        {
            var panel = new IbInputPanel();
            panel.IbCode = IBCode.NwkNeighborTable;
            // A variable-length code takes three bytes and reports exactly those back. Nine bytes
            // fall outside its range, and null is rejected rather than thrown on.
            Assert.True(panel.SetValue(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, panel.GetValue());
            Assert.False(panel.SetValue(new byte[9]));
            Assert.False(panel.SetValue(null));
        }

        [Fact]
        public void AShownPanelLaysOutTheFieldsOfTheChosenCode()
        {
            using (var form = new Form())
            {
                var panel = new IbInputPanel();
                form.Controls.Add(panel);
                // The form is shown before IbCode is set, and DoEvents runs afterwards, so that
                // the field controls get real sizes and positions before they are measured.
                form.Show();
                panel.IbCode = IBCode.NwkRrecConfig;
                Application.DoEvents();

                // The first child of the panel is taken as the box holding one control per field.
                // FieldCount and the box's child count must agree.
                Control box = panel.Controls[0];
                Assert.Equal(4, panel.FieldCount);
                Assert.Equal(4, box.Controls.Count);
                Assert.All(box.Controls.Cast<Control>(), c => Assert.True(c.Visible && c.Width > 0 && c.Right <= box.Width));
                int[] lefts = box.Controls.Cast<Control>().Select(c => c.Left).ToArray();
                // The left edges must already be in ascending order, meaning the fields are placed
                // left to right in value order.
                Assert.Equal(lefts.OrderBy(x => x), lefts);
            }
        }
    }

    public class FieldControlTests
    {
        /// <summary>
        /// Finds the single NumericUpDown inside a field control, so a test can read the number the
        /// user sees rather than the bytes.
        /// </summary>
        static NumericUpDown Box(Control c)
        {
            return c.Controls.OfType<NumericUpDown>().Single();
        }

        [Fact]
        public void MultiByteControlKeepsByteOrderRangeAndStep()
        {
            var c = new MultiByteControl { Length = 2, Maximum = 0xffff };
            int offset = 1;
            // Reading starts at offset 1 and consumes Length bytes, so offset moves from 1 to 3.
            // The little-endian pair 0x34, 0x12 shows as 0x1234.
            c.SetValue(new byte[] { 0, 0x34, 0x12 }, ref offset);
            Assert.Equal(3, offset);
            Assert.Equal(0x1234, Box(c).Value);
            Assert.Equal(new byte[] { 0x34, 0x12 }, c.Value);
            // Turning LittleEndian off changes only how the same number is written out: 0x1234
            // becomes 0x12, 0x34.
            c.LittleEndian = false;
            Assert.Equal(new byte[] { 0x12, 0x34 }, c.Value);

            var step = new MultiByteControl { Step = 4 };
            // With Step 4 the shown number is the stored byte times the step (8 → 32), and
            // GetValue writes the stored 8 back.
            step.Value = new byte[] { 8 };
            Assert.Equal(32, Box(step).Value);
            byte[] buffer = new byte[1];
            offset = 0;
            Assert.True(step.GetValue(buffer, ref offset));
            Assert.Equal(8, buffer[0]);

            var ranged = new MultiByteControl { Length = 4, Minimum = 3000, Maximum = 0xffffffff };
            // The default value is clamped up to Minimum: 3000 = 0x0bb8, written little-endian
            // over 4 bytes.
            Assert.Equal(new byte[] { 0xb8, 0x0b, 0, 0 }, ranged.Value);
            offset = 0;
            // The two failing checks leave offset at 0, so a failed VerifyValue does not advance
            // it. Only the passing check moves it by 4.
            Assert.False(ranged.VerifyValue(new byte[] { 1, 0, 0, 0 }, ref offset));
            Assert.False(ranged.VerifyValue(new byte[] { 0xff, 0xff, 0xff }, ref offset));
            Assert.True(ranged.VerifyValue(new byte[] { 0xff, 0xff, 0xff, 0xff }, ref offset));
            Assert.Equal(4, offset);
        }

        [Fact]
        public void IntervalControlTakesCodesUpTo0x7f()
        {
            var c = new IntervalControl();
            int offset = 0;
            // 0x80 fails and 0x21 passes. The shown interval for a code is taken from the control,
            // and 0x21 displays as 95.
            Assert.False(c.VerifyValue(new byte[] { 0x80 }, ref offset));
            Assert.True(c.VerifyValue(new byte[] { 0x21 }, ref offset));
            offset = 0;
            c.SetValue(new byte[] { 0x21 }, ref offset);
            Assert.Equal(95, c.Interval);
            Assert.Equal("95", c.Controls.OfType<NumericUpDown>().Single().Text);

            // Setting 100 is turned into the code 0x22, and Interval then reports 127, the
            // interval that code stands for. Interval 0 maps to code 0.
            c.Interval = 100;
            Assert.Equal(new byte[] { 0x22 }, c.Value);
            Assert.Equal(127, c.Interval);
            c.Interval = 0;
            Assert.Equal(new byte[] { 0 }, c.Value);
        }

        [Fact]
        public void EnumListControlTakesOnlyListedBytes()
        {
            var c = new EnumListControl();
            c.Add(0, "Off");
            c.Add(1, "On");
            int offset = 0;
            Assert.False(c.VerifyValue(new byte[] { 2 }, ref offset));
            Assert.True(c.VerifyValue(new byte[] { 1 }, ref offset));
            offset = 0;
            c.SetValue(new byte[] { 1 }, ref offset);
            Assert.Equal(new byte[] { 1 }, c.Value);

            // An enum of another underlying type is listed by its byte values, unless one is larger.
            var modes = new EnumListControl();
            // Adding RotateMode succeeds and its members become valid bytes. Adding
            // IBSupportedFlag returns false and its Gw value stays invalid.
            Assert.True(modes.Add(typeof(RotateMode)));
            offset = 0;
            Assert.True(modes.VerifyValue(new byte[] { (byte)RotateMode.TopOfMonth }, ref offset));
            Assert.False(modes.Add(typeof(IBSupportedFlag)));
            Assert.False(modes.VerifyValue(new byte[] { (byte)IBSupportedFlag.Gw }, ref offset));
        }

        [Fact]
        public void FlagControlSetsTheBitsOfItsBoxes()
        {
            var c = new FlagControl();
            c.Add(0, "Proactive");
            c.Add(2, "Optimize");
            int changes = 0;
            c.ValueChanged += (s, e) => changes++;

            // Writing 0xff keeps only the bits that have boxes, 0 and 2, giving 0x05. ValueChanged
            // fires once per box that changed state, so twice.
            c.Value = new byte[] { 0xff };
            Assert.Equal(new byte[] { 0x05 }, c.Value);
            Assert.Equal(2, changes);
            // Unchecking the bit 0 box through the UI clears only that bit: 0x05 → 0x04.
            CheckBox[] boxes = c.Controls[0].Controls.OfType<CheckBox>().ToArray();
            boxes[0].Checked = false;
            Assert.Equal(new byte[] { 0x04 }, c.Value);

            int offset = 0;
            // An empty buffer has no byte to read, so verification fails.
            Assert.False(c.VerifyValue(new byte[0], ref offset));
        }

        [Fact]
        public void DataControlsTakeTheirLengths()
        {
            var data = new DataControl { Length = 2 };
            int offset = 0;
            Assert.False(data.VerifyValue(new byte[1], ref offset));
            data.SetValue(new byte[] { 0xab, 0xcd }, ref offset);
            // The bytes are shown as lower-case hex pairs separated by a space.
            Assert.Equal("ab cd", data.Text);

            var variable = new VariableLengthDataControl();
            int lengthChanges = 0;
            variable.LengthChanged += (s, e) => lengthChanges++;
            // From offset 1, buffers of 1, 10 and 4 bytes leave 0, 9 and 3 bytes. Only 3 fits the
            // default length range, and only the passing call moves offset, to the end.
            offset = 1;
            Assert.False(variable.VerifyValue(new byte[1], ref offset));
            Assert.False(variable.VerifyValue(new byte[10], ref offset));
            Assert.True(variable.VerifyValue(new byte[4], ref offset));
            Assert.Equal(4, offset);
            offset = 1;
            // SetValue takes every byte from offset to the end, so the length becomes 3.
            // LengthChanged fires once.
            variable.SetValue(new byte[] { 0, 1, 2, 3 }, ref offset);
            Assert.Equal(new byte[] { 1, 2, 3 }, variable.Value);
            Assert.Equal(3, variable.Length);
            Assert.Equal(1, lengthChanges);
        }
    }

    public class HexTextBoxTests
    {
        /// <summary>
        /// Exposes the protected OnKeyPress, so typing can be simulated without a focused window.
        /// </summary>
        class TypingBox : HexTextBox
        {
            public void Type(char c)
            {
                OnKeyPress(new KeyPressEventArgs(c));
            }
        }

        [Fact]
        public void TextAndValueFollowLengthOrderAndFormat()
        {
            // The text lists the bytes in written order. With LittleEndian on, the same text gives
            // them reversed.
            var box = new HexTextBox { Length = 2 };
            box.Text = "01 ab";
            Assert.Equal(new byte[] { 0x01, 0xab }, box.Value);
            box.LittleEndian = true;
            box.Text = "01 ab";
            Assert.Equal(new byte[] { 0xab, 0x01 }, box.Value);

            // Text with the wrong byte count, a non-hex digit or the wrong separator is refused,
            // and the previous text stays.
            foreach (string bad in new[] { "01", "01 ab cd", "zz ab", "01-ab" })
            {
                box.Text = bad;
                Assert.Equal("01 ab", box.Text);
            }
            // A value of the wrong length is likewise ignored.
            box.Value = new byte[] { 1 };
            Assert.Equal(new byte[] { 0xab, 0x01 }, box.Value);

            // Upper and SplitChar reformat the current text right away. Raising Length pads with
            // zero bytes.
            box.Upper = true;
            box.SplitChar = ':';
            Assert.Equal("01:AB", box.Text);
            box.Length = 3;
            Assert.Equal("01:AB:00", box.Text);
        }

        [Fact]
        public void TypingOverwritesTheDigitAtTheCaret()
        {
            var box = new TypingBox { Length = 2 };
            int changes = 0;
            box.ValueChanged += (s, e) => changes++;
            // The caret starts on the second digit of the first byte, so 'f' overwrites it. The
            // caret then skips the separator to position 3, the first digit of byte 1.
            box.SelectionStart = 1;
            box.Type('f');
            Assert.Equal("0f 00", box.Text);
            Assert.Equal(3, box.SelectionStart);
            Assert.Equal(1, box.SelectedOffset);
            // 'A' is stored as lower-case 'a', and 'x' is ignored. Only the two accepted keys
            // raise ValueChanged.
            box.Type('A');
            box.Type('x');
            Assert.Equal("0f a0", box.Text);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void VariableLengthBoxGrowsAndShrinksWithinItsLimits()
        {
            var box = new VariableLengthHexTextBox();
            int lengthChanges = 0;
            box.LengthChanged += (s, e) => lengthChanges++;

            // Typed text sets the length (3). A nine-byte value is outside the default limits and
            // is ignored.
            box.Text = "01 02 03";
            Assert.Equal(3, box.Length);
            box.Value = new byte[9];
            Assert.Equal(new byte[] { 1, 2, 3 }, box.Value);
            // Lowering MaximumLength cuts the value to 2 bytes, and raising MinimumLength pads it
            // with zeros. With the first text, that makes three LengthChanged events (3, 2, 4).
            box.MaximumLength = 2;
            Assert.Equal("01 02", box.Text);
            box.MinimumLength = 4;
            Assert.Equal(new byte[] { 1, 2, 0, 0 }, box.Value);
            Assert.Equal(3, lengthChanges);
        }
    }

    public class LogViewTests : IDisposable
    {
        readonly Form form = new Form();
        readonly MultiLogView view = new MultiLogView();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a shown form whose
        /// view has keys "a" and "b".
        /// </summary>
        public LogViewTests()
        {
            form.Controls.Add(view);
            view.AddKey("a");
            view.AddKey("b");
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
        }

        /// <summary>
        /// Selects the tab for a key and returns the LogPanel placed as the first control of that
        /// tab page. Its own first control is the text box the assertions read.
        /// </summary>
        LogPanel Panel(string key)
        {
            view.SelectedKey = key;
            Application.DoEvents();
            TabControl tabs = view.Controls.OfType<TabControl>().Single();
            return (LogPanel)tabs.SelectedTab.Controls[0];
        }

        static string Lines(params string[] lines)
        {
            return string.Concat(lines.Select(l => l + Environment.NewLine));
        }

        [Fact]
        public void ATabNeverShownTakesLinesAndShowsThemWhenSelected()
        {
            // The first key added is selected. Adding to a key with no tab returns false.
            Assert.Equal("a", view.SelectedKey);
            Assert.True(view.AddLog("a", "line a1"));
            Assert.True(view.AddLog("b", "line b1"));
            Assert.False(view.AddLog("c", "line c1"));

            // Lines logged to "b" before its tab was ever shown are kept and appear once it is
            // selected. Later lines are appended, each ending with Environment.NewLine.
            LogPanel b = Panel("b");
            Assert.Equal(new[] { "line b1" }, b.LogList);
            Assert.Equal(Lines("line b1"), b.Controls[0].Text);
            Assert.True(view.AddLog("b", "line b2"));
            Assert.Equal(Lines("line b1", "line b2"), b.Controls[0].Text);
        }

        [Fact]
        public void ClearLogEmptiesOneTabOrAll()
        {
            view.AddLog("a", "line a1");
            view.AddLog("b", "line b1");
            Assert.True(view.ClearLog("b"));
            Assert.Empty(Panel("b").LogList);
            Assert.Equal("", Panel("b").Controls[0].Text);
            // Clearing an unknown key returns false. A cleared tab still takes new lines
            // afterwards.
            Assert.False(view.ClearLog("c"));

            view.AddLog("b", "line b2");
            Assert.Equal(Lines("line b2"), Panel("b").Controls[0].Text);

            // ClearLog with no key empties every tab.
            Assert.True(view.ClearLog());
            Assert.Empty(Panel("a").LogList);
            Assert.Empty(Panel("b").LogList);
        }

        [Fact]
        public void MaximumLinesKeepsTheNewest()
        {
            // The limit is set before "c" is added, and "c" is never shown while it fills. The
            // last assert checks that the limit still applies to it.
            view.MaximumLines = 3;
            view.AddKey("c");
            LogPanel a = Panel("a");
            for (int i = 1; i <= 5; i++)
            {
                view.AddLog("a", "line " + i);
                view.AddLog("c", "line " + i);
            }
            // Five lines with a limit of three leave only the newest three.
            Assert.Equal(new[] { "line 3", "line 4", "line 5" }, a.LogList);
            Assert.Equal(Lines("line 3", "line 4", "line 5"), a.Controls[0].Text);
            Assert.Equal(Lines("line 3", "line 4", "line 5"), Panel("c").Controls[0].Text);

            // A limit of 0 lets a fourth line stay.
            view.MaximumLines = 0;
            view.AddLog("a", "line 6");
            Assert.Equal(Lines("line 3", "line 4", "line 5", "line 6"), Panel("a").Controls[0].Text);
        }
    }

    public class SmallControlTests
    {
        /// <summary>
        /// Stub the abstract drawing and hit-test members so Item and Link can be built without a
        /// surface.
        /// </summary>
        class Node : Item
        {
            public Node(string key, double x, double y, double s) : base(key, x, y, s) { }
            public override bool OnPoint(int x, int y) { return false; }
            public override void Draw(Graphics g) { }
        }

        class Edge : Link
        {
            public Edge(Item s, Item e) : base(s, e) { }
            public override void Draw(Graphics g) { }
        }

        [Fact]
        public void ListRaisesChangedOnEveryChange()
        {
            // The list goes [1] → [2,1] → [2,1,3,4] → [5,1,3,4] → [1,3,4] → [1,4]. Changed fires
            // once per successful call, once for AddRange, and not for the failed Remove(9): seven
            // in total with Clear.
            var list = new ListWithChangedEvent<int>();
            int changes = 0;
            list.Changed += (s, e) => changes++;
            list.Add(1);
            list.Insert(0, 2);
            list.AddRange(new[] { 3, 4 });
            list[0] = 5;
            list.RemoveAt(0);
            Assert.False(list.Remove(9));
            Assert.True(list.Remove(3));
            Assert.Equal(new[] { 1, 4 }, list);
            list.Clear();
            Assert.Equal(7, changes);
        }

        [Fact]
        public void NotEmptyNumericUpDownRefillsABlankBox()
        {
            using (var form = new Form())
            {
                var box = new NotEmptyNumericUpDown { Value = 5 };
                var hex = new NotEmptyNumericUpDown { Hexadecimal = true, Maximum = 255, Value = 0xAB };
                var other = new TextBox();
                form.Controls.AddRange(new Control[] { box, hex, other });
                form.Show();
                // Each box is given focus and its inner TextBox emptied. Moving focus to the other
                // box must refill it with the last value, in its own number format.
                foreach (NumericUpDown blanked in new[] { box, hex })
                {
                    // Emptied in its text box as keys would, then left.
                    blanked.Focus();
                    Application.DoEvents();
                    blanked.Controls.OfType<TextBox>().Single().Text = "";
                    other.Focus();
                    Application.DoEvents();
                }
                Assert.Equal("5", box.Text);
                Assert.Equal("AB", hex.Text);
                Assert.Equal(0xAB, hex.Value);
            }
        }

        [Fact]
        public void ItemPixelsFollowScaleAndLinksNeedBothEnds()
        {
            // Pixels are position times scale: 2.7 × 1.5 = 4.05 comes out as 4, and with scale 2,
            // 5.4 comes out as 5.
            var a = new Node("a", 2.7, 1, 1.5);
            Assert.Equal(4, a.RelativeX);
            a.Scale = 2;
            Assert.Equal(5, a.RelativeX);
            // Setting pixels divides back by the scale: 7 / 2 = 3.5 and 9 / 2 = 4.5.
            a.RelativeX = 5;
            a.RelativeY = 7;
            Assert.Equal(3.5, a.Y);
            a.SetRelativePosition(9, 3);
            Assert.Equal(4.5, a.X);
            // The item at pixel (9, 3) lies inside a rectangle reaching 9 wide, but not one
            // reaching 8.
            Assert.True(a.InRectangle(0, 0, 9, 3));
            Assert.False(a.InRectangle(0, 0, 8, 3));

            var b = new Node("b", 0, 0, 1);
            var link = new Edge(a, b);
            // A link is visible only when both of its end items are visible.
            a.Visible = true;
            Assert.False(link.Visible);
            b.Visible = true;
            Assert.True(link.Visible);
        }
    }
}
