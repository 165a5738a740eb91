/*
 * Starts the program's real entry point on its own STA thread and waits for the window it shows.
 * It then checks that window's title, icon, interface list and visible grid columns. Finally it
 * closes the window and expects that thread to end.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The ports are fixed, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalreNor.Tests
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Runs after each test so no window stays open into the next one.
        /// </summary>
        public void Dispose() => Ui.CloseAll();

        [Fact]
        public void ProgramMainOpensTheWindowOnTheFirstInterfaceWithTheCustomisedColumns()
        {
            // Main is static and non-public, so it is reached by reflection.
            MethodInfo main = typeof(formDiscover).Assembly.GetType("RalreNor.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            var thread = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            formDiscover form = null;
            // Tag is null only on the program's own window, because windows opened through Ui.Open
            // are tagged "test".
            Assert.True(Ui.WaitUntil(() => (form = Application.OpenForms.OfType<formDiscover>().FirstOrDefault(f => f.Visible && f.Tag == null)) != null, 20000));
            Thread.Sleep(500);

            Assert.Equal("MELDAREL Discover Tool v3.0", Ui.Run(form, () => form.Text));
            Assert.NotNull(Ui.Run(form, () => form.Icon));
            var interfaces = Ui.Find<ComboBox>(form, "comboNetInterfaces");
            Assert.Equal(MELDAREL.Tools.UDP.GetNetworkInterfaceNames(), Ui.Run(form, () => interfaces.Items.Cast<string>().ToArray()));
            Assert.Equal("lo", Ui.Run(form, () => interfaces.SelectedItem));

            var grid = Ui.Find<DataGridView>(form, "DGVDeviceList");
            // Only visible columns, in display order, which is the order a user sees.
            string[] shown = Ui.Run(form, () => grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible)
                .OrderBy(c => c.DisplayIndex).Select(c => c.HeaderText).ToArray());
            Assert.Equal(new[] { "Model", "FW Version", "Serial No.", "Location", "MAC", "IP Address", "Static Submask", "Static Gateway", "lastSeen" }, shown);

            Ui.Close(form);
            // Closing the window should end Main's message loop, so the thread finishes.
            Assert.True(thread.Join(10000));
        }
    }
}
