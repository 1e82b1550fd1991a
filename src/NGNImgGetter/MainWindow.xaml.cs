/*
 * Downloads a chosen number of images through NGHelper on a background worker and saves each into
 * a folder the user picks, showing progress in a bar and the outcome in a label. The folder comes
 * from the LatestSavePath setting when the window loads, or from a folder dialog when the path box
 * gets focus, and is kept in savePath. Window_Loaded wires up the worker once, before the button
 * can start it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ImageGrabberAPI;

namespace NGNImgGetter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read by the DoWork handler on the worker thread to build each file path.
        /// </summary>
        public string savePath = string.Empty;
        BackgroundWorker bw = new BackgroundWorker();

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrEmpty(Properties.Settings.Default.LatestSavePath))
                txtSavePath.Text = savePath = Properties.Settings.Default.LatestSavePath;

            CreateBackgroundWorker();
        }

        private void txtSavePath_GotFocus(object sender, RoutedEventArgs e)
        {
            var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                txtSavePath.Text = savePath = folderBrowser.SelectedPath;
        }

        private void CreateBackgroundWorker()
        {
            // ReportProgress throws unless WorkerReportsProgress is set first.
            bw.WorkerSupportsCancellation = bw.WorkerReportsProgress = true;

            // The worker is started from the UI thread, so this handler runs there and can set the
            // bar directly.
            bw.ProgressChanged += (s, a) => { pbLoad.Value = a.ProgressPercentage; };
            bw.DoWork += (s, a) =>
                {
                    var images = NGHelper.GetPhotoOfTheDayFromNationalGeographic((int)a.Argument);

                    for (int i = 0; i < images.Count; i++)
                    {
                        // For example, a savePath of C:\pics and a Tag of a.jpg give
                        // C:\pics\a.jpg.
                        string filename = savePath + "\\" + images[i].Tag;
                        images[i].Save(filename);
                        // Result ends as the last file saved. With 4 images, the progress reported
                        // is 0, 25, 50 and 75, and the completed handler sets 100.
                        a.Result = filename;
                        ((BackgroundWorker)s).ReportProgress((i * 100) / images.Count);

                        // The setting is saved after each image, so the folder is remembered even
                        // if a later save throws.
                        Properties.Settings.Default.LatestSavePath = savePath;
                        Properties.Settings.Default.Save();
                    } //for
                };

            bw.RunWorkerCompleted += (s, a) =>
                {
                    // An exception thrown inside DoWork arrives here as Error.
                    if (a.Error != null)
                    {
                        ShowErrorResult(a.Error.Message);
                        pbLoad.Value = 0;
                    }
                    else if (a.Cancelled)
                    {
                        ShowErrorResult(a.Result.ToString());
                        pbLoad.Value = 0;
                    }
                    else
                    {
                        // If no images came back, Result stays null, so the label is left as it
                        // was while the bar still goes to 100.
                        if (a.Result != null) ShowSuccessResult(a.Result.ToString());
                        pbLoad.Value = 100;
                    }
                };
        }

        private void btnSaveImageOfTheDay_Click(object sender, RoutedEventArgs e)
        {
            // The colon check admits only drive-qualified paths such as C:\pics. The parsed count
            // reaches DoWork as a.Argument.
            if (!string.IsNullOrWhiteSpace(savePath) && savePath.Contains(":") && !bw.IsBusy && int.TryParse(txtCount.Text, out int count))
                bw.RunWorkerAsync(count);
        }

        private void ShowErrorResult(string detailedError)
        {
            lblResult.Content = "Error! " + detailedError;
            lblResult.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
        }

        private void ShowSuccessResult(string savedFilename)
        {
            lblResult.Content = "Success! Saved as " + savedFilename;
            lblResult.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
        }

        private void lblResult_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(Properties.Settings.Default.LatestSavePath))
                System.Diagnostics.Process.Start(Properties.Settings.Default.LatestSavePath);
        }
    }
}
