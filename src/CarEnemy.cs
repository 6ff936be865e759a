/*
 * Builds an enemy car whose speed, damage, health and value come from its tint colour. Each Update
 * turns the car straight toward the given player position and moves it one step. It becomes
 * inactive once health is zero or less. Draw shows the tinted sprite at half size, facing its
 * heading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Tanker
{
    class CarEnemy : Enemy
    {
        public Color color;

        public CarEnemy(Texture2D texture, Vector2 pos, Viewport viewport, Color color) : base(texture, pos, viewport)
        {
            this.texture = texture;
            this.pos = pos;
            this.viewport = viewport;
            this.color = color;

            // White, yellow and red are the only colours checked, from slowest and weakest to
            // fastest and strongest. For any other colour, none of these blocks set the stats.
            if (color == Color.White)
            {
                speed = 2;
                damage = 10;
                active = true;
                health = 25;
                value = 10;
            }

            if (color == Color.Yellow)
            {
                speed = 4;
                damage = 13;
                active = true;
                health = 30;
                value = 15;
            }

            if (color == Color.Red)
            {
                speed = 6;
                damage = 15;
                active = true;
                health = 35;
                value = 20;
            }
        }

        public override void Update(Vector2 playerPos)
        {
            direction = playerPos - pos;
            // Normalizing a zero vector would give NaN components. The guard leaves the direction
            // at zero when the car is on the player, so it stays put.
            if(direction != Vector2.Zero)
            direction.Normalize();

            angle = (float)Math.Atan2(direction.Y, direction.X);

            // The car moves speed pixels per update, so a red car covers 6 pixels per call.
            pos += direction * speed;

            if (health <= 0)
                active = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Rotates around the texture centre and adds 270 degrees to the heading so the sprite
            // lines up with the direction of travel.
            spriteBatch.Draw(texture, pos, null, color, angle + MathHelper.ToRadians(270), new Vector2(texture.Width / 2, texture.Height / 2), 0.5f, SpriteEffects.None, 0f);
        }
    }
}
