/*
 * Holds a projectile that flies in a straight line from a start point toward a target given once.
 * Initialize must run before Update or Draw, because it sets the texture, direction and speed. The
 * projectile never homes in on the target; it keeps the first heading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Tanker
{
    class Projectile
    {
        public Texture2D texture;
        public float speed, angle;
        public Vector2 pos, destinationPos, direction;
        Viewport viewport;
        public bool active;
        public int damage;

        public int Width
        {
            get { return texture.Width; }
        }
        public int Height
        {
            get { return texture.Height; }
        }

        public void Initialize(Viewport viewport, Texture2D texture, Vector2 pos, Vector2 destinationPos, int type)
        {
            this.viewport = viewport;
            this.texture = texture;
            this.pos = pos;
            this.destinationPos = destinationPos;
            active = true;

            // Type 1 is slow and heavy (speed 8, damage 25), and type 2 is fast and light (speed
            // 15, damage 5). Any other type leaves speed and damage at their earlier values, which
            // are zero on a new object.
            if (type == 1)
            {
                speed = 8;
                damage = 25;
            }

            if (type == 2)
            {
                speed = 15;
                damage = 5;
            }

            // Direction is fixed here, so the projectile flies past the target instead of stopping
            // there.
            direction = destinationPos - pos;
            if(direction != Vector2.Zero)
            direction.Normalize();               

             angle = (float)Math.Atan2(direction.Y, direction.X);
        }

        public void Update()
        {  
            //getting current position of the bullet moved at THEIR speed along a vector of direction.
            pos += direction * speed;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The pivot sits 30 pixels below the texture centre. The 90 degree offset lines the
            // sprite up with its heading.
            spriteBatch.Draw(texture, pos, null, Color.White, angle + MathHelper.ToRadians(90), new Vector2(Width / 2, Height / 2 + 30), 1f, SpriteEffects.None, 0f);
        }
    }
}
