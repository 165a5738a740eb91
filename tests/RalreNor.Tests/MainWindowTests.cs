/*
 * Tests what users and calling programs do with the main window's device list: clearing, sorting
 * by header, keyboard and mouse selection, the context menu, choosing a network interface, the
 * embedded Connect path and the console printout. Private handlers are called directly through
 * Ui.Call with hand-built event arguments, and private fields are read through Ui.Field. Most
 * tests first wait in OpenWithBoth until devices 2 and 3 are both listed, so that row order and
 * selection have something to act on. A handler that may open a modal dialog is posted with
 * BeginInvoke, so the test thread is not held while it runs and can wait for the dialog and close
 * it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RalreNor.Tests
{
    /// <summary>Jobs 8, 9, 11, 12, 19 and 21: the main window's list and what a calling program uses.</summary>
    public class MainWindowTests : IDisposable
    {
        public void Dispose() => Ui.CloseAll();

        static DataGridView Grid(formDiscover form) => Ui.Find<DataGridView>(form, "DGVDeviceList");

        /// <summary>
        /// Joins the serial numbers of the selected rows with commas, giving "" when nothing is
        /// selected, so a single selection compares as a plain serial.
        /// </summary>
        static string Selected(formDiscover form) => Ui.Run(form, () => string.Join(",", Grid(form).SelectedRows.Cast<DataGridViewRow>()
            .Select(r => ((MELDAREL_Device_Timed)r.DataBoundItem).SerialNumber)));

        /// <summary>
        /// The menu is shown on the grid at the point first, and then the item's click handler is
        /// posted to the form's queue rather than run synchronously.
        /// </summary>
        static void MenuClick(formDiscover form, Point point, string item)
        {
            var menu = Ui.Field<ContextMenuStrip>(form, "CmsDevice");
            Ui.Run(form, () => menu.Show(Ui.Find<DataGridView>(form, "DGVDeviceList"), point));
            form.BeginInvoke((Action)(() => Ui.Call(form, "CmsDevice_ItemClicked", menu, new ToolStripItemClickedEventArgs(Ui.Field<ToolStripMenuItem>(form, item)))));
        }

        static void Key(formDiscover form, Keys key) => Ui.Run(form, () => Ui.Call(form, "DGVDeviceList_KeyDown", Grid(form), new KeyEventArgs(key)));

        /// <summary>
        /// The row index -1 marks the click as falling on the header of the given column.
        /// </summary>
        static void HeaderClick(formDiscover form, int column) => Ui.Run(form, () => Ui.Call(form, "DGVDeviceList_ColumnHeaderMouseClick", Grid(form),
            new DataGridViewCellMouseEventArgs(column, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0))));

        /// <summary>
        /// Returns the centre of the column 2 cell in the row that holds the serial; for example, a
        /// cell at X 100 that is 80 wide gives X 140.
        /// </summary>
        static Point Inside(formDiscover form, string serial) => Ui.Run(form, () =>
        {
            Rectangle cell = Grid(form).GetCellDisplayRectangle(2, Ui.Row(form, serial).Index, false);
            return new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
        });

        /// <summary>
        /// The independent argument is passed straight to Ui.Open; false opens the window in the
        /// embedded form that shows btnConnect.
        /// </summary>
        static formDiscover OpenWithBoth(bool independent = true)
        {
            var form = Ui.Open(independent);
            Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null && Ui.Row(form, "SN-0003") != null));
            return form;
        }

        [Fact]
        public void ClearEmptiesTheListAndAnsweringDevicesComeBack()
        {
            using (new StandIn(2))
            {
                var form = Ui.Open();
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                // The click and the checks share one Ui.Run, so they see the list before the next
                // discovery answer can add the device again.
                Ui.Run(form, () =>
                {
                    Ui.Find<Button>(form, "BtnClear").PerformClick();
                    Assert.Empty(form.MeldarelDiscoverObj.GetDeviceList());
                    Assert.Equal(0, Grid(form).Rows.Count);
                    // After a clear, column 2's header has no sort arrow.
                    Assert.Equal("Model", Grid(form).Columns[2].HeaderText);
                });
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                Ui.Close(form);
            }
        }

        [Fact]
        public void AHeaderClickSortsWithAnArrowAndASecondReversesKeepingTheSelection()
        {
            using (new StandIn(2))
            using (new StandIn(3))
            {
                var form = OpenWithBoth();
                Ui.Select(form, "SN-0003");
                // Column 4 sorts by serial number; the first click sorts ascending and adds ▲, and
                // it reorders GetDeviceList as well as the grid.
                HeaderClick(form, 4);
                Assert.Equal("Serial No. ▲", Ui.Run(form, () => Grid(form).Columns[4].HeaderText));
                Assert.Equal(new[] { "SN-0002", "SN-0003" }, form.MeldarelDiscoverObj.GetDeviceList().Select(d => d.SerialNumber));
                Assert.True(Ui.WaitUntil(() => Selected(form) == "SN-0003"));

                // A second click on the same column reverses the order and shows ▼, and SN-0003
                // stays selected and moves to the top row.
                HeaderClick(form, 4);
                Assert.Equal("Serial No. ▼", Ui.Run(form, () => Grid(form).Columns[4].HeaderText));
                Assert.Equal(new[] { "SN-0003", "SN-0002" }, form.MeldarelDiscoverObj.GetDeviceList().Select(d => d.SerialNumber));
                Assert.True(Ui.WaitUntil(() => Selected(form) == "SN-0003" && Ui.Rows(form)[0].SerialNumber == "SN-0003"));

                // Sorting by another column removes the arrow from column 4's header.
                HeaderClick(form, 2);
                Assert.Equal("Serial No.", Ui.Run(form, () => Grid(form).Columns[4].HeaderText));
                Ui.Close(form);
            }
        }

        [Fact]
        public void UpAndDownMoveTheSelectionAndEnterTakesTheAddressAndCloses()
        {
            using (new StandIn(2))
            using (new StandIn(3))
            {
                var form = OpenWithBoth();
                string first = Ui.Rows(form)[0].SerialNumber, second = Ui.Rows(form)[1].SerialNumber;
                Ui.Select(form, first);
                Key(form, Keys.Down);
                Assert.Equal(second, Selected(form));
                // Down on the last row leaves the selection where it is.
                Key(form, Keys.Down);
                Assert.Equal(second, Selected(form));
                Key(form, Keys.Up);
                Assert.Equal(first, Selected(form));

                Key(form, Keys.Enter);
                Assert.True(form.IsDisposed || !Ui.Run(form, () => form.Visible));
                Assert.Equal("127.0.0." + first.Last(), form.DirectConnectIp());
            }
        }

        [Fact]
        public void ARightClickSelectsTheRowAndTheMenuIdentifiesAndOpensConfigAsADoubleClickDoes()
        {
            using (var device = new StandIn(2))
            using (new StandIn(3))
            {
                var form = OpenWithBoth();
                Ui.Select(form, "SN-0003");
                Point point = Inside(form, "SN-0002");
                // A right-button MouseDown on SN-0002's cell moves the selection there from
                // SN-0003 before any menu opens.
                Ui.Run(form, () => Ui.Call(form, "DGVDeviceList_MouseDown", Grid(form), new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0)));
                Assert.Equal("SN-0002", Selected(form));

                MenuClick(form, point, "toolStripMenuItemIdentify");
                Assert.True(device.WaitFor("recv IDENTIFY_REQUEST") >= 0);

                MenuClick(form, point, "toolStripMenuItemConfigDevice");
                Assert.True(Ui.WaitUntil(() => Ui.DialogShown(form)));
                // Closing the configuration dialog has to reset selectedDeviceForm to null before
                // another can be opened.
                Ui.Close(form.selectedDeviceForm);
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));

                // Posted for the same reason as MenuClick, since a double click opens the modal
                // dialog; it has to show SN-0002, the row the right click selected.
                form.BeginInvoke((Action)(() => Ui.Call(form, "DGVDeviceList_CellDoubleClick", Grid(form), new DataGridViewCellEventArgs(2, 0))));
                Assert.True(Ui.WaitUntil(() => Ui.DialogShown(form)));
                Assert.Equal("SN-0002", Ui.Run(form.selectedDeviceForm, () => Ui.Find<TextBox>(form.selectedDeviceForm, "TBSerialNumber").Text));
                Ui.Close(form.selectedDeviceForm);
                Ui.Close(form);
            }
        }

        [Fact]
        public void ChoosingTheInterfaceRebuildsBothDiscoverObjects()
        {
            using (new StandIn(2))
            {
                var form = Ui.Open();
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                var before = form.MeldarelDiscoverObj;
                var beforeV1 = Ui.Field<MELDAREL.Tools.MELDAREL_Discover>(form, "MeldarelDiscV1");
                // Calling the handler directly with no change of selection is enough to replace
                // both MeldarelDiscoverObj and MeldarelDiscV1 with new objects.
                Ui.Run(form, () => Ui.Call(form, "comboNetInterfaces_SelectedIndexChanged", Ui.Find<ComboBox>(form, "comboNetInterfaces"), EventArgs.Empty));
                Assert.NotSame(before, form.MeldarelDiscoverObj);
                Assert.NotSame(beforeV1, Ui.Field<MELDAREL.Tools.MELDAREL_Discover>(form, "MeldarelDiscV1"));
                // The new object starts with an empty list and must find the device again by
                // itself.
                Assert.True(Ui.WaitUntil(() => form.MeldarelDiscoverObj.GetDeviceList().Count == 1 && Ui.Row(form, "SN-0002") != null));
                Ui.Close(form);
            }
        }

        [Fact]
        public void EmbeddedConnectClosesTheWindowAndHandsOnTheAddress()
        {
            using (new StandIn(2))
            using (new StandIn(3))
            {
                // Each of the three connect paths opens a fresh embedded window, because each one
                // closes its window.
                var form = OpenWithBoth(false);
                Assert.True(Ui.Run(form, () => Ui.Find<Button>(form, "btnConnect").Visible));
                Ui.Select(form, "SN-0003");
                Ui.Run(form, () => Ui.Find<Button>(form, "btnConnect").PerformClick());
                Assert.Equal("127.0.0.3", form.DirectConnectIp());
                Assert.True(form.IsDisposed || !form.Visible);

                form = OpenWithBoth(false);
                Ui.Select(form, "SN-0002");
                // Run synchronously here, because in the embedded window a double click closes the
                // window instead of opening a dialog.
                Ui.Run(form, () => Ui.Call(form, "DGVDeviceList_CellDoubleClick", Grid(form), new DataGridViewCellEventArgs(2, 0)));
                Assert.Equal("127.0.0.2", form.DirectConnectIp());

                form = OpenWithBoth(false);
                Ui.Select(form, "SN-0003");
                Point point = Inside(form, "SN-0003");
                MenuClick(form, point, "toolStripMenuItemConnect");
                // The menu handler was posted, so the address is waited for rather than read at
                // once.
                Assert.True(Ui.WaitUntil(() => form.DirectConnectIp() == "127.0.0.3"));
            }
        }

        [Fact]
        public void PrintDeviceListPrintsOneLinePerDevice()
        {
            using (new StandIn(2))
            using (new StandIn(3))
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                discover.SendRequest();
                Assert.True(Ui.WaitUntil(() => discover.GetDeviceList().Count == 2));
                var output = new StringWriter();
                // Console.Out is put back in finally, so a failing PrintDeviceList cannot leave
                // output going into this writer for later tests.
                TextWriter console = Console.Out;
                Console.SetOut(output);
                try
                {
                    discover.PrintDeviceList();
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Empty lines are dropped before counting, so exactly one printed line is expected
                // per listed device.
                string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, lines.Length);
                Assert.Contains(lines, l => l.Contains("SN-0002") && l.Contains("127.0.0.2") && l.Contains("Rack 1"));
                Assert.Contains(lines, l => l.Contains("SN-0003") && l.Contains("127.0.0.3"));
            }
        }
    }
}
