/*
 * Checks ApplicationSettingsParser.Parse on argument arrays: a help switch anywhere clears the
 * flags given before it and after it, and unrecognised tokens are skipped without changing the
 * known flags.
 */
using ElevatedPrivilegesOnDemand;
using Xunit;

public class ApplicationSettingsParserTests
{
    [Fact]
    public void HelpWinsOverEverythingAndDropsEarlierFlags()
    {
        ApplicationSettings settings = ApplicationSettingsParser.Parse(new[] { "--do", "--engage", "-?", "--do" });
        Assert.True(settings.UsageFlag);
        Assert.False(settings.DoFlag);
        Assert.False(settings.EngageFlag);
    }

    [Fact]
    public void UnknownArgumentsAreIgnored()
    {
        ApplicationSettings settings = ApplicationSettingsParser.Parse(new[] { "foo", "--do", "/x" });
        Assert.True(settings.DoFlag);
        Assert.False(settings.EngageFlag);
        Assert.False(settings.UsageFlag);
    }
}
