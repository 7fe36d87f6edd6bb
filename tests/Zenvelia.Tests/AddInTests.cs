/*
 * Starts the add-in against a fresh Outlook Application and checks that the registry template is
 * written and translations are loaded.
 */
using Microsoft.Office.Interop.Outlook;
using Xunit;
using Zenvelia.Data;

namespace Zenvelia.Tests
{
    public class AddInTests : RegistryTest
    {
        [Fact]
        public void StartupLoadsSettingsAndLanguageAndFollowsTheLastComposeMail()
        {
            var outlook = new Application();
            new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory()).Start(outlook);

            Assert.Equal(23, new UserRegistry().ItemCount());
            Assert.Equal("Upload", Language.Translations.gpUpload);

            var first = new MailItem();
            var second = new MailItem();
            outlook.Inspectors.Open(first);
            outlook.Inspectors.Open(second);
            // An inspector on a non-mail object does not replace theCurrentMail, which stays on
            // the last MailItem opened.
            outlook.Inspectors.Open(new object());
            Assert.Same(second, ThisAddIn.theCurrentMail);
        }
    }
}
