/*
 * Checks AudioSession's SQL insert text for two record types, and the fixed-length string fields
 * of BlobWriter and BlobReader.
 */
using System.Text.RegularExpressions;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

public class RecordTests
{
    [Theory]
    [InlineData("Audiogram", 207)]
    [InlineData("Tympanogram", 30)]
    public void TheInsertStringHasAParameterForEveryColumn(string type, int columns)
    {
        string insert = new AudioSession().GetInsertString(type);

        // Captures the table name, the column list and the parameter list. The pattern only works
        // while neither list contains parentheses.
        Match m = Regex.Match(insert, @"^INSERT INTO (\w+) \(([^)]*)\) VALUES \(([^)]*)\)$");
        Assert.True(m.Success);
        Assert.Equal(type, m.Groups[1].Value);
        string[] names = m.Groups[2].Value.Split(',');
        string[] parameters = m.Groups[3].Value.Split(',');
        Assert.Equal(columns, names.Length);
        Assert.Equal(columns, parameters.Length);
        Assert.All(parameters, p => Assert.StartsWith("@", p));
        // The first parameter is @dateYear, and the last is @ plus the last column's name.
        Assert.Equal("@dateYear", parameters[0]);
        Assert.Equal("@" + names[^1], parameters[^1]);
    }

    [Fact]
    public void AnyOtherTypeGivesNoInsertString()
    {
        // The type match is case-sensitive, so lower-case audiogram gives an empty string.
        Assert.Equal("", new AudioSession().GetInsertString("audiogram"));
    }

    [Fact]
    public void FixedStringFieldsArePaddedWithNulsAndReadBack()
    {
        MemoryStream stream = new MemoryStream();
        BlobWriter writer = new BlobWriter(stream);
        writer.WriteStringBytes("Hi", 5);
        writer.WriteStringWChars("Hi", 4);
        writer.WriteStringWCharsWithLen("abc", 5);
        writer.WriteStringWCharsWithLen("abcdefg", 5);
        writer.Write((short)7);
        writer.Flush();

        byte[] bytes = stream.ToArray();
        // Byte strings use one byte per character and wide strings two, and the counted strings
        // add a two-byte length before their characters.
        Assert.Equal(5 + 8 + 2 * (2 + 10) + 2, bytes.Length);
        Assert.Equal(new byte[] { (byte)'H', (byte)'i', 0, 0, 0 }, bytes[..5]);
        // Offset 13 lies just past the first two fields, where the first counted string stores its
        // length of 3.
        Assert.Equal(3, BitConverter.ToUInt16(bytes, 13));

        stream.Position = 0;
        BlobReader reader = new BlobReader(stream);
        // The byte read drops the NUL padding while ReadStringWChars keeps it, and the over-long
        // counted string comes back cut to five characters.
        Assert.Equal("Hi", reader.ReadStringBytes(5));
        Assert.Equal("Hi\0\0", reader.ReadStringWChars(4));
        Assert.Equal("abc", reader.ReadStringWCharsWithLen(5));
        Assert.Equal("abcde", reader.ReadStringWCharsWithLen(5));
        Assert.Equal(7, reader.ReadInt16());
    }
}
