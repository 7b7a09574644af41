/*
 * Shows a window where the user picks a house and a mission number, and reports which other
 * mission filenames share that mission's name id. Ticking a house checkbox calls
 * doRebuildHousesList. On a new thread that rebuilds housesShown and a NamesList for those houses,
 * refills the house box and then runs checkMission. Changing either selection runs only
 * checkMission, on its own thread. Both workers hold threadLock and reach controls through Invoke,
 * which blocks until the UI thread has run each call, while the loading and building flags stop
 * events raised during setup or list refills from starting more threads.
 */
namespace CnCMissionNameChecker {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using CnCMissionNameChecker.domain;
    using CnCMissionNameChecker.Properties;

    /// <summary>
    /// note that either loading= or building=true may interfere with the eventhandling:
    /// fx if the list is built after loading, eventhandling must be disabled.
    /// </summary>
    public class Gui : Form {
        private IContainer components;
        private ComboBox cmbHouse;
        private ListBox lstMissionNumbers;
        private TextBox txtScanResult;
        private CheckBox chkIncludeCiv;
        private CheckBox chkIncludeJP;
        private CheckBox chkIncludeMul;
        private CheckBox chkIncludeNod;
        private CheckBox chkIncludeGDI;
        private Label lblFeedbackGenerate;
        private Label lblFeedbackCheck;
        /// <summary>
        /// Table of candidate filenames and their ids for the houses in housesShown; replaced on
        /// each rebuild and read by checkMission.
        /// </summary>
        private NamesList nameslistini;
        /// <summary>
        /// True from construction until Gui_Load; while set, both worker methods return at once.
        /// </summary>
        private bool loading;
        /// <summary>
        /// While true, selection-change events start no check thread, so filling a list's data
        /// source or setting its selection does not queue an extra check.
        /// </summary>
        private bool building;
        /// <summary>
        /// Held by every rebuild and check thread, as they share housesShown and nameslistini.
        /// </summary>
        private object threadLock = new object();

        /// <summary>
        /// Display text per house number; the index matches the side numbers NamesList.GenerateName
        /// turns into G, B, C, J and M.
        /// </summary>
        private List<string> houses = new List<string>(new string[] { "G - Goodguy", "B - Badguy", "C - Civilian", "J - Special", "M - Multi" });
        /// <summary>
        /// Maps a position in cmbHouse to a house number, e.g. position 2 of {0, 1, 3} is house 3.
        /// The first rebuild replaces this starting value with one that follows the checkboxes
        /// ticked in InitializeComponent.
        /// </summary>
        private List<int> housesShown = new List<int>(new int[] { 0, 1, 3 });

