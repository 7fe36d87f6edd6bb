/*
 * Runs GetConfiguration against a live server to check what a setup connection saves and how the
 * server's major version chooses the password policy. It also checks that WebDAV folder creation
 * succeeds only once per folder.
 */
using System.IO;
using Xunit;
using Zenvelia.Data;

namespace Zenvelia.Tests
{
    public class SetupTests : ServerTest
    {
        public SetupTests()
        {
            // This runs after the base constructor, so each test starts from the template
            // settings: the default address and SaveOnly.
            DynamicSettings.GetSettings();
        }

        [Fact]
        public void ConfigurationFromAVersion12ServerIsSaved()
        {
            StartServer(o => { o.MinLength = 10; o.EnforceNumericCharacters = false; o.EnforceSpecialCharacters = true; o.EnforcePassword = true; });

            // As Setup's Connect does with the address the user typed.
            Assert.True(new ZenveliaApiResult(ValidateUrl.Format(Url + "/"), User, UserPassword).GetConfiguration().Result);

            // Settings is dropped and reloaded so that the asserts read what was written to the
            // registry. The saved address equals Url, although it was passed in with a trailing
            // slash.
            DynamicSettings.Settings = null;
            DynamicSettings.GetSettings();
            Assert.Equal(Url, DynamicSettings.Settings.Url);
            Assert.Equal(User, DynamicSettings.Settings.Username);
            Assert.Equal(UserPassword, DynamicSettings.Settings.Password);
            Assert.Equal(WebDavRoot, DynamicSettings.Settings.WebDav);
            // From a version 12 server the policy is copied: MinLength 10 becomes the text "10",
            // and the numeric, special and share-password switches follow the server.
            Assert.Equal("10", DynamicSettings.Settings.DefaultPasswordLength);
            Assert.False(DynamicSettings.Settings.EnforceNumeric);
            Assert.True(DynamicSettings.Settings.EnforceSpecialCharacters);
            Assert.True(DynamicSettings.Settings.DefaultEnforcePassword);
            Assert.Equal((int)Method.Upload, DynamicSettings.Settings.SetupState);
        }

        [Fact]
        public void AnotherVersionGetsTheFixedPasswordPolicy()
        {
            StartServer(o => { o.Major = 11; o.MinLength = 12; o.EnforceSpecialCharacters = true; });

            Assert.True(new ZenveliaApiResult(Url, User, UserPassword).GetConfiguration().Result);

            // With Major 11, the server's MinLength 12 and its special switch are ignored. The
            // fixed policy is length 8, numeric on and special off.
            Assert.Equal("8", DynamicSettings.Settings.DefaultPasswordLength);
            Assert.False(DynamicSettings.Settings.EnforceSpecialCharacters);
            Assert.True(DynamicSettings.Settings.EnforceNumeric);
        }

        [Fact]
        public void WrongPasswordFailsAndLeavesSetupPending()
        {
            StartServer();

            Assert.False(new ZenveliaApiResult(Url, User, "wrong").GetConfiguration().Result);

            // A refused login saves nothing: the template address and SaveOnly remain.
            Assert.Equal((int)Method.SaveOnly, DynamicSettings.Settings.SetupState);
            Assert.Equal("https://cloud.zenvelia.com", DynamicSettings.Settings.Url);
        }

        [Fact]
        public void SetupFoldersAreMadeOnceOnTheServer()
        {
            StartServer();
            var webDav = new WebDav(Url, WebDavRoot, User, UserPassword);

            Assert.True(webDav.ExecuteCreateDir("", "Outlook"));
            Assert.True(webDav.ExecuteCreateDir("/Outlook/", "Upload-Files"));

            Assert.True(Directory.Exists(Path.Combine(Root, "Outlook", "Upload-Files")));
            // Creating a folder that already exists returns false.
            Assert.False(webDav.ExecuteCreateDir("/Outlook/", "Upload-Files"));
        }
    }
}
