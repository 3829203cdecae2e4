/*
 * Stand-in for the CRM host's threaded progress dialog: a job of numbered stages whose work runs on a
 * worker thread while a modal window lists the stages with their messages, progress and outcome. The
 * work reports progress and completes stages by number; Cancel raises the cancel events and waits for
 * the work to finish. A stage the work completes with Cancel ends cancelled only after the user's
 * Cancel; otherwise its step failed and it stays unfinished. RunThread returns when the window closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Act.Shared.Windows.Forms
{
    public enum ThreadDisplayType
    {
        Standard
    }

    public enum ProgressDialogType
    {
        Standard
    }

    public enum ProgressUpdatePriority
    {
        Normal
    }

    public enum ThreadCompletionStatus
    {
        OK,
        Cancel
    }

    public enum ThreadStageStatus
    {
        NotStarted,
        Started,
        Started_Pending_Cancel,
        Completed_Success,
        Completed_Cancelled
    }

    public class CancelThreadedProgressEventArgs : EventArgs
    {
    }

    public class ThreadStageEventArgs : EventArgs
    {
    }

    public class ThreadStartEventArgs : EventArgs
    {
        internal ThreadStartEventArgs(ThreadStage stage, ThreadedActionBase baseThread)
        {
            Stage = stage;
            BaseThread = baseThread;
        }

        public ThreadStage Stage { get; private set; }

        public ThreadedActionBase BaseThread { get; private set; }
    }

    public delegate void ThreadStartHandler(object sender, ThreadStartEventArgs args);

    public delegate void ThreadHandler(object sender, ThreadStageEventArgs args);

    public delegate void CancelThreadedProgressHandler(object sender, CancelThreadedProgressEventArgs args);

    public class CancelProperties
    {
        public bool ShowCancel { get; set; }

        public bool AllowCancel { get; set; }
    }

    public class DisplayProperties
    {
        public string DefaultMessageText { get; set; }

        public int ProgressFrequency { get; set; }

        public bool ShowMessageText { get; set; }

        public bool ShowProgressBar { get; set; }

        public bool ShowProgressText { get; set; }
    }

    public class DialogDisplayProperties
    {
        public DialogDisplayProperties()
        {
            CancelProperties = new CancelProperties();
            DisplayProperties = new DisplayProperties();
        }

        public int NumVisibleStages { get; set; }

        public ThreadDisplayType ThreadDisplayType { get; set; }

        public CancelProperties CancelProperties { get; private set; }

        public int CancelWidth { get; set; }

        public bool CloseWhenFinished { get; set; }

        public int DialogWidth { get; set; }

        public DisplayProperties DisplayProperties { get; private set; }

        public int StatusTextWidth { get; set; }
    }

    public class ThreadEvents
    {
        public event ThreadHandler Canceled;

        public event CancelThreadedProgressHandler CancelThreadStage;

        internal void RaiseCancel(object sender)
        {
            if (CancelThreadStage != null)
                CancelThreadStage(sender, new CancelThreadedProgressEventArgs());
            if (Canceled != null)
                Canceled(sender, new ThreadStageEventArgs());
        }
    }

    public class ThreadStage
    {
        private readonly ThreadedActionBase owner;

        internal ThreadStage(ThreadedActionBase owner)
        {
            this.owner = owner;
            CancelProperties = new CancelProperties();
            PrimaryDisplayProperties = new DisplayProperties();
            DependentStage = -1;
        }

        public event ThreadStartHandler DoWork;

        public int DependentStage { get; set; }

        public CancelProperties CancelProperties { get; private set; }

        public bool HasSecondaryTasks { get; set; }

        public DisplayProperties PrimaryDisplayProperties { get; private set; }

        public bool ShowThreadStageIcon { get; set; }

        public bool ShowThreadStageText { get; set; }

        public bool SpawnOwnThread { get; set; }

        public int TotalPrimaryItems { get; set; }

        public ThreadStageStatus ThreadStageStatus { get; internal set; }

        public object ReturnValue { get; set; }

        internal string Message { get; set; }

        internal int Progress { get; set; }

        internal bool Failed { get; set; }

        internal bool HasWork
        {
            get { return DoWork != null; }
        }

        /// <summary>Sets the message and progress (of TotalPrimaryItems) of the numbered stage.</summary>
        public void ReportProgress(ProgressUpdatePriority priority, int stage, int progress, string message)
        {
            ThreadStage target = owner.get_Stage(stage);
            target.Progress = progress;
            target.Message = message;
            if (target.ThreadStageStatus == ThreadStageStatus.NotStarted)
                target.ThreadStageStatus = ThreadStageStatus.Started;
            owner.ShowProgress();
        }

        /// <summary>Sets the message of the numbered stage.</summary>
        public void ReportProgress(ProgressUpdatePriority priority, int stage, string message, bool isError)
        {
            owner.get_Stage(stage).Message = message;
            owner.ShowProgress();
        }

        public void CompleteStage(int stage, ThreadCompletionStatus status)
        {
            ThreadStage target = owner.get_Stage(stage);
            if (status == ThreadCompletionStatus.OK)
                target.ThreadStageStatus = ThreadStageStatus.Completed_Success;
            else if (owner.Cancelled)
                target.ThreadStageStatus = ThreadStageStatus.Completed_Cancelled;
            else
                target.Failed = true;
            target.Progress = target.TotalPrimaryItems;
            owner.ShowProgress();
        }

        internal void Run()
        {
            ThreadStageStatus = ThreadStageStatus.Started;
            DoWork(this, new ThreadStartEventArgs(this, owner));
        }
    }

    public class ThreadedActionBase
    {
        private ThreadStage[] stages = new ThreadStage[0];
        private ProgressWindow window;

        public ThreadedActionBase()
        {
            ThreadParameters = new ArrayList();
            DialogDisplayProperties = new DialogDisplayProperties();
            Events = new ThreadEvents();
        }

        public ArrayList ThreadParameters { get; private set; }

        public DialogDisplayProperties DialogDisplayProperties { get; private set; }

        public ThreadEvents Events { get; private set; }

        internal bool Cancelled { get; private set; }

        public string DialogTitle { get; set; }

        public ProgressDialogType ProgressDialogType { get; set; }

        public int NumStages
        {
            get { return stages.Length; }
            set
            {
                stages = new ThreadStage[value];
                for (int i = 0; i < value; i++)
                    stages[i] = new ThreadStage(this);
            }
        }

        public ThreadStage get_Stage(int index)
        {
            return stages[index];
        }

        /// <summary>Shows the progress window over the owner and runs the stages' work; returns when the window closes.</summary>
        public void RunThread(Form owner)
        {
            using (window = new ProgressWindow(this))
            {
                window.Shown += delegate
                {
                    Thread worker = new Thread(() =>
                    {
                        try
                        {
                            foreach (ThreadStage stage in stages)
                                if (stage.HasWork)
                                    stage.Run();
                        }
                        catch (Exception ex)
                        {
                            // A stage whose work failed stays unfinished; the caller reads that from its status.
                            Console.Error.WriteLine(ex);
                        }
                        finally
                        {
                            window.BeginInvoke(new MethodInvoker(window.Finished));
                        }
                    });
                    worker.IsBackground = true;
                    worker.Start();
                };
                window.ShowDialog(owner);
            }
            window = null;
        }

        internal void ShowProgress()
        {
            ProgressWindow shown = window;
            if (shown != null && shown.IsHandleCreated)
                shown.BeginInvoke(new MethodInvoker(shown.UpdateStages));
        }

        internal void Cancel()
        {
            Cancelled = true;
            foreach (ThreadStage stage in stages)
                if (stage.ThreadStageStatus == ThreadStageStatus.Started)
                    stage.ThreadStageStatus = ThreadStageStatus.Started_Pending_Cancel;
            Events.RaiseCancel(this);
        }

        /// <summary>One line per stage (outcome and message) and a progress bar, with Cancel or Close below.</summary>
        private class ProgressWindow : Form
        {
            private readonly ThreadedActionBase action;
            private readonly Label[] lines;
            private readonly ProgressBar[] bars;
            private readonly Button button = new Button { AutoSize = true };
            private bool finished;

            internal ProgressWindow(ThreadedActionBase action)
            {
                this.action = action;
                Text = action.DialogTitle;
                Width = Math.Max(action.DialogDisplayProperties.DialogWidth, 300);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                ControlBox = false;
                AutoSize = true;

                TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
                lines = new Label[action.stages.Length];
                bars = new ProgressBar[action.stages.Length];
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = new Label { AutoSize = true, MaximumSize = new Size(Width - 140, 0), Text = action.DialogDisplayProperties.DisplayProperties.DefaultMessageText };
                    bars[i] = new ProgressBar { Width = 100, Height = 14 };
                    table.Controls.Add(lines[i]);
                    table.Controls.Add(bars[i]);
                }
                button.Text = "Cancel";
                button.Visible = action.DialogDisplayProperties.CancelProperties.ShowCancel;
                button.Enabled = action.DialogDisplayProperties.CancelProperties.AllowCancel;
                button.Click += OnButton;
                table.Controls.Add(button);
                Controls.Add(table);
            }

            internal void UpdateStages()
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    ThreadStage stage = action.stages[i];
                    string outcome = stage.ThreadStageStatus == ThreadStageStatus.Completed_Success ? "[OK] "
                        : stage.ThreadStageStatus == ThreadStageStatus.Completed_Cancelled ? "[--] " : stage.Failed ? "[X] " : "";
                    lines[i].Text = outcome + (stage.Message ?? action.DialogDisplayProperties.DisplayProperties.DefaultMessageText);
                    bars[i].Maximum = Math.Max(stage.TotalPrimaryItems, 1);
                    bars[i].Value = Math.Min(stage.Progress, bars[i].Maximum);
                }
            }

            /// <summary>The work has ended: close, or let the user read the outcome and close.</summary>
            internal void Finished()
            {
                finished = true;
                UpdateStages();
                if (action.DialogDisplayProperties.CloseWhenFinished)
                    Close();
                else
                {
                    button.Text = "Close";
                    button.Visible = button.Enabled = true;
                }
            }

            private void OnButton(object sender, EventArgs e)
            {
                if (finished)
                    Close();
                else
                {
                    button.Enabled = false;
                    action.Cancel();
                }
            }
        }
    }
}