        public Gui() {
            this.InitializeComponent();

            this.loading = true;
            this.building = false;

            this.txtScanResult.Text = "";

            // generate the list of mission numbers
            List<string> listboxmissionids = new List<string>();
            // Index i in the list is mission number i, so SelectedIndex can be passed straight to
            // NamesList.checkMission; 7 shows as "07" and 123 as "123".
            for (int i = 0; i < 1000; i++) {
                listboxmissionids.Add(string.Format("{0:00}", i));
            }

            // signal an in-progress building, and fill the box with filename ids
            this.building = true;
            this.lstMissionNumbers.DataSource = listboxmissionids;
            this.building = false;
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Gui));
            this.cmbHouse = new ComboBox();
            this.lstMissionNumbers = new ListBox();
            this.txtScanResult = new TextBox();
            this.chkIncludeCiv = new CheckBox();
            this.chkIncludeJP = new CheckBox();
            this.chkIncludeMul = new CheckBox();
            this.chkIncludeNod = new CheckBox();
            this.chkIncludeGDI = new CheckBox();
            this.lblFeedbackGenerate = new Label();
            this.lblFeedbackCheck = new Label();
            this.SuspendLayout();
            // 
            // cmbHouse
            // 
            this.cmbHouse.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbHouse.FormattingEnabled = true;
            this.cmbHouse.Location = new System.Drawing.Point(12, 12);
            this.cmbHouse.Name = "cmbHouse";
            this.cmbHouse.Size = new System.Drawing.Size(146, 21);
            this.cmbHouse.TabIndex = 1;
            this.cmbHouse.SelectedIndexChanged += new EventHandler(this.cmbHouse_SelectedIndexChanged);
            // 
            // lstMissionNumbers
            // 
            this.lstMissionNumbers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lstMissionNumbers.FormattingEnabled = true;
            this.lstMissionNumbers.Location = new System.Drawing.Point(13, 38);
            this.lstMissionNumbers.Name = "lstMissionNumbers";
            this.lstMissionNumbers.Size = new System.Drawing.Size(146, 277);
            this.lstMissionNumbers.TabIndex = 0;
            this.lstMissionNumbers.SelectedIndexChanged += new EventHandler(this.lstMissionNumbers_SelectedIndexChanged);
            // 
            // txtScanResult
            // 
            this.txtScanResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtScanResult.BackColor = System.Drawing.Color.White;
            this.txtScanResult.Location = new System.Drawing.Point(165, 12);
            this.txtScanResult.Multiline = true;
            this.txtScanResult.Name = "txtScanResult";
            this.txtScanResult.ReadOnly = true;
            this.txtScanResult.ScrollBars = ScrollBars.Vertical;
            this.txtScanResult.Size = new System.Drawing.Size(307, 238);
            this.txtScanResult.TabIndex = 3;
            this.txtScanResult.Text = resources.GetString("txtScanResult.Text");
            // 
            // chkIncludeCiv
            // 
            this.chkIncludeCiv.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkIncludeCiv.AutoSize = true;
            this.chkIncludeCiv.Location = new System.Drawing.Point(165, 302);
            this.chkIncludeCiv.Name = "chkIncludeCiv";
            this.chkIncludeCiv.Size = new System.Drawing.Size(98, 17);
            this.chkIncludeCiv.TabIndex = 2;
            this.chkIncludeCiv.Text = "Include Neutral";
            this.chkIncludeCiv.UseVisualStyleBackColor = true;
            this.chkIncludeCiv.CheckedChanged += new EventHandler(this.chkIncludeCiv_CheckedChanged);
            // 
            // chkIncludeJP
            // 
            this.chkIncludeJP.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkIncludeJP.AutoSize = true;
            this.chkIncludeJP.Checked = true;
            this.chkIncludeJP.CheckState = CheckState.Checked;
            this.chkIncludeJP.Location = new System.Drawing.Point(165, 325);
            this.chkIncludeJP.Name = "chkIncludeJP";
            this.chkIncludeJP.Size = new System.Drawing.Size(99, 17);
            this.chkIncludeJP.TabIndex = 2;
            this.chkIncludeJP.Text = "Include Special";
            this.chkIncludeJP.UseVisualStyleBackColor = true;
            this.chkIncludeJP.CheckedChanged += new EventHandler(this.chkIncludeJP_CheckedChanged);
            // 
            // chkIncludeMul
            // 
            this.chkIncludeMul.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkIncludeMul.AutoSize = true;
            this.chkIncludeMul.Checked = true;
            this.chkIncludeMul.CheckState = CheckState.Checked;
            this.chkIncludeMul.Location = new System.Drawing.Point(165, 348);
            this.chkIncludeMul.Name = "chkIncludeMul";
            this.chkIncludeMul.Size = new System.Drawing.Size(86, 17);
            this.chkIncludeMul.TabIndex = 2;
            this.chkIncludeMul.Text = "Include Multi";
            this.chkIncludeMul.UseVisualStyleBackColor = true;
            this.chkIncludeMul.CheckedChanged += new EventHandler(this.chkIncludeMul_CheckedChanged);
            // 
            // chkIncludeNod
            // 
            this.chkIncludeNod.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkIncludeNod.AutoSize = true;
            this.chkIncludeNod.Checked = true;
            this.chkIncludeNod.CheckState = CheckState.Checked;
            this.chkIncludeNod.Location = new System.Drawing.Point(165, 279);
            this.chkIncludeNod.Name = "chkIncludeNod";
            this.chkIncludeNod.Size = new System.Drawing.Size(84, 17);
            this.chkIncludeNod.TabIndex = 2;
            this.chkIncludeNod.Text = "Include Nod";
            this.chkIncludeNod.UseVisualStyleBackColor = true;
            this.chkIncludeNod.CheckedChanged += new EventHandler(this.chkIncludeNod_CheckedChanged);
            // 
            // chkIncludeGDI
            // 
            this.chkIncludeGDI.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkIncludeGDI.AutoSize = true;
            this.chkIncludeGDI.Checked = true;
            this.chkIncludeGDI.CheckState = CheckState.Checked;
            this.chkIncludeGDI.Location = new System.Drawing.Point(165, 256);
            this.chkIncludeGDI.Name = "chkIncludeGDI";
            this.chkIncludeGDI.Size = new System.Drawing.Size(83, 17);
            this.chkIncludeGDI.TabIndex = 2;
            this.chkIncludeGDI.Text = "Include GDI";
            this.chkIncludeGDI.UseVisualStyleBackColor = true;
            this.chkIncludeGDI.CheckedChanged += new EventHandler(this.chkIncludeGDI_CheckedChanged);
            // 
            // lblFeedbackGenerate
            // 
            this.lblFeedbackGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblFeedbackGenerate.BorderStyle = BorderStyle.Fixed3D;
            this.lblFeedbackGenerate.Location = new System.Drawing.Point(13, 325);
            this.lblFeedbackGenerate.Name = "lblFeedbackGenerate";
            this.lblFeedbackGenerate.Size = new System.Drawing.Size(145, 15);
            this.lblFeedbackGenerate.TabIndex = 4;
            // 
            // lblFeedbackCheck
            // 
            this.lblFeedbackCheck.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblFeedbackCheck.BorderStyle = BorderStyle.Fixed3D;
            this.lblFeedbackCheck.Location = new System.Drawing.Point(13, 348);
            this.lblFeedbackCheck.Name = "lblFeedbackCheck";
            this.lblFeedbackCheck.Size = new System.Drawing.Size(145, 15);
            this.lblFeedbackCheck.TabIndex = 4;
            // 
            // Gui
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 372);
            this.Controls.Add(this.lblFeedbackCheck);
            this.Controls.Add(this.lblFeedbackGenerate);
            this.Controls.Add(this.chkIncludeGDI);
            this.Controls.Add(this.chkIncludeNod);
            this.Controls.Add(this.chkIncludeMul);
            this.Controls.Add(this.chkIncludeJP);
            this.Controls.Add(this.chkIncludeCiv);
            this.Controls.Add(this.txtScanResult);
            this.Controls.Add(this.lstMissionNumbers);
            this.Controls.Add(this.cmbHouse);
            this.Icon = Resources.winnotes;
            this.MinimumSize = new System.Drawing.Size(350, 210);
            this.Name = "Gui";
            this.Text = "C&C Mission names checker";
            this.Load += new EventHandler(this.Gui_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Gui_Load(object sender, EventArgs e) {
            // Clearing loading first lets this rebuild, and every later one, run instead of
            // returning at once.
            this.loading = false;
            this.doRebuildHousesList();
        }

        /// <summary>
        /// rebuild the list of houses
        /// </summary>
        private void doRebuildHousesList() {
            // Each call starts a new thread that waits on threadLock, so rebuilds from quick
            // checkbox clicks run one after another, never together.
            ThreadStart housesChangedStart = delegate { lock (this.threadLock) { this.rebuildHousesList(); } };
            Thread housesChangedThread = new Thread(housesChangedStart);
            housesChangedThread.SetApartmentState(ApartmentState.STA);
            housesChangedThread.Start();
        }

        /// <summary>
        /// internal to separate thread
        /// </summary>
        private void rebuildHousesList() {
            if (this.loading) {
                return;
            }

            lblFeedbackGenerate.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackGenerate, "Generating IDs..." });
            lblFeedbackCheck.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackCheck, "" });
            txtScanResult.Invoke(new invoke_delegate_set_textbox_text(setTextboxText), new object[] { this.txtScanResult, "" });

            // Keep the house number of the current selection before housesShown is rebuilt, so the
            // same house can be reselected; an empty box returns -1 and keeps -1 here.
            int housesSelIndex = (int)this.cmbHouse.Invoke(new invoke_delegate_get_selected_index(getListSelectedIndex), new object[] { this.cmbHouse });
            if (housesSelIndex >= 0 && housesSelIndex < housesShown.Count) {
                housesSelIndex = housesShown[housesSelIndex];
            } else {
                housesSelIndex = -1;
            }

            // generate list of included houses
            housesShown.Clear();
            // Houses are added in fixed order 0 to 4, so box positions follow house number order
            // whatever order the boxes were ticked in.
            if (this.chkIncludeGDI.Checked) {
                housesShown.Add(0);
            }
            if (this.chkIncludeNod.Checked) {
                housesShown.Add(1);
            }
            if (this.chkIncludeCiv.Checked) {
                housesShown.Add(2);
            }
            if (this.chkIncludeJP.Checked) {
                housesShown.Add(3);
            }
            if (this.chkIncludeMul.Checked) {
                housesShown.Add(4);
            }

            // generate the namelist
            nameslistini = new NamesList(false, false, housesShown);

            // generate the list entries
            List<string> listboxhouses = new List<string>();
            // Position k in cmbHouse will show house housesShown[k].
            foreach (int houseNumber in this.housesShown) {
                listboxhouses.Add(houses[houseNumber]);
            }

            // signal an in-progress building, and fill the listbox with new names
            building = true;
            // Setting a new data source can raise SelectedIndexChanged; building keeps that event
            // from queuing a check before the selection is restored below.
            this.cmbHouse.Invoke(new invoke_delegate_set_datasource(this.setListDatasource), new object[] { this.cmbHouse, listboxhouses.ToArray() });
            this.building = false;
            lblFeedbackGenerate.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackGenerate, "Generating IDs... done." });

            // listbox populated

            if (housesShown.Contains(housesSelIndex)) {
                housesSelIndex = housesShown.IndexOf(housesSelIndex);
            } else {
                housesSelIndex = 0;
            }

            if (housesShown.Count > 0) {
                // get the update progress happening
                building = true;
                // checkMission is called directly rather than through doCheckMission because this
                // thread already holds threadLock; building stays true so the selection change
                // starts no second thread.
                this.cmbHouse.Invoke(new invoke_delegate_set_selected_index(this.setListSelectedIndex), new object[] { this.cmbHouse, housesSelIndex });
                checkMission();
                building = false;
            } else {
                // With no houses ticked the box is empty and the result text stays cleared.
                lblFeedbackGenerate.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackGenerate, "No houses included." });
            }
        }

        /// <summary>
        /// start on separate thread to avoid slowness
        /// </summary>
        private void doCheckMission() {
            // Started from selection events; waiting on threadLock keeps a check from reading
            // housesShown or nameslistini while a rebuild is replacing them.
            ThreadStart checkMissionStart = delegate { lock (this.threadLock) { this.checkMission(); } };
            Thread checkMissionThread = new Thread(checkMissionStart);
            checkMissionThread.SetApartmentState(ApartmentState.STA);
            checkMissionThread.Start();
        }

        /// <summary>
        /// internal to separate thread
        /// </summary>
        private void checkMission() {
            if (this.loading) {
                return;
            }
            this.lblFeedbackCheck.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackCheck, "Checking IDs..." });

            int housesSelIndex = (int)this.cmbHouse.Invoke(new invoke_delegate_get_selected_index(getListSelectedIndex), new object[] { this.cmbHouse });
            int missionSelIndex = (int)this.lstMissionNumbers.Invoke(new invoke_delegate_get_selected_index(getListSelectedIndex), new object[] { this.lstMissionNumbers });

            // -1 means no selection, e.g. an empty house box after all checkboxes are cleared; the
            // check then returns without writing a result.
            if (this.loading || housesSelIndex < 0 || missionSelIndex < 0) {
                return;
            }

            // The box position is mapped through housesShown to a house number, and the mission
            // index is the mission number itself; true asks for the conflicts of every extended
            // name.
            string res = this.nameslistini.checkMission(this.housesShown[housesSelIndex], missionSelIndex, true);
            this.txtScanResult.Invoke(new invoke_delegate_set_textbox_text(setTextboxText), new object[] { this.txtScanResult, res });
            this.lblFeedbackCheck.Invoke(new invoke_delegate_set_label_text(setLabelText), new object[] { this.lblFeedbackCheck, "Checking IDs... done." });
        }

        /// <summary>
        /// Delegate types for Control.Invoke, which runs the matching private helper below on the
        /// UI thread and hands any return value back to the worker.
        /// </summary>
        public delegate void invoke_delegate_set_datasource(ListControl c, string[] ds);

        public delegate int invoke_delegate_get_selected_index(ListControl c);

        public delegate void invoke_delegate_set_selected_index(ListControl c, int i);

        public delegate void invoke_delegate_set_textbox_text(TextBox t, string text);

        public delegate void invoke_delegate_set_label_text(Label l, string text);

        private void setListDatasource(ListControl c, string[] ds) {
            c.DataSource = ds;
        }

        private void setListSelectedIndex(ListControl c, int i) {
            // Any exception from setting the index, such as a position past the end, is swallowed.
            try {
                c.SelectedIndex = i;
            } catch {
                // nothing
            }
        }

        private int getListSelectedIndex(ListControl c) {
            return c.SelectedIndex;
        }

        /// <summary>
        /// Trailing newlines are trimmed before splitting so no empty last line appears, e.g.
        /// "a\nb\n" becomes the lines a and b.
        /// </summary>
        private void setTextboxText(TextBox t, string text) {
            // the conversion from text to lines seems to be necessary to have scrollbars working
            t.Lines = text.TrimEnd('\n').Split('\n');
        }

        private void setLabelText(Label t, string text) {
            t.Text = text;
        }

        private void cmbHouse_SelectedIndexChanged(object sender, EventArgs e) {
            // Skipped while a rebuild sets the data source or selection, since that rebuild runs
            // its own check.
            if (!this.building) {
                this.doCheckMission();
            }
        }

        private void lstMissionNumbers_SelectedIndexChanged(object sender, EventArgs e) {
            if (!this.building) {
                this.doCheckMission();
            }
        }

        /// <summary>
        /// Every house checkbox triggers a full rebuild, because the NamesList must hold names for
        /// exactly the ticked houses.
        /// </summary>
        private void chkIncludeGDI_CheckedChanged(object sender, EventArgs e) {
            this.doRebuildHousesList();
        }

        private void chkIncludeNod_CheckedChanged(object sender, EventArgs e) {
            this.doRebuildHousesList();
        }

        private void chkIncludeCiv_CheckedChanged(object sender, EventArgs e) {
            this.doRebuildHousesList();
        }

        private void chkIncludeJP_CheckedChanged(object sender, EventArgs e) {
            this.doRebuildHousesList();
        }

        private void chkIncludeMul_CheckedChanged(object sender, EventArgs e) {
            this.doRebuildHousesList();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
