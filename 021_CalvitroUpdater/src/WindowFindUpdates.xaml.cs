/*
 * Runs IUpdater.SeekUpdates on a BackgroundWorker while the window is open and closes the window
 * when the search ends. The worker is created and started once, on the first Loaded event. When it
 * completes, its handlers are detached and Close is called. Closing while the worker is busy is
 * refused and turned into a cancellation request, which the updater sees through
 * CancellationPending, so the window then closes through the completion handler.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Updater 
  {
  /// <summary>
  /// Interaktionslogik für WindowFindUpdates.xaml
  /// </summary>
  internal partial class WindowFindUpdates : Window {
    private BackgroundWorker m_worker;
    private readonly IUpdater m_updater;

    public WindowFindUpdates(IUpdater updater)  {
      InitializeComponent();

      this.m_updater = updater;

      this.img_update.Source = new DrawingImage(FindResource("Update") as Drawing);

      Loaded += WindowFindUpdates_Loaded;
      }

    private void WindowFindUpdates_Loaded(object sender, RoutedEventArgs e) {
      if(this.m_worker == null) {
        this.m_worker = new BackgroundWorker();

        this.m_worker.WorkerReportsProgress = true;
        this.m_worker.WorkerSupportsCancellation = true;

        this.m_worker.DoWork += this.Worker_DoWork;
        this.m_worker.RunWorkerCompleted += this.Worker_RunWorkerCompleted;

        this.m_worker.RunWorkerAsync();
        }
      return;
      }

    /// <summary>
    /// Background-Aktion starten
    /// </summary>
    private void Worker_DoWork(object sender, DoWorkEventArgs e)  {
      this.m_updater.SeekUpdates(m_worker);
      }

    /// <summary>
    /// Aktion beendet
    /// </summary>
    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)  {
      m_worker.DoWork -= Worker_DoWork;
      m_worker.RunWorkerCompleted -= this.Worker_RunWorkerCompleted;

      Close();
      }

    protected override void OnClosing(CancelEventArgs e)  {
      if(this.m_worker != null) {
        if(this.m_worker.IsBusy) {
          // Once the worker has finished, IsBusy is false and e.Cancel stays unset, which lets the
          // Close from the completion handler go through.
          e.Cancel = true;
          this.tb_message.Text = Translator.Translate("Abbruch angefordert");
          }

        this.m_worker.CancelAsync();
        }

      base.OnClosing(e);
      }

    private void ButtonClose_Click(object sender, RoutedEventArgs e) {
      this.Close();
      }

    }
  }
