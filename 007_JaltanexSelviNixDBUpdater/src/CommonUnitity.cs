/*
 * Keeps the application's base directory, relaunches the running executable, and turns a download
 * URL into a relative subfolder path that it creates under TempFolder.
 */
#region NameSpaces...
using System;
using System.Diagnostics;
using System.Windows.Forms;
#endregion
namespace Jaltanex.SelviNix.DBUpdater
{
    class CommonUnitity
    {
        public static string SystemBinUrl = AppDomain.CurrentDomain.BaseDirectory;

        public static void RestartApplication()
        {
            // Start must come before Exit, or the process would end before the relaunch.
            Process.Start(Application.ExecutablePath);
            Environment.Exit(0);
        }
        public static string GetFolderUrl(Jaltanex.SelviNix.AppUpdater.DownloadFileInfo file)
        {
            string folderpath = string.Empty;
            // Searching from position 15 skips the scheme's double slash, so the index lands after
            // the slash ending the host.
            int index = file.DownloadUrl.IndexOf("/", 15) + 1;
            var folder = file.DownloadUrl.Substring(index);
            int lastfolderindex = folder.IndexOf("/");
            string strFolder = folder.Substring(lastfolderindex + 1);

            if (strFolder.IndexOf("/") != -1)
            {
                var folders = strFolder.Split('/');
                for (int i = 1; i < (folders.Length - 1); i++)// starting index with 1 to start the folder 
                {
                    folderpath = folderpath + "\\" + folders[i];
                }

                if (!System.IO.Directory.Exists(CommonUnitity.SystemBinUrl + "TempFolder" + folderpath))
                {
                    System.IO.Directory.CreateDirectory(CommonUnitity.SystemBinUrl + "TempFolder" + folderpath);
                }
            }
            return folderpath;
        }
    }
}
