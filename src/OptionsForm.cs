using System.Drawing;
using System.Windows.Forms;

namespace rubik
{
    /// <summary>
    /// The Options window: Save... and Open... save the game to a .dxr file or open one, through
    /// the title bar's file dialogs.
    /// </summary>
    class OptionsForm : Form
    {
        public OptionsForm(Form1 owner)
        {
            Owner = owner;
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(180, 40);
            Button save = new Button { Text = "Save...", Location = new Point(10, 8) };
            save.Click += delegate { (DeviceManager.GetCamera(1) as TitleBar).SaveGame(); };
            Button open = new Button { Text = "Open...", Location = new Point(95, 8) };
            open.Click += delegate { (DeviceManager.GetCamera(1) as TitleBar).OpenGame(); };
            Controls.Add(save);
            Controls.Add(open);
        }
    }
}
