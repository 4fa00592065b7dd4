/*
 * Checks across two worlds the room's player list with its role labels. It also checks the
 * fighting scene, where each client owns one fighter and sees the other's copy move and attack.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerListAndMeleeTests
{
    [Fact]
    public void ThePlayerListNamesEachRoleAndDropsPlayersWhoLeave()
    {
        var host = Game.Arena(false);
        foreach (var world in new[] { host.A, host.B })
        {
            var items = world.Objects.Select(o => o.GetComponent<PlayerListItem>()).Where(i => i != null).ToList();
            // Each entry joins the name with its role text, and both worlds list the same two
            // entries in the same order.
            Assert.Equal(new[] { "Alice H E R O", "Bob G H O S T" }, items.Select(i => i.text.text + " " + i.PlayerType.text));
        }
        // After B goes home, A's list keeps only Alice.
        host.Do("B press home", "wait 0.1");
        var left = host.A.Objects.Select(o => o.GetComponent<PlayerListItem>()).Where(i => i != null);
        Assert.Equal(new[] { "Alice" }, left.Select(i => i.text.text));
    }

    [Fact]
    public void EachClientSpawnsItsRolesFighter()
    {
        // A loading scene 4 brings B there too. A owns the Fighting Player and B the Fighting
        // Enemy.
        var host = Game.Arena(false).Do("A load 4", "wait 0.1");
        Assert.Equal(4, host.B.Scene);
        Assert.True(host.A.Get<FightingPlayer>().pv.IsMine);
        Assert.True(host.B.Get<FightingEnemy>().pv.IsMine);
        Assert.Equal(1, host.A.Count("Fighting Player"));
        Assert.Equal(1, host.B.Count("Fighting Enemy"));
    }

    [Fact]
    public void FightersMoveAttackAndAreFollowed()
    {
        // Holding left sets Running and turns the fighter to 180 degrees. A click starts an attack
        // that freezes it and shows on B's copy. trueMovable frees it, and the still-held key
        // moves it more than 0.5 left within 0.2 s.
        var host = Game.Arena(false).Do("A load 4", "wait 1.1", "A keys -1 0", "wait 0.2");
        var fighter = host.A.Get<FightingPlayer>();
        Assert.True(fighter.anim.GetBool("Running"));
        Assert.Equal(180, fighter.transform.eulerAngles.y, 1);
        host.Do("A click", "wait 0.5");
        var x = fighter.transform.position.x;
        Assert.False(fighter.isMovable);
        Assert.True(host.B.Get<FightingPlayer>().anim.GetBool("Attack"));
        host.Do("wait 0.5");
        Assert.Equal(x, fighter.transform.position.x);
        Assert.Equal(x, host.B.Get<FightingPlayer>().transform.position.x, 1);
        fighter.trueMovable();
        host.Do("wait 0.2");
        Assert.True(fighter.transform.position.x < x - 0.5f);
    }
}
