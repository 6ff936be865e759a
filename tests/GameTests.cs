/*
 * Runs a real TankerGame frame by frame, reads its private fields by reflection, and moves or
 * clicks the real pointer through xdotool. Get reads the fields, Mouse sets the pointer and waits
 * for SDL to see the button, Play clicks Start on the title, and Ram drives one enemy into the
 * tank. Every test runs one frame before it reads the game's fields or calls its methods. The
 * tests cover the title and the map, firing cooldowns, driving and clamping, shots, enemy spawns
 * and colours, damage, and closing at zero health.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tanker.Tests
{
    // Each test drives a real TankerGame; run under xvfb-run (a GraphicsDevice needs a window).
    public class GameTests
    {
        /// <summary>
        /// Casts the value of a non-public instance field; GetField returns null for a wrong name,
        /// so a typo fails with a NullReferenceException.
        /// </summary>
        static T Get<T>(TankerGame game, string field)
        {
            return (T)typeof(TankerGame).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        // Puts the pointer at (x, y) after pressing or releasing a button with xdotool ("mousedown 1",
        // "mouseup 3"), and waits until SDL reads the button: it reads them again when the pointer is put.
        static void Mouse(int x, int y, string button = null)
        {
            // With no button the call only moves the pointer and returns after the first
            // SetPosition.
            if (button != null)
                Process.Start("xdotool", button).WaitForExit();
            // "mousedown 1" waits for Pressed and "mouseup 3" waits for Released.
            var wanted = button != null && button.StartsWith("mousedown") ? ButtonState.Pressed : ButtonState.Released;
            // Tries at most 100 times with 10 ms waits, about one second, and then returns without
            // an error, so a missed button only shows as a failed assertion later.
            for (int i = 0; i < 100; i++)
            {
                // The position is set again on each try because SDL reads the buttons when the
                // pointer is placed.
                Microsoft.Xna.Framework.Input.Mouse.SetPosition(x, y);
                var state = Microsoft.Xna.Framework.Input.Mouse.GetState();
                // A name ending in 1 checks the left button; any other name, such as 3, checks the
                // right.
                if (button == null || (button.EndsWith("1") ? state.LeftButton : state.RightButton) == wanted)
                    return;
                Thread.Sleep(10);
            }
        }

        // A game whose title's Start was clicked.
        static TankerGame Play()
        {
            var game = new TankerGame();
            game.RunOneFrame();
            // (630, 345) is over Start: the first test sees startColor turn Yellow there.
            Mouse(630, 345, "mousedown 1");
            game.RunOneFrame();
            Mouse(630, 345, "mouseup 1");
            game.RunOneFrame();
            return game;
        }

        // Sends one enemy from AddEnemy's spawn onto the tank, as the game's frames do, until it rams.
        static void Ram(TankerGame game, Player player)
        {
            // The starting health is kept so that the loop ends at the first hit.
            int health = player.health;
            game.AddEnemy(Vector2.Zero, Get<Texture2D>(game, "enemyTexture"));
            // At most 1000 steps, each moving the enemy toward the tank's position and then
            // testing for contact.
            for (int i = 0; i < 1000 && player.health == health; i++)
            {
                game.UpdateEnemies(player.pos);
                game.CheckCollision();
            }
        }

        /// <summary>
        /// Needs the images/Map content; the first frame loads it, and the tile and edge lists come
        /// from that image.
        /// </summary>
        [Fact]
        public void TitleLoadsContentAndBuildsMapFromImage()
        {
            using (var game = new TankerGame())
            {
                game.RunOneFrame();
                Assert.Equal(new Rectangle(0, 0, 1280, 720), game.GraphicsDevice.Viewport.Bounds);
                Assert.True(Get<bool>(game, "isTitleShown"));

                // Moving the pointer without a click is enough to highlight Start and move the
                // crosshair.
                Mouse(630, 345);
                game.RunOneFrame();
                Assert.Equal(new Vector2(630, 345), Get<Vector2>(game, "crosshairPos"));
                Assert.Equal(Color.Yellow, Get<Color>(game, "startColor"));
                Assert.Equal(Color.White, Get<Color>(game, "exitColor"));

                // images/Map is 40x40 opaque pixels of 64 px tiles
                var tiles = Get<List<Vector2>>(game, "tilePos");
                // 40 x 40 pixels give 1600 tiles; the last tile is at 39 x 64 = 2496 on both axes.
                Assert.Equal(1600, tiles.Count);
                Assert.Equal(new Vector2(39 * 64, 39 * 64), tiles[1599]);
                // The four corners run clockwise from the top left, at 0 and 2496.
                Assert.Equal(new[] { Vector2.Zero, new Vector2(2496, 0), new Vector2(2496, 2496), new Vector2(0, 2496) },
                    Get<List<Vector2>>(game, "edgeCPos"));
                var edgeX = Get<List<Vector2>>(game, "edgeXPos");
                // 80 is 40 tiles each on the top and bottom rows; edgeYPos holds the same count
                // for the left and right columns.
                Assert.Equal(80, edgeX.Count);
                Assert.All(edgeX, p => Assert.True(p.Y == 0 || p.Y == 2496));
                var edgeY = Get<List<Vector2>>(game, "edgeYPos");
                Assert.Equal(80, edgeY.Count);
                Assert.All(edgeY, p => Assert.True(p.X == 0 || p.X == 2496));
            }
        }

        [Fact]
        public void StartBeginsPlayAndExitClosesTheGame()
        {
            using (var game = Play())
                Assert.False(Get<bool>(game, "isTitleShown"));

            using (var game = new TankerGame())
            {
                bool exiting = false;
                // The handler is attached before any frame runs, so an exit raised during the
                // click frame is caught.
                game.Exiting += (sender, args) => exiting = true;
                game.RunOneFrame();
                // Exit is at (630, 370), 25 px below Start; the press frame alone raises Exiting,
                // with no frame after the release.
                Mouse(630, 370, "mousedown 1");
                game.RunOneFrame();
                Mouse(630, 370, "mouseup 1");
                Assert.True(exiting);
            }
        }

        [Fact]
        public void MainGunWaitsItsCooldownAndTheMachineGunFiresOnlyWithoutIt()
        {
            using (var game = new TankerGame())
            {
                game.RunOneFrame();
                var input = Get<Input>(game, "input");
                var player = Get<Player>(game, "player");
                ButtonState up = ButtonState.Released, down = ButtonState.Pressed;
                // MouseState's arguments are x, y, wheel, then left, middle, right, X1 and X2, so
                // left and right each hold one button.
                var left = new MouseState(0, 0, 0, down, up, up, up, up);
                var right = new MouseState(0, 0, 0, up, up, down, up, up);
                var both = new MouseState(0, 0, 0, down, up, down, up, up);
                var noPad = new GamePadState();
                // Only the total game time matters here; the elapsed time is zero.
                GameTime At(double seconds) => new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.Zero);

                // Shots at 1 s, 1.7 s and 1.71 s: a gap of 0.7 s is refused and a gap of 0.71 s is
                // accepted.
                Assert.True(input.FirePrimary(At(1), player, left, noPad));
                Assert.False(input.FirePrimary(At(1.7), player, left, noPad));
                Assert.True(input.FirePrimary(At(1.71), player, left, noPad));
                // The right button alone never fires the main gun.
                Assert.False(input.FirePrimary(At(9), player, right, noPad));
                // The fifth argument is the right trigger; at 9 s the cooldown has long passed.
                Assert.True(input.FirePrimary(At(9), player, new MouseState(), new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1, Buttons.RightTrigger)));

                // With both buttons held the machine gun stays quiet, even though its own cooldown
                // is free.
                Assert.False(input.FireSecondary(At(2), player, both, noPad));
                Assert.True(input.FireSecondary(At(2), player, right, noPad));
                // After 2 s the machine gun refuses 2.15 s and accepts 2.16 s.
                Assert.False(input.FireSecondary(At(2.15), player, right, noPad));
                Assert.True(input.FireSecondary(At(2.16), player, right, noPad));
                // On the pad both triggers held refuse the machine gun, and the left trigger alone
                // fires it.
                Assert.False(input.FireSecondary(At(3), player, new MouseState(), new GamePadState(Vector2.Zero, Vector2.Zero, 1, 1, Buttons.LeftTrigger | Buttons.RightTrigger)));
                Assert.True(input.FireSecondary(At(3), player, new MouseState(), new GamePadState(Vector2.Zero, Vector2.Zero, 1, 0, Buttons.LeftTrigger)));
            }
        }

        [Fact]
        public void KeysDriveTheTankTheCameraFollowsAndTheMapHoldsIt()
        {
            using (var game = Play())
            {
                var player = Get<Player>(game, "player");
                // D held down, as SDL's key events leave it in MonoGame's list of pressed keys
                var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                keys.Add(Keys.D);
                game.RunOneFrame();
                keys.Remove(Keys.D);

                // The tank starts at (1000, 1000); one frame of D moves it right by whole steps of
                // its speed.
                Assert.True(player.pos.X > 1000 && player.pos.X % player.speed == 0);
                Assert.Equal(1000, player.pos.Y);
                Assert.Equal(player.pos, Get<Camera>(game, "camera").pos);
                // Travel toward +X gives the base a turn of PiOver2.
                Assert.Equal(MathHelper.PiOver2, player.baseAngle);
                Vector2 toCrosshair = Get<Vector2>(game, "mPos") - player.pos;
                Assert.Equal((float)Math.Atan2(toCrosshair.Y, toCrosshair.X), player.angle, 3);

                // A position far outside the map is clamped to between 64 and 2496 on each axis in
                // the next frame.
                player.pos = new Vector2(-500, -500);
                game.RunOneFrame();
                Assert.Equal(new Vector2(64, 64), player.pos);
                player.pos = new Vector2(5000, 5000);
                game.RunOneFrame();
                Assert.Equal(new Vector2(2496, 2496), player.pos);
            }
        }

        [Fact]
        public void ButtonsFireFromTheTankOnTheCameraAndShotsOffTheScreenAreRemoved()
        {
            using (var game = Play())
            {
                var player = Get<Player>(game, "player");
                var shots = Get<List<Projectile>>(game, "projectiles");
                // The camera starts on the tank at (1000, 1000).
                Assert.Equal(new Vector2(1000, 1000), Get<Camera>(game, "camera").pos);
                Thread.Sleep(500);
                game.RunOneFrame();
                Thread.Sleep(500);   // the game's clock passes the main gun's 0.7 s

                Mouse(900, 200, "mousedown 1");
                game.RunOneFrame();
                Mouse(900, 200, "mouseup 1");
                // The left click adds exactly one projectile, the main gun's shell, aimed at the
                // crosshair's world position.
                var shell = Assert.Single(shots);
                Assert.Equal((8f, 25), (shell.speed, shell.damage));
                Assert.Equal(Get<Vector2>(game, "mPos"), shell.destinationPos);

                // Button 3 is the right button, which fires the machine gun.
                Mouse(900, 200, "mousedown 3");
                game.RunOneFrame();
                Mouse(900, 200, "mouseup 3");
                var bullet = shots.Last();
                Assert.Equal((15f, 5), (bullet.speed, bullet.damage));

                // This shot starts 700 px right of the tank and flies further right, so it leaves
                // the screen; the next frame drops it and keeps the other two in order.
                game.AddProjectile(shell.texture, player.pos + new Vector2(700, 0), player.pos + new Vector2(800, 0), 1);
                game.RunOneFrame();
                Assert.Equal(new[] { shell, bullet }, shots);
            }
        }

        [Fact]
        public void EnemiesSpawnOnTheScreensEdgeChaseTheTankAndTakeTheScoresColour()
        {
            using (var game = Play())
            {
                var enemies = Get<List<Enemy>>(game, "enemies");
                var texture = Get<Texture2D>(game, "enemyTexture");
                var player = Get<Player>(game, "player");
                game.AddEnemy(Vector2.Zero, texture);
                var enemy = (CarEnemy)enemies.Last();
                Vector2 onScreen = Vector2.Transform(enemy.pos, Get<Camera>(game, "camera").GetTransformMatrix());
                // After the camera transform the spawn lies on the screen's edge, with X at 0 or
                // 1280 or Y at 0 or 720.
                Assert.True(Math.Round(onScreen.X) % 1280 == 0 || Math.Round(onScreen.Y) % 720 == 0);
                Assert.Equal(Color.White, enemy.color);

                Vector2 before = enemy.pos;
                game.UpdateEnemies(player.pos);
                // One update moves the enemy exactly its speed, and that step brings it closer to
                // the tank.
                Assert.Equal(enemy.speed, Vector2.Distance(before, enemy.pos), 3);
                Assert.True(Vector2.Distance(enemy.pos, player.pos) < Vector2.Distance(before, player.pos));
            }

            // On the title the enemies appear at (0,0), away from the tank: kill them in rounds.
            using (var game = new TankerGame())
            {
                game.RunOneFrame();
                var enemies = Get<List<Enemy>>(game, "enemies");
                var texture = Get<Texture2D>(game, "enemyTexture");
                // Adds count enemies at the title's (0, 0), walks them straight down until the
                // first reaches y, and hits them with type 1 shells placed on them; the colour of
                // the next spawn shows the new score.
                Color Kill(int count, int shells, float y)
                {
                    for (int i = 0; i < count; i++)
                        game.AddEnemy(Vector2.Zero, texture);
                    while (enemies[0].pos.Y < y)
                        game.UpdateEnemies(new Vector2(0, 5000));
                    for (int i = 0; i < shells; i++)
                        game.AddProjectile(texture, new Vector2(-16, y + 16), new Vector2(-16, y + 16), 1);
                    game.CheckCollision();
                    // This update marks the dead enemies inactive, and they leave the list.
                    game.UpdateEnemies(new Vector2(0, 5000));
                    Assert.Empty(enemies);
                    game.AddEnemy(Vector2.Zero, texture);
                    return ((CarEnemy)enemies.Last()).color;
                }
                // A white car has 25 health and value 10, so one 25-damage shell kills each of the
                // ten.
                Assert.Equal(Color.Yellow, Kill(10, 1, 100));   // 10 white: score 100
                // A yellow car has 30 health, so it takes two shells; nine new ones plus the one
                // from the previous round make ten, at 15 points each.
                Assert.Equal(Color.Red, Kill(9, 2, 300));       // 10 yellow: score 250
                Assert.Equal(250, Get<int>(game, "score"));
            }
        }

        [Fact]
        public void ShotsHurtEnemiesAndRamsHurtTheTank()
        {
            using (var game = new TankerGame())
            {
                game.RunOneFrame();
                var enemies = Get<List<Enemy>>(game, "enemies");
                var shots = Get<List<Projectile>>(game, "projectiles");
                var player = Get<Player>(game, "player");
                var texture = Get<Texture2D>(game, "enemyTexture");
                // The tank starts at 100 health, and a white car rams for 10.
                Ram(game, player);
                Assert.Equal(90, player.health);
                // The enemy that rammed is gone after the next update.
                game.UpdateEnemies(player.pos);
                Assert.Empty(enemies);

                game.AddEnemy(Vector2.Zero, texture);
                // A type 2 bullet deals 5 to the white car's 25 health and then goes inactive; the
                // shot at (500, 500) hits nothing and stays active.
                game.AddProjectile(texture, new Vector2(-16, 16), new Vector2(-16, 16), 2);
                game.AddProjectile(texture, new Vector2(500, 500), new Vector2(500, 500), 1);
                game.CheckCollision();
                Assert.Equal(20, enemies[0].health);
                Assert.False(shots[0].active);
                Assert.True(shots[1].active);
                // The score does not change while the enemy is still alive.
                Assert.Equal(0, Get<int>(game, "score"));
            }
        }

        [Fact]
        public void TheGameClosesWhenHealthReachesZero()
        {
            using (var game = Play())
            {
                var player = Get<Player>(game, "player");
                // At 10 damage a ram, 10 rams take the tank from 100 to 0.
                for (int rams = 0; rams < 10 && player.health > 0; rams++)
                    Ram(game, player);
                bool exiting = false;
                game.Exiting += (sender, args) => exiting = true;
                game.RunOneFrame();
                Assert.True(exiting);
            }
        }
    }
}
