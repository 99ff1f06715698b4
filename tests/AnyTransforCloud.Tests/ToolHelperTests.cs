using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using ToolHelper.AESManager;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.Serializa;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>Points the app data (Mono: XDG_CONFIG_HOME) at one temp folder for the whole test run.</summary>
    public static class TempAppData
    {
        private static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            string path = Path.Combine(Path.GetTempPath(), "atc-" + Guid.NewGuid().ToString("N"));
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
            TempAppData.Ensure();
        }

        [Fact]
        public void RememberedLoginKeepsTheEncryptedPasswordAndForgettingClearsIt()
        {
            var db = UserLoginDB.getInstence();
            string encrypted = AESTool.AES256Encrypt("s3cret");

            db.RecordUserLogin("ann@example.com", encrypted, true);
            var remembered = db.QueryUserLogin("ann@example.com");
            Assert.NotEqual("s3cret", remembered.UserPass);
            Assert.Equal("s3cret", AESTool.AES256Decrypt(remembered.UserPass));
            Assert.Equal(0, remembered.RememberMe);

            db.RecordUserLogin("ann@example.com", encrypted, false);
            var forgotten = db.QueryUserLogin("ann@example.com");
            Assert.Equal("", forgotten.UserPass);
            Assert.Equal(1, forgotten.RememberMe);
        }

        [Fact]
        public void LoginDatabaseIsEncryptedWithItsPassword()
        {
            UserLoginDB.getInstence().RecordUserLogin("bob@example.com", "", false);
            string dbFile = Path.Combine(CommonTools.GetAPPDATAPath(), "Configue", "mOXprtJLnG8hY823");
            byte[] header = new byte[15];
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
            login.CurrentUserLogin = new LocalLoginData { UserId = 4242 };
            try
            {
                var db = UserHistoryDB.getInstence();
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

        [Fact]
        public void TryOutRecordsTheLoginDayOfAUser()
        {
            var db = UserTryOutDB.getInstence();
            db.RecordUserLoginTime(" carol ", new DateTime(2024, 3, 1));
            db.RecordUserLoginTime("carol", new DateTime(2024, 3, 2));

            var record = db.QueryUserTryOut("carol");
            Assert.Equal(new DateTime(2024, 3, 2), record.Login_time);
        }

        [DataContract]
        public class Item
        {
            [DataMember(Name = "file_name")]
            public string FileName { get; set; }
        }

        [Fact]
        public void SerializerUsesDataMemberNamesAndWritesDictionariesAsObjects()
        {
            Assert.Equal("{\"file_name\":\"a.txt\"}", SerializerHelper.SerializerObject(new Item { FileName = "a.txt" }));
            Assert.Equal("b.txt", SerializerHelper.DeserializeObject<Item>("{\"file_name\":\"b.txt\"}").FileName);
            Assert.Equal("{\"path_id\":\"x\",\"is_folder\":true}",
                SerializerHelper.SerializerObject(new Dictionary<string, object> { { "path_id", "x" }, { "is_folder", true } }));
        }
    }
}
