/*
 * Tests two helpers of the updater. One takes the folder part of a download URL below its version
 * segment and creates that folder under the program's TempFolder. The other is a database update
 * pointed at a closed local port, which must fail and leave nothing tracked in the updater's
 * context.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jaltanex.SelviNix.AppUpdater;
using Jaltanex.SelviNix.DBUpdater;
using Xunit;

namespace SelviNix.Tests
{
    public class DBUpdaterTests
    {
        [Fact]
        public void GetFolderUrlGivesTheFoldersUnderTheVersionAndMakesThemUnderTempFolder()
        {
            string folder = CommonUnitity.GetFolderUrl(new DownloadFileInfo { DownloadUrl = "http://updates.localhost/SelviNix/1.2.1.2/Images/Icons/pay.png" });
            try
            {
                Assert.Equal("\\Images\\Icons", folder);
                Assert.True(Directory.Exists(CommonUnitity.SystemBinUrl + "TempFolder" + folder));
                Assert.Equal(string.Empty, CommonUnitity.GetFolderUrl(new DownloadFileInfo { DownloadUrl = "http://updates.localhost/SelviNix/RentaRa.exe" }));
            }
            finally
            {
                // Runs even when an assertion fails, deleting the folder tree the first call made
                // so that later runs start without it.
                Directory.Delete(CommonUnitity.SystemBinUrl + "TempFolder" + folder, true);
            }
        }

        [Fact]
        public void UpdateDatabaseAnswersFalseWhenTheScriptsCannotRunAndMarksNoVersion()
        {
            // a port on this machine where no SQL Server listens
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port. Stopping the listener right away leaves
            // that port closed, so the connection is refused within the two-second timeout instead
            // of reaching a server.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var updater = new DBUpdater();

            bool updated = updater.UpdateDatabase("1.2.1.1", "1.2.1.2", "Data Source=127.0.0.1," + port + ";Initial Catalog=SelviNix;User ID=sa;Password=none;Connect Timeout=2", 1);

            Assert.False(updated);
            Assert.Empty(updater.PTDB.ChangeTracker.Entries());
        }
    }
}
