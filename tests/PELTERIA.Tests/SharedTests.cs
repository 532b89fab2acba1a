/*
 * Tests shared helpers: the Password type, the GlobalUtils parsers and converters, and resource
 * lookups. Password is checked for round-tripping through encryption, for comparing by decrypted
 * text even across keys, and for how it rejects bad input. GlobalUtils turns server strings into
 * enums, falling back to a default on unknown values, classifies a time into a part of the week,
 * converts enum counts to integers, and cleans text for XML. The last test checks resource
 * strings, icons and the status-alert frequency list.
 */
using System;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.Shared.Resources;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class PasswordTests
    {
        [Fact]
        public void EncryptsAndComparesByPlainText()
        {
            // The constructor encrypts at once, so EncryptedText must differ from the plain input.
            var pwd = new Password("s3cret");
            Assert.NotEqual("s3cret", pwd.EncryptedText);
            Assert.Equal("s3cret", pwd.getDecryptedText());
            // Equals accepts a plain string and compares it with the decrypted text.
            Assert.True(pwd.Equals("s3cret"));
            Assert.False(pwd.Equals("other"));
            // Two passwords compare equal when their decrypted texts match, even when they were
            // encrypted with different keys.
            Assert.True(pwd.Equals(new Password("s3cret", "another key")));
            // Null is simply not equal; it does not throw.
            Assert.False(pwd.Equals((object)null));
            // Any other argument type, such as an int, throws InvalidPasswordException.
            Assert.Throws<InvalidPasswordException>(() => pwd.Equals(42));
        }

        [Fact]
        public void KeepsTextEncryptedWithTheDefaultKey()
        {
            // A parameterless Password given only encrypted text decrypts it with the default key;
            // this is the path taken when a stored password is read back.
            var saved = new Password { EncryptedText = new Password("admin").EncryptedText };
            Assert.Equal("admin", saved.getDecryptedText());
            // Text that is not valid Base64 fails on decryption with InvalidPasswordException.
            Assert.Throws<InvalidPasswordException>(() => new Password { EncryptedText = "not base64!" }.getDecryptedText());
        }
    }

    public class GlobalUtilsTests
    {
        [Fact]
        public void ParsesServerValuesWithDefaults()
        {
            // Each parser maps a matching name to its enum value and an unknown name to a fixed
            // default: Key, None, Pro and BBPro in the lines below.
            Assert.Equal(AccountType.Trial, GlobalUtils.GetAccountType("Trial"));
            Assert.Equal(AccountType.Key, GlobalUtils.GetAccountType("unknown"));
            Assert.Equal(PELTERIAPlusType.Premium, GlobalUtils.GetPELTERIAPlusType("Premium"));
            Assert.Equal(PELTERIAPlusType.None, GlobalUtils.GetPELTERIAPlusType(""));
            Assert.Equal(SubscriptionType.WindowsOS, GlobalUtils.GetSubscriptionType("WindowsOS"));
            Assert.Equal(SubscriptionType.Pro, GlobalUtils.GetSubscriptionType("x"));
            Assert.Equal(AccountTypeName.iPadBasic, GlobalUtils.GetAccountTypeName("iPadBasic"));
            // "Nokia" is not a name of the enum, so the BBPro default is returned.
            Assert.Equal(AccountTypeName.BBPro, GlobalUtils.GetAccountTypeName("Nokia"));
            Assert.Equal(AccountTypeStatus.Expired, GlobalUtils.GetAccountTypeStatus("Expired"));
            Assert.Equal(AccountTypeStatus.Disabled, GlobalUtils.GetAccountTypeStatus("Disabled"));
            // "True" parses as true but "yes" does not, so only boolean text is accepted.
            Assert.True(GlobalUtils.GetSecurityPurchased("True"));
            Assert.False(GlobalUtils.GetSecurityPurchased("yes"));
            // Only the lowercase "true" counts here, so this parser is case-sensitive, unlike
            // GetSecurityPurchased.
            Assert.True(GlobalUtils.GetIsMobileDisabled("true"));
            Assert.False(GlobalUtils.GetIsMobileDisabled("True"));
        }

        /// <summary>
        /// Each row pairs a time with the expected part of the week. Weekend covers Saturday,
        /// Monday up to early morning, and Friday evening; Friday morning still counts as a weekday
        /// night.
        /// </summary>
        [Theory]
        [InlineData("2024-03-09 12:00", SyncSchedule.Weekend)]      // Saturday
        [InlineData("2024-03-11 06:00", SyncSchedule.Weekend)]      // Monday before 6:59
        [InlineData("2024-03-11 12:00", SyncSchedule.WeekdayDay)]
        [InlineData("2024-03-12 19:00", SyncSchedule.WeekdayNight)]
        [InlineData("2024-03-15 06:00", SyncSchedule.WeekdayNight)] // Friday morning
        [InlineData("2024-03-15 19:00", SyncSchedule.Weekend)]      // Friday evening
        public void TellsThePartOfTheWeek(string when, SyncSchedule expected)
        {
            // DateTime.Parse reads the row's text in the current culture.
            Assert.Equal(expected, GlobalUtils.CheckSyncSchedule(DateTime.Parse(when)));
        }

        [Fact]
        public void ConvertsCountsAndCleansText()
        {
            // Enum counts become plain numbers; ALLN gives 0, the value that stands for no limit.
            Assert.Equal(15, GlobalUtils.getHNumberAsInt(NumberHToSync.Recent15));
            Assert.Equal(0, GlobalUtils.getNNumberAsInt(NumberNToSync.ALLN));
            Assert.Equal(270, GlobalUtils.getStatusAlertFrequencyAsInt(StatusAlertsFrequency.TwoHundredSeventyDays));
            // Both the current and the older "do not map" texts count as unmapped; any other value
            // counts as mapped.
            Assert.False(GlobalUtils.IsMapped(ResourceUtils.getDoNotMapString()));
            Assert.False(GlobalUtils.IsMapped(ResourceUtils.getDoNotMapOldString()));
            Assert.True(GlobalUtils.IsMapped("FIRSTNAME"));
            Assert.Equal("a\tb\nc", GlobalUtils.NormalizeStringForXML("a\u0001\tb\n\uFFFEc"));
            // A character reference to a disallowed character (&#x1;) is removed and leaves the
            // spaces around it, while a valid one (&#65;) stays as written.
            Assert.Equal("x  y&#65;", GlobalUtils.NormalizeStringForXML("x &#x1; y&#65;"));
            Assert.False(GlobalUtils.IsDateSet(DateTime.MinValue));
            // Surrounding spaces are trimmed before checking the address; an address with nothing
            // after the @ fails.
            Assert.True(GlobalUtils.IsEmailAddress(" admin@example.com "));
            Assert.False(GlobalUtils.IsEmailAddress("admin@"));
        }

        [Fact]
        public void GivesTextsAndComboLists()
        {
            // The format puts its second argument (the value) before its first (the key), so
            // arguments K, V, E give "value V of key K".
            Assert.Equal("Reading registry value V of key K failed: E",
                String.Format(ResourceMgr.getResourceString("exception.registry.lookup.failed"), "K", "V", "E"));
            // An unknown key gives null, not an exception.
            Assert.Null(ResourceMgr.getResourceString("no.such.key"));
            Assert.NotNull(ResourceMgr.getResourceIcon("connection.icon.online"));
            var days = ResourceUtils.createStatusAlertsFrequencyList();
            // The frequency list ends with the 360-day entry; each item is an EnumeratedDataSource
            // whose EnumValue is the number of days.
            Assert.Equal(360, ((EnumeratedDataSource)days[days.Count - 1]).EnumValue);
        }
    }
}
