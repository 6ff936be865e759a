using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tanker.Tests
{
    // Each test drives a real TankerGame; run under xvfb-run (a GraphicsDevice needs a window).
    public class GameTests
    {
        static T Get<T>(TankerGame game, string field)
        {
            return (T)typeof(TankerGame).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        [Fact]
        public void TitleLoadsContentAndBuildsMapFromImage()
        {
            using (var game = new TankerGame())
            {
                game.RunOneFrame();
                Assert.Equal(new Rectangle(0, 0, 1280, 720), game.GraphicsDevice.Viewport.Bounds);
                Assert.True(Get<bool>(game, "isTitleShown"));
                Assert.NotNull(Get<object>(game, "font"));

                Mouse.SetPosition(630, 345);
                game.RunOneFrame();
                Assert.Equal(new Vector2(630, 345), Get<Vector2>(game, "crosshairPos"));
                Assert.Equal(Color.Yellow, Get<Color>(game, "startColor"));
                Assert.Equal(Color.White, Get<Color>(game, "exitColor"));

                // images/Map is 40x40 opaque pixels of 64 px tiles
                var tiles = Get<List<Vector2>>(game, "tilePos");
                Assert.Equal(1600, tiles.Count);
                Assert.Equal(new Vector2(39 * 64, 39 * 64), tiles[1599]);
                Assert.Equal(new[] { Vector2.Zero, new Vector2(2496, 0), new Vector2(2496, 2496), new Vector2(0, 2496) },
                    Get<List<Vector2>>(game, "edgeCPos"));
                var edgeX = Get<List<Vector2>>(game, "edgeXPos");
                Assert.Equal(80, edgeX.Count);
                Assert.All(edgeX, p => Assert.True(p.Y == 0 || p.Y == 2496));
                var edgeY = Get<List<Vector2>>(game, "edgeYPos");
                Assert.Equal(80, edgeY.Count);
                Assert.All(edgeY, p => Assert.True(p.X == 0 || p.X == 2496));
            }
        }
    }
}
