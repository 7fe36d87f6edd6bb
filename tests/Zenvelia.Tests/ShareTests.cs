/*
 * Creates public link shares through the client against a running server and reads back the Share
 * records the server kept. The tests cover a folder share, a file share with an expiry, a share
 * the server refuses, and a server that is not running.
 */
using System;
using Xunit;
using Zenvelia.Data;
using ZenveliaServer;

namespace Zenvelia.Tests
{
    public class ShareTests : ServerTest
    {
        /// <summary>
        /// Share paths include a folder named after the day in yyyyMMdd form, taken when the test
        /// instance is built.
        /// </summary>
        private readonly string _today = DateTime.Now.ToString("yyyyMMdd");

        private ZenveliaApiResult SetUp()
        {
            // The folders that Setup makes.
            var webDav = new WebDav(Url, WebDavRoot, User, UserPassword);
            webDav.ExecuteCreateDir("", "Outlook");
            webDav.ExecuteCreateDir("/Outlook/", "Upload-Files");
            webDav.ExecuteCreateDir("/Outlook/", "Public-Share");
            return new ZenveliaApiResult(Url, WebDavRoot, User, UserPassword);
        }

        [Fact]
        public void ShareFolderGivesAPublicUploadShareOfANewFolder()
        {
            var server = StartServer();

            // As ViewExtend names the share.
            string name = UniqueFileName.Create();
            string url = SetUp().CreateShare(name, "Pass1234", NextType.ShareFolder).Result;

            var share = Assert.Single(server.Shares);
            // The returned link is the server address, then /s/, then the token the server chose.
            Assert.Equal(Url + "/s/" + share.Token, url);
            Assert.Equal("/Outlook/Public-Share/" + _today + "/" + name, share.Path);
            // ShareFolder gives an upload-enabled share under Public-Share, while ShareFiles gives
            // a download-only one under Upload-Files.
            Assert.True(share.PublicUpload);
            Assert.Equal("Pass1234", share.Password);
            Assert.Null(share.Expiration);
        }

        [Fact]
        public void ShareFilesGivesADownloadShareWithItsExpiry()
        {
            var server = StartServer();

            string url = SetUp().CreateShare("second", "Pass1234", new DateTime(2030, 1, 31, 15, 0, 0), NextType.ShareFiles).Result;

            var share = Assert.Single(server.Shares);
            Assert.Equal(Url + "/s/" + share.Token, url);
            Assert.Equal("/Outlook/Upload-Files/" + _today + "/second", share.Path);
            Assert.False(share.PublicUpload);
            // The expiry reaches the server as the date alone, and the time of day passed in is
            // dropped.
            Assert.Equal(new DateTime(2030, 1, 31), share.Expiration);
        }

        [Fact]
        public void RefusedShareGivesNoUrl()
        {
            var server = StartServer(o => o.EnforcePassword = true);

            // With passwords enforced, an empty password is refused, and CreateShare returns ""
            // instead of failing.
            Assert.Equal("", SetUp().CreateShare("third", "", NextType.ShareFolder).Result);
            Assert.Empty(server.Shares);
        }

        [Fact]
        public void UnreachableServerGivesNoUrl()
        {
            // No server listens on Url.
            Assert.Equal("", SetUp().CreateShare("fourth", "Pass1234", NextType.ShareFiles).Result);
        }
    }
}
