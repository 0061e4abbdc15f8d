/*
 * Tests app rules by direct calls, not through pages: version comparison, cleanup of message text,
 * weekday names, encryption with its kept key, and how a cancelled request turns into a user
 * error.
 */
using System.Reflection;
using CyleFen.CommonClass;
using CyleFen.Constants;
using Xunit;

namespace CyleFen.Tests;

public class RulesTests : AppTest
{
    [Theory]
    [InlineData("1.0.10", true)]
    [InlineData("1.1.0", true)]
    [InlineData("0.9.9", false)]
    [InlineData("1.0.8", false)]
    [InlineData("1.0.8.1", true)]
    public void A_server_version_is_newer_when_its_first_differing_part_is_a_greater_number(string version, bool newer)
    {
        var serverVersionIsNewer = typeof(Main).GetMethod("ServerVersionIsNewer", BindingFlags.NonPublic | BindingFlags.Static);

        Assert.Equal(newer, serverVersionIsNewer.Invoke(null, new object[] { version }));
    }

    [Fact]
    public void Message_text_loses_its_tags_line_breaks_and_quote_entities()
    {
        // Bracketed tags are dropped, "&quot;" becomes a quote, and the line break becomes a
        // space.
        Assert.Equal("Ответ: \"да\" ок", CommonMethods.TextEdit("[quote]Ответ:[/quote]\n&quot;да&quot; ок"));
        Assert.Equal("Объявление текст", CommonMethods.TextEdit("[header]Объявление[/header] текст[footer][/footer]"));
    }

    [Fact]
    public void Weekday_numbers_name_Monday_to_Sunday_and_anything_else_nothing()
    {
        Assert.Equal(new[] { "Понедельник", "Вторник", "Среда", "Четверг", "Пятница", "Суббота", "Воскресенье" },
            Enumerable.Range(1, 7).Select(day => CommonMethods.GetDayOfWeek(day.ToString())));
        // A number outside 1..7, or null, gives an empty string.
        Assert.Equal("", CommonMethods.GetDayOfWeek("8"));
        Assert.Equal("", CommonMethods.GetDayOfWeek(null));
    }

    [Fact]
    public void Encryption_round_trips_and_its_key_is_kept_across_starts()
    {
        Start();
        var key = SavingData.KeyEncrypt;
        var secret = DataEncryption.EncryptString(key, "пароль");

        Assert.NotEqual("пароль", secret);
        Assert.Equal("пароль", DataEncryption.DecryptString(key, secret));
        Run("quit");
        // Clearing the key in memory means the restart must read it back from the saved
        // properties.
        SavingData.KeyEncrypt = null;
        Start();
        Assert.Equal(key, SavingData.KeyEncrypt);
    }

    [Fact]
    public void A_cancelled_request_is_told_as_no_answer_and_not_reported()
    {
        // A cancellation text maps to the no-answer message, and no report reaches the server.
        Assert.Equal(ErrorMessage.BodyErrorNoAnswerFromServer, CommonMethods.SendErrorMessage("The operation was canceled."));
        Assert.Empty(Server.ErrorReports);
    }
}
