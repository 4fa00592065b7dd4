/*
 * Walks a world through the lobby: connecting under a nickname, creating and joining rooms, and
 * the back, home and quit buttons. It also covers refusal of short names and of rooms that are
 * missing or full. Photon state is checked inside the world with host.A.Do, and printed messages
 * are captured with Game.Output.
 */
using System;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void ConnectingWithANicknameOpensTheConnectedScreen()
    {
        var host = new Host().Do("A type Alice", "A press connect");
        Assert.Contains("[create]", host.A.Show());
        host.A.Do(() => Assert.Equal("Alice", PhotonNetwork.NickName));
    }

    [Fact]
    public void CreatingARoomMakesTheShooter()
    {
        // A two-letter room name shows no confirm button. A longer one, once confirmed, loads
        // scene 1 with a shooter this client owns.
        var host = new Host().Do("A type Alice", "A press connect", "A press create", "A type ab");
        Assert.DoesNotContain("[confirm]", host.A.Show());
        host.Do("A type shooters", "A press confirm", "wait 0.1");
        Assert.Equal(1, host.A.Scene);
        Assert.True(host.A.Get<Player>().pv.IsMine);
    }

    [Fact]
    public void JoiningARoomMakesTheGhost()
    {
        var host = Game.Arena(false);
        Assert.Equal(1, host.B.Scene);
        Assert.True(host.B.Get<GhostMovement>().pv.IsMine);
        Assert.False(host.A.Get<GhostMovement>().pv.IsMine);
    }

    [Fact]
    public void BackHomeAndQuit()
    {
        var host = new Host().Do("A type Alice", "A press connect", "A press join", "A press back");
        Assert.Contains("[join]", host.A.Show());
        host.Do("A press home");
        Assert.Contains("[connect]", host.A.Show());
        host.A.Do(() => Assert.False(PhotonNetwork.IsConnected));
        // Application.quitting is hooked only around the quit press and unhooked before the
        // assertion, so the handler does not outlive the test.
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        host.Do("A press quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ShortNamesAreRefusedWithAFadingWarning()
    {
        // A two-letter nickname is refused with a warning and no connection, and six seconds later
        // the warning is gone.
        var host = new Host().Do("A type Al", "A press connect");
        Assert.Contains("Warning Message", host.A.Show());
        host.A.Do(() => Assert.False(PhotonNetwork.IsConnected));
        host.Do("wait 6");
        Assert.DoesNotContain("Warning Message", host.A.Show());

        // Submitting a two-letter room name empties the field, shows the warning and leaves the
        // world on scene 0.
        host.Do("A type Alice", "A press connect", "A press create", "A type ab", "A press submit");
        Assert.Contains("Room Screen Input field: ''", host.A.Show());
        Assert.Contains("Warning Message", host.A.Show());
        host.Do("wait 0.1");
        Assert.Equal(0, host.A.Scene);
    }

    [Fact]
    public void JoiningAMissingOrFullRoomPrintsPhotonsMessage()
    {
        var host = Game.Arena(false);
        // A third world, C, opens the lobby scene itself. It tries a room that does not exist,
        // then the arena room that already holds two players, and Photon's messages are printed
        // with the [C] prefix.
        var carl = new World("C");
        carl.Do(() => SceneManager.LoadScene(0));
        var printed = Game.Output(() => host.Do("wait 0.1", "C type Carl", "C press connect", "C press join",
            "C type nowhere", "C press submit", "C type " + Game.Room, "C press submit", "wait 0.1"));
        Assert.Contains("[C] Game does not exist", printed);
        Assert.Contains("[C] Game full", printed);
        Assert.Equal(0, carl.Scene);
    }
}
