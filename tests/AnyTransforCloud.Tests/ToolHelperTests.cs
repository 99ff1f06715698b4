using System;
using System.IO;
using System.Text;
using ToolHelper.Common;
using ToolHelper.DataBase;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>Points the app data (Mono: XDG_CONFIG_HOME) at one temp folder for the whole test run.</summary>
    public static class TempAppData
    {
        /// <summary>
        /// Lazy, so the variable is set once and every test class that calls Ensure shares one
        /// folder.
        /// </summary>
        private static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            string path = Path.Combine(Path.GetTempPath(), "atc-" + Guid.NewGuid().ToString("N"));
            // This must happen before ToolHelper first reads its app data path.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", path);
            return path;
        });

        public static string Ensure()
        {
            return folder.Value;
        }
    }

    public class ToolHelperTests
    {
        public ToolHelperTests()
        {
            // Called before any database singleton is created.
            TempAppData.Ensure();
        }

        [Fact]
        public void LoginDatabaseIsEncryptedWithItsPassword()
        {
            UserLoginDB.getInstence().RecordUserLogin("bob@example.com", "", false);
            string dbFile = Path.Combine(CommonTools.GetAPPDATAPath(), "Configue", "mOXprtJLnG8hY823");
            // 15 bytes is the length of "SQLite format 3", which starts every plain SQLite file.
            byte[] header = new byte[15];
            // ReadWrite sharing lets this open the file while the database instance may still hold
            // it.
            using (var stream = new FileStream(dbFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Read(header, 0, header.Length);
            }
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(header));
            Assert.NotNull(UserLoginDB.getInstence().QueryUserLogin("bob@example.com"));
        }

        [Fact]
        public void UserHistoryKeepsAtMostHundredRowsAUser()
        {
            var login = UserLoginDB.getInstence();
            var previous = login.CurrentUserLogin;
            // A user id of its own keeps this history apart. The singleton's current user is
            // restored in finally.
            login.CurrentUserLogin = new LocalLoginData { UserId = 4242 };
            try
            {
                var db = UserHistoryDB.getInstence();
                // 103 rows are inserted, 3 over the limit. The newest, id-102, must be among the
                // 100 kept.
                for (int i = 0; i < 103; i++)
                {
                    db.InsertUserHistory(db.GetOperationHistoryItem("cloud-1", "Box", "id-" + i, "file" + i + ".txt"));
                }

                var list = db.QueryUserHistoryList();
                Assert.Equal(100, db.QueryHistoryCount());
                Assert.Equal(100, list.Count);
                Assert.Contains(list, h => h.path_id == "id-102");
            }
            finally
            {
                login.CurrentUserLogin = previous;
            }
        }
    }
}
