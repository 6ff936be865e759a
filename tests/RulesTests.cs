/*
 * Checks the rules held in Input, Projectile, CarEnemy and Player using states built by hand, with
 * no game or GraphicsDevice: movement axes from keys and the stick, each shot type's speed and
 * damage, each car colour's stats, chasing and death, and how the tank base and turret turn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tanker.Tests
{
    // The rules the jobs rest on, in the classes that hold them; no GraphicsDevice needed.
    public class RulesTests
    {
        [Fact]
        public void KeyboardGivesMovementOfOneEachWay()
        {
            var input = new Input();
            var noPad = new GamePadState();
            // A and D give -1 and +1 on X; W and S give -1 and +1 on Y, so up is negative. Any
            // other key gives 0.
            Assert.Equal(-1, input.movementX(new KeyboardState(Keys.A), noPad));
            Assert.Equal(1, input.movementX(new KeyboardState(Keys.D), noPad));
            Assert.Equal(-1, input.movementY(new KeyboardState(Keys.W), noPad));
            Assert.Equal(1, input.movementY(new KeyboardState(Keys.S), noPad));
            Assert.Equal(0, input.movementX(new KeyboardState(Keys.W), noPad));
            Assert.Equal(0, input.movementY(new KeyboardState(), noPad));
        }

        [Fact]
        public void PadStickDrivesTheWayItPointsByItsAmountAndStandsStillCentred()
        {
            var input = new Input();
            var noKey = new KeyboardState();
            // A GamePadState built from sticks reports itself as connected, so these states count
            // as a live pad.
            GamePadState Stick(float x, float y) => new GamePadState(new Vector2(x, y), Vector2.Zero, 0, 0, new Buttons[0]);
            Assert.True(Stick(0, 0).IsConnected);
            Assert.Equal(0, input.movementX(noKey, Stick(0, 0)));
            Assert.Equal(0, input.movementY(noKey, Stick(0, 0)));
            Assert.Equal(-0.5f, input.movementX(noKey, Stick(-0.5f, 0)));
            Assert.Equal(0.5f, input.movementX(noKey, Stick(0.5f, 0)));
            // The stick's Y is flipped: pushing up by 0.5 gives movementY of -0.5, in line with W.
            Assert.Equal(-0.5f, input.movementY(noKey, Stick(0, 0.5f)));
            Assert.Equal(0.5f, input.movementY(noKey, Stick(0, -0.5f)));
            // A held key still gives full movement when the stick is centred.
            Assert.Equal(1, input.movementX(new KeyboardState(Keys.D), Stick(0, 0)));
        }

        [Fact]
        public void ProjectileTypesHaveTheirSpeedAndDamageAndFlyToTheTarget()
        {
            var shell = new Projectile();
            // Type 1 aimed at (-50, 0) moves 8 along that direction in one Update, to (-8, 0).
            shell.Initialize(new Viewport(), null, Vector2.Zero, new Vector2(-50, 0), 1);
            Assert.Equal((8f, 25), (shell.speed, shell.damage));
            shell.Update();
            Assert.Equal(new Vector2(-8, 0), shell.pos);

            var bullet = new Projectile();
            // Type 2 moves its full 15 in one step, even though its target is only 10 away.
            bullet.Initialize(new Viewport(), null, Vector2.Zero, new Vector2(0, -10), 2);
            Assert.Equal((15f, 5), (bullet.speed, bullet.damage));
            bullet.Update();
            Assert.Equal(new Vector2(0, -15), bullet.pos);
        }

        [Fact]
        public void CarEnemiesHaveTheirColoursStatsChaseAndDieAtZeroHealth()
        {
            // Each tuple holds a colour, speed, damage, health and value.
            var stats = new[] { (Color.White, 2f, 10, 25, 10), (Color.Yellow, 4f, 13, 30, 15), (Color.Red, 6f, 15, 35, 20) };
            foreach (var (color, speed, damage, health, value) in stats)
            {
                var car = new CarEnemy(null, Vector2.Zero, new Viewport(), color);
                Assert.Equal((true, speed, damage, health, value), (car.active, car.speed, car.damage, car.health, car.value));
            }

            var enemy = new CarEnemy(null, new Vector2(100, 100), new Viewport(), Color.Red);
            // A red car at speed 6 moves from (100, 100) toward (100, 0) and reaches (100, 94).
            enemy.Update(new Vector2(100, 0));
            Assert.Equal(new Vector2(100, 94), enemy.pos);
            Assert.True(enemy.active);
            // At zero health the next Update marks the car inactive.
            enemy.health = 0;
            enemy.Update(new Vector2(100, 0));
            Assert.False(enemy.active);
        }

        [Fact]
        public void TankBaseTurnsToItsTravelAndTurretToTheTarget()
        {
            // Setting oldPos equal to pos means the first Update sees no travel.
            var player = new Player { pos = new Vector2(100, 100), oldPos = new Vector2(100, 100) };
            // The turret angle is atan2(100, 0) = PiOver2; with no travel the base stays at 0.
            player.Update(new GameTime(), new Vector2(100, 200));
            Assert.Equal(MathHelper.PiOver2, player.angle, 5);
            Assert.Equal(0, player.baseAngle);

            // Travel of (-2, 0) turns the base to Pi + PiOver2, a quarter turn past the travel's
            // angle of Pi.
            player.pos.X -= 2;
            player.Update(new GameTime(), Vector2.Zero);
            Assert.Equal(MathHelper.PiOver2 + MathHelper.Pi, player.baseAngle);
            Assert.Equal((float)Math.Atan2(-100, -98), player.angle, 5);

            // Travel of (2, 2), at PiOver4, gives a base of 3Pi/4.
            player.pos += new Vector2(2, 2);
            player.Update(new GameTime(), Vector2.Zero);
            Assert.Equal(MathHelper.Pi - MathHelper.PiOver4, player.baseAngle);

            // A call with no travel since the last one leaves baseAngle as it was.
            player.Update(new GameTime(), Vector2.Zero);
            Assert.Equal(MathHelper.Pi - MathHelper.PiOver4, player.baseAngle);
        }
    }
}
