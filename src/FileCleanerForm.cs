namespace CATScanner
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Media;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using CATScanner.Properties;

    /// <summary>
    /// Form for the cleaning of files, on top of the existing CATScanner files.
    /// </summary>
    public class FileCleanerForm : Form
    {
        private Button cleanButton;
        private ListBox selectedFiles;
        private TextBox log;
        private Label logLabel;
        private Label selectionLabel;
        private Button stopButton;

        private IContainer components = null;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileCleanerForm"/> class.
        /// </summary>
        public FileCleanerForm()
        {
            this.InitializeComponent();

            // Add the menu to the form.
            this.Menu = new MainMenu();

            // Add clean menu items.
            MenuItem[] cleanMenuItems = new[]
            {
                new MenuItem("Clean Directory", this.CleanDirectory),
                new MenuItem("Clean Individual Files", this.CleanIndividualFiles),
            };

            MenuItem[] helpMenuItems = new[]
            {
                new MenuItem("About", this.About),
                new MenuItem("Help", Common.Help),
            };

            // Add file menu with nested clean menu items.
            this.Menu.MenuItems.Add(new MenuItem("File", cleanMenuItems) { Name = "File" });
            this.Menu.MenuItems.Add(new MenuItem("Help",helpMenuItems));

            // These start empty so EnableDisableCleanButton and the loops can run before any
            // selection is made.
            this.FileNames = new List<string>();
            this.OutputLog = new List<string>();
            this.StopFlag = false;
            this.NeedsRestore = false;
            this.ErrorCount = 0;
            this.DirectoryPath = "";
            this.Running = false;
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.cleanButton = new Button();
            this.selectedFiles = new ListBox();
            this.log = new TextBox();
            this.logLabel = new Label();
            this.selectionLabel = new Label();
            this.stopButton = new Button();
            this.SuspendLayout();

            // cleanButton
            this.cleanButton.Enabled = false;
            this.cleanButton.Location = new Point(458, 71);
            this.cleanButton.Name = "cleanButton";
            this.cleanButton.Size = new Size(75, 23);
            this.cleanButton.TabIndex = 0;
            this.cleanButton.Text = "Clean";
            this.cleanButton.UseVisualStyleBackColor = true;
            this.cleanButton.Click += new EventHandler(this.cleanButton_Click);

            // selectedFiles
            this.selectedFiles.FormattingEnabled = true;
            this.selectedFiles.Location = new Point(12, 25);
            this.selectedFiles.Name = "selectedFiles";
            this.selectedFiles.SelectionMode = SelectionMode.None;
            this.selectedFiles.Size = new Size(413, 69);
            this.selectedFiles.TabIndex = 1;

            // log
            this.log.Location = new Point(12, 139);
            this.log.MaximumSize = new Size(413, 111);
            this.log.MinimumSize = new Size(413, 111);
            this.log.Multiline = true;
            this.log.Name = "log";
            this.log.ReadOnly = true;
            this.log.ScrollBars = ScrollBars.Both;
            this.log.Size = new Size(413, 111);
            this.log.TabIndex = 2;
            this.log.TextChanged += new EventHandler(this.log_TextChanged);

            // logLabel
            this.logLabel.AutoSize = true;
            this.logLabel.Location = new Point(9, 123);
            this.logLabel.Name = "logLabel";
            this.logLabel.Size = new Size(60, 13);
            this.logLabel.TabIndex = 3;
            this.logLabel.Text = "Output Log";

            // selectionLabel
            this.selectionLabel.AutoSize = true;
            this.selectionLabel.Location = new Point(12, 9);
            this.selectionLabel.Name = "selectionLabel";
            this.selectionLabel.Size = new Size(70, 13);
            this.selectionLabel.TabIndex = 4;
            this.selectionLabel.Text = "Files to Clean";

            // stopButton
            this.stopButton.Enabled = false;
            this.stopButton.Location = new Point(458, 25);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new Size(75, 23);
            this.stopButton.TabIndex = 5;
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new EventHandler(this.stopButton_Click);

            // FileCleanerForm
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(555, 292);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.selectionLabel);
            this.Controls.Add(this.logLabel);
            this.Controls.Add(this.log);
            this.Controls.Add(this.selectedFiles);
            this.Controls.Add(this.cleanButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximumSize = new Size(561, 320);
            this.MinimumSize = new Size(561, 320);
            this.Name = "FileCleanerForm";
            this.ShowIcon = false;
            this.Text = "File Cleaner";
            this.FormClosing += new FormClosingEventHandler(this.FileCleanerForm_Close);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.ShowIcon = false;
            this.MaximizeBox = false;
        }

        /// <summary>
        /// Alert user that cleaning cannot be closed while running. 
        /// </summary>
        #region Events
        private void FileCleanerForm_Close(object sender, FormClosingEventArgs e)
        {
            // Clean blocks the UI thread but pumps messages through DoEvents, so a close can
            // arrive mid-run. Closing then would leave files half cleaned with backups in place.
            if (this.Running)
            {
                MessageBox.Show("Cannot exit while a cleaning is in progress.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Displays an alert about info
        /// </summary>
        private void About(object sender, System.EventArgs e)
        {
            string about = "CAT Scanner - File Cleaner" + "\r\n" +
                "Version 1.0" + "\r\n" +
                "Alex Doe" + "\r\n" + "\r\n" +
                "Select individual files or entire directories to clean. Files are first backed up in a backup folder. Afterwards, all non-ASCII characters are removed from the orignal files." + "\r\n" + "\r\n" +
                "Commissioned by Dr. Jordan Sample and Casey Example";

            MessageBox.Show(about, "About");
        }
        #endregion

        /// <summary>
        /// Gets the File Names.
        /// </summary>
        private List<string> FileNames { get; set; }

        /// <summary>
        /// Gets the Output Log.
        /// </summary>
        private List<string> OutputLog { get; set; }

        /// <summary>
        /// Gets a value indicating whether the Stop Flag is activate or not
        /// </summary>
        private bool StopFlag { get; set; }

        /// <summary>
        /// Gets a value indicating whether the Clean needs to restore contents or not.
        /// </summary>
        private bool NeedsRestore { get; set; }
        
        /// <summary>
        /// Gets or sets the Error Count.
        /// </summary>
        private int ErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the Directory by Path.
        /// </summary>
        private string DirectoryPath { get; set; }

        /// <summary>
        /// Gets a value indicating whether the cleaning is running.
        /// </summary>
        private bool Running { get; set; }

        /// <summary>
        /// Allows the user to select a directory to clean.
        /// </summary>
        private void CleanDirectory(object sender, EventArgs e)
        {
            // Reset the selected files
            this.ResetSelectedFiles();

            // Add folder selection dialog.
            FolderBrowserDialog folder = new FolderBrowserDialog();

            // Check if directory exists, navigate to it.
            if (this.DirectoryPath != string.Empty && Directory.Exists(this.DirectoryPath))
            {
                folder.SelectedPath = this.DirectoryPath;
            }

            // Open dialog into selection of files to clean.
            DialogResult result = folder.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                    // Set path to selected directory.
                    string selectedDirPath = folder.SelectedPath;
                    this.DirectoryPath = selectedDirPath;

                    // Get only text files to be cleaned.
                    this.FileNames = Directory.GetFiles(selectedDirPath).Where(c => c.EndsWith(".txt")).ToList();
                    this.selectedFiles.Items.AddRange(this.FileNames.ToArray());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not open directory because " + ex);
                }
            }

            this.EnableDisableCleanButton();
        }

        /// <summary>
        /// Allows the user to select individual text files.
        /// </summary>
        private void CleanIndividualFiles(object sender, EventArgs e)
        {
             // Reset the selected files
            this.ResetSelectedFiles();

            // Create dialog into which user could select files to clean.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.AddExtension = true;
            dialog.Multiselect = true;
            dialog.Filter = "txt files (*.txt)|*.txt";

            // Open the file selection dialog.
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                    // Get selected files, and add to files to clean.
                    Stream stream = dialog.OpenFile();
                    if (stream != null)
                    {
                        this.FileNames = dialog.FileNames.ToList();
                        this.selectedFiles.Items.AddRange(this.FileNames.ToArray());
                    }

                    // Close the opened file.
                    stream.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not open file because " + ex);
                }
            }

            this.EnableDisableCleanButton();
        }

        /// <summary>
        /// Clean files
        /// </summary>
        private void Clean()
        {
            this.cleanButton.Enabled = false;
            this.stopButton.Enabled = true;
            // The File menu is looked up by the Name set in the constructor. Disabling it stops a
            // new selection from replacing FileNames mid-run.
            this.Menu.MenuItems["File"].Enabled = false;
            this.log.Text = string.Empty;
            this.ErrorCount = 0;
            this.Running = true;

            // Say starting...
            this.WriteLine("Starting Clean...");

            // Backup files.
            this.BackupFiles();

            // Cleaning starts only if every backup succeeded. Otherwise the originals are
            // untouched and Abort only reports.
            if (this.ErrorCount == 0)
            {
                // Clean the files.
                if (!this.StopFlag)
                {
                    this.CleanFiles();
                }

                if (!this.StopFlag)
                {
                    // Reset selected files.
                    this.ResetSelectedFiles();
                    // Clearing the selection leaves nothing to clean, so the Clean button stays
                    // disabled until a new selection is made.
                    this.stopButton.Enabled = false;

                    // Finish the clean.
                    this.CompleteClean();
                }
                else
                {
                    // Stop the clean.
                    this.Stop();
                }
            }
            else
            {
                // Abort the clean.
                this.Abort();
            }

            // These run on every path (complete, stop or abort), so the File menu is usable again
            // and closing is allowed.
            this.Menu.MenuItems["File"].Enabled = true;
            this.stopButton.Enabled = false; 
            this.Running = false;
        }

        /// <summary>
        /// Aborts the cleaning process if error occurs.
        /// </summary>
        private void Abort()
        {
            // Reset selected files.
            this.ResetSelectedFiles();

            // Alert user.
            this.WriteLine("Clean aborted because not all files could be backed up." + "\r\n");
        }

        /// <summary>
        /// Stops the cleaning process.
        /// </summary>
        private void Stop()
        {
            // Log that cleaning is stopping.
            this.WriteLine("Stopping the active cleaning.");

            // Reset the restore state to original.
            this.ErrorCount = 0;
            this.RestoreOriginalState();

            // Clean up UI.
            this.ResetSelectedFiles();

            // If no errors, cleaning was successful, otherwise log the error count.
            if (this.ErrorCount == 0)
            {
                this.WriteLine("Cleaning Successfully Stopped.");
            }
            else
            {
                this.WriteLine("Cleaning stopped, but experienced " + this.ErrorCount + " errors. See log for details.");
            }

            // Reset the Stop Flag.
            this.StopFlag = false;
        }

        /// <summary>
        /// Finishes the cleaning process.
        /// </summary>
        private void CompleteClean()
        {
            // If no errors, cleaning was successful, otherwise log the error count.
            if (this.ErrorCount == 0)
            {
                this.WriteLine("Clean Complete!" + "\r\n");
            }
            else
            {
                this.WriteLine("Clean finshed, but experienced " + this.ErrorCount + " errors. See log for details.");
            }

            SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Checks if the cleaning button should be enabled or disabled.
        /// </summary>
        private void EnableDisableCleanButton()
        {
            // Clean is enabled only when at least one file is selected. An empty folder leaves it
            // disabled.
            if (this.FileNames.Any())
            {
                this.cleanButton.Enabled = true;
            }
            else
            {
                this.cleanButton.Enabled = false;
            }
        }

        /// <summary>
        /// Rolls back the state of the current cleaning selection.
        /// </summary>
        private void RestoreOriginalState()
        {
            // Alert the user that files are being restored.
            this.WriteLine("Resetting files to original state...");

            // Copy backup files over the cleaned files. 
            if (this.NeedsRestore)
            {
                foreach (string fileName in this.FileNames)
                {
                    string directory = Path.GetDirectoryName(fileName);
                    string backupDir = Path.Combine(directory, "Backup");
                    string selectedFileName = Path.GetFileNameWithoutExtension(fileName);

                    this.WriteLine("Restoring " + selectedFileName + "...");

                    // Try to copy backup versions of selected files back to original directory.
                    try
                    {
                        // The name must mirror BackupFiles: "notes.txt" in C:\d is restored from
                        // C:\d\Backup\notes.old.txt. It overwrites the cleaned file.
                        File.Copy(Path.Combine(backupDir, selectedFileName + ".old.txt"), Path.Combine(directory, selectedFileName + ".txt"), true);
                    }
                    catch (FileNotFoundException)
                    {
                        // These cases are logged and counted instead of thrown. A non-zero
                        // count after the loop keeps the backup folders on disk.
                        this.Error("Backup file not found.");
                    }
                    catch (DirectoryNotFoundException)
                    {
                        this.Error("Backup folder not found.");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        this.Error("Access denied.");
                    }
                    catch (IOException)
                    {
                        this.Error("File in use.");
                    }
                }
            }

            // Delete the backup folders.
            if (this.ErrorCount == 0)
            {
                this.WriteLine("Deleting Backup Folder...");
                foreach (string fileName in this.FileNames)
                {
                    string directory = Path.GetDirectoryName(fileName);
                    string backupDir = Path.Combine(directory, "Backup");

                    if (Directory.Exists(backupDir))
                    {
                        // Files from one folder share a single Backup folder. It is removed on the
                        // first file, and Exists is false for the rest.
                        Directory.Delete(backupDir, true);
                    }
                }
            }
        }

        /// <summary>
        /// Resets selected files in files to be cleaned.
        /// </summary>
        private void ResetSelectedFiles()
        {
            // A new list is assigned instead of clearing the old one, so any list produced by a
            // dialog is never changed in place.
            this.FileNames = new List<string>();
            this.selectedFiles.Items.Clear();
            this.EnableDisableCleanButton();
        }

        /// <summary>
        /// Allows user to write a line in log.
        /// </summary>
        private void WriteLine(string line)
        {
            // The log never starts with a blank line; each entry after the first goes on its own
            // line.
            if (this.log.Text != string.Empty)
            {
                this.log.Text += "\r\n";
            }

            this.log.Text += line;
        }

        /// <summary>
        /// Completes the line for a successful file.
        /// </summary>
        private void FinishLine()
        {
            // This is appended to the line written by WriteLine, giving "Cleaning a.txt... DONE".
            this.log.Text += " DONE";
        }

        /// <summary>
        /// Writes an error message to the output log.
        /// </summary>
        /// <param name="errorMessage">
        /// The error message to be written.
        /// </param>
        private void Error(string errorMessage)
        {
            // This is appended to the current line without a line break, so the error follows the
            // file's "...", for example "Backing Up a.txt...ERROR - File not found.".
            this.log.Text += "ERROR - " + errorMessage;

            // Increment error counter.
            this.ErrorCount++;
        }

        /// <summary>
        /// Backs up all selected files.
        /// </summary>
        private void BackupFiles()
        {
            // Create a backup copy of selected files.
            foreach (string fileName in this.FileNames)
            {
                // Continue cleaning unless stop flag is set.
                if (!this.StopFlag && this.ErrorCount == 0)
                {
                    this.WriteLine("Backing Up " + Path.GetFileName(fileName) + "...");
                    // The UI is pumped here for the same reason as in CleanFiles: without it the
                    // Stop button could never set StopFlag during the backup loop.
                    Application.DoEvents();

                    try
                    {
                        // Get the file directory.
                        string directory = Path.GetDirectoryName(fileName);
                        string backupDir = Path.Combine(directory, "Backup");

                        // Create the backup folder if doesn't exist.
                        if (!Directory.Exists(backupDir))
                        {
                            Directory.CreateDirectory(backupDir);
                        }

                        // Create backup directory path.
                        string backupFile = Path.GetFileNameWithoutExtension(fileName) + ".old.txt";
                        string backupFilePath = Path.Combine(backupDir, backupFile);

                        // Copy file to back up directory.
                        File.Copy(fileName, backupFilePath, true);

                        // Finish the message.
                        this.FinishLine();
                    }
                    catch (FileNotFoundException)
                    {
                        this.Error("File not found.");
                    }
                    catch (DirectoryNotFoundException)
                    {
                        this.Error("Folder not found.");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        this.Error("Access denied.");
                    }
                    catch (IOException)
                    {
                        this.Error("File in use.");
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Cleans the individual files.
        /// </summary>
        private void CleanFiles()
        {
            // Clean each selected file.
            foreach (string fileName in this.FileNames)
            {
                // Continue cleaning unless stop flag is set.
                if (!this.StopFlag)
                {
                    this.WriteLine("Cleaning " + Path.GetFileName(fileName) + "...");
                    // The clean runs on the UI thread. DoEvents is what lets a Stop click (and a
                    // close attempt) be handled between files, so StopFlag can only change at
                    // these points.
                    Application.DoEvents();

                    try
                    {
                        // Clean file.
                        string textToClean = File.ReadAllText(fileName);
                        char MinASCIIVal = (char)0;
                        char MaxASCIIVal = (char)127;
                        // Keeps only chars 1 through 126, so NUL and DEL are dropped along with
                        // every non-ASCII char and CR/LF/tab survive. For example "héllo\r\n"
                        // becomes "hllo\r\n".
                        string cleanedText = new string(textToClean.Where(c => c > MinASCIIVal && c < MaxASCIIVal).ToArray());
                        // The text is already pure ASCII at this point, so the ASCII encoding
                        // writes one byte per char and never substitutes '?'.
                        File.WriteAllText(fileName, cleanedText, Encoding.ASCII);

                        // Finish the message.
                        this.FinishLine();
                    }
                    catch (FileNotFoundException)
                    {
                        this.Error("File not found.");
                    }
                    catch (DirectoryNotFoundException)
                    {
                        this.Error("Folder not found.");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        this.Error("Access denied.");
                    }
                    catch (IOException)
                    {
                        this.Error("File in use.");
                    }
                }
                else
                {
                    break;
                }
            }

            // A restore is requested whenever the stop lands during cleaning, also while the
            // last file was being cleaned. A stop during the backup phase never gets here and
            // leaves this false, so Stop only deletes backup folders and copies nothing back.
            if (this.StopFlag)
            {
                this.NeedsRestore = true;
            }
        }

        /// <summary>
        /// Alerts the user that a stop is about to happen.
        /// </summary>
        #region User Input Events
        private void stopButton_Click(object sender, EventArgs e)
        {
            // Disable stop button.
            this.stopButton.Enabled = false;

            // Confirm stop and set stop flag to true.
            DialogResult result = MessageBox.Show("Are you sure you want to stop cleaning these files? If you stop, backups will be restored to all cleaned files.", "Confirm Stop", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                this.StopFlag = true;
                // Cleared here so that only CleanFiles decides whether originals were touched. A
                // stop during backup then skips the copy-back.
                this.NeedsRestore = false;
            }
            else
            {
                // Enable stop button.
                this.stopButton.Enabled = true;
            }
        }

        private void log_TextChanged(object sender, EventArgs e)
        {
            this.ScrollToBottom();
        }

        private void ScrollToBottom()
        {
            // Placing the caret at the end and scrolling keeps the newest log line visible.
            // Refresh repaints at once because the UI thread is busy cleaning.
            this.log.SelectionStart = this.log.Text.Length;
            this.log.SelectionLength = 0;
            this.log.ScrollToCaret();
            this.log.Refresh();
        }
        #endregion

        /// <summary>
        /// Clean the directory.
        /// </summary>
        private void cleanButton_Click(object sender, EventArgs e)
        {
            this.Clean();
        }
    }
}
