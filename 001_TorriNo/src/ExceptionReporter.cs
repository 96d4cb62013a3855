/*
 * A WinForms dialog that shows a whole exception chain. The constructor walks from the given
 * exception down through each InnerException. For each one it appends the type name, message and
 * stack trace, followed by a separator line, to a read-only multiline box. The OK button, which is
 * also the form's AcceptButton, closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorriNo.Localization;

namespace TorriNo
{
    public class ExceptionReporter : Form
    {
        private TextBox cExceptionTrace;
        private Button cOK;
        private Label cTitle;
        private System.ComponentModel.IContainer components = null;

        public ExceptionReporter(AppSettings appSettings, Exception exception)
            : base()
        {
            this.InitializeComponent();
            this.Text = appSettings.ApplicationName;
            // The designer text on cTitle and the form caption are placeholders that are always
            // replaced here at runtime.
            this.cTitle.Text = Translations.ErrorTitle;

            var ex = exception;
            this.cExceptionTrace.Text = "";
            // Outermost exception comes first and the loop stops at the first null InnerException;
            // a null exception argument leaves the box empty.
            while (ex != null)
            {
                this.cExceptionTrace.Text += ex.GetType().Name + ": " + ex.Message + Environment.NewLine
                   + "Trace: " + ex.StackTrace + Environment.NewLine
                   + "=======================================" + Environment.NewLine;
                ex = ex.InnerException;
            }
            // Focus goes to OK rather than the text box, so Enter or Space dismisses the dialog
            // straight away.
            this.ActiveControl = cOK;
        }

        private void cOK_Click(object sender, EventArgs e)
        {
            Close();
        }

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
            this.cExceptionTrace = new System.Windows.Forms.TextBox();
            this.cOK = new System.Windows.Forms.Button();
            this.cTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cExceptionTrace
            // 
            this.cExceptionTrace.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.cExceptionTrace.Location = new System.Drawing.Point(12, 39);
            this.cExceptionTrace.Multiline = true;
            this.cExceptionTrace.Name = "cExceptionTrace";
            this.cExceptionTrace.ReadOnly = true;
            this.cExceptionTrace.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.cExceptionTrace.Size = new System.Drawing.Size(940, 519);
            this.cExceptionTrace.TabIndex = 0;
            this.cExceptionTrace.WordWrap = false;
            // 
            // cOK
            // 
            this.cOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cOK.Location = new System.Drawing.Point(877, 564);
            this.cOK.Name = "cOK";
            this.cOK.Size = new System.Drawing.Size(75, 23);
            this.cOK.TabIndex = 1;
            this.cOK.Text = "OK";
            this.cOK.UseVisualStyleBackColor = true;
            this.cOK.Click += new System.EventHandler(this.cOK_Click);
            // 
            // cTitle
            // 
            this.cTitle.AutoSize = true;
            this.cTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cTitle.Location = new System.Drawing.Point(12, 11);
            this.cTitle.Name = "cTitle";
            this.cTitle.Size = new System.Drawing.Size(228, 20);
            this.cTitle.TabIndex = 2;
            this.cTitle.Text = "Oops - Chybička se vloudila";
            // 
            // ExceptionReporter
            // 
            this.AcceptButton = this.cOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(964, 599);
            this.Controls.Add(this.cTitle);
            this.Controls.Add(this.cOK);
            this.Controls.Add(this.cExceptionTrace);
            this.Name = "ExceptionReporter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ExceptionReporter";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
