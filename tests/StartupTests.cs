/*
 * Three xUnit facts check startup and data handling: the static tables load with the expected
 * counts and text, FmodAudioSystem.Init keeps a music-off switch, the roles table parses the same
 * under a comma-decimal culture, and a MazeBlock survives a protobuf round trip. The table tests
 * call TestHost.Begin first.
 */
using System.Globalization;
using System.IO;
using com.vector.NetworkData;
using ProtoBuf;
using Xunit;

public class StartupTests
{
    [Fact]
    public void InitAllLoadsTablesAndKeepsTheMusicSwitch()
    {
        TestHost.Begin();

        Assert.Equal(4, RolesRes.roles.Count);
        Assert.Equal(26, LevelRes.levels.Count);
        Assert.Equal(3, MultiRes.allSegs.Count);
        Assert.Equal("You Win", Localization.getLocalString("txtWin", "?"));

        FmodAudioSystem.SwitchMusic(false);
        FmodAudioSystem.isMusic = true;
        // Init must take the music setting from the earlier SwitchMusic(false), not from the
        // isMusic field set to true just before.
        FmodAudioSystem.Init();
        Assert.False(FmodAudioSystem.isMusic);
        Assert.True(FmodAudioSystem.isSound);
    }

    [Fact]
    public void TheRolesTableReadsTheSameUnderACommaDecimalCulture()
    {
        TestHost.Begin();
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Clearing first makes Init rebuild the table while de-DE is current, where a comma is
            // the decimal separator.
            RolesRes.roles.Clear();
            RolesRes.Init();
            Assert.Equal(0.99f, RolesRes.roles[3].spendMoney);
        }
        finally
        {
            // Restoring the culture and reloading the table keeps later tests on the normally
            // loaded data.
            CultureInfo.CurrentCulture = culture;
            RolesRes.roles.Clear();
            RolesRes.Init();
        }
    }

    [Fact]
    public void MazeBlockCrossesTheWireUnchanged()
    {
        var block = new MazeBlock(new MazePos(7, 3), MazeRoleEvent.BOMB, 12.5f);
        block.arrow = MazeArrow.Left;
        block.extraStr = "bombProps_7_3";
        block.extraInt = 42;
        block.extraBool = true;

        var stream = new MemoryStream();
        Serializer.Serialize(stream, block.BuildMazeEvent());
        // Rewinding is needed so Deserialize reads from the start of the stream.
        stream.Position = 0;
        var evt = Serializer.Deserialize<MazeEvent>(stream);
        var back = MazeBlock.BuildMazeBlock(evt);

        Assert.Equal(MazeEventType.PLAY_EVENT, evt.type);
        Assert.Equal(7, back.mazePos.m_Row);
        Assert.Equal(3, back.mazePos.m_Col);
        Assert.Equal(MazeArrow.Left, back.arrow);
        Assert.Equal(MazeRoleEvent.BOMB, back.roleEvent);
        Assert.Equal(12.5f, back.outTimeStamp);
        Assert.Equal("bombProps_7_3", back.extraStr);
        Assert.Equal(42, back.extraInt);
        Assert.True(back.extraBool);
    }
}
