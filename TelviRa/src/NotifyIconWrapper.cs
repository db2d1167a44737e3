using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace TelviRa
{
    /// <summary>
    /// タスクトレイアイコン: opening it shows the main window; its exit item ends the program.
    /// </summary>
    public class NotifyIconWrapper : IDisposable
    {
        private readonly NotifyIcon notifyIcon;

        public NotifyIconWrapper()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("表示", null, (sender, e) => ShowMainWindow());
            // Shutdown closes the main window, whose Closed handler saves the position and stops
            // the players.
            menu.Items.Add("終了", null, (sender, e) => System.Windows.Application.Current.Shutdown());

            notifyIcon = new NotifyIcon
            {
                Icon = CreateBlankIcon(),
                Text = "チューナーメニュー",
                ContextMenuStrip = menu,
                Visible = true
            };
            notifyIcon.MouseDoubleClick += (sender, e) => ShowMainWindow();
        }

        /// <summary>
        /// A plain square as a placeholder: no icon art ships.
        /// </summary>
        private static Icon CreateBlankIcon()
        {
            using (Bitmap bitmap = new Bitmap(16, 16))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Gray);
                }
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }

        private void ShowMainWindow()
        {
            Window window = System.Windows.Application.Current.MainWindow;
            if (window == null)
            {
                return;
            }
            window.Show();
            window.Activate();
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
