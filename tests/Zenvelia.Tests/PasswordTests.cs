/*
 * Checks Password.Generate and Password.Validate against the policy held in
 * DynamicSettings.Settings, which each test sets up after the base constructor has cleared the
 * registry and settings.
 */
using System.Linq;
using Xunit;
using Zenvelia.Data;

namespace Zenvelia.Tests
{
    public class PasswordTests : RegistryTest
    {
        public PasswordTests()
        {
            // GetSettings must run first so that Settings exists. The lines below then override
            // its policy in memory only, with the length kept as text.
            DynamicSettings.GetSettings();
            DynamicSettings.Settings.DefaultPasswordLength = "10";
            DynamicSettings.Settings.EnforceNumeric = true;
            DynamicSettings.Settings.EnforceUpperLowerCasePassword = true;
            DynamicSettings.Settings.EnforceSpecialCharacters = true;
        }

        [Fact]
        public void GeneratedPasswordMeetsThePolicyInForce()
        {
            string password = Password.Generate();

            Assert.Equal(10, password.Length);
            Assert.Contains(password, char.IsDigit);
            Assert.Contains(password, char.IsUpper);
            Assert.Contains(password, char.IsLower);
            // The test checks special characters against this set, so Generate has to draw from
            // it.
            Assert.Contains(password, c => "!@#$%^*()_{}[]:-".Contains(c));
            Assert.True(Password.Validate(password));
        }

        [Fact]
        public void GeneratedPasswordHasOnlyTheClassesSwitchedOn()
        {
            DynamicSettings.Settings.DefaultPasswordLength = "4";
            DynamicSettings.Settings.EnforceUpperLowerCasePassword = false;
            DynamicSettings.Settings.EnforceSpecialCharacters = false;

            string password = Password.Generate();

            Assert.Equal(4, password.Length);
            // Numeric stays on from the constructor, so every character must be a digit or a
            // lowercase letter, and any uppercase or special character fails.
            Assert.All(password, c => Assert.True(char.IsDigit(c) || char.IsLower(c)));
        }

        [Fact]
        public void ValidateRefusesAPasswordTooShortOrLackingARequiredClass()
        {
            Assert.True(Password.Validate("Abcdefgh1!"));
            // Against a length of 10 with every class on, "Abcdef1!" has only 8 characters. The
            // next three lack, in turn, a digit, an uppercase letter and a special character.
            Assert.False(Password.Validate("Abcdef1!"));
            Assert.False(Password.Validate("Abcdefghi!"));
            Assert.False(Password.Validate("abcdefgh1!"));
            Assert.False(Password.Validate("Abcdefghi1"));
        }

        [Fact]
        public void ValidateAcceptsAnyTextOfTheLengthWhenNoClassIsRequired()
        {
            DynamicSettings.Settings.EnforceNumeric = false;
            DynamicSettings.Settings.EnforceUpperLowerCasePassword = false;
            DynamicSettings.Settings.EnforceSpecialCharacters = false;

            Assert.True(Password.Validate("abcdefghij"));
        }
    }
}
