/*
 * Checks how DynamicSettings builds, saves and reloads the settings kept under the registry key
 * that RegistryTest clears before each test.
 */
using Microsoft.Win32;
using Xunit;
using Zenvelia.Data;

namespace Zenvelia.Tests
{
    public class SettingsTests : RegistryTest
    {
        [Fact]
        public void FirstStartWritesEveryTemplateKeyWithItsType()
        {
            DynamicSettings.GetSettings();

            using (var key = Registry.CurrentUser.OpenSubKey(SubKey))
            {
                // A first start writes all 23 template values, each with its registry type. Url is
                // stored as a string and SetupState as a DWord, while DebugMode is stored as the
                // text "False" and read back as a bool.
                Assert.Equal(23, key.ValueCount);
                Assert.Equal(RegistryValueKind.String, key.GetValueKind("Url"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("SetupState"));
                Assert.Equal("False", key.GetValue("DebugMode"));
            }
            Assert.Equal("https://cloud.zenvelia.com", DynamicSettings.Settings.Url);
            Assert.Equal((int)Method.SaveOnly, DynamicSettings.Settings.SetupState);
            Assert.False(DynamicSettings.Settings.DebugMode);
            Assert.Equal("#0082c9", DynamicSettings.Settings.BackgroundColor);
        }

        [Fact]
        public void RegistryWithAKeyMissingIsRebuiltKeepingTheStoredSettings()
        {
            DynamicSettings.GetSettings();
            DynamicSettings.Settings.Url = "https://files.example.org";
            DynamicSettings.Settings.Username = "alice";
            DynamicSettings.Settings.Password = "s3cret!";
            DynamicSettings.Settings.SetupState = (int)Method.Upload;
            DynamicSettings.SaveProperties();
            using (var key = Registry.CurrentUser.OpenSubKey(SubKey, true))
            {
                // Removing one value leaves 22, so the next GetSettings finds an incomplete
                // registry.
                key.DeleteValue("DebugMode");
            }

            DynamicSettings.GetSettings();

            // GetSettings reloads even though Settings is already set. The key is back to 23
            // values, and the values saved above survive the rebuild.
            Assert.Equal(23, new UserRegistry().ItemCount());
            Assert.Equal("https://files.example.org", DynamicSettings.Settings.Url);
            Assert.Equal("alice", DynamicSettings.Settings.Username);
            Assert.Equal("s3cret!", DynamicSettings.Settings.Password);
            Assert.Equal((int)Method.Upload, DynamicSettings.Settings.SetupState);
            Assert.False(DynamicSettings.Settings.DebugMode);
        }

        [Fact]
        public void MailTemplatesTakeTheLinkPasswordAndExpiry()
        {
            DynamicSettings.GetSettings();

            // As OutlookMail fills them.
            foreach (string template in new[] { DynamicSettings.Settings.UploadFilesHtml, DynamicSettings.Settings.ShareFolderHtml })
            {
                // The templates take the link as {0}, the password as {1} and the expiry as {2},
                // and the link ends up as the anchor text.
                string mail = string.Format(template, "https://files.example.org/s/abc", "Pass1234", "31/01/2030");
                Assert.Contains(">https://files.example.org/s/abc</a>", mail);
                Assert.Contains("Pass1234", mail);
                Assert.Contains("31/01/2030", mail);
                // The CSS in the template must have its braces doubled, because string.Format
                // rejects single ones. After formatting, they come out single.
                Assert.Contains("span.main-text {mso-style-name:main-text;}", mail);
            }
        }

        [Fact]
        public void SavedPasswordIsStoredEncryptedAndReadBackOnlyUnderItsUsername()
        {
            DynamicSettings.GetSettings();
            DynamicSettings.Settings.Username = "alice";
            DynamicSettings.Settings.Password = "s3cret!";
            DynamicSettings.SaveProperties();

            string stored = (string)new UserRegistry().Read("Password");
            // The stored text is neither the plain password nor the template's "default" value.
            Assert.NotEqual("s3cret!", stored);
            Assert.NotEqual("default", stored);

            DynamicSettings.Settings = null;
            DynamicSettings.GetSettings();
            Assert.Equal("s3cret!", DynamicSettings.Settings.Password);

            // A password saved under another Username does not decrypt and loads as "".
            new UserRegistry().Write("Username", "bob");
            // Changing only Username makes the stored password fail to decrypt, so a password is
            // tied to the username it was saved under.
            DynamicSettings.GetSettings();
            Assert.Equal("", DynamicSettings.Settings.Password);
        }
    }
}
