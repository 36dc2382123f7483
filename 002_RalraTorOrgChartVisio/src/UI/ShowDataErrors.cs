/*
 * Shows a report string in a read-only, scrollable, non-wrapping multiline text box; the
 * constructor normalizes line endings first, and one button acts as both accept and cancel,
 * closing with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalraTor.OrgChart.Visio.UI
{
    /// <summary>
    /// Shows the data problems report (mapped fields, then orphans, extra top people, duplicates and
    /// circular reporting lines) in a read-only text box the user can scroll and copy from.
    /// </summary>
    public class ShowDataErrors : Form
    {
        public ShowDataErrors(string reportText)
        {
            // Must run first, because it creates txtReport, which is null before this call.
            InitializeComponent();

            this.Text = Resource.Dialog_owTitle;

            // the report is written line by line; a multiline TextBox breaks lines on CR LF only
            string reportLines = (reportText ?? string.Empty).Replace("\r\n", "\n").Replace("\r", "\n");
            // Collapsing every ending to LF first keeps an existing CR LF from doubling, so
            // "a\r\nb" and "a\rb" both end up as "a\r\nb".
            txtReport.Text = reportLines.Replace("\n", "\r\n");
            // Leaves the caret at the start with no text selected.
            txtReport.Select(0, 0);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowDataErrors));
            this.txtReport = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtReport
            // 
            this.txtReport.AcceptsTab = true;
            resources.ApplyResources(this.txtReport, "txtReport");
            this.txtReport.BackColor = System.Drawing.SystemColors.Window;
            this.txtReport.Multiline = true;
            this.txtReport.Name = "txtReport";
            this.txtReport.ReadOnly = true;
            this.txtReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtReport.WordWrap = false;
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // ShowDataErrors
            // 
            this.AcceptButton = this.btnClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtReport);
            this.MinimizeBox = false;
            this.Name = "ShowDataErrors";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code

        internal System.Windows.Forms.TextBox txtReport;
        private System.Windows.Forms.Button btnClose;
    }
}
