using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using UnityEngine;
using System;

namespace VH
{
    //System Tray integration for Windows
    public class WinSystemTray : Form
    {
        private static WinSystemTray _instance;

        private NotifyIcon notifyIcon1;
        private ContextMenu contextMenu1;
        private MenuItem menuItem_Quit;
        private IContainer components;

        /// <summary>
        /// Only one tray icon is tracked; calling this again replaces the stored instance without
        /// disposing the earlier icon.
        /// </summary>
        public static void MakeInstance(VH_AppInfo appInfo)
        {
            _instance = new WinSystemTray();
            _instance.MakeTrayIcon(appInfo);
        }

        public void MakeTrayIcon(VH_AppInfo appInfo)
        {
            components = new System.ComponentModel.Container();

            contextMenu1 = new ContextMenu();
            menuItem_Quit = new MenuItem();
            contextMenu1.MenuItems.AddRange(new MenuItem[]
            {
                menuItem_Quit
            });

            menuItem_Quit.Index = 0;
            menuItem_Quit.Text = "Quit";
            menuItem_Quit.Click += new EventHandler(menuItem_Quit_Click);

            notifyIcon1 = new NotifyIcon(components);
            notifyIcon1.Icon = WinSystemIconHelper.ConvertTextureToIcon(appInfo.appIcon);
            notifyIcon1.ContextMenu = contextMenu1;
            notifyIcon1.Text = appInfo.appName;
            // The icon only appears in the tray once it is visible, so this is set after the icon,
            // menu and text are assigned.
            notifyIcon1.Visible = true;
            notifyIcon1.DoubleClick += new EventHandler(notifyIcon1_DoubleClick);
        }

        public static void Quitting()
        {
            // Returns early when no tray icon was made, so it is fine to call this on shutdown in
            // every case.
            if (_instance == null)
            {
                return;
            }

            _instance.Cleanup();
        }

        public void Cleanup()
        {
            // The icon is hidden before it is disposed so that it leaves the tray straight away.
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
        }

        //"this event handler is called when the icon in the system tray is double clicked"
        private void notifyIcon1_DoubleClick(object Sender, System.EventArgs e)
        {
            DebugUtilities.Log("You double clicked the icon");

            VH_System.RestoreWindow();
        }

        //"this event handler is called when the menu item to restore the form is clicked"
        private void menuItem_Restore_Click(object Sender, System.EventArgs e)
        {
            VH_System.ToggleMinimized();
        }

        //"this event handler is called when the menu item to quit the application is clicked"
        private void menuItem_Quit_Click(object Sender, System.EventArgs e)
        {
            DebugUtilities.Log("You Selected Quit");
            VH_Shutdown.QuitApplication();
        }
    }
}
