/*
 * Main window that launches the three tools as modal dialogs, either from its buttons or from the
 * File menu, whose items call the same click handlers. The three tool forms are created once in
 * the constructor and reused, so each keeps its fields between openings. A form closed after
 * ShowDialog is hidden rather than disposed, which lets the same instance be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace CATScanner
{
    public class CATScannerForm : System.Windows.Forms.Form
    {
        private IContainer components = null;
        private FileCleanerForm fileCleaner;
        private InductiveWordListForm inductiveWordList;
        private TextAnalysisForm textAnalysis;

        private System.Windows.Forms.Button fileCleanerButton;
        private System.Windows.Forms.Button inductiveButton;
        private System.Windows.Forms.Button textAnalysisButton;

        public CATScannerForm()
        {
            this.fileCleaner = new FileCleanerForm();
            this.inductiveWordList = new InductiveWordListForm();
            this.textAnalysis = new TextAnalysisForm();
            InitializeComponent();

            //overriding the designer main menu add file and help drop down
            this.Menu = new MainMenu();
            // The menu items reuse the button handlers, so a menu choice and a button click behave
            // the same.
            MenuItem[] fileMenuItems =
            {
                new MenuItem("Remove Special Characters From Text Files", new EventHandler(this.fileCleanerButton_Click)),
                new MenuItem("Generate Inductive Word List", new EventHandler(this.inductiveButton_Click)),
                new MenuItem("Execute Computer-Aided Text Analysis", new EventHandler(this.textAnalysisButton_Click))
            };
            MenuItem[] helpMenuItems =
            {
                new MenuItem("About", new EventHandler(this.About)),
                new MenuItem("Help", new EventHandler(Common.Help))
            };
            // Naming the item lets it be found by key through MenuItems["File"], as the word list
            // form does with its own File menu during a run.
            this.Menu.MenuItems.Add(new MenuItem("File", fileMenuItems) { Name = "File"});
            this.Menu.MenuItems.Add(new MenuItem("Help", helpMenuItems));
            
            
        }

        // "About" Menu Item
        private void About(object sender, EventArgs e)
        {
            // Fixed text shown in a message box, naming the three tools and what each one does.
            String message = "CAT Scanner\r\n" +
            "Version 1.0\r\n" +
            "Sam Developer\r\n" +
            "\r\n" +
            "Performs three functionalities:\r\n" +
            "\r\nRemove Special Characters From Text Files:\r\n" +
            "Select individual files or entire directories to clean. Files are first backed up in a backup folder. Afterwards, all non-ASCII characters are removed from the orignal files.\r\n" +
            "\r\nGenerate Inductive Word List:\r\n" +
            "Select individual files or entire directories to use during word list generation. Creates a text file containing all words that occur in a single input file at least three times.\r\n" +
            "\r\nExecute Computer-Aided Text Analysis:\r\n" +
            "Using desired dictionary files analyze one or more text files. Select individual files or entire directories to analyze. Mark the dictionaries that you want included in the analysis. Resulting data is saved to a CSV file\r\n" +
            "\r\nCommissioned by Dr. Pat Example and Lee Sample";
            MessageBox.Show(message, "About");
        }

        private void fileCleanerButton_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks here until the tool window closes, so only one tool can be opened
            // from this window at a time.
            this.fileCleaner.ShowDialog();
        }

        private void inductiveButton_Click(object sender, EventArgs e)
        {
            this.inductiveWordList.ShowDialog();
        }

        private void textAnalysisButton_Click(object sender, EventArgs e)
        {
            this.textAnalysis.ShowDialog();
        }

        private void CATScannerForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Standard disposal; components stays null here because nothing is added to it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Equal minimum and maximum sizes plus a disabled maximize box keep the window at one
        /// fixed size.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileCleanerButton = new System.Windows.Forms.Button();
            this.inductiveButton = new System.Windows.Forms.Button();
            this.textAnalysisButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fileCleanerButton
            // 
            this.fileCleanerButton.Location = new System.Drawing.Point(12, 12);
            this.fileCleanerButton.Name = "fileCleanerButton";
            this.fileCleanerButton.Size = new System.Drawing.Size(228, 80);
            this.fileCleanerButton.TabIndex = 0;
            this.fileCleanerButton.Text = "Remove Special Characters From Text Files";
            this.fileCleanerButton.UseVisualStyleBackColor = true;
            this.fileCleanerButton.Click += new System.EventHandler(this.fileCleanerButton_Click);
            // 
            // inductiveButton
            // 
            this.inductiveButton.Location = new System.Drawing.Point(12, 100);
            this.inductiveButton.Name = "inductiveButton";
            this.inductiveButton.Size = new System.Drawing.Size(228, 80);
            this.inductiveButton.TabIndex = 1;
            this.inductiveButton.Text = "Generate Inductive Word List";
            this.inductiveButton.UseVisualStyleBackColor = true;
            this.inductiveButton.Click += new System.EventHandler(this.inductiveButton_Click);
            // 
            // textAnalysisButton
            // 
            this.textAnalysisButton.Location = new System.Drawing.Point(12, 189);
            this.textAnalysisButton.Name = "textAnalysisButton";
            this.textAnalysisButton.Size = new System.Drawing.Size(228, 80);
            this.textAnalysisButton.TabIndex = 2;
            this.textAnalysisButton.Text = "Execute Computer-Aided Text Analysis";
            this.textAnalysisButton.UseVisualStyleBackColor = true;
            this.textAnalysisButton.Click += new System.EventHandler(this.textAnalysisButton_Click);
            // 
            // CATScannerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(252, 302);
            this.Controls.Add(this.textAnalysisButton);
            this.Controls.Add(this.inductiveButton);
            this.Controls.Add(this.fileCleanerButton);
            this.MaximumSize = new System.Drawing.Size(270, 340);
            this.MinimumSize = new System.Drawing.Size(270, 340);
            this.Name = "CATScannerForm";
            this.Text = "CAT Scanner";
            this.Load += new System.EventHandler(this.CATScannerForm_Load);
            this.ResumeLayout(false);
            this.ShowIcon = false;
            this.MaximizeBox = false;

        }
    }
}
