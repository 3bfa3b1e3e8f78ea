namespace Fennotor.WorkPlan.RecurrenceGUI {
    partial class RecurrenceForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecurrenceForm));
            this.gbPattern = new System.Windows.Forms.GroupBox();
            this.tlpPattern = new System.Windows.Forms.TableLayoutPanel();
            this.htcPattern = new Fennotor.WorkPlan.RecurrenceGUI.UserControls.HeaderlessTabControl();
            this.tpDaily = new System.Windows.Forms.TabPage();
            this.flpDaily = new System.Windows.Forms.FlowLayoutPanel();
            this.rbDailyInterval = new System.Windows.Forms.RadioButton();
            this.numDailyInterval = new System.Windows.Forms.NumericUpDown();
            this.lblDailyIntervalDays = new System.Windows.Forms.Label();
            this.rbDailyEveryWorkDay = new System.Windows.Forms.RadioButton();
            this.tpWeekly = new System.Windows.Forms.TabPage();
            this.flpWeekly = new System.Windows.Forms.FlowLayoutPanel();
            this.lblWeeklyEvery = new System.Windows.Forms.Label();
            this.numWeeklyInterval = new System.Windows.Forms.NumericUpDown();
            this.lblWeeklyIntervalWeeks = new System.Windows.Forms.Label();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkWednesday = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.chkSaturday = new System.Windows.Forms.CheckBox();
            this.chkSunday = new System.Windows.Forms.CheckBox();
            this.tpMonthly = new System.Windows.Forms.TabPage();
            this.flpMonthly = new System.Windows.Forms.FlowLayoutPanel();
            this.rbMonthlyDay = new System.Windows.Forms.RadioButton();
            this.cbMonthlyDay = new System.Windows.Forms.ComboBox();
            this.rbMonthlyWeekDay = new System.Windows.Forms.RadioButton();
            this.numMonthlyWeekdayNo = new System.Windows.Forms.NumericUpDown();
            this.cbMonthlyWeekDay = new System.Windows.Forms.ComboBox();
            this.lblMonthlyOfEvery = new System.Windows.Forms.Label();
            this.numMonthlyInterval = new System.Windows.Forms.NumericUpDown();
            this.lblMonthlyIntervalMonths = new System.Windows.Forms.Label();
            this.tpYearly = new System.Windows.Forms.TabPage();
            this.flpYearly = new System.Windows.Forms.FlowLayoutPanel();
            this.rbYearlyDay = new System.Windows.Forms.RadioButton();
            this.dtpYearlyDay = new System.Windows.Forms.DateTimePicker();
            this.rbYearlyWeekDay = new System.Windows.Forms.RadioButton();
            this.numYearlyWeekdayNo = new System.Windows.Forms.NumericUpDown();
            this.cbYearlyWeekDay = new System.Windows.Forms.ComboBox();
            this.lblYearlyWeekDayOf = new System.Windows.Forms.Label();
            this.cbYearlyWeekdayMonth = new System.Windows.Forms.ComboBox();
            this.lvlYearlyOfEvery = new System.Windows.Forms.Label();
            this.numYearlyInterval = new System.Windows.Forms.NumericUpDown();
            this.lblYearlyYears = new System.Windows.Forms.Label();
            this.flpPattern = new System.Windows.Forms.FlowLayoutPanel();
            this.rbDaily = new System.Windows.Forms.RadioButton();
            this.rbWeekly = new System.Windows.Forms.RadioButton();
            this.rbMonthly = new System.Windows.Forms.RadioButton();
            this.rbYearly = new System.Windows.Forms.RadioButton();
            this.picPatternDivider = new System.Windows.Forms.PictureBox();
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.tlpVertical = new System.Windows.Forms.TableLayoutPanel();
            this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkPreview = new System.Windows.Forms.CheckBox();
            this.gbRange = new System.Windows.Forms.GroupBox();
            this.flpRangeStart = new System.Windows.Forms.FlowLayoutPanel();
            this.lblRangeStart = new System.Windows.Forms.Label();
            this.dtpRangeStart = new System.Windows.Forms.DateTimePicker();
            this.lblEnd = new System.Windows.Forms.Label();
            this.dtpRangeEnd = new System.Windows.Forms.DateTimePicker();
            this.tlpPreview = new System.Windows.Forms.TableLayoutPanel();
            this.rpPreview = new Fennotor.WorkPlan.RecurrenceGUI.UserControls.RecurrencePreview();
            this.tlpPreviewButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnGeneratePreview = new System.Windows.Forms.Button();
            this.gbPattern.SuspendLayout();
            this.tlpPattern.SuspendLayout();
            this.htcPattern.SuspendLayout();
            this.tpDaily.SuspendLayout();
            this.flpDaily.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDailyInterval)).BeginInit();
            this.tpWeekly.SuspendLayout();
            this.flpWeekly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWeeklyInterval)).BeginInit();
            this.tpMonthly.SuspendLayout();
            this.flpMonthly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMonthlyWeekdayNo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMonthlyInterval)).BeginInit();
            this.tpYearly.SuspendLayout();
            this.flpYearly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYearlyWeekdayNo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYearlyInterval)).BeginInit();
            this.flpPattern.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPatternDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scMain)).BeginInit();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            this.tlpVertical.SuspendLayout();
            this.tlpButtons.SuspendLayout();
            this.gbRange.SuspendLayout();
            this.flpRangeStart.SuspendLayout();
            this.tlpPreview.SuspendLayout();
            this.tlpPreviewButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbPattern
            // 
            this.gbPattern.Controls.Add(this.tlpPattern);
            this.gbPattern.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbPattern.Location = new System.Drawing.Point(3, 3);
            this.gbPattern.Name = "gbPattern";
            this.gbPattern.Size = new System.Drawing.Size(485, 231);
            this.gbPattern.TabIndex = 0;
            this.gbPattern.TabStop = false;
            this.gbPattern.Text = "Pattern";
            // 
            // tlpPattern
            // 
            this.tlpPattern.ColumnCount = 3;
            this.tlpPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tlpPattern.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPattern.Controls.Add(this.htcPattern, 2, 0);
            this.tlpPattern.Controls.Add(this.flpPattern, 0, 0);
            this.tlpPattern.Controls.Add(this.picPatternDivider, 1, 0);
            this.tlpPattern.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpPattern.Location = new System.Drawing.Point(3, 16);
            this.tlpPattern.Name = "tlpPattern";
            this.tlpPattern.RowCount = 1;
            this.tlpPattern.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPattern.Size = new System.Drawing.Size(479, 212);
            this.tlpPattern.TabIndex = 1;
            // 
            // htcPattern
            // 
            this.htcPattern.Controls.Add(this.tpDaily);
            this.htcPattern.Controls.Add(this.tpWeekly);
            this.htcPattern.Controls.Add(this.tpMonthly);
            this.htcPattern.Controls.Add(this.tpYearly);
            this.htcPattern.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htcPattern.Location = new System.Drawing.Point(100, 0);
            this.htcPattern.Margin = new System.Windows.Forms.Padding(0);
            this.htcPattern.Name = "htcPattern";
            this.htcPattern.SelectedIndex = 0;
            this.htcPattern.Size = new System.Drawing.Size(379, 212);
            this.htcPattern.TabIndex = 0;
            // 
            // tpDaily
            // 
            this.tpDaily.Controls.Add(this.flpDaily);
            this.tpDaily.Location = new System.Drawing.Point(4, 22);
            this.tpDaily.Name = "tpDaily";
            this.tpDaily.Padding = new System.Windows.Forms.Padding(3);
            this.tpDaily.Size = new System.Drawing.Size(371, 186);
            this.tpDaily.TabIndex = 0;
            this.tpDaily.Text = "Daily";
            // 
            // flpDaily
            // 
            this.flpDaily.BackColor = System.Drawing.SystemColors.Control;
            this.flpDaily.Controls.Add(this.rbDailyInterval);
            this.flpDaily.Controls.Add(this.numDailyInterval);
            this.flpDaily.Controls.Add(this.lblDailyIntervalDays);
            this.flpDaily.Controls.Add(this.rbDailyEveryWorkDay);
            this.flpDaily.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpDaily.Location = new System.Drawing.Point(3, 3);
            this.flpDaily.Name = "flpDaily";
            this.flpDaily.Size = new System.Drawing.Size(365, 180);
            this.flpDaily.TabIndex = 7;
            // 
            // rbDailyInterval
            // 
            this.rbDailyInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbDailyInterval.AutoSize = true;
            this.rbDailyInterval.Checked = true;
            this.rbDailyInterval.Location = new System.Drawing.Point(3, 4);
            this.rbDailyInterval.Name = "rbDailyInterval";
            this.rbDailyInterval.Size = new System.Drawing.Size(52, 17);
            this.rbDailyInterval.TabIndex = 3;
            this.rbDailyInterval.TabStop = true;
            this.rbDailyInterval.Text = "Every";
            this.rbDailyInterval.UseVisualStyleBackColor = true;
            // 
            // numDailyInterval
            // 
            this.numDailyInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numDailyInterval.Location = new System.Drawing.Point(61, 3);
            this.numDailyInterval.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numDailyInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDailyInterval.Name = "numDailyInterval";
            this.numDailyInterval.Size = new System.Drawing.Size(56, 20);
            this.numDailyInterval.TabIndex = 8;
            this.numDailyInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblDailyIntervalDays
            // 
            this.lblDailyIntervalDays.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDailyIntervalDays.AutoSize = true;
            this.flpDaily.SetFlowBreak(this.lblDailyIntervalDays, true);
            this.lblDailyIntervalDays.Location = new System.Drawing.Point(123, 6);
            this.lblDailyIntervalDays.Name = "lblDailyIntervalDays";
            this.lblDailyIntervalDays.Size = new System.Drawing.Size(35, 13);
            this.lblDailyIntervalDays.TabIndex = 5;
            this.lblDailyIntervalDays.Text = "day(s)";
            // 
            // rbDailyEveryWorkDay
            // 
            this.rbDailyEveryWorkDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbDailyEveryWorkDay.AutoSize = true;
            this.rbDailyEveryWorkDay.Location = new System.Drawing.Point(3, 29);
            this.rbDailyEveryWorkDay.Name = "rbDailyEveryWorkDay";
            this.rbDailyEveryWorkDay.Size = new System.Drawing.Size(98, 17);
            this.rbDailyEveryWorkDay.TabIndex = 7;
            this.rbDailyEveryWorkDay.Text = "Every work day";
            this.rbDailyEveryWorkDay.UseVisualStyleBackColor = true;
            // 
            // tpWeekly
            // 
            this.tpWeekly.Controls.Add(this.flpWeekly);
            this.tpWeekly.Location = new System.Drawing.Point(4, 22);
            this.tpWeekly.Name = "tpWeekly";
            this.tpWeekly.Padding = new System.Windows.Forms.Padding(3);
            this.tpWeekly.Size = new System.Drawing.Size(371, 186);
            this.tpWeekly.TabIndex = 1;
            this.tpWeekly.Text = "Weekly";
            // 
            // flpWeekly
            // 
            this.flpWeekly.Controls.Add(this.lblWeeklyEvery);
            this.flpWeekly.Controls.Add(this.numWeeklyInterval);
            this.flpWeekly.Controls.Add(this.lblWeeklyIntervalWeeks);
            this.flpWeekly.Controls.Add(this.chkMonday);
            this.flpWeekly.Controls.Add(this.chkTuesday);
            this.flpWeekly.Controls.Add(this.chkWednesday);
            this.flpWeekly.Controls.Add(this.chkThursday);
            this.flpWeekly.Controls.Add(this.chkFriday);
            this.flpWeekly.Controls.Add(this.chkSaturday);
            this.flpWeekly.Controls.Add(this.chkSunday);
            this.flpWeekly.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpWeekly.Location = new System.Drawing.Point(3, 3);
            this.flpWeekly.Name = "flpWeekly";
            this.flpWeekly.Size = new System.Drawing.Size(365, 180);
            this.flpWeekly.TabIndex = 1;
            // 
            // lblWeeklyEvery
            // 
            this.lblWeeklyEvery.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWeeklyEvery.AutoSize = true;
            this.lblWeeklyEvery.Location = new System.Drawing.Point(3, 6);
            this.lblWeeklyEvery.Name = "lblWeeklyEvery";
            this.lblWeeklyEvery.Size = new System.Drawing.Size(34, 13);
            this.lblWeeklyEvery.TabIndex = 0;
            this.lblWeeklyEvery.Text = "Every";
            // 
            // numWeeklyInterval
            // 
            this.numWeeklyInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numWeeklyInterval.Location = new System.Drawing.Point(43, 3);
            this.numWeeklyInterval.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numWeeklyInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numWeeklyInterval.Name = "numWeeklyInterval";
            this.numWeeklyInterval.Size = new System.Drawing.Size(56, 20);
            this.numWeeklyInterval.TabIndex = 7;
            this.numWeeklyInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblWeeklyIntervalWeeks
            // 
            this.lblWeeklyIntervalWeeks.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWeeklyIntervalWeeks.AutoSize = true;
            this.flpWeekly.SetFlowBreak(this.lblWeeklyIntervalWeeks, true);
            this.lblWeeklyIntervalWeeks.Location = new System.Drawing.Point(105, 6);
            this.lblWeeklyIntervalWeeks.Name = "lblWeeklyIntervalWeeks";
            this.lblWeeklyIntervalWeeks.Size = new System.Drawing.Size(62, 13);
            this.lblWeeklyIntervalWeeks.TabIndex = 2;
            this.lblWeeklyIntervalWeeks.Text = "week(s) on:";
            // 
            // chkMonday
            // 
            this.chkMonday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkMonday.AutoSize = true;
            this.chkMonday.Location = new System.Drawing.Point(3, 29);
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Size = new System.Drawing.Size(64, 17);
            this.chkMonday.TabIndex = 0;
            this.chkMonday.Text = "Monday";
            this.chkMonday.UseVisualStyleBackColor = true;
            // 
            // chkTuesday
            // 
            this.chkTuesday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkTuesday.AutoSize = true;
            this.chkTuesday.Location = new System.Drawing.Point(73, 29);
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Size = new System.Drawing.Size(67, 17);
            this.chkTuesday.TabIndex = 1;
            this.chkTuesday.Text = "Tuesday";
            this.chkTuesday.UseVisualStyleBackColor = true;
            // 
            // chkWednesday
            // 
            this.chkWednesday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkWednesday.AutoSize = true;
            this.chkWednesday.Location = new System.Drawing.Point(146, 29);
            this.chkWednesday.Name = "chkWednesday";
            this.chkWednesday.Size = new System.Drawing.Size(83, 17);
            this.chkWednesday.TabIndex = 2;
            this.chkWednesday.Text = "Wednesday";
            this.chkWednesday.UseVisualStyleBackColor = true;
            // 
            // chkThursday
            // 
            this.chkThursday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkThursday.AutoSize = true;
            this.chkThursday.Location = new System.Drawing.Point(235, 29);
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Size = new System.Drawing.Size(70, 17);
            this.chkThursday.TabIndex = 3;
            this.chkThursday.Text = "Thursday";
            this.chkThursday.UseVisualStyleBackColor = true;
            // 
            // chkFriday
            // 
            this.chkFriday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkFriday.AutoSize = true;
            this.chkFriday.Location = new System.Drawing.Point(3, 52);
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Size = new System.Drawing.Size(54, 17);
            this.chkFriday.TabIndex = 4;
            this.chkFriday.Text = "Friday";
            this.chkFriday.UseVisualStyleBackColor = true;
            // 
            // chkSaturday
            // 
            this.chkSaturday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkSaturday.AutoSize = true;
            this.chkSaturday.Location = new System.Drawing.Point(63, 52);
            this.chkSaturday.Name = "chkSaturday";
            this.chkSaturday.Size = new System.Drawing.Size(68, 17);
            this.chkSaturday.TabIndex = 5;
            this.chkSaturday.Text = "Saturday";
            this.chkSaturday.UseVisualStyleBackColor = true;
            // 
            // chkSunday
            // 
            this.chkSunday.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkSunday.AutoSize = true;
            this.chkSunday.Location = new System.Drawing.Point(137, 52);
            this.chkSunday.Name = "chkSunday";
            this.chkSunday.Size = new System.Drawing.Size(62, 17);
            this.chkSunday.TabIndex = 6;
            this.chkSunday.Text = "Sunday";
            this.chkSunday.UseVisualStyleBackColor = true;
            // 
            // tpMonthly
            // 
            this.tpMonthly.Controls.Add(this.flpMonthly);
            this.tpMonthly.Location = new System.Drawing.Point(4, 22);
            this.tpMonthly.Name = "tpMonthly";
            this.tpMonthly.Padding = new System.Windows.Forms.Padding(3);
            this.tpMonthly.Size = new System.Drawing.Size(371, 186);
            this.tpMonthly.TabIndex = 2;
            this.tpMonthly.Text = "Monthly";
            // 
            // flpMonthly
            // 
            this.flpMonthly.Controls.Add(this.rbMonthlyDay);
            this.flpMonthly.Controls.Add(this.cbMonthlyDay);
            this.flpMonthly.Controls.Add(this.rbMonthlyWeekDay);
            this.flpMonthly.Controls.Add(this.numMonthlyWeekdayNo);
            this.flpMonthly.Controls.Add(this.cbMonthlyWeekDay);
            this.flpMonthly.Controls.Add(this.lblMonthlyOfEvery);
            this.flpMonthly.Controls.Add(this.numMonthlyInterval);
            this.flpMonthly.Controls.Add(this.lblMonthlyIntervalMonths);
            this.flpMonthly.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpMonthly.Location = new System.Drawing.Point(3, 3);
            this.flpMonthly.Name = "flpMonthly";
            this.flpMonthly.Size = new System.Drawing.Size(365, 180);
            this.flpMonthly.TabIndex = 0;
            // 
            // rbMonthlyDay
            // 
            this.rbMonthlyDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbMonthlyDay.AutoSize = true;
            this.rbMonthlyDay.Checked = true;
            this.rbMonthlyDay.Location = new System.Drawing.Point(3, 5);
            this.rbMonthlyDay.Name = "rbMonthlyDay";
            this.rbMonthlyDay.Size = new System.Drawing.Size(44, 17);
            this.rbMonthlyDay.TabIndex = 0;
            this.rbMonthlyDay.TabStop = true;
            this.rbMonthlyDay.Text = "Day";
            this.rbMonthlyDay.UseVisualStyleBackColor = true;
            // 
            // cbMonthlyDay
            // 
            this.cbMonthlyDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbMonthlyDay.DisplayMember = "Name";
            this.cbMonthlyDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flpMonthly.SetFlowBreak(this.cbMonthlyDay, true);
            this.cbMonthlyDay.FormattingEnabled = true;
            this.cbMonthlyDay.Location = new System.Drawing.Point(53, 3);
            this.cbMonthlyDay.Name = "cbMonthlyDay";
            this.cbMonthlyDay.Size = new System.Drawing.Size(71, 21);
            this.cbMonthlyDay.TabIndex = 1;
            this.cbMonthlyDay.ValueMember = "ID";
            // 
            // rbMonthlyWeekDay
            // 
            this.rbMonthlyWeekDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbMonthlyWeekDay.AutoSize = true;
            this.rbMonthlyWeekDay.Location = new System.Drawing.Point(3, 32);
            this.rbMonthlyWeekDay.Name = "rbMonthlyWeekDay";
            this.rbMonthlyWeekDay.Size = new System.Drawing.Size(44, 17);
            this.rbMonthlyWeekDay.TabIndex = 0;
            this.rbMonthlyWeekDay.Text = "The";
            this.rbMonthlyWeekDay.UseVisualStyleBackColor = true;
            // 
            // numMonthlyWeekdayNo
            // 
            this.numMonthlyWeekdayNo.Location = new System.Drawing.Point(53, 30);
            this.numMonthlyWeekdayNo.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numMonthlyWeekdayNo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numMonthlyWeekdayNo.Name = "numMonthlyWeekdayNo";
            this.numMonthlyWeekdayNo.Size = new System.Drawing.Size(56, 20);
            this.numMonthlyWeekdayNo.TabIndex = 6;
            this.numMonthlyWeekdayNo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbMonthlyWeekDay
            // 
            this.cbMonthlyWeekDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbMonthlyWeekDay.DisplayMember = "Name";
            this.cbMonthlyWeekDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flpMonthly.SetFlowBreak(this.cbMonthlyWeekDay, true);
            this.cbMonthlyWeekDay.FormattingEnabled = true;
            this.cbMonthlyWeekDay.Location = new System.Drawing.Point(115, 30);
            this.cbMonthlyWeekDay.Name = "cbMonthlyWeekDay";
            this.cbMonthlyWeekDay.Size = new System.Drawing.Size(81, 21);
            this.cbMonthlyWeekDay.TabIndex = 2;
            this.cbMonthlyWeekDay.ValueMember = "ID";
            // 
            // lblMonthlyOfEvery
            // 
            this.lblMonthlyOfEvery.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblMonthlyOfEvery.AutoSize = true;
            this.lblMonthlyOfEvery.Location = new System.Drawing.Point(3, 60);
            this.lblMonthlyOfEvery.Name = "lblMonthlyOfEvery";
            this.lblMonthlyOfEvery.Size = new System.Drawing.Size(54, 13);
            this.lblMonthlyOfEvery.TabIndex = 2;
            this.lblMonthlyOfEvery.Text = "...of every";
            // 
            // numMonthlyInterval
            // 
            this.numMonthlyInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numMonthlyInterval.Location = new System.Drawing.Point(63, 57);
            this.numMonthlyInterval.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numMonthlyInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numMonthlyInterval.Name = "numMonthlyInterval";
            this.numMonthlyInterval.Size = new System.Drawing.Size(61, 20);
            this.numMonthlyInterval.TabIndex = 5;
            this.numMonthlyInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblMonthlyIntervalMonths
            // 
            this.lblMonthlyIntervalMonths.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblMonthlyIntervalMonths.AutoSize = true;
            this.lblMonthlyIntervalMonths.Location = new System.Drawing.Point(130, 60);
            this.lblMonthlyIntervalMonths.Name = "lblMonthlyIntervalMonths";
            this.lblMonthlyIntervalMonths.Size = new System.Drawing.Size(47, 13);
            this.lblMonthlyIntervalMonths.TabIndex = 4;
            this.lblMonthlyIntervalMonths.Text = "month(s)";
            // 
            // tpYearly
            // 
            this.tpYearly.Controls.Add(this.flpYearly);
            this.tpYearly.Location = new System.Drawing.Point(4, 22);
            this.tpYearly.Name = "tpYearly";
            this.tpYearly.Padding = new System.Windows.Forms.Padding(3);
            this.tpYearly.Size = new System.Drawing.Size(371, 186);
            this.tpYearly.TabIndex = 3;
            this.tpYearly.Text = "Yearly";
            // 
            // flpYearly
            // 
            this.flpYearly.Controls.Add(this.rbYearlyDay);
            this.flpYearly.Controls.Add(this.dtpYearlyDay);
            this.flpYearly.Controls.Add(this.rbYearlyWeekDay);
            this.flpYearly.Controls.Add(this.numYearlyWeekdayNo);
            this.flpYearly.Controls.Add(this.cbYearlyWeekDay);
            this.flpYearly.Controls.Add(this.lblYearlyWeekDayOf);
            this.flpYearly.Controls.Add(this.cbYearlyWeekdayMonth);
            this.flpYearly.Controls.Add(this.lvlYearlyOfEvery);
            this.flpYearly.Controls.Add(this.numYearlyInterval);
            this.flpYearly.Controls.Add(this.lblYearlyYears);
            this.flpYearly.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpYearly.Location = new System.Drawing.Point(3, 3);
            this.flpYearly.Name = "flpYearly";
            this.flpYearly.Size = new System.Drawing.Size(365, 180);
            this.flpYearly.TabIndex = 0;
            // 
            // rbYearlyDay
            // 
            this.rbYearlyDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbYearlyDay.AutoSize = true;
            this.rbYearlyDay.Checked = true;
            this.rbYearlyDay.Location = new System.Drawing.Point(3, 4);
            this.rbYearlyDay.Name = "rbYearlyDay";
            this.rbYearlyDay.Size = new System.Drawing.Size(39, 17);
            this.rbYearlyDay.TabIndex = 0;
            this.rbYearlyDay.TabStop = true;
            this.rbYearlyDay.Text = "On";
            this.rbYearlyDay.UseVisualStyleBackColor = true;
            // 
            // dtpYearlyDay
            // 
            this.dtpYearlyDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.dtpYearlyDay.CustomFormat = "dMMMM";
            this.flpYearly.SetFlowBreak(this.dtpYearlyDay, true);
            this.dtpYearlyDay.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpYearlyDay.Location = new System.Drawing.Point(48, 3);
            this.dtpYearlyDay.Name = "dtpYearlyDay";
            this.dtpYearlyDay.Size = new System.Drawing.Size(103, 20);
            this.dtpYearlyDay.TabIndex = 1;
            // 
            // rbYearlyWeekDay
            // 
            this.rbYearlyWeekDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbYearlyWeekDay.AutoSize = true;
            this.rbYearlyWeekDay.Location = new System.Drawing.Point(3, 31);
            this.rbYearlyWeekDay.Name = "rbYearlyWeekDay";
            this.rbYearlyWeekDay.Size = new System.Drawing.Size(57, 17);
            this.rbYearlyWeekDay.TabIndex = 2;
            this.rbYearlyWeekDay.Text = "On the";
            this.rbYearlyWeekDay.UseVisualStyleBackColor = true;
            // 
            // numYearlyWeekdayNo
            // 
            this.numYearlyWeekdayNo.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numYearlyWeekdayNo.Location = new System.Drawing.Point(66, 29);
            this.numYearlyWeekdayNo.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numYearlyWeekdayNo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numYearlyWeekdayNo.Name = "numYearlyWeekdayNo";
            this.numYearlyWeekdayNo.Size = new System.Drawing.Size(52, 20);
            this.numYearlyWeekdayNo.TabIndex = 3;
            this.numYearlyWeekdayNo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbYearlyWeekDay
            // 
            this.cbYearlyWeekDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbYearlyWeekDay.DisplayMember = "Name";
            this.cbYearlyWeekDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbYearlyWeekDay.FormattingEnabled = true;
            this.cbYearlyWeekDay.Location = new System.Drawing.Point(124, 29);
            this.cbYearlyWeekDay.Name = "cbYearlyWeekDay";
            this.cbYearlyWeekDay.Size = new System.Drawing.Size(80, 21);
            this.cbYearlyWeekDay.TabIndex = 4;
            this.cbYearlyWeekDay.ValueMember = "ID";
            // 
            // lblYearlyWeekDayOf
            // 
            this.lblYearlyWeekDayOf.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblYearlyWeekDayOf.AutoSize = true;
            this.lblYearlyWeekDayOf.Location = new System.Drawing.Point(210, 33);
            this.lblYearlyWeekDayOf.Name = "lblYearlyWeekDayOf";
            this.lblYearlyWeekDayOf.Size = new System.Drawing.Size(16, 13);
            this.lblYearlyWeekDayOf.TabIndex = 5;
            this.lblYearlyWeekDayOf.Text = "of";
            // 
            // cbYearlyWeekdayMonth
            // 
            this.cbYearlyWeekdayMonth.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbYearlyWeekdayMonth.DisplayMember = "Name";
            this.cbYearlyWeekdayMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flpYearly.SetFlowBreak(this.cbYearlyWeekdayMonth, true);
            this.cbYearlyWeekdayMonth.FormattingEnabled = true;
            this.cbYearlyWeekdayMonth.Location = new System.Drawing.Point(232, 29);
            this.cbYearlyWeekdayMonth.Name = "cbYearlyWeekdayMonth";
            this.cbYearlyWeekdayMonth.Size = new System.Drawing.Size(88, 21);
            this.cbYearlyWeekdayMonth.TabIndex = 6;
            this.cbYearlyWeekdayMonth.ValueMember = "ID";
            // 
            // lvlYearlyOfEvery
            // 
            this.lvlYearlyOfEvery.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lvlYearlyOfEvery.AutoSize = true;
            this.lvlYearlyOfEvery.Location = new System.Drawing.Point(3, 59);
            this.lvlYearlyOfEvery.Name = "lvlYearlyOfEvery";
            this.lvlYearlyOfEvery.Size = new System.Drawing.Size(57, 13);
            this.lvlYearlyOfEvery.TabIndex = 7;
            this.lvlYearlyOfEvery.Text = "... of every";
            // 
            // numYearlyInterval
            // 
            this.numYearlyInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numYearlyInterval.Location = new System.Drawing.Point(66, 56);
            this.numYearlyInterval.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numYearlyInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numYearlyInterval.Name = "numYearlyInterval";
            this.numYearlyInterval.Size = new System.Drawing.Size(52, 20);
            this.numYearlyInterval.TabIndex = 8;
            this.numYearlyInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblYearlyYears
            // 
            this.lblYearlyYears.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblYearlyYears.AutoSize = true;
            this.lblYearlyYears.Location = new System.Drawing.Point(124, 59);
            this.lblYearlyYears.Name = "lblYearlyYears";
            this.lblYearlyYears.Size = new System.Drawing.Size(38, 13);
            this.lblYearlyYears.TabIndex = 9;
            this.lblYearlyYears.Text = "year(s)";
            // 
            // flpPattern
            // 
            this.flpPattern.Controls.Add(this.rbDaily);
            this.flpPattern.Controls.Add(this.rbWeekly);
            this.flpPattern.Controls.Add(this.rbMonthly);
            this.flpPattern.Controls.Add(this.rbYearly);
            this.flpPattern.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpPattern.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpPattern.Location = new System.Drawing.Point(3, 3);
            this.flpPattern.Name = "flpPattern";
            this.flpPattern.Size = new System.Drawing.Size(84, 206);
            this.flpPattern.TabIndex = 3;
            this.flpPattern.WrapContents = false;
            // 
            // rbDaily
            // 
            this.rbDaily.AutoSize = true;
            this.rbDaily.Checked = true;
            this.rbDaily.Location = new System.Drawing.Point(3, 3);
            this.rbDaily.Name = "rbDaily";
            this.rbDaily.Size = new System.Drawing.Size(48, 17);
            this.rbDaily.TabIndex = 0;
            this.rbDaily.TabStop = true;
            this.rbDaily.Text = "Daily";
            this.rbDaily.UseVisualStyleBackColor = true;
            this.rbDaily.CheckedChanged += new System.EventHandler(this.rbDaily_CheckedChanged);
            // 
            // rbWeekly
            // 
            this.rbWeekly.AutoSize = true;
            this.rbWeekly.Location = new System.Drawing.Point(3, 26);
            this.rbWeekly.Name = "rbWeekly";
            this.rbWeekly.Size = new System.Drawing.Size(61, 17);
            this.rbWeekly.TabIndex = 1;
            this.rbWeekly.Text = "Weekly";
            this.rbWeekly.UseVisualStyleBackColor = true;
            this.rbWeekly.CheckedChanged += new System.EventHandler(this.rbWeekly_CheckedChanged);
            // 
            // rbMonthly
            // 
            this.rbMonthly.AutoSize = true;
            this.rbMonthly.Location = new System.Drawing.Point(3, 49);
            this.rbMonthly.Name = "rbMonthly";
            this.rbMonthly.Size = new System.Drawing.Size(62, 17);
            this.rbMonthly.TabIndex = 2;
            this.rbMonthly.Text = "Monthly";
            this.rbMonthly.UseVisualStyleBackColor = true;
            this.rbMonthly.CheckedChanged += new System.EventHandler(this.rbMonthly_CheckedChanged);
            // 
            // rbYearly
            // 
            this.rbYearly.AutoSize = true;
            this.rbYearly.Location = new System.Drawing.Point(3, 72);
            this.rbYearly.Name = "rbYearly";
            this.rbYearly.Size = new System.Drawing.Size(54, 17);
            this.rbYearly.TabIndex = 3;
            this.rbYearly.Text = "Yearly";
            this.rbYearly.UseVisualStyleBackColor = true;
            this.rbYearly.CheckedChanged += new System.EventHandler(this.rbYearly_CheckedChanged);
            // 
            // picPatternDivider
            // 
            this.picPatternDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picPatternDivider.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picPatternDivider.Location = new System.Drawing.Point(93, 3);
            this.picPatternDivider.Name = "picPatternDivider";
            this.picPatternDivider.Size = new System.Drawing.Size(4, 206);
            this.picPatternDivider.TabIndex = 4;
            this.picPatternDivider.TabStop = false;
            // 
            // scMain
            // 
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.scMain.Location = new System.Drawing.Point(0, 0);
            this.scMain.Name = "scMain";
            // 
            // scMain.Panel1
            // 
            this.scMain.Panel1.Controls.Add(this.tlpVertical);
            // 
            // scMain.Panel2
            // 
            this.scMain.Panel2.Controls.Add(this.tlpPreview);
            this.scMain.Size = new System.Drawing.Size(704, 512);
            this.scMain.SplitterDistance = 491;
            this.scMain.TabIndex = 1;
            this.scMain.TabStop = false;
            // 
            // tlpVertical
            // 
            this.tlpVertical.ColumnCount = 1;
            this.tlpVertical.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpVertical.Controls.Add(this.tlpButtons, 0, 3);
            this.tlpVertical.Controls.Add(this.gbPattern, 0, 1);
            this.tlpVertical.Controls.Add(this.gbRange, 0, 2);
            this.tlpVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpVertical.Location = new System.Drawing.Point(0, 0);
            this.tlpVertical.Name = "tlpVertical";
            this.tlpVertical.RowCount = 4;
            this.tlpVertical.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpVertical.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpVertical.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpVertical.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpVertical.Size = new System.Drawing.Size(491, 512);
            this.tlpVertical.TabIndex = 0;
            // 
            // tlpButtons
            // 
            this.tlpButtons.ColumnCount = 5;
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpButtons.Controls.Add(this.btnOK, 2, 0);
            this.tlpButtons.Controls.Add(this.btnCancel, 1, 0);
            this.tlpButtons.Controls.Add(this.chkPreview, 4, 0);
            this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpButtons.Location = new System.Drawing.Point(3, 477);
            this.tlpButtons.Name = "tlpButtons";
            this.tlpButtons.RowCount = 1;
            this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpButtons.Size = new System.Drawing.Size(485, 32);
            this.tlpButtons.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.AutoSize = true;
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOK.Location = new System.Drawing.Point(281, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(95, 26);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(195, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 26);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkPreview
            // 
            this.chkPreview.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkPreview.AutoSize = true;
            this.chkPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkPreview.Location = new System.Drawing.Point(402, 3);
            this.chkPreview.MinimumSize = new System.Drawing.Size(80, 0);
            this.chkPreview.Name = "chkPreview";
            this.chkPreview.Size = new System.Drawing.Size(80, 26);
            this.chkPreview.TabIndex = 1;
            this.chkPreview.Text = "Preview >>";
            this.chkPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkPreview.UseVisualStyleBackColor = true;
            this.chkPreview.CheckedChanged += new System.EventHandler(this.chkPreview_CheckedChanged);
            // 
            // gbRange
            // 
            this.gbRange.Controls.Add(this.flpRangeStart);
            this.gbRange.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRange.Location = new System.Drawing.Point(3, 240);
            this.gbRange.Name = "gbRange";
            this.gbRange.Size = new System.Drawing.Size(485, 231);
            this.gbRange.TabIndex = 1;
            this.gbRange.TabStop = false;
            this.gbRange.Text = "Range";
            // 
            // flpRangeStart
            // 
            this.flpRangeStart.Controls.Add(this.lblRangeStart);
            this.flpRangeStart.Controls.Add(this.dtpRangeStart);
            this.flpRangeStart.Controls.Add(this.lblEnd);
            this.flpRangeStart.Controls.Add(this.dtpRangeEnd);
            this.flpRangeStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpRangeStart.Location = new System.Drawing.Point(3, 16);
            this.flpRangeStart.Name = "flpRangeStart";
            this.flpRangeStart.Size = new System.Drawing.Size(479, 212);
            this.flpRangeStart.TabIndex = 2;
            // 
            // lblRangeStart
            // 
            this.lblRangeStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblRangeStart.AutoSize = true;
            this.lblRangeStart.Location = new System.Drawing.Point(3, 6);
            this.lblRangeStart.Name = "lblRangeStart";
            this.lblRangeStart.Size = new System.Drawing.Size(29, 13);
            this.lblRangeStart.TabIndex = 0;
            this.lblRangeStart.Text = "Start";
            // 
            // dtpRangeStart
            // 
            this.dtpRangeStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.dtpRangeStart.Location = new System.Drawing.Point(38, 3);
            this.dtpRangeStart.Name = "dtpRangeStart";
            this.dtpRangeStart.Size = new System.Drawing.Size(180, 20);
            this.dtpRangeStart.TabIndex = 1;
            this.dtpRangeStart.ValueChanged += new System.EventHandler(this.dtpRangeStart_ValueChanged);
            // 
            // lblEnd
            // 
            this.lblEnd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblEnd.AutoSize = true;
            this.lblEnd.Location = new System.Drawing.Point(224, 6);
            this.lblEnd.Name = "lblEnd";
            this.lblEnd.Size = new System.Drawing.Size(29, 13);
            this.lblEnd.TabIndex = 6;
            this.lblEnd.Text = "End:";
            // 
            // dtpRangeEnd
            // 
            this.dtpRangeEnd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.dtpRangeEnd.Location = new System.Drawing.Point(259, 3);
            this.dtpRangeEnd.Name = "dtpRangeEnd";
            this.dtpRangeEnd.Size = new System.Drawing.Size(180, 20);
            this.dtpRangeEnd.TabIndex = 4;
            // 
            // tlpPreview
            // 
            this.tlpPreview.ColumnCount = 1;
            this.tlpPreview.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPreview.Controls.Add(this.rpPreview, 0, 0);
            this.tlpPreview.Controls.Add(this.tlpPreviewButtons, 0, 1);
            this.tlpPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpPreview.Location = new System.Drawing.Point(0, 0);
            this.tlpPreview.Name = "tlpPreview";
            this.tlpPreview.RowCount = 2;
            this.tlpPreview.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPreview.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpPreview.Size = new System.Drawing.Size(209, 512);
            this.tlpPreview.TabIndex = 1;
            // 
            // rpPreview
            // 
            this.rpPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rpPreview.Location = new System.Drawing.Point(3, 3);
            this.rpPreview.Name = "rpPreview";
            this.rpPreview.RecurrencePattern = null;
            this.rpPreview.Size = new System.Drawing.Size(203, 468);
            this.rpPreview.TabIndex = 0;
            // 
            // tlpPreviewButtons
            // 
            this.tlpPreviewButtons.ColumnCount = 3;
            this.tlpPreviewButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpPreviewButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpPreviewButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpPreviewButtons.Controls.Add(this.btnGeneratePreview, 1, 0);
            this.tlpPreviewButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpPreviewButtons.Location = new System.Drawing.Point(3, 477);
            this.tlpPreviewButtons.Name = "tlpPreviewButtons";
            this.tlpPreviewButtons.RowCount = 1;
            this.tlpPreviewButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPreviewButtons.Size = new System.Drawing.Size(203, 32);
            this.tlpPreviewButtons.TabIndex = 1;
            // 
            // btnGeneratePreview
            // 
            this.btnGeneratePreview.AutoSize = true;
            this.btnGeneratePreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnGeneratePreview.Location = new System.Drawing.Point(41, 3);
            this.btnGeneratePreview.Name = "btnGeneratePreview";
            this.btnGeneratePreview.Size = new System.Drawing.Size(120, 26);
            this.btnGeneratePreview.TabIndex = 0;
            this.btnGeneratePreview.Text = "Generate Preview";
            this.btnGeneratePreview.UseVisualStyleBackColor = true;
            this.btnGeneratePreview.Click += new System.EventHandler(this.btnGeneratePreview_Click);
            // 
            // RecurrenceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(704, 512);
            this.Controls.Add(this.scMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(450, 500);
            this.Name = "RecurrenceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Recurrence";
            this.Load += new System.EventHandler(this.RecurrenceForm_Load);
            this.Shown += new System.EventHandler(this.RecurrenceForm_Shown);
            this.gbPattern.ResumeLayout(false);
            this.tlpPattern.ResumeLayout(false);
            this.htcPattern.ResumeLayout(false);
            this.tpDaily.ResumeLayout(false);
            this.flpDaily.ResumeLayout(false);
            this.flpDaily.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDailyInterval)).EndInit();
            this.tpWeekly.ResumeLayout(false);
            this.flpWeekly.ResumeLayout(false);
            this.flpWeekly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWeeklyInterval)).EndInit();
            this.tpMonthly.ResumeLayout(false);
            this.flpMonthly.ResumeLayout(false);
            this.flpMonthly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMonthlyWeekdayNo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMonthlyInterval)).EndInit();
            this.tpYearly.ResumeLayout(false);
            this.flpYearly.ResumeLayout(false);
            this.flpYearly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYearlyWeekdayNo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYearlyInterval)).EndInit();
            this.flpPattern.ResumeLayout(false);
            this.flpPattern.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPatternDivider)).EndInit();
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scMain)).EndInit();
            this.scMain.ResumeLayout(false);
            this.tlpVertical.ResumeLayout(false);
            this.tlpButtons.ResumeLayout(false);
            this.tlpButtons.PerformLayout();
            this.gbRange.ResumeLayout(false);
            this.flpRangeStart.ResumeLayout(false);
            this.flpRangeStart.PerformLayout();
            this.tlpPreview.ResumeLayout(false);
            this.tlpPreviewButtons.ResumeLayout(false);
            this.tlpPreviewButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbPattern;
        private System.Windows.Forms.SplitContainer scMain;
        private System.Windows.Forms.TableLayoutPanel tlpVertical;
        private System.Windows.Forms.TableLayoutPanel tlpButtons;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkPreview;
        private System.Windows.Forms.GroupBox gbRange;
        private UserControls.RecurrencePreview rpPreview;
        private System.Windows.Forms.TableLayoutPanel tlpPreview;
        private System.Windows.Forms.TableLayoutPanel tlpPreviewButtons;
        private System.Windows.Forms.Button btnGeneratePreview;
        private System.Windows.Forms.RadioButton rbDailyInterval;
        private System.Windows.Forms.Label lblDailyIntervalDays;
        private System.Windows.Forms.FlowLayoutPanel flpDaily;
        private System.Windows.Forms.RadioButton rbDailyEveryWorkDay;
        private System.Windows.Forms.Label lblWeeklyEvery;
        private System.Windows.Forms.TableLayoutPanel tlpPattern;
        private System.Windows.Forms.FlowLayoutPanel flpPattern;
        private System.Windows.Forms.RadioButton rbDaily;
        private System.Windows.Forms.RadioButton rbWeekly;
        private System.Windows.Forms.RadioButton rbMonthly;
        private System.Windows.Forms.RadioButton rbYearly;
        private UserControls.HeaderlessTabControl htcPattern;
        private System.Windows.Forms.TabPage tpDaily;
        private System.Windows.Forms.TabPage tpWeekly;
        private System.Windows.Forms.TabPage tpMonthly;
        private System.Windows.Forms.TabPage tpYearly;
        private System.Windows.Forms.FlowLayoutPanel flpWeekly;
        private System.Windows.Forms.Label lblWeeklyIntervalWeeks;
        private System.Windows.Forms.CheckBox chkMonday;
        private System.Windows.Forms.CheckBox chkTuesday;
        private System.Windows.Forms.CheckBox chkWednesday;
        private System.Windows.Forms.CheckBox chkThursday;
        private System.Windows.Forms.CheckBox chkFriday;
        private System.Windows.Forms.CheckBox chkSaturday;
        private System.Windows.Forms.CheckBox chkSunday;
        private System.Windows.Forms.FlowLayoutPanel flpMonthly;
        private System.Windows.Forms.FlowLayoutPanel flpYearly;
        private System.Windows.Forms.RadioButton rbMonthlyDay;
        private System.Windows.Forms.ComboBox cbMonthlyDay;
        private System.Windows.Forms.Label lblMonthlyOfEvery;
        private System.Windows.Forms.Label lblMonthlyIntervalMonths;
        private System.Windows.Forms.PictureBox picPatternDivider;
        private System.Windows.Forms.RadioButton rbMonthlyWeekDay;
        private System.Windows.Forms.ComboBox cbMonthlyWeekDay;
        private System.Windows.Forms.NumericUpDown numMonthlyInterval;
        private System.Windows.Forms.NumericUpDown numWeeklyInterval;
        private System.Windows.Forms.RadioButton rbYearlyDay;
        private System.Windows.Forms.DateTimePicker dtpYearlyDay;
        private System.Windows.Forms.NumericUpDown numDailyInterval;
        private System.Windows.Forms.RadioButton rbYearlyWeekDay;
        private System.Windows.Forms.NumericUpDown numYearlyWeekdayNo;
        private System.Windows.Forms.ComboBox cbYearlyWeekDay;
        private System.Windows.Forms.Label lblYearlyWeekDayOf;
        private System.Windows.Forms.ComboBox cbYearlyWeekdayMonth;
        private System.Windows.Forms.Label lvlYearlyOfEvery;
        private System.Windows.Forms.NumericUpDown numYearlyInterval;
        private System.Windows.Forms.Label lblYearlyYears;
        private System.Windows.Forms.NumericUpDown numMonthlyWeekdayNo;
        private System.Windows.Forms.FlowLayoutPanel flpRangeStart;
        private System.Windows.Forms.Label lblRangeStart;
        private System.Windows.Forms.DateTimePicker dtpRangeStart;
        private System.Windows.Forms.Label lblEnd;
        private System.Windows.Forms.DateTimePicker dtpRangeEnd;
    }
}
