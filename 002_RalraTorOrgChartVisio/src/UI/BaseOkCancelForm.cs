using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalraTor.OrgChart.Visio.UI
{
    /// <summary>
    /// Base of the WinForms dialogs: an OK and a Cancel button on a strip docked at the bottom.
    /// Derived forms fill their controls in _setControlsFromData (run on Load, once the derived
    /// constructor has stored its data), check them in _isDataValid and read them back in
    /// _getDataFromControls, which only runs when the data is valid.
    /// </summary>
    public class BaseOkCancelForm : Form
    {
        public BaseOkCancelForm()
        {
            InitializeComponent();
        }

        #region Form Overridable Methods

        /// <summary>
        /// Puts the form's data into its controls. Called on Load.
        /// </summary>
        protected virtual void _setControlsFromData()
        {
        }

        /// <summary>
        /// Reads the controls back into the form's data. Called on OK, after _isDataValid.
        /// </summary>
        protected virtual void _getDataFromControls()
        {
        }

        /// <summary>
        /// True when the controls hold data that OK may accept; a derived form tells the user what is wrong.
        /// </summary>
        protected virtual bool _isDataValid()
        {
            return true;
        }

        #endregion Form Overridable Methods

        #region OK / Cancel

        /// <summary>
        /// What the OK button does: when the data is valid, read it back and close with OK;
        /// otherwise stay open.
        /// </summary>
        internal void AcceptDialog()
        {
            if (!_isDataValid())
            {
                return;
            }

            _getDataFromControls();
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// What the Cancel button (and Esc) does: close with Cancel, reading nothing back.
        /// </summary>
        internal void CancelDialog()
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void BaseOkCancelForm_Load(object sender, EventArgs e)
        {
            _setControlsFromData();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            AcceptDialog();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelDialog();
        }

        #endregion OK / Cancel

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseOkCancelForm));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BaseOkCancelForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseOkCancelForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.BaseOkCancelForm_Load);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
