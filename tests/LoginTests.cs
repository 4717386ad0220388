using System.IO;
using Login;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        [Fact]
        public void UserDataSavesAndLoadsTheLogin()
        {
            string dir = TestData.NewDataPath();
            UserData.Json2Instance();
            UserData.data.user = new User { id = "42", name = "tester", stToken = "st", stSecurity = "sec", loginTime = "2026-12-01 10:00:00", version = 1 };
            UserData.data.auto = true;
            UserData.Instance2Json();

            UserData.data = null;
            Assert.Equal("42", UserData.CurUserID());
            Assert.Equal("tester", UserData.Data.user.name);
            Assert.Equal("sec", UserData.data.user.stSecurity);
            Assert.True(UserData.data.auto);
            Assert.True(File.Exists(Path.Combine(dir, "UserSet.json")));
        }
    }
}
