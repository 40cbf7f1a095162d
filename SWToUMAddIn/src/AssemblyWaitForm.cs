using System.ComponentModel;
using System.Windows.Forms;

namespace SWToUMAddIn
{
    /// <summary>
    /// Shown while an assembly is converted: also shows the progress and the part being saved.
    /// </summary>
    class AssemblyWaitForm : PartWaitForm
    {
        private ProgressBar mProgressBar;

        public AssemblyWaitForm()
        {
            mProgressBar = new ProgressBar();
            mProgressBar.SetBounds(12, 40, 336, 23);
            Controls.Add(mProgressBar);
        }

        public override void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            mProgressBar.Value = e.ProgressPercentage;
            mMessageLabel.Text = GlobalTools.globalCurrentPartName + "  " + e.ProgressPercentage.ToString() + "%";
        }
    }
}
