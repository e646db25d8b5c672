using System;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    public PlayerTests() => Play();

    [Fact]
    public void WalkingMovesTheWayThePlayerFacesAndAJumpComesBackDown()
    {
        // Turning first shows that walking follows the facing, not a fixed axis.
        Run("mouse 200 0");
        Vector3 start = Player.position, forward = Player.forward;
        Run("press w", "wait 0.2", "release w");
        Vector3 moved = Player.position - start;
        // 0.2 s of walking covers 2 to 2.3 units.
        Assert.InRange(moved.magnitude, 2f, 2.3f);
        Assert.True(Vector3.Dot(moved.normalized, forward) > 0.99f);
        Run("press space", "wait 0.2");
        Assert.True(Player.position.y > 1);
        Run("release space", "wait 1.5");
        Assert.InRange(Player.position.y, 0f, 0.1f);
    }

    [Fact]
    public void AJumpNeedsTheGround()
    {
        Run("press space", "release space");
        float peak = 0;
        for (int i = 0; i < 60; i++)
        {
            // The second press comes at frame 8, while airborne. A peak of 2 to 3 units shows it
            // added no second jump.
            if (i == 8) Run("press space", "release space");
            game.Frames(1);
            peak = Math.Max(peak, Player.position.y);
        }
        Assert.InRange(peak, 2f, 3f);
    }

    [Fact]
    public void LookingPitchesTheCameraWithinNinetyDegreesAndTurnsThePlayer()
    {
        // 400 × the default 0.5 would be 200 degrees, but pitch stops at straight down.
        Run("mouse 0 -400");
        Assert.Equal(-1, Camera.forward.y, 3);
        Run("mouse 100 0");
        Assert.InRange(Player.rotation.eulerAngles.y, 10, 90);
        for (int i = 0; i < 10; i++) Run("mouse 20 0");
        Assert.InRange(Player.rotation.eulerAngles.y, 135, 150);
        for (int i = 0; i < 10; i++) Run("mouse -40 0");
        // Euler y wraps into 0 to 360, so turning left past zero reads as 320 to 335.
        Assert.InRange(Player.rotation.eulerAngles.y, 320, 335);
    }

    [Fact]
    public void LookingAtAnItemShowsThePromptAndAClickPicksItUp()
    {
        Assert.False(Visible("Pickup text"));
        // Looking down finds the pistol near the player. Looking ahead again makes the click punch
        // the static enemy instead of picking up.
        Run("mouse 0 -115", "wait 0.1");
        Assert.True(Visible("Pickup text") && Visible("Pickup icon"));
        Run("mouse 0 115", "wait 0.1");
        Assert.False(Visible("Pickup text"));
        Click();
        Assert.Null(Holding("Player"));
        Assert.Contains("Enemy hit!", log.ToString());
        Run("mouse 0 -115", "wait 0.1");
        Click();
        Assert.Equal("Pistol", Holding("Player"));
        Assert.True(Visible("Item crosshair"));
        Assert.False(Visible("Hand crosshair") || Visible("Pickup text"));
    }

    [Fact]
    public void AWeaponFiresAtItsRateUntilItsAmmoRunsOutAndTheNextClickThrowsIt()
    {
        Run("mouse 0 -115", "wait 0.1");
        Click();
        Run("mouse 0 115", "wait 0.4", "press leftButton");
        Assert.Single(Bullets);
        Assert.True(Bullets[0].GetComponent<Rigidbody>().linearVelocity.z > 39);
        Run("release leftButton");
        // An immediate second click fires nothing because of the fire rate.
        Click();
        Assert.Single(Bullets);
        // Shots 2 to 6, 0.35 s apart, still have ammo. The seventh click finds the pistol empty
        // and the eighth throws it.
        for (int shot = 2; shot <= 6; shot++) { Run("wait 0.35"); Click(); }
        Assert.False(Visible("Out of ammo text"));
        Run("wait 0.35");
        Click();
        Assert.True(Visible("Out of ammo text") && Visible("Throw text"));
        Item pistol = Player.GetComponent<ItemHolder>().GetItem();
        Click();
        Assert.Null(Holding("Player"));
        Assert.False(Visible("Throw text") || pistol.HasItemParent());
    }

    [Fact]
    public void AShotgunFiresABurstOfPellets()
    {
        Item.SpawnItem(game.shotgun, Player.GetComponent<ItemHolder>());
        // One click gives five pellets at once and five more within 0.1 s.
        Run("wait 1.1");
        Click();
        Assert.Equal(5, Bullets.Length);
        Run("wait 0.1");
        Assert.Equal(10, Bullets.Length);
    }

    [Fact]
    public void AThrownItemFliesForwardAndUpAndStunsTheEnemyItHits()
    {
        Run("mouse 0 -90", "wait 0.1");
        Click();
        Assert.Equal("Mug", Holding("Player"));
        // E throws the mug forward and up. It must stun the static enemy and be gone about 1.3 s
        // later.
        Run("mouse 0 60", "press e");
        Assert.Null(Holding("Player"));
        Vector3 velocity = GameObject.Find("Mug").GetComponent<Rigidbody>().linearVelocity;
        Assert.True(velocity.y > 0 && velocity.z > 5);
        Run("release e", "wait 0.3");
        Assert.Contains("Stunned", AnimatorOf("Enemy static").triggers);
        Run("wait 1");
        Assert.False(Visible("Mug"));
    }

    [Fact]
    public void PauseStopsTimeAndInputAndItsButtonsWork()
    {
        Run("press escape", "release escape");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Visible("Pause panel"));
        // While paused, movement, look and the T debug key are all ignored, and T would otherwise
        // set 0.2.
        Run("press w", "wait 0.2", "release w", "mouse 0 -100", "press t", "release t");
        Assert.Equal(Vector3.zero, Player.position);
        Assert.Equal(0, Camera.forward.y, 3);
        Assert.Equal(0, Time.timeScale);
        Run("click Continue");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Visible("Pause panel"));

        GameObject player = Player.gameObject;
        // Restart from pause builds a new player and puts time scale back to 1.
        Run("press escape", "release escape", "click Restart");
        Assert.Equal("Level_1", Scene);
        Assert.NotSame(player, Player.gameObject);
        Assert.Equal(1, Time.timeScale);
        Run("press escape", "release escape", "click Main menu");
        Assert.Equal("MainMenu", Scene);
        Play();
        Run("press escape", "release escape", "click Quit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void TheDebugKeysSlowTimeAndSendTheStaticEnemyWhereTheCameraLooks()
    {
        Run("press t", "release t");
        Assert.Equal(0.2f, Time.timeScale);
        Run("press escape", "release escape", "click Continue");
        // Continue restores the slowed 0.2, not 1.
        Assert.Equal(0.2f, Time.timeScale);
        Run("press t", "release t");
        Assert.Equal(1, Time.timeScale);

        Transform enemy = GameObject.Find("Enemy static").transform;
        Run("mouse 100 -80", "wait 1");
        Assert.Equal(new Vector3(0, 0, 2.5f), enemy.position);
        Assert.Equal("Static", Text("Enemy static state"));
        // The ray is cast before M with the camera unchanged, and the enemy must end on its hit
        // point horizontally, to two decimals.
        Physics.Raycast(Camera.position, Camera.forward, out RaycastHit hit, 100);
        Run("press m", "release m", "wait 1");
        Assert.Equal(0, Vector3.Distance(new Vector3(hit.point.x, 0, hit.point.z), enemy.position), 2);
    }
}
