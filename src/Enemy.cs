/*
 * Abstract base for enemies, holding the position, texture, movement and stat fields that the game
 * loop reads for collision, damage and scoring. Each subclass supplies its own per-frame Update,
 * given the player's position, and its own Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tanker
{
    public abstract class Enemy
    {
        public Vector2 pos;
        public Vector2 direction;
        public Texture2D texture;
        public Viewport viewport;
        public float speed;
        public float angle;
        public bool active;
        public int damage;
        public int health;
        public int value;
        /// <summary>
        /// Width and Height read the texture directly, so collision boxes follow the sprite's full
        /// pixel size.
        /// </summary>
        public int Width
        {
            get { return texture.Width; }
        }
        public int Height
        {
            get { return texture.Height; }
        }
        public Enemy(Texture2D texture, Vector2 pos, Viewport viewport)
        {
            this.texture = texture;
            this.pos = pos;
            this.viewport = viewport;
        }

        public abstract void Update(Vector2 playerPos);
        public abstract void Draw(SpriteBatch spriteBatch);
    }
}
