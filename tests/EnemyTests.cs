using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Every test here starts inside Level_1, with Play waiting past the loading screen.
    /// </summary>
    public EnemyTests() => Play();

    private static Damageable Enemy(string name) => GameObject.Find(name).GetComponent<Damageable>();

    [Fact]
    public void PunchesHitTheEnemyInReachAndThreeKillIt()
    {
        Click();
        Assert.Contains("Punching!", log.ToString());
        Assert.Contains("Enemy hit!", log.ToString());
        // The first punch must add exactly one Stunned trigger to the static enemy.
        Assert.Single(AnimatorOf("Enemy static").triggers, "Stunned");
        Run("wait 0.5");
        Click();
        Run("wait 0.5");
        // Two punches are not enough; the third must kill.
        Assert.DoesNotContain("Death", AnimatorOf("Enemy static").triggers);
        Click();
        Assert.Contains("Death", AnimatorOf("Enemy static").triggers);
        Run("wait 3");
        Assert.False(Visible("Enemy static"));
    }

    [Fact]
    public void ABulletKillsTheEnemyItHitsWhichDropsItsWeapon()
    {
        GameObject.Find("Enemy unarmed").SetActive(false);
        Item.SpawnItem(game.pistol, Player.GetComponent<ItemHolder>());
        // From this spot the armed enemy sees the player, as the attacking test below shows.
        Player.position = new Vector3(8, 0, 11);
        Run("wait 0.4");
        Click();
        Run("wait 0.2");
        Assert.Equal("Dead", Text("Enemy armed state"));
        Assert.Null(Holding("Enemy armed"));
        // The body is still there 2.7 s after the kill and gone by 3.2 s.
        Run("wait 2.5");
        Assert.True(Visible("Enemy armed"));
        Run("wait 0.5");
        Assert.False(Visible("Enemy armed"));
    }

    [Fact]
    public void BulletsStopOnTerrainAndDieAfterTheirLifetime()
    {
        GameObject.Find("Enemy unarmed").SetActive(false);
        Item.SpawnItem(game.pistol, Player.GetComponent<ItemHolder>());
        // Negative mouse y pitches down, so this shot hits the ground. The later +320 nets +160
        // and aims at the sky.
        Run("wait 0.4", "mouse 0 -160");
        Click();
        Run("wait 0.5");
        GameObject down = Bullets.Single();
        Vector3 landed = down.transform.position;
        Assert.True(down.GetComponent<Rigidbody>().isKinematic);
        Run("mouse 0 320");
        Click();
        // Exactly one new bullet, which also shows the grounded one is still counted.
        GameObject up = Bullets.Single(b => b != down);
        Run("wait 9");
        // Unity's == is true for destroyed objects, so these checks see removal even though the
        // references are kept. The grounded bullet outlives 9.5 s, and both are gone by 11 s.
        Assert.True(up != null && down != null);
        Assert.Equal(landed, down.transform.position);
        Run("wait 2");
        Assert.True(up == null && down == null);
    }

    [Fact]
    public void ABulletIgnoresItsShooterAndItsOwnPellets()
    {
        Item.SpawnItem(game.shotgun, Player.GetComponent<ItemHolder>());
        Run("mouse 0 160", "wait 1.1");
        Click();
        GameObject[] pellets = Bullets;
        // Pellet 1 is frozen just ahead of pellet 0 on its path, and pellet 2 is sent at the
        // shooter from behind. None of these may register a hit.
        pellets[1].GetComponent<Rigidbody>().isKinematic = true;
        pellets[1].transform.position = pellets[0].transform.position + pellets[0].GetComponent<Rigidbody>().linearVelocity * 0.03f;
        pellets[2].transform.position = Player.position + new Vector3(0, 0, -2);
        pellets[2].GetComponent<Rigidbody>().linearVelocity = new Vector3(0, 0, 30);
        Run("wait 0.2");
        // An enemy's shot at the player ends the game, so still being in Level_1 shows the pellet
        // ignored its shooter.
        Assert.Equal("Level_1", Scene);
        Assert.All(pellets.Take(3), pellet => Assert.True(pellet.transform.GetChild(0).gameObject.activeSelf));
    }

    [Fact]
    public void AnArmedEnemyThatSeesThePlayerShootsItAndTheGameIsLost()
    {
        Assert.Equal("Idle", Text("Enemy armed state"));
        Player.position = new Vector3(8, 0, 11);
        Run("wait 0.1");
        Assert.Equal("Attacking", Text("Enemy armed state"));
        Run("wait 1.2");
        Assert.Equal("EndOfGameMenu", Scene);
        Assert.Equal("You lost!", Text("Result"));
    }

    [Fact]
    public void AnEnemyThatLosesSightOfThePlayerSearchesForIt()
    {
        GameObject.Find("Enemy unarmed").SetActive(false);
        Player.position = new Vector3(8, 0, 11);
        Run("wait 0.1");
        Player.position = new Vector3(8, 0, 6);
        Run("wait 0.1");
        Assert.Equal("Searching", Text("Enemy armed state"));
        Assert.True(AnimatorOf("Enemy armed").GetBool("Walking"));
    }

    [Fact]
    public void AStunnedEnemyDropsItsWeaponSearchesAfterTheStunAndFetchesTheWeapon()
    {
        GameObject.Find("Enemy unarmed").SetActive(false);
        Enemy("Enemy armed").Hit();
        Assert.Equal("Stunned", Text("Enemy armed state"));
        Assert.Null(Holding("Enemy armed"));
        // The stun lasts between 2.1 and 2.2 s. Within 2 s after it the pistol is back in hand.
        Run("wait 2.1");
        Assert.Equal("Stunned", Text("Enemy armed state"));
        Run("wait 0.1");
        Assert.NotEqual("Stunned", Text("Enemy armed state"));
        Run("wait 2");
        Assert.Equal("Pistol", Holding("Enemy armed"));
    }

    [Fact]
    public void AnUnarmedEnemyFetchesTheWeaponNearItAndAStaticOneStaysStill()
    {
        Assert.Equal("GettingWeapon", Text("Enemy unarmed state"));
        Assert.True(AnimatorOf("Enemy unarmed").GetBool("Walking"));
        Run("wait 2.5");
        Assert.Equal("Shotgun", Holding("Enemy unarmed"));
        Assert.Equal("Searching", Text("Enemy unarmed state"));
        Assert.Contains("Pick Up", AnimatorOf("Enemy unarmed").triggers);
        Assert.Equal("Static", Text("Enemy static state"));
        Assert.Equal(new Vector3(0, 0, 2.5f), GameObject.Find("Enemy static").transform.position);
    }

    [Fact]
    public void KillingEveryEnemyWinsAndTheEndMenuGoesBackToTheMainMenu()
    {
        Enemy("Enemy armed").Kill();
        Enemy("Enemy unarmed").Kill();
        // The static enemy dies a second after the others. The scene is still Level_1 3.5 s after
        // the first kills, so the win waits for the last one and comes 2.5 to 3.1 s after it.
        Run("wait 1");
        Enemy("Enemy static").Kill();
        Run("wait 2.5");
        Assert.Equal("Level_1", Scene);
        Run("wait 0.6");
        Assert.Equal("EndOfGameMenu", Scene);
        Assert.Equal("You won!", Text("Result"));
        Run("click Back to menu");
        Assert.Equal("MainMenu", Scene);
    }
}
