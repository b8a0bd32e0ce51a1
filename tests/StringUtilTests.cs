/*
 * Pins the results of the string and number helpers, including edge cases: a string shorter than
 * the asked length comes back whole, and ToInt gives 0 for non-numeric text and for null instead
 * of throwing.
 */
using Xunit;

public class StringUtilTests
{
    [Fact]
    public void Helpers()
    {
        Assert.Equal("1,234,567", 1234567UL.ToMoneyString());
        Assert.Equal("0", 0U.ToMoneyString());
        Assert.Equal("007", StringUtil.PadLeftZero(7, 3));
        Assert.Equal(2, "中".ToBytes().Length);
        Assert.Equal("中", "中".ToBytes().ToText());
        Assert.Equal(3, "中".ToUTF8Bytes().Length);
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".ToMD5());
        Assert.Equal("CHANGE_M", "CHANGE_ME_KEY".Get8Char());
        Assert.Equal("def", "abcdef".GetLengthCharFromEnd(3));
        Assert.Equal("ab", "ab".GetLengthCharFromEnd(3));
        Assert.Equal(42, "42".ToInt());
        Assert.Equal(0, "4x".ToInt());
        Assert.Equal(0, ((string)null).ToInt());
    }
}
