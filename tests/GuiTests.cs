namespace CnCMissionNameChecker.Tests {
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The four jobs of the window, through Gui as Program starts it. One class, so that the tests
    /// don't run at once.
    /// </summary>
    public class GuiTests : IDisposable {
        private readonly Gui gui = new Gui();

        public GuiTests() {
            this.gui.Show();
            this.PumpUntil(() => this.Label("lblFeedbackCheck") == "Checking IDs... done.");
        }

        public void Dispose() {
            this.gui.Dispose();
        }

        private T Find<T>(string name) where T : Control {
            return (T)this.gui.Controls[name];
        }

        private string Label(string name) {
            return this.Find<Label>(name).Text;
        }

        private string[] Result() {
            return this.Find<TextBox>("txtScanResult").Lines;
        }

        /// <summary>
        /// Pumps events, so that the worker threads' Invoke calls run, until the condition holds.
        /// </summary>
        private void PumpUntil(Func<bool> condition) {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition()) {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Shows the result of a check that the given action starts.
        /// </summary>
        private string[] Check(Action action, string mission) {
            action();
            this.PumpUntil(() => this.Result().Contains("Mission:" + mission) && this.Label("lblFeedbackCheck") == "Checking IDs... done.");
            return this.Result();
        }

        /// <summary>
        /// Ticks or unticks an include box and waits for the rebuild: the combo then holds the
        /// given number of houses, and the check that follows it is done.
        /// </summary>
        private void Include(string box, bool included, int houses) {
            this.Find<CheckBox>(box).Checked = included;
            this.PumpUntil(() => this.Find<ComboBox>("cmbHouse").Items.Count == houses
                && (houses == 0 || this.Label("lblFeedbackCheck") == "Checking IDs... done."));
        }

        [Fact]
        public void StartListsTickedHousesAndChecksFirstMission() {
            Assert.Equal(new[] { "G - Goodguy", "B - Badguy", "J - Special", "M - Multi" }, this.Find<ComboBox>("cmbHouse").Items.Cast<string>());
            Assert.Equal("Generating IDs... done.", this.Label("lblFeedbackGenerate"));
            Assert.Equal(new[] { "Mission:SCG00", "Status: No Conflicts found.", "This number is 100% usable." }, this.Result());
        }

        [Fact]
        public void ChoosingMissionNumberShowsItsConflicts() {
            string[] result = this.Check(() => this.Find<ListBox>("lstMissionNumbers").SelectedIndex = 200, "SCG200");

            Assert.Contains("Status: Conflicts found.", result);
            Assert.Contains("Conflicts for SCG200EA.ini: SCG100EC.ini", result);
        }

        [Fact]
        public void ChoosingHouseShowsItsResult() {
            string[] result = this.Check(() => this.Find<ComboBox>("cmbHouse").SelectedItem = "B - Badguy", "SCB00");

            Assert.Contains("Status: No Conflicts found.", result);
        }

        [Fact]
        public void IncludeBoxesRebuildAndKeepChosenHouse() {
            ComboBox house = this.Find<ComboBox>("cmbHouse");
            this.Check(() => house.SelectedItem = "B - Badguy", "SCB00");

            this.Include("chkIncludeCiv", true, 5);
            Assert.Equal("B - Badguy", house.SelectedItem);
            Assert.Contains("Conflicts for SCB00EC.ini: SCC00EA.ini", this.Result());

            this.Include("chkIncludeGDI", false, 4);
            Assert.Equal("B - Badguy", house.SelectedItem);
            Assert.Equal("Mission:SCB00", this.Result()[0]);

            this.Include("chkIncludeNod", false, 3);
            Assert.Equal("C - Civilian", house.SelectedItem);

            this.Include("chkIncludeCiv", false, 2);
            this.Include("chkIncludeJP", false, 1);
            this.Include("chkIncludeMul", false, 0);
            this.PumpUntil(() => this.Label("lblFeedbackGenerate") == "No houses included.");
        }

        [Fact]
        public void IncludeBoxesTickedQuicklyRebuildInTurn() {
            Label generate = this.Find<Label>("lblFeedbackGenerate");
            int rebuilds = 0;
            generate.TextChanged += (sender, e) => rebuilds += generate.Text == "Generating IDs... done." ? 1 : 0;

            // No events are pumped in between, so both rebuilds and the check start at once.
            this.Find<CheckBox>("chkIncludeCiv").Checked = true;
            this.Find<CheckBox>("chkIncludeJP").Checked = false;
            this.Find<ListBox>("lstMissionNumbers").SelectedIndex = 200;
            this.PumpUntil(() => rebuilds == 2 && this.Label("lblFeedbackCheck") == "Checking IDs... done.");

            Assert.Equal(new[] { "G - Goodguy", "B - Badguy", "C - Civilian", "M - Multi" }, this.Find<ComboBox>("cmbHouse").Items.Cast<string>());
            Assert.Contains("Conflicts for SCG200EA.ini: SCG100EC.ini", this.Result());
        }
    }
}
