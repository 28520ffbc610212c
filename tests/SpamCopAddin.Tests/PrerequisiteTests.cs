using Talnevik;
using Xunit;
using Registry = Microsoft.Win32.Registry;

namespace SpamCopAddin.Tests {
    public class PrerequisiteTests {
        [Theory]
        [InlineData("SOFTWARE\\Microsoft\\Office\\14.0\\Outlook\\InstallRoot")]
        [InlineData("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\15.0\\Outlook\\InstallRoot")]
        public void OfficeCheckFindsAnOutlookInstallRoot(string keyPath) {
            Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            Assert.False(PrerequisiteChecker.OfficeCheck());

            using (var key = Registry.LocalMachine.CreateSubKey(keyPath)) key.SetValue("Path", "C:\\Program Files\\Microsoft Office\\Office14\\");
            try {
                Assert.True(PrerequisiteChecker.OfficeCheck());
            }
            finally {
                Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            }
        }
    }
}
