/*
 * Builds an inductive word list. The user selects .txt files, then Generate asks for a save path,
 * scans each file on the UI thread, and writes one per line every lowercased word that occurs at
 * least CommonWordCount times within a single file. Per-file counts live in a local dictionary,
 * and qualifying words from all files accumulate in the shared CommonWords set. The scanning loops
 * call Application.DoEvents so the log repaints and Stop can be clicked; that click sets StopFlag,
 * which every loop checks and which makes Generate skip the write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Media;

namespace CATScanner
{
    public class InductiveWordListForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// The threshold applies per file and never to totals: a word seen twice in each of two
        /// files is not kept, while one seen three times in one file is.
        /// </summary>
        private const int CommonWordCount = 3;

        private IContainer components = null;

        private System.Windows.Forms.Button generateButton;

        private System.Windows.Forms.ListBox selectedFiles;
        private System.Windows.Forms.TextBox log;
        private System.Windows.Forms.Label logLabel;
        private System.Windows.Forms.Label selectionLabel;
        private System.Windows.Forms.Button stopButton;

        /// <summary>
        /// Current selection; each pick replaces it, and Generate is enabled only while it is
        /// non-empty.
        /// </summary>
        private List<string> FileNames;

        private List<string> OutputLog;
        
        /// <summary>
        /// Set only by the Stop confirmation and cleared only by Stop, so a stopped run leaves it
        /// false for the next one.
        /// </summary>
        private bool StopFlag;

        /// <summary>
        /// Reset when a run starts; read by Stop and CompleteGeneration for the summary.
        /// </summary>
        private int ErrorCount;

        private string DirectoryPath;

        /// <summary>
        /// True from the start of a run until Generate finishes; while it is true the form refuses
        /// to close.
        /// </summary>
        private bool Running;

        /// <summary>
        /// Sorted and free of duplicates, so a word common in several files appears once and the
        /// output file is in sorted order.
        /// </summary>
        private SortedSet<string> CommonWords;

        public InductiveWordListForm()
        {
            InitializeComponent();
 

            //overriding the designer main menu add file and help drop downs
            this.Menu = new MainMenu();
            MenuItem[] fileMenuItems =
            {
                new MenuItem("Generate from Directory", new EventHandler(GenerateFromDirectory)),
                new MenuItem("Generate from Individual Files", new EventHandler(GenerateFromIndividualFiles))
            };
            MenuItem[] helpMenuItems =
            {
                new MenuItem("About", new EventHandler(About)),
                new MenuItem("Help", new EventHandler(Common.Help))
            };
            // Naming the item lets Generate disable the whole File menu by key during a run.
            this.Menu.MenuItems.Add(new MenuItem("File", fileMenuItems) { Name = "File"});
            this.Menu.MenuItems.Add(new MenuItem("Help", helpMenuItems));

            this.FileNames = new List<string>();
            this.OutputLog = new List<string>();
            this.CommonWords = new SortedSet<string>();
            this.StopFlag = false;
            this.ErrorCount = 0;
            this.DirectoryPath = "";
            Running = false;

        }
        // Close form confirm
        private void InductiveWordListForm_Close(object sender, FormClosingEventArgs e)
        {
            // During a run, close requests can only arrive through the DoEvents calls in the
            // scanning loops; cancelling them keeps the form alive until Generate resets Running.
            if (Running)
            {
                MessageBox.Show("Cannot exit while generating an inductive word list.");
                e.Cancel = true;
            }

        }

        // "About" Menu Item
        private void About(object sender, EventArgs e)
        {
            String message = "CAT Scanner - Inductive Word List Generator\r\n" +
            "Version 1.0\r\n" +
            "Sam Developer\r\n" +
            "\r\n" +
            "Select individual files or entire directories to use during word list generation. Creates a text file containing all words that occur in a single input file at least three times.\r\n" +
            "\r\nCommissioned by Dr. Pat Example and Lee Sample";
            MessageBox.Show(message, "About");
        }

        // "Generate from Directory" menu option
        private void GenerateFromDirectory(object sender, EventArgs e)
        {
            // Clearing first means a cancelled or failed pick leaves no selection and a disabled
            // Generate button.
            ResetSelectedFiles();
            var dialog = new FolderBrowserDialog();
            
            //Set the directory to the directory that the user was in last
            if (this.DirectoryPath != string.Empty &&
                System.IO.Directory.Exists(this.DirectoryPath))
                dialog.SelectedPath = this.DirectoryPath;

            // Obtain the directory the user wants to generate the word list from
            DialogResult dialogResult = dialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                try
                {
                    var dir = dialog.SelectedPath;

                    this.DirectoryPath = dir;
                    // Only files directly inside the folder are taken, and the suffix check is
                    // case-sensitive, so a name ending in .TXT is skipped.
                    this.FileNames = System.IO.Directory.GetFiles(dir)
                                            .Where(c => c.EndsWith(".txt")).ToList();

                    this.selectedFiles.Items.AddRange(this.FileNames.ToArray());
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not open directory because " + ex);
                }
            }

            this.EnableDisableGenerateButton();
        }

        // "Generate from Individual FIles" menu option
        private void GenerateFromIndividualFiles(object sender, EventArgs e)
        {
            ResetSelectedFiles();

            var dialog = new OpenFileDialog();
            dialog.AddExtension = true;
            dialog.Multiselect = true;
            dialog.Filter = "txt files (*.txt)|*.txt";

            // Obtain the file the user wants to analyze
            DialogResult dialogResult = dialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                try
                {
                    // OpenFile opens the first selected file, which is closed right away; the
                    // names of all selected files are then used.
                    Stream file = dialog.OpenFile();
                    if (file != null)
                    {
                        this.FileNames = dialog.FileNames.ToList();
                        this.selectedFiles.Items.AddRange(this.FileNames.ToArray());
                    }
                    file.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not open file because " + ex);
                }
            }
            this.EnableDisableGenerateButton();
        }

        private void CreateInductiveWordListFile(string path)
        {
            // Joins the words with CRLF and adds no trailing newline; for example, {apple, dog}
            // becomes "apple\r\ndog".
            string content = string.Empty;
            foreach (string word in CommonWords)
            {
                if (content != string.Empty)
                    content += "\r\n";
                
                content += word;
            }
            // ASCII encoding turns every non-ASCII character into '?'. A failed write is logged on
            // its own line and counted, so Generate still ends the run.
            try
            {
                File.WriteAllText(path, content, Encoding.ASCII);
            }
            catch (UnauthorizedAccessException)
            {
                WriteLine(string.Empty);
                Error("Access denied. Could not write to file.");
            }
            catch (IOException)
            {
                WriteLine(string.Empty);
                Error("Could not write to file. Check that the file is not currently in use.");
            }
        }

        private void Generate()
        {
            // Confirm that the save file is not null
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.Filter = "txt files (*.txt)|*.txt";


            // Obtain the file the user wants to save the file as
            DialogResult saveFileDiagResult = saveFileDialog.ShowDialog();
            // Cancelling the save dialog returns before any state changes, so the selection stays
            // intact.
            if (saveFileDiagResult == DialogResult.OK)
            {
                // The Generate button and File menu stay disabled during the run, so the selection
                // cannot be replaced while the loops read it.
                this.generateButton.Enabled = false;
                this.stopButton.Enabled = true;
                this.Menu.MenuItems["File"].Enabled = false;

                this.log.Text = string.Empty;
                this.ErrorCount = 0;
                this.Running = true;
                WriteLine("Generating Word List...");

                // Runs synchronously and returns once every file has been read or the stop flag
                // has been seen.
                this.GenerateUsingSelectedFiles();
                
                // The output file is written only when the run was not stopped; a stopped run
                // discards the words gathered so far.
                if (!this.StopFlag)
                {
                    CreateInductiveWordListFile(saveFileDialog.FileName);
                    // Clearing the selection after success disables Generate until new files are
                    // picked.
                    this.ResetSelectedFiles();
                    this.stopButton.Enabled = false;

                    this.CompleteGeneration();
                }
                else
                {
                    this.Stop();
                }
                this.Menu.MenuItems["File"].Enabled = true;
                this.stopButton.Enabled = false;
                this.Running = false;
            }
        }

        /// <summary>
        /// Stops the current generation.
        /// </summary>
        private void Stop()
        {
            WriteLine("Stopping the active word list generation.");
            this.ResetSelectedFiles();
            if (this.ErrorCount == 0)
                WriteLine("Successfully Stopped.");
            else
                WriteLine("Stopped, but experienced " + this.ErrorCount + " errors. See log for details.");
            // Clearing the flag here lets the next run proceed; if it stayed set, the file loop
            // would break at once.
            this.StopFlag = false;
        }

        /// <summary>
        /// Notifies the user that the word list generation has finished.
        /// </summary>
        private void CompleteGeneration()
        {
            if (this.ErrorCount == 0)
                WriteLine("Inductive word list succesfully generated!\r\n");
            else
                WriteLine("Inductive word list generation finshed, but experienced " + this.ErrorCount + " errors. See log for details.");
            SystemSounds.Beep.Play();
        }

        // Disables the generate button if the current selections are not valid
        private void EnableDisableGenerateButton()
        {
            if (FileNames.Any())
            {
                this.generateButton.Enabled = true;
            }
            else
            {
                this.generateButton.Enabled = false;
            }
        }

        // Resets the selected files list box and collection of selected files
        private void ResetSelectedFiles()
        {
            this.FileNames = new List<string>();
            this.selectedFiles.Items.Clear();
            EnableDisableGenerateButton();
        }

        private void WriteLine(string line)
        {
            // Each WriteLine starts a new log line, while FinishLine and Error append to the
            // current one; for example, "Generating from a.txt..." becomes "Generating from
            // a.txt... DONE".
            if (this.log.Text != string.Empty)
                this.log.Text += "\r\n";

            this.log.Text += line;
        }

        private void FinishLine()
        {
            this.log.Text += " DONE";
        }

        private void Error(string errorMessage)
        {
            // No separator is added, so a read failure shows as "Generating from a.txt...ERROR -
            // File in use." on one line.
            this.log.Text += "ERROR - " + errorMessage;
            this.ErrorCount++;
        }

        /// <summary>
        /// Generates the common words list from the selected files.
        /// </summary>
        private void GenerateUsingSelectedFiles()
        {
            // A fresh set for each run, so words from an earlier run never carry into the next
            // output file.
            this.CommonWords = new SortedSet<string>();
            string currentFileContent;
            foreach (string fileName in FileNames)
            {
                
                if (!this.StopFlag)
                {
                    WriteLine("Generating from " + Path.GetFileName(fileName) + "...");
                    // Pumping messages here repaints the log and lets a Stop click be handled
                    // before this file is read.
                    System.Windows.Forms.Application.DoEvents();

                    try
                    {
                        currentFileContent = File.ReadAllText(fileName);
                        AddCommonWordsFromFile(currentFileContent);
                        // A file interrupted by Stop gets no DONE mark.
                        if (!this.StopFlag)
                            FinishLine();
                    }
                    catch (FileNotFoundException)
                    {
                        // Missing, unreadable and locked files are logged and counted.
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
                        // Caught last because FileNotFoundException and DirectoryNotFoundException
                        // derive from IOException, so their specific messages must be matched
                        // first.
                        Error("File in use.");
                    }

                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Skips leading whitespace, then strips a leading block wrapped in &lt;&lt;&lt; and
        /// &gt;&gt;&gt;: "  &lt;&lt;&lt;id 5&gt;&gt;&gt; body" becomes " body". Text that does not
        /// start with &lt;&lt;&lt; or lacks &gt;&gt;&gt; comes back trimmed only at the front.
        /// </summary>
        private string RemoveIndexData(string file)
        {
            file = file.TrimStart(new char[]{' ', '\r', '\t', '\n'});
            if ( (file.IndexOf("<<<") == 0) && file.Contains(">>>") )
            {
                return file.Remove( 0, file.IndexOf(">>>") + 3 );
            }
            else return file;
        }
        
        /// <summary>
        /// The first and last positions never count as surrounded, and &amp;&amp; short-circuits
        /// before file[index - 1] or file[index + 1] is read, which keeps both indexes in range.
        /// </summary>
        private bool IsSurroundedByLetters(string file, int index)
        {
            bool atBeginning = index == 0;
            bool atEnd = index == file.Count()-1;
            
            //Some hyphens hit the index -1 in these statements
            Boolean surroundedByLetters =
                !atBeginning &&
                !atEnd &&
                (Char.IsLetter(file[index - 1]) &&
                 Char.IsLetter(file[index + 1]));
            return surroundedByLetters;
        }
        
        private bool IsValidCharacter(string file, int index)
        {
            char current = file[index];
            // A word is letters plus inner hyphens and apostrophes: every character of "don't" and
            // "well-known" is valid, while the hyphen in "-ab" and any digit end a word.
            return ( Char.IsLetter(current) ||
                    (current == '-' ||
                     current == '\'') && IsSurroundedByLetters(file, index) );
        }
            
        /// <summary>
        /// Tokenizes one file character by character. Valid characters extend keeper; each invalid
        /// character, or the final index, lowercases keeper, adds one to its count and starts a new
        /// word. Example: "The cat, the THE." counts "the" three times, so it is added to
        /// CommonWords.
        /// </summary>
        private void AddCommonWordsFromFile(string file)
        {
                file = RemoveIndexData( file );
                    Dictionary<string,int> commonFinder = new Dictionary<string, int>();
                    
                    String keeper = string.Empty;
                    for (int j = 0; j < file.Count(); j++)
                    {
                        if (this.StopFlag)
                        {
                            break;
                        }
                        // Calling DoEvents on every character lets a Stop click interrupt a large
                        // file midway.
                        System.Windows.Forms.Application.DoEvents();
                        Boolean keeperFlag = false;
                        if ( IsValidCharacter(file, j) )
                        {
                            keeper += file[j];
                            keeperFlag = true;
                        }

                        // Non-word character or end of file encountered. Count the keeper
                        if (!keeperFlag || j == file.Count() - 1)
                        {
                            // The final-index check counts a word that runs to the end of the
                            // file: "cat" alone is appended at its last letter and counted in the
                            // same pass.
                            keeper = keeper.ToLower();

                            int numInFile = 1;
                            // TryGetValue overwrites numInFile with the stored count when the word
                            // is present, so a found word's count is read, incremented and stored
                            // back.
                            if (commonFinder.TryGetValue(keeper, out numInFile))
                            {
                                numInFile++;
                                commonFinder[keeper] = numInFile;
                            }
                            else
                                commonFinder.Add(keeper, 1);

                            keeper = string.Empty;
                        }
                    }

                foreach (string word in commonFinder.Keys)
                    {
                        if (this.StopFlag)
                        {
                            break;
                        }
                        // Words reaching the threshold join the set for the whole run; a word
                        // already added from an earlier file is not added twice.
                        if (commonFinder[word] >= CommonWordCount)
                            CommonWords.Add(word);
                    }
        }

        /// <summary>
        /// Accepts letters, with hyphens or apostrophes only between the first and last characters:
        /// "rock-n-roll" passes, while "'tis", "abc1" and "a.b" fail. An empty string passes
        /// because the loop never runs.
        /// </summary>
        private bool IsValidWord(string word)
        {
            Boolean isValid = true;
            for (int i = 0; i < word.Length; i++)
            {
                char currentChar = word[i];
                if (Char.IsDigit(currentChar)) isValid = false;
                else if (!Char.IsLetterOrDigit(currentChar))
                {
                    if (currentChar == '-' ||
                        currentChar == '\'')
                    {
                        bool isNotFirstChar = i != 0,
                             isNotAtEnd = i != word.Length - 1;

                        if (!isNotFirstChar || !isNotAtEnd)
                            isValid = false;
                    }
                    else isValid = false;
                }
                if (!isValid)
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// Click event stopping the current inductive word list generation.
        /// Confirms that the user would like
        /// </summary>
        /// <param name="sender">Object that instantiated the event.</param>
        /// <param name="e">Additional event arguements.</param>
        private void stopButton_Click(object sender, EventArgs e)
        {
            // Disabling the button blocks a second click while the confirmation is open; the box
            // is shown from inside a DoEvents call, so scanning waits until it is answered.
            this.stopButton.Enabled = false;
            DialogResult dialogResult = MessageBox.Show("Are you sure you want to stop generating the inductive word list?", "Confirm Stop", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // The scanning loops see this at their next check and break out.
                this.StopFlag = true;
            }
            else
                this.stopButton.Enabled = true;
        }

        /// <summary>
        /// Event whenever a line is added to the log. Scrolls to bottom automatically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void log_TextChanged(object sender, EventArgs e)
        {
            ScrollToBottom();
        }

        /// <summary>
        /// Ensures that the text box automatically drops to the bottom every time the was is added
        /// causing the text to automatically scroll to the last line.
        /// </summary>
        private void ScrollToBottom()
        {
            // Moving the caret to the end before ScrollToCaret brings the newest text into view.
            this.log.SelectionStart = this.log.Text.Length;
            this.log.SelectionLength = 0;
            this.log.ScrollToCaret();
            //causes last two lines to display
            this.log.Refresh();
        }

        void generateButton_Click(object sender, EventArgs e)
        {
            this.Generate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Generate and Stop start disabled, the file list allows no selection, and equal minimum
        /// and maximum sizes fix the window size.
        /// </summary>
        private void InitializeComponent()
        {
            this.generateButton = new System.Windows.Forms.Button();
            this.selectedFiles = new System.Windows.Forms.ListBox();
            this.log = new System.Windows.Forms.TextBox();
            this.logLabel = new System.Windows.Forms.Label();
            this.selectionLabel = new System.Windows.Forms.Label();
            this.stopButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // generateButton
            // 
            this.generateButton.Enabled = false;
            this.generateButton.Location = new System.Drawing.Point(458, 71);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(75, 23);
            this.generateButton.TabIndex = 0;
            this.generateButton.Text = "Generate";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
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
            this.log.Location = new System.Drawing.Point(12, 139);
            this.log.MaximumSize = new System.Drawing.Size(413, 111);
            this.log.MinimumSize = new System.Drawing.Size(413, 111);
            this.log.Multiline = true;
            this.log.Name = "log";
            this.log.ReadOnly = true;
            this.log.ScrollBars = ScrollBars.Both;
            this.log.Size = new System.Drawing.Size(413, 111);
            this.log.TabIndex = 2;
            this.log.TextChanged += new System.EventHandler(this.log_TextChanged);
            // 
            // logLabel
            // 
            this.logLabel.AutoSize = true;
            this.logLabel.Location = new System.Drawing.Point(9, 123);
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
            // InductiveWordListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 292);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.selectionLabel);
            this.Controls.Add(this.logLabel);
            this.Controls.Add(this.log);
            this.Controls.Add(this.selectedFiles);
            this.Controls.Add(this.generateButton);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximumSize = new System.Drawing.Size(561, 320);
            this.MinimumSize = new System.Drawing.Size(561, 320);
            this.Name = "InductiveWordListForm";
            this.ShowIcon = false;
            this.Text = "Inductive Word List Generator";
            this.FormClosing += new FormClosingEventHandler(this.InductiveWordListForm_Close);
            this.ResumeLayout(false);
            this.PerformLayout();

            this.ShowIcon = false;
            this.MaximizeBox = false;
        }
    }
}
