/*
 * Upgrades a database step by step from its installed schema version to the latest by loading
 * DBScript.dll from the system bin folder and running the scripts of each per-version class it
 * finds there. UpdateDatabase turns both version strings into integers and walks every version
 * number in between. For each version, ExecuteSqlScript runs each script's pieces inside one
 * transaction. After a version succeeds, the AppVersionInfo row for the given POS id is updated
 * through the shared PTDB context, whose connection string is set before any query.
 */
#region NameSpace...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;
using System.IO;
using Microsoft.SqlServer.Management.Common;
using BriraDor;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Jaltanex.SelviNix.AppUpdater;
#endregion

namespace Jaltanex.SelviNix.DBUpdater
{
    public delegate void ShowHandler();

    public interface IDBUpdater
    {
        bool UpdateDatabase(string installedDBVersion, string latestDBVersion, string connectionString, int posID);
    }

    public class DBUpdater : IDBUpdater
    {
        public SelviNixEntities PTDB { get; set; }
        public event ShowHandler OnShow;

        public DBUpdater()
        {
            PTDB = new SelviNixEntities();
        }

        public bool UpdateDatabase(string installedDBVersion, string latestDBVersion, string connectionString, int posID)
        {
            AppLogs.Info("<801>. DBUpdater->UpdateDatabase ==== UpdateDatabase called.. installedDBVersion:" + installedDBVersion + ", latestDBVersion: " + latestDBVersion + ", posID: " + Convert.ToString(posID));
            bool result = false;
            AppVersionInfo appver = null;
            // Dots and commas are stripped, so "1.0.5" becomes 105; int.Parse throws here, outside
            // the try, if anything else non-numeric remains.
            int runningDBVersion = int.Parse(installedDBVersion.Replace(".", "").Replace(",", "").Trim());
            int newDBVersion = int.Parse(latestDBVersion.Replace(".", "").Replace(",", "").Trim());
            PTDB.Database.Connection.ConnectionString = connectionString;

            string dllPath = Path.Combine(Jaltanex.SelviNix.DBUpdater.CommonUnitity.SystemBinUrl, "DBScript.dll");
            AppLogs.Info("<802>. DBUpdater->UpdateDatabase ==== runningDBVersion:" + runningDBVersion + ", newDBVersion: " + newDBVersion + ", dllPath: " + dllPath);
            try
            {
                Type[] ctypes = Assembly.Load(File.ReadAllBytes(dllPath)).GetTypes();
                Type OBJType = null;
                string DBVersionClassName = string.Empty;
                // Going from 105 to 107 tries versions 106 and 107. A version with no matching
                // class is skipped and its number is not recorded.
                for (int i = (runningDBVersion + 1); i <= newDBVersion; i++)
                {
                    OBJType = null;
                    // Version 106 looks for a type named exactly "DBVersion106".
                    DBVersionClassName = "DBVersion" + (i).ToString().Replace(".", "").Replace(",", "").Trim();
                    foreach (var item in ctypes)
                    {
                        if (item.Name == DBVersionClassName)
                        {
                            OBJType = item;
                            break;
                        }
                    }
                    if (OBJType != null)
                    {
                        // scriptList is invoked on a new instance of the version class, and its
                        // result is cast to a list of tuples whose Item1 is an order key and whose
                        // Item3 is the script text.
                        var method = OBJType.GetMethod("scriptList");
                        object obj = System.Activator.CreateInstance(OBJType);
                        obj = method.Invoke(obj, null);
                        List<Tuple<int, string, string>> lstScript = (List<Tuple<int, string, string>>)obj;
                        string[] splitScriptContent = new string[] { "ENDSCRIPT" };
                        // Scripts run in ascending Item1 order, whatever order scriptList returned
                        // them in.
                        lstScript = lstScript.OrderBy(m => m.Item1).ToList();
                        foreach (var item in lstScript)
                        {
                            // Each ENDSCRIPT marker separates commands that are sent one by one,
                            // and empty pieces are dropped.
                            List<string> scriptParts = item.Item3.Split(splitScriptContent, StringSplitOptions.RemoveEmptyEntries).ToList();
                            AppLogs.Info("<803>. DBUpdater->UpdateDatabase ==== start to execute sql script..");
                            result = ExecuteSqlScript(scriptParts, connectionString);
                            // The first failing script stops this version, so the scripts after it
                            // are not run.
                            if (!result)
                            {
                                break;
                            }
                        }
                        AppLogs.Info("<804>. DBUpdater->UpdateDatabase ==== isDBChangesDone:" + result.ToString());
                        if (result == true) // Successfully Updated
                        {
                            appver = PTDB.AppVersionInfo.Where(m => m.PosId == posID).FirstOrDefault();
                            // Puts a dot after every character and then trims the trailing one, so
                            // 107 becomes "1.0.7." and then "1.0.7". Each digit becomes its own
                            // part.
                            string updatedVersion = Regex.Replace(i.ToString(), @".{1}", "$0" + ".");
                            updatedVersion = updatedVersion.Trim().EndsWith(".") ? updatedVersion.Remove(updatedVersion.Length - 1) : updatedVersion;
                            AppLogs.Info("<805>. DBUpdater->UpdateDatabase ==== updatedVersion:" + updatedVersion);
                            // With no row for this posID, nothing is saved, but the loop still
                            // moves on to the next version.
                            if (appver != null)
                            {
                                appver.LastCheckedDateTime = DateTime.UtcNow;
                                appver.AvailableDBVersion = latestDBVersion;
                                appver.InstalledDBVersion = updatedVersion;
                                PTDB.SaveChanges();
                            }
                        }
                        else
                        {
                            // Returns false without trying any later version, so the stored
                            // version stays at the last one that succeeded.
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method falls through to return whatever result holds
                // at this point.
                AppLogs.Error("DBupdater", "updateDatabase: Error while updating the database", ex.ToString(), "");
            }
            return result;
        }

        /// <summary>
        /// Runs every piece on one connection inside one transaction, committing only if all of
        /// them succeed. An empty list executes nothing and returns false, which makes the caller
        /// stop.
        /// </summary>
        public static bool ExecuteSqlScript(List<string> lstScript, string sqlConnectionString)
        {
            bool result = false;
            ServerConnection conn = new ServerConnection();
            try
            {
                conn.ConnectionString = sqlConnectionString;
                conn.BeginTransaction();
                foreach (var item in lstScript)
                {
                    conn.ExecuteNonQuery(item);
                    result = true;
                    AppLogs.Info("<803.1>. DBUpdater->ExecuteSqlScript ==== script is executed..");
                }
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                result = false;
                AppLogs.Error("DBUpdater", "ExecuteSqlScript: Error while executing the script", ex.ToString(), "");
                // Any failing piece rolls back the pieces already run in this call, while scripts
                // committed by earlier calls stay applied.
                conn.RollBackTransaction();
            }
            return result;
        }
    }
}
