using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SWToUMAddIn
{
    /// <summary>
    /// Shown while a part is converted: lets the user cancel, and closes itself when the worker
    /// completes.
    /// </summary>
    class PartWaitForm : Form
    {
        protected Label mMessageLabel;

        private Button mCancelButton;

        public PartWaitForm()
        {
            Text = "UM Converter";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(360, 110);

            mMessageLabel = new Label();
            mMessageLabel.Text = "Please wait, the model is being saved...";
            mMessageLabel.SetBounds(12, 12, 336, 20);
            Controls.Add(mMessageLabel);

            mCancelButton = new Button();
            mCancelButton.Text = "Cancel";
            mCancelButton.SetBounds(273, 75, 75, 23);
            mCancelButton.Click += new EventHandler(CancelButtonClick);
            Controls.Add(mCancelButton);
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            GlobalTools.CancelConvertWorker();
        }

        public virtual void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        public void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result can only be read when the work was neither cancelled nor failed.
            if (!e.Cancelled && e.Error == null && e.Result is int && (int)e.Result == 707)
            {
                GlobalTools.globalSaveFileDone = true;
            }
            Close();
        }
    }
}
