using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalraTra.DevicePlugins.JalsaRen
{
    /// <summary>
    /// Lets the user choose the folder that holds the sensor's correction files. The configuration
    /// string is that folder, in the format of ConfigurationConverter.
    /// </summary>
    public class ConfigurationDialog : Form
    {
        /// <summary>
        /// Holds the folder path as typed or browsed; Configuration is rebuilt from this text
        /// alone.
        /// </summary>
        readonly TextBox _folder = new TextBox();

        public ConfigurationDialog(string configuration)
        {
            Text = "GXS-700 Sensor Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 100);

            Label label = new Label { Text = "Correction files folder:", Location = new Point(10, 12), AutoSize = true };
            _folder.Location = new Point(10, 32);
            _folder.Width = 350;
            // Opens on the folder held in the incoming configuration string.
            _folder.Text = ((Configuration)new ConfigurationConverter().ConvertFromString(configuration)).FlashDirectory;

            Button browse = new Button { Text = "Browse...", Location = new Point(370, 30), Width = 80 };
            browse.Click += OnBrowse;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(290, 66), Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(375, 66), Width = 75 };
            // Enter and Esc close the dialog through the buttons' DialogResult, so neither button
            // needs a click handler.
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.AddRange(new Control[] { label, _folder, browse, ok, cancel });
        }

        /// <summary>
        /// The chosen correction folder as a configuration string.
        /// </summary>
        public string Configuration
        {
            // Only FlashDirectory is set, so nothing else the incoming configuration held is
            // carried over.
            get { return new Configuration { FlashDirectory = _folder.Text }.ToString(); }
        }

        void OnBrowse(object sender, EventArgs e)
        {
            using (FolderBrowserDialog browser = new FolderBrowserDialog())
            {
                // Starts the browser at the typed path, so it opens on the current folder.
                browser.SelectedPath = _folder.Text;
                if (browser.ShowDialog(this) == DialogResult.OK)
                {
                    _folder.Text = browser.SelectedPath;
                }
            }
        }
    }
}
