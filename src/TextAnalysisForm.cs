/*
 * A Windows Forms window selects .txt files and .dict dictionary files, then writes one CSV row
 * per selected text file. On Load, LoadSettings picks the dictionary folder,
 * CheckDictionaryDirectory may create it and install the embedded defaults, and LoadDictionaries
 * fills the checked list with CATDictionary objects. The File menu fills FileNames and the file
 * list, which enables Analyze. Analyze asks for a save path, builds rows in AnalysisResults from
 * the checked dictionaries, then writes the CSV. Everything runs on the UI thread.
 * Application.DoEvents in the file loop lets the Stop button set StopFlag, and the loop checks
 * that flag before each file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using CATScanner.Properties;

namespace CATScanner
{
    /// <summary>
    /// The Computer-Aided Text Analysis tool.
    /// </summary>
    public class TextAnalysisForm : Form
    {
        private System.Windows.Forms.Button analyzeButton;
        private System.Windows.Forms.ListBox selectedFiles;
        private System.Windows.Forms.TextBox log;
        private System.Windows.Forms.Label logLabel;
        private System.Windows.Forms.Label selectionLabel;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.CheckedListBox dictionarySelectionBox;
        private System.Windows.Forms.Label dictionaryLabel;
        private System.Windows.Forms.Button refreshButton;
        /// <summary>
        /// Designer container, released by Dispose when the form is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Full paths of the files to analyze. Each selection handler and ResetSelectedFiles
        /// replace the list rather than clearing it. EnableDisableAnalysisButton reads it to decide
        /// whether Analyze is enabled.
        /// </summary>
        private List<string> FileNames;
        private List<string> DictionaryNames;
        private List<string> OutputLog;
        /// <summary>
        /// Set only by stopButton_Click and read by the file loop and by Analyze. Stop clears it so
        /// the next run does not end at once.
        /// </summary>
        private bool StopFlag;
        /// <summary>
        /// Reset at the start of each run and raised by Error. Stop and CompleteAnalysis report it,
        /// so CSV write failures are counted too.
        /// </summary>
        private int ErrorCount;
        /// <summary>
        /// Last folder chosen for analysis, used as the starting folder of the next folder dialog.
        /// </summary>
        private string DirectoryPath;
        /// <summary>
        /// True from an accepted save dialog until Analyze returns. TextAnalysisForm_Close refuses
        /// to close while it is set.
        /// </summary>
        private bool Running;
        /// <summary>
        /// Folder scanned for .dict files. It is saved to settings only by SetDictionaryDirectory,
        /// and only when the folder exists.
        /// </summary>
        private string DictionaryDirectory;
        private List<CATOutputLine> AnalysisResults;
        private const int CommonWordCount = 3;

        /// <summary>
        /// Prefix of the embedded resource names. A resource is named this prefix, a dot, then the
        /// file name.
        /// </summary>
        public const string DictionaryFolder = "CATScanner.Dictionaries";
        /// <summary>
        /// Written only by GenerateTemplateDictionary. InstallDefaultDictionaries and
        /// MissingDictionaries skip it.
        /// </summary>
        public const string TemplateDictionary = "CATScannerDictionaryTemplate.dict";

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the individual components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.analyzeButton = new System.Windows.Forms.Button();
            this.selectedFiles = new System.Windows.Forms.ListBox();
            this.log = new System.Windows.Forms.TextBox();
            this.logLabel = new System.Windows.Forms.Label();
            this.selectionLabel = new System.Windows.Forms.Label();
            this.stopButton = new System.Windows.Forms.Button();
            this.dictionarySelectionBox = new System.Windows.Forms.CheckedListBox();
            this.dictionaryLabel = new System.Windows.Forms.Label();
            this.refreshButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // analyzeButton
            // 
            this.analyzeButton.Enabled = false;
            this.analyzeButton.Location = new System.Drawing.Point(458, 71);
            this.analyzeButton.Name = "analyzeButton";
            this.analyzeButton.Size = new System.Drawing.Size(75, 23);
            this.analyzeButton.TabIndex = 0;
            this.analyzeButton.Text = "Analyze";
            this.analyzeButton.UseVisualStyleBackColor = true;
            this.analyzeButton.Click += new System.EventHandler(this.analyzeButton_Click);
            // 
            // selectedFiles
            // 
            this.selectedFiles.FormattingEnabled = true;
            this.selectedFiles.Location = new System.Drawing.Point(12, 25);
            this.selectedFiles.Name = "selectedFiles";
            this.selectedFiles.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.selectedFiles.Size = new System.Drawing.Size(413, 69);
            this.selectedFiles.TabIndex = 1;
            // 
            // log
            // 
            this.log.Location = new System.Drawing.Point(12, 283);
            this.log.MaximumSize = new System.Drawing.Size(413, 111);
            this.log.MinimumSize = new System.Drawing.Size(413, 111);
            this.log.Multiline = true;
            this.log.Name = "log";
            this.log.ReadOnly = true;
            this.log.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.log.Size = new System.Drawing.Size(413, 111);
            this.log.TabIndex = 2;
            this.log.TextChanged += new System.EventHandler(this.log_TextChanged);
            // 
            // logLabel
            // 
            this.logLabel.AutoSize = true;
            this.logLabel.Location = new System.Drawing.Point(12, 267);
            this.logLabel.Name = "logLabel";
            this.logLabel.Size = new System.Drawing.Size(60, 13);
            this.logLabel.TabIndex = 3;
            this.logLabel.Text = "Output Log";
            // 
            // selectionLabel
            // 
            this.selectionLabel.AutoSize = true;
            this.selectionLabel.Location = new System.Drawing.Point(12, 9);
            this.selectionLabel.Name = "selectionLabel";
            this.selectionLabel.Size = new System.Drawing.Size(62, 13);
            this.selectionLabel.TabIndex = 4;
            this.selectionLabel.Text = "Files to Use";
            // 
            // stopButton
            // 
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(458, 25);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(75, 23);
            this.stopButton.TabIndex = 5;
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // dictionarySelectionBox
            // 
            this.dictionarySelectionBox.FormattingEnabled = true;
            this.dictionarySelectionBox.Location = new System.Drawing.Point(12, 139);
            this.dictionarySelectionBox.Name = "dictionarySelectionBox";
            this.dictionarySelectionBox.Size = new System.Drawing.Size(413, 94);
            this.dictionarySelectionBox.TabIndex = 6;
            this.dictionarySelectionBox.CheckOnClick = true;

            // 
            // dictionaryLabel
            // 
            this.dictionaryLabel.AutoSize = true;
            this.dictionaryLabel.Location = new System.Drawing.Point(12, 123);
            this.dictionaryLabel.Name = "dictionaryLabel";
            this.dictionaryLabel.Size = new System.Drawing.Size(96, 13);
            this.dictionaryLabel.TabIndex = 7;
            this.dictionaryLabel.Text = "Dictionaries to Use";
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(458, 139);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 94);
            this.refreshButton.TabIndex = 8;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // TextAnalysisForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.MaximumSize = new System.Drawing.Size(566, 460);
            this.MinimumSize = new System.Drawing.Size(566, 460);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.dictionaryLabel);
            this.Controls.Add(this.dictionarySelectionBox);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.selectionLabel);
            this.Controls.Add(this.logLabel);
            this.Controls.Add(this.log);
            this.Controls.Add(this.selectedFiles);
            this.Controls.Add(this.analyzeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "TextAnalysisForm";
            this.ShowIcon = false;
            this.Text = "Computer-Aided Text Analysis";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextAnalysisForm_Close);
            this.Load += new System.EventHandler(this.TextAnalysisForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.ShowIcon = false;

            this.MaximizeBox = false;
        }

        /// <summary>
        /// Constructor - setup the GUI
        /// </summary>
        public TextAnalysisForm()
        {
            // Controls must exist before the menu and state below are set up. The Load event that
            // calls LoadSettings fires later, when the form is shown.
            InitializeComponent(); // generates a form
            this.Menu = new MainMenu();
            // Name "File" is the key Analyze uses with MenuItems["File"] to turn this menu off
            // during a run. Renaming it would make that lookup return null.
            this.Menu.MenuItems.Add(new MenuItem("File", new[] {new MenuItem("Analyze from Directory", new EventHandler(AnalyzeFromDirectory)),
                                                                new MenuItem("Analyze from Individual Files", new EventHandler(AnalyzeFromIndividualFiles))}) {
                                                                Name = "File"});

            // Dictionary commands all act on DictionaryDirectory or on the dictionary list.
            this.Menu.MenuItems.Add(new MenuItem("Dictionaries", new[] {new MenuItem("Set Dictionary Folder", new EventHandler(SetDictionaryDirectory)),
                                                                        new MenuItem("Generate Template Dictionary", new EventHandler(GenerateTemplateDictionary)),
                                                                        new MenuItem("Edit Dictionary File", new EventHandler(EditDictionary)),
                                                                        new MenuItem("Get Additional Dictionaries", new EventHandler(GetAdditionalDictionaries))}) {
                                                                        Name = "Dictionaries"});

            this.Menu.MenuItems.Add(new MenuItem("Help", new[]{new MenuItem("About", new EventHandler(About)),
                                                               new MenuItem("Help", new EventHandler(Common.Help))}) {
                                                               Name = "Help"});
            // State starts empty. An empty DirectoryPath or DictionaryDirectory means no folder
            // has been chosen yet.
            this.FileNames = new List<string>();
            this.DictionaryNames = new List<string>();
            this.OutputLog = new List<string>();
            this.StopFlag = false;
            this.ErrorCount = 0;
            this.DirectoryPath = string.Empty;
            this.Running = false;
            this.DictionaryDirectory = string.Empty;
            this.AnalysisResults = new List<CATOutputLine>();
        }

        private void GetAdditionalDictionaries(object sender, EventArgs e)
        {
            // Hands an address to Process.Start, which opens it with the system's default handler.
            Process.Start("http://www.dictionaries.example/CATScanner/index.php");
        }

        private void GenerateTemplateDictionary(object sender, EventArgs e)
        {
            var assembly = GetType().Assembly;
            // File.Create overwrites any template already in the folder, so local edits to it are
            // replaced.
            var dictionarySavePath = Path.Combine(DictionaryDirectory, TemplateDictionary);
            try
            {
                // Resource name is built the same way InstallDefaultDictionaries strips it. Any
                // failure, such as a missing folder, ends in the message box below.
                using (var dictionaryFileStream = assembly.GetManifestResourceStream(DictionaryFolder + "." + TemplateDictionary))
                using (var fileStream = File.Create(dictionarySavePath))
                {
                    dictionaryFileStream.CopyTo(fileStream);
                    dictionaryFileStream.Position = fileStream.Position = 0;
                    fileStream.Flush();
                    fileStream.Close();
                    dictionaryFileStream.Close();
                }
                // Template ends in .dict, so reloading adds it to the checked list.
                LoadDictionaries();
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error: Could not generate template dictionary because " + exception);
            }
        }

        private void EditDictionary(object sender, EventArgs e)
        {
            // Uses the highlighted row, not the checked ones. With CheckOnClick, clicking a row
            // both highlights it and toggles its check.
            var selectedDictionary = (CATDictionary)dictionarySelectionBox.SelectedItem;
            if (selectedDictionary != null)
            {
                // Configure the process using the StartInfo properties
                Process open = new Process();
                open.StartInfo.FileName = "notepad.exe";
                // Passes the dictionary's file path to Notepad as its command-line argument.
                open.StartInfo.Arguments = selectedDictionary.Path;
                open.Start();
            }
            else
            {
                MessageBox.Show("Cannot edit dictionary beacuse no dictionary is selected.");
            }
        }

        /// <summary>
        /// Loads user settings. If they are empty or default, the settings will be updated.
        /// </summary>
        private void LoadSettings()
        {
            // An empty setting means no folder was saved. The fallback is CATScanner\Dictionaries
            // under the user's Personal (Documents) folder.
            DictionaryDirectory = Settings.Default.DictionaryDirectory;
            if (DictionaryDirectory == string.Empty)
            {
                DictionaryDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "CATScanner", "Dictionaries");
            }
            // May prompt to create the folder and install defaults. It then loads the dictionary
            // list.
            CheckDictionaryDirectory();
        }

        private void LoadDictionaries()
        {
            // When the folder does not exist, nothing changes and the list keeps its earlier
            // items.
            if (Directory.Exists(DictionaryDirectory))
            {
                // Clearing drops every check mark. refreshButton_Click restores them by
                // VariableName.
                dictionarySelectionBox.Items.Clear();
                // Takes top-level files only. string.EndsWith is case-sensitive here, so "A.DICT"
                // is skipped.
                var dictionaryFileNames = Directory.GetFiles(DictionaryDirectory).Where(x => x.EndsWith(".dict")). // grab files that end in the extension.
                                                  ToList();
                var dictionaries = new List<CATDictionary>();
                var unableToLoadDictionaries = new List<string>();
                var invalidDictionaries = new List<string>();
                foreach (string filename in dictionaryFileNames)
                {
                    try
                    {
                        var dictionary = new CATDictionary(filename);
                        // The first file enumerated with a given VariableName is kept, and later
                        // ones are reported. For example, if a.dict and b.dict share VariableName
                        // X and a.dict comes first, only a.dict is listed.
                        if (dictionaries.Any(d => d.VariableName == dictionary.VariableName)) invalidDictionaries.Add(filename);
                        else dictionaries.Add(dictionary);
                    }
                    catch (InvalidDictionaryException)
                    {
                        // Only InvalidDictionaryException is caught. Any other exception from the
                        // constructor leaves this method.
                        unableToLoadDictionaries.Add(filename);
                    }
                }
                dictionarySelectionBox.Items.AddRange(dictionaries.ToArray());
                // Items are the CATDictionary objects themselves, shown by Title. EditDictionary,
                // the analysis and refresh cast them back.
                dictionarySelectionBox.DisplayMember = "Title";
                // Message stays empty, and no box is shown, when every file loaded without a
                // clash.
                var msg = string.Empty;
                if (unableToLoadDictionaries.Any())
                {
                    msg += "The following dictionaries are malformed:\n";
                    foreach (var badDictionary in unableToLoadDictionaries)
                    {
                        msg += "\n-" + badDictionary;
                    }
                    // When both kinds of problem occur, this adds two newlines, then the duplicate
                    // section adds two more before its heading.
                    if (invalidDictionaries.Any())
                    {
                        msg += "\n\n";
                    }
                }
                if (invalidDictionaries.Any())
                {
                    msg += "\n\nThe following dictionaries contain duplicate variable names:\n";
                    foreach (var badDictionary in invalidDictionaries)
                    {
                        msg += "\n-" + badDictionary;
                    }
                }
                if (msg != string.Empty)
                    MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// Create the dictionary folder if it does not exist. Install dictionaries.
        /// </summary>
        private void CheckDictionaryDirectory()
        {
            // Declining creation leaves the folder missing. Every later step then skips the
            // folder, and LoadDictionaries does nothing.
            if (!Directory.Exists(DictionaryDirectory))
            {
                var response = MessageBox.Show("The current dictionary folder does not exist.\n\nCurrent dictionary folder:\n" +
                    DictionaryDirectory + "\n\nCreate it now?",
                    "Create Dictionary Folder", MessageBoxButtons.YesNo);
                if (response == System.Windows.Forms.DialogResult.Yes)
                {
                    Directory.CreateDirectory(DictionaryDirectory);
                }
            }
            // Once the offer has been shown, this flag stops it being repeated, whatever the
            // answer was. SetDictionaryDirectory clears it for a new folder. This method does not
            // call Save.
            var installed = Settings.Default.DictionariesInstalled;
            // The defaults are offered only when the folder exists, so declining to create it skips
            // the offer until the folder is there.
            if (Directory.Exists(DictionaryDirectory) && MissingDictionaries(DictionaryDirectory) && !installed)
            {
                var response = MessageBox.Show("The current dictionary folder is missing some of the default dictionaries.\n\nCurrent dictionary folder:\n" +
                    DictionaryDirectory + "\n\nCreate default dictionaries now?",
                    "Create Default Dictionaries", MessageBoxButtons.YesNo);
                if (response == System.Windows.Forms.DialogResult.Yes)
                {
                    InstallDefaultDictionaries(DictionaryDirectory);
                }
                // Set even when the user answers No, so a refusal also suppresses later offers.
                Settings.Default.DictionariesInstalled = true;
            }
            // Runs whether or not the folder exists. LoadDictionaries returns without change when
            // it does not.
            LoadDictionaries();
        }

        /// <summary>
        /// Copies each embedded default dictionary into the folder. Files already present are left
        /// untouched, and the template is skipped.
        /// </summary>
        private void InstallDefaultDictionaries(string path)
        {
            var assembly = GetType().Assembly;
            // Filter and name stripping match MissingDictionaries, so both see the same set of
            // files.
            var resources = assembly.GetManifestResourceNames().Where(c => c.StartsWith(DictionaryFolder));
            foreach (var dictionaryFile in resources)
            {
                // For example, "CATScanner.Dictionaries.Foo.dict" becomes "Foo.dict".
                var nameOnly = dictionaryFile.Remove(0, (DictionaryFolder + ".").Length); // file name without folder hierarchy
                var dictionarySavePath = Path.Combine(path, nameOnly);
                if (!File.Exists(dictionarySavePath) && nameOnly != TemplateDictionary)
                {
                    var dictionaryFileStream = assembly.GetManifestResourceStream(dictionaryFile);
                    var fileStream = File.Create(dictionarySavePath);
                    dictionaryFileStream.CopyTo(fileStream); // install the dictionaries that came with the application into the dictionary path
                    dictionaryFileStream.Position = fileStream.Position = 0;
                    fileStream.Flush();
                    fileStream.Close();
                    dictionaryFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Returns true at the first embedded default, other than the template, that has no file of
        /// the same name in the path. With no matching resources, it returns false.
        /// </summary>
        private bool MissingDictionaries(string path)
        {
            var assembly = GetType().Assembly;
            var resources = assembly.GetManifestResourceNames().Where(c => c.StartsWith(DictionaryFolder));
            var missing = false;
            foreach (var dictionaryFile in resources)
            {
                var nameOnly = dictionaryFile.Remove(0, (DictionaryFolder + ".").Length); // file name without folder hierarchy
                var dictionarySavePath = Path.Combine(path, nameOnly);
                if (!File.Exists(dictionarySavePath) && nameOnly != TemplateDictionary)
                {
                    missing = true;
                    break;
                }
            }
            return missing;
        }

        /// <summary>
        /// Form load
        /// </summary>
        private void TextAnalysisForm_Load(object sender, EventArgs e)
        {
            // Runs once, when the form is first shown.
            LoadSettings();
        }

        /// <summary>
        /// Form close, stopping if necessary
        /// </summary>
        private void TextAnalysisForm_Close(object sender, FormClosingEventArgs e)
        {
            // Close requests during a run arrive only while DoEvents runs inside the analysis
            // loop.
            if (Running)
            {
                MessageBox.Show("Cannot exit while performing text analysis.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Choose the directory that dictionary files are stored in 
        /// </summary>
        private void SetDictionaryDirectory(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            // Opens the dialog at the current folder only when it still exists.
            if (DictionaryDirectory != string.Empty && Directory.Exists(DictionaryDirectory))
                folderBrowser.SelectedPath = DictionaryDirectory;
            var response = folderBrowser.ShowDialog(); // show the dialog box
            if (response == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Field takes the new folder before checking it. If creation is declined, the
                    // form uses it for this session but does not save it.
                    DictionaryDirectory = folderBrowser.SelectedPath;
                    // Clearing the flag makes CheckDictionaryDirectory offer the defaults for the
                    // new folder.
                    Settings.Default.DictionariesInstalled = false;
                    CheckDictionaryDirectory();
                    if (Directory.Exists(DictionaryDirectory)) // don't save if the directory couldn't be found
                    {
                        Settings.Default.DictionaryDirectory = DictionaryDirectory;
                        Settings.Default.Save();
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error: Could not select directory because " + exception);
                }
            }
        }

        /// <summary>
        /// The 'about' message for the system
        /// 
        /// Change this to modify the version number.
        /// </summary>
        private void About(object sender, EventArgs e)
        {
            // Builds the dialog text with \r\n line breaks.
            var msg = "CAT Scanner - Computer-Aided Text Analysis" + "\r\n" +
                           "Version 1.0" + "\r\n" +
                           "Alex Sample" + "\r\n" +
                           "\r\n" +
                           "Using desired dictionary files analyze one or more text files." +
                           " Select individual files or entire directories to analyze." +
                           " Mark the dictionaries that you want included in the analysis." +
                           " Resulting data is saved to a CSV file." + "\r\n" +
                           "\r\n" + "Commissioned by Dr. Pat Example and Robin Placeholder";
            MessageBox.Show(msg, "About");
        }

        /// <summary>
        /// Selects the text files of a directory for analysis.
        /// </summary>
        private void AnalyzeFromDirectory(object sender, EventArgs e)
        {
            // Selection is cleared before the dialog, so cancelling leaves no files and Analyze
            // disabled.
            ResetSelectedFiles();
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            if (DirectoryPath != string.Empty && Directory.Exists(DirectoryPath))
                folderBrowser.SelectedPath = DirectoryPath;
            var response = folderBrowser.ShowDialog();
            if (response == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    var path = folderBrowser.SelectedPath;
                    DirectoryPath = path;
                    // Takes top-level files only, by a case-sensitive ".txt" suffix.
                    FileNames = Directory.GetFiles(path).Where(x => x.EndsWith(".txt")).ToList(); // grab files that end in the extension.
                    selectedFiles.Items.AddRange(FileNames.ToArray());
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error: Could not open directory because " + exception);
                }
            }
            EnableDisableAnalysisButton();
        }

        private void AnalyzeFromIndividualFiles(object sender, EventArgs e)
        {
            // As with the folder command, the old selection is gone even if the dialog is
            // cancelled.
            ResetSelectedFiles();
            var fileDialog = new OpenFileDialog();
            fileDialog.AddExtension = true;
            fileDialog.Multiselect = true;
            fileDialog.Filter = "txt files (*.txt)|*.txt";
            var response = fileDialog.ShowDialog();
            if (response == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // OpenFile opens only the first chosen file. The stream just checks that it
                    // opens, then it is closed.
                    var fileStream = fileDialog.OpenFile();
                    if (fileStream != null)
                    {
                        // Every chosen name is kept, not only the one that was opened.
                        FileNames = fileDialog.FileNames.ToList();
                        selectedFiles.Items.AddRange(FileNames.ToArray());
                    }
                    fileStream.Close();
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error: Could not open file because " + exception);
                }
            }
            EnableDisableAnalysisButton();
        }

        /// <summary>
        /// Analyzes the selected files and saves the results
        /// </summary>
        private void Analyze()
        {
            // Cancelling the save dialog leaves all state unchanged.
            var saveDialog = new SaveFileDialog();
            saveDialog.AddExtension = true;

            saveDialog.Filter = "csv files (*.csv)|*.csv";
            var response = saveDialog.ShowDialog(); // show the dialog box
            if (response == System.Windows.Forms.DialogResult.OK)
            {
                analyzeButton.Enabled = false; // disable buttons
                stopButton.Enabled = true;
                // Disabling the File menu stops DoEvents from running a selection handler that
                // would replace FileNames mid-loop.
                this.Menu.MenuItems["File"].Enabled = false;
                log.Text = string.Empty; // reset log
                ErrorCount = 0; // reset error counter
                Running = true;
                WriteLine("Analyzing Files...");
                // Runs synchronously on the UI thread. Only DoEvents inside the loop lets other
                // events through.
                List<CATOutputLine> outputData = AnalyzeUsingSelectedFiles();
                // A stopped run discards its rows and writes no CSV.
                if (StopFlag == false)
                {
                    // Clearing the selection disables Analyze, so a new run needs a new file
                    // choice.
                    ResetSelectedFiles();
                    WriteCSVAnalysisFile(saveDialog.FileName, outputData);
                    stopButton.Enabled = false; // turn them back on
                    CompleteAnalysis();
                }
                else Stop();
                this.Menu.MenuItems["File"].Enabled = true;
                stopButton.Enabled = false; // turn them back on
                Running = false;
            }
        }

        /// <summary>
        /// Writes data to the output csv file.
        /// </summary>
        private void WriteCSVAnalysisFile(string path, List<CATOutputLine> data)
        {
            // Header is four fixed columns plus the WordsPerDictionary keys of the first row. Each
            // row then adds its own values in dictionary order. For example, keys Pos and Neg give
            // a header ending in ,"Pos","Neg", and a row ending in ,"3","1".
            var body = string.Empty;
            body += "\"Filename\",\"Index_Text\",\"Total_Words\",\"Total_Characters\"";
            // With no rows, the file holds only the four fixed header columns.
            if (data.Any())
            {
                foreach (var header in data[0].WordsPerDictionary.Keys)
                {
                    body += ",\"" + header + "\"";
                }
            }
            // Rows end with "\n" only, not "\r\n". Every field is wrapped in double quotes.
            body += "\n";
            foreach (var line in data)
            {
                body += "\"" + line.Name + "\",\"" + line.IndexText + "\",\"" + line.NumberOfWords + "\",\"" + line.NumberOfCharacters + "\"";
                foreach (var wordAmount in line.WordsPerDictionary.Values)
                {
                    body += ",\"" + wordAmount + "\"";
                }
                body += "\n";
                
            }
            try
            {
                // The whole CSV is built in memory first and written in one call. A locked or
                // read-only file is logged; other write errors reach the caller.
                File.WriteAllText(path, body);
            }
            catch (IOException)
            {
                // Logged errors add to ErrorCount, which CompleteAnalysis reports next.
                Error("Could not write to file. Check that the file is not currently in use.");
            }
            catch (UnauthorizedAccessException)
            {
                Error("Access denied. Could not write to file.");
            }
        }

        /// <summary>
        /// Initiate stopping of the analysis
        /// </summary>
        private void Stop()
        {
            // Clears the selection, reports the error count, then resets StopFlag for the next
            // run.
            WriteLine("Stopping the active word list generation.");
            ResetSelectedFiles();
            if (ErrorCount == 0) WriteLine("Successfully Stopped.");
            else WriteLine("Stopped, but experienced " + ErrorCount + " errors. See log for details.");
            StopFlag = false;
        }
        /// <summary>
        /// Method to execute post analysis
        /// </summary>
        private void CompleteAnalysis()
        {
            // Beeps after the message, whether or not errors occurred.
            if (ErrorCount == 0) WriteLine("Files succesfully analyzed!" + "\r\n");
            else WriteLine("Analysis finshed, but experienced " + ErrorCount + " errors. See log for details.");
            System.Media.SystemSounds.Beep.Play();
        }
        /// <summary>
        /// Enables the analysis button if there is at least one file to analyze.
        /// </summary>
        private void EnableDisableAnalysisButton()
        {
            // Only checks that FileNames has entries. Whether dictionaries are checked is not
            // considered.
            if (FileNames.Any())
            {
                analyzeButton.Enabled = true;
            }
            else
            {
                analyzeButton.Enabled = false;
            }
        }
        /// <summary>
        /// Resets the selected files list box and the list containing those file names.
        /// </summary>
        private void ResetSelectedFiles()
        {
            // Replaces the list, then updates the Analyze button to match the now-empty selection.
            FileNames = new List<string>();
            selectedFiles.Items.Clear();
            EnableDisableAnalysisButton();
        }
        /// <summary>
        /// Writes a new, unfinished log line.
        /// </summary>
        private void WriteLine(string line)
        {
            // Separator goes before each line except the first, so the log never starts with a
            // blank line.
            if (log.Text != string.Empty) log.Text += "\r\n";
            log.Text += line;
        }
        /// <summary>
        /// Finishes the current log line with ' DONE'
        /// </summary>
        private void FinishLine()
        {
            // Completes the last "Analyzing x..." line, giving "Analyzing x... DONE".
            log.Text += " DONE";
        }
        /// <summary>
        /// Writes a new, finsished error log line and increments the error count.
        /// </summary>
        private void Error(string errorMessage)
        {
            // Errors always begin a new line and are never followed by DONE.
            log.Text += "\r\n" + "ERROR - " + errorMessage;
            ErrorCount++;
        }
        /// <summary>
        /// Uses the files located in the selectedFiles list.
        /// </summary>
        private List<CATOutputLine> AnalyzeUsingSelectedFiles()
        {
            // Each run starts with a fresh result list.
            AnalysisResults = new List<CATOutputLine>();
            // The checked dictionaries are taken once, so every row has the header's columns even
            // if the checks change while DoEvents runs.
            var dictionaries = dictionarySelectionBox.CheckedItems.Cast<CATDictionary>().ToList();
            // A stop is noticed only between files or inside row construction, never in the middle
            // of reading a file.
            foreach (var filename in FileNames)
            {
                if (!StopFlag)
                {
                    WriteLine("Analyzing " + Path.GetFileName(filename) + "...");
                    // Also lets Stop clicks and close requests be handled during the run.
                    Application.DoEvents(); // lets the log appear while the files are being analyzed
                    try
                    {
                        var textData = File.ReadAllText(filename);
                        // Each selected file becomes one output row built from its path and the
                        // dictionaries checked when the run began. The text read on the line above
                        // is not handed on.
                        AnalysisResults.Add(new CATOutputLine(filename, dictionaries));
                        // A stop raised while the row was being built leaves the line without
                        // DONE.
                        if (!StopFlag) FinishLine();
                    }
                    catch (FileNotFoundException)
                    {
                        // A file that fails gets no row, so the CSV can have fewer rows than files
                        // selected.
                        Error("File not found.");
                    }
                    catch (DirectoryNotFoundException)
                    {
                        Error("Folder not found.");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Error("Access denied.");
                    }
                    catch (IOException)
                    {
                        // Must follow the two more specific catches above, because both derive
                        // from IOException.
                        Error("File in use.");
                    }
                }
                else break;
            }
            return AnalysisResults;
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // Disabled during the confirmation so it cannot be clicked twice. It is re-enabled if
            // the user answers No.
            stopButton.Enabled = false;
            DialogResult response = MessageBox.Show("Are you sure you want to stop text file analysis?", "Confirm Stop", MessageBoxButtons.YesNo);
            if (response == System.Windows.Forms.DialogResult.Yes)
            {
                StopFlag = true;
                // Also sets the static flag on CATOutputLine, so a row being built sees the
                // request.
                CATOutputLine.StopCreation = true;
            }
            else stopButton.Enabled = true;
        }

        private void log_TextChanged(object sender, EventArgs e)
        {
            // Every log change moves the view to the newest line.
            ScrollToBottom();
        }

        /// <summary>
        /// Scrolls to the bottom of the log window
        /// </summary>
        private void ScrollToBottom()
        {
            // Places the caret at the end, then scrolls to it.
            log.SelectionStart = log.Text.Length;
            log.SelectionLength = 0;
            log.ScrollToCaret();
            // Forces an immediate repaint, since the UI thread is busy during a run.
            log.Refresh();
        }
        private void analyzeButton_Click(object sender, EventArgs e)
        {
            Analyze();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            // LoadDictionaries replaces the items with new objects. Checks are therefore
            // remembered and restored by VariableName, not by reference.
            var checkedItems = dictionarySelectionBox.CheckedItems.Cast<CATDictionary>().ToList();
            LoadDictionaries();
            foreach (var checkedItem in checkedItems)
            {
                for (int i = 0; i < dictionarySelectionBox.Items.Count; i++ )
                {
                    // Dictionaries no longer in the folder simply find no match and stay dropped.
                    if (checkedItem.VariableName == ((CATDictionary)dictionarySelectionBox.Items[i]).VariableName)
                    {
                        dictionarySelectionBox.SetItemChecked(i, true);
                    }
                }
            }
        }
    }
}
