/*
 * Checks how a file name becomes an icon. Mime.Lookup maps the name to a MIME type by its
 * extension, and ImageTranslation.Get maps that type to an icon name, which must exist as a PNG in
 * the output folder.
 */
using System;
using System.IO;
using Xunit;
using Zenvelia.Data.MimeSharp;
using Zenvelia.Data.MimeTranslate;

namespace Zenvelia.Tests
{
    public class FileTypeTests
    {
        [Fact]
        public void ImageTranslationGivesTheIconOfAKnownTypeAndFileOtherwise()
        {
            Assert.Equal("application-pdf", ImageTranslation.Get("application/pdf"));
            // The OpenDocument spreadsheet template type maps to the shared spreadsheet icon, not
            // to one named after itself.
            Assert.Equal("x-office-spreadsheet", ImageTranslation.Get("application/vnd.oasis.opendocument.spreadsheet-template"));
            Assert.Equal("file", ImageTranslation.Get("application/x-unknown"));
        }

        [Fact]
        public void MimeLookupGivesTheTypeOfAFileName()
        {
            Assert.Equal("application/pdf", Mime.Lookup(@"C:\Users\me\report.pdf"));
            Assert.Equal("image/png", Mime.Lookup("photo.png"));
            // A name with no extension falls back to application/octet-stream.
            Assert.Equal("application/octet-stream", Mime.Lookup("README"));
        }

        [Theory]
        [InlineData("script.js")]
        [InlineData("data.json")]
        [InlineData("letter.docx")]
        public void EveryLookedUpFileHasItsIconImage(string file)
        {
            // FileUpload loads Resources/Images/FileTypes/<icon>.png for each file it lists.
            string icon = ImageTranslation.Get(Mime.Lookup(file));

            // Passing icon as the message names the missing image when the assertion fails.
            Assert.True(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "/Resources/Images/FileTypes/" + icon + ".png"), icon);
        }
    }
}
