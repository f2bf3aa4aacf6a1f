/*
 * Checks QuickSIN scoring and storage. A list's SNR loss is 25.5 minus its correct keywords, a
 * test averages its non-practice lists, and a test with its lists survives AudioSession's
 * EncodeData and ParseData round trip.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

public class QuickSINTests
{
    /// <summary>
    /// Marks the first correctKeywords keywords as correct, five per sentence: keyword k goes to
    /// sentence k / 5, position k % 5.
    /// </summary>
    private static QuickSINList List(string number, int correctKeywords, bool practice = false)
    {
        QuickSINList list = new QuickSINList(new QuickSINMaterialList { Listnumber = number, TrackID = 7 }) { Practice = practice };
        for (int k = 0; k < correctKeywords; k++)
            list.QuickSINSentences[k / 5].Keywords[k % 5] = true;
        return list;
    }

    [Fact]
    public void SNRLossIs25Point5LessTheCorrectKeywordsAndATestAveragesItsScoredLists()
    {
        Assert.Equal(18.5f, List("1", 7).SNRLoss);
        Assert.Equal(25.5f, List("1", 0).SNRLoss);

        QuickSINTest test = new QuickSINTest("QS");
        // With no scored lists the test reports 25.5, the same value as a list with no correct
        // keywords.
        Assert.Equal(25.5f, test.SNRLoss());
        test.QuickSINLists.Add(List("1", 30, practice: true));
        test.QuickSINLists.Add(List("2", 5));
        test.QuickSINLists.Add(List("3", 2));
        Assert.Equal(22f, test.SNRLoss());   // (20.5 + 23.5) / 2; the practice list is left out
    }

    [Fact]
    public void AQuickSINTestSurvivesTheSessionBlob()
    {
        AudioSession session = new AudioSession();
        QuickSINTest test = new QuickSINTest("Right") { EarIndex = 1, SignalOutput = 3, PresentationLevel = 70, Note = "quiet room" };
        test.QuickSINLists.Add(List("4", 9));
        test.QuickSINLists.Add(List("5", 3, practice: true));
        session.QuickSINTests.Add(test);
        session.EncodeData();

        // Only Data and PrivateData are carried over, so everything asserted below comes from the
        // encoded bytes.
        AudioSession read = new AudioSession { Data = session.Data, PrivateData = session.PrivateData };
        Assert.True(read.ParseData(true));

        QuickSINTest back = Assert.Single(read.QuickSINTests);
        Assert.Equal(1, back.EarIndex);
        Assert.Equal(70, back.PresentationLevel);
        Assert.Equal("Right", back.FriendlyName);
        Assert.Equal("quiet room", back.Note);
        Assert.Equal(new[] { "List 4 ", "List 5 " }, back.QuickSINLists.Select(l => l.FriendlyName));
        Assert.Equal(new short[] { 7, 7 }, back.QuickSINLists.Select(l => l.QSMaterialList.TrackID));
        Assert.Equal(new[] { false, true }, back.QuickSINLists.Select(l => l.Practice));
        Assert.Equal(16.5f, back.QuickSINLists[0].SNRLoss);
        // 9 correct keywords give 16.5, and the practice list is left out of the test's value.
        Assert.Equal(16.5f, back.SNRLoss());
        Assert.True(read.HasQuickSINDataProp);
    }
}
