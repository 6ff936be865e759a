/*
 * Holds the player tank's position, textures, health and weapon cooldowns, and derives drawing
 * angles each frame. The game moves pos directly before calling Update, which compares it with the
 * position saved on the previous call to choose the hull rotation, then aims the turret at the
 * mouse's world position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tanker
{
    class Player
    {        
        public Vector2 pos;       
        Texture2D tankBase;
        Texture2D tankTurret;
        public Vector2 origin;
        public Vector2 direction;
        public Vector2 oldPos;
        public TimeSpan primary;
        public TimeSpan secondary;
        public bool active;
        public int health;
        public float speed;
        public int Width
        {
            get { return tankBase.Width; }
        }
        public int Height
        {
            get { return tankBase.Height; }
        }
        public float angle;
        public float baseAngle;

        public void Initialize(Vector2 pos, Texture2D tankBase, Texture2D tankTurret)
        {
            this.pos = pos;
            // Starting oldPos equal to pos means the first Update sees no movement.
            this.oldPos = pos;
            this.tankBase = tankBase;
            this.tankTurret = tankTurret;                        
            active = true;
            health = 100;
            speed = 2f;
            // Primary and secondary hold the minimum time between shots that Input checks.
            primary = TimeSpan.FromSeconds(0.7);
            secondary = TimeSpan.FromSeconds(0.15);
            // One origin, the turret texture's centre, is reused for the hull sprite as well.
            origin.X = tankTurret.Width / 2;
            origin.Y = tankTurret.Height / 2;
        }

        public void Update(GameTime gameTime, Vector2 mousePos)
        {
            direction = mousePos - pos;

            angle = (float)Math.Atan2(direction.Y, direction.X);

            // Later checks overwrite earlier ones, so diagonal movement wins over a single axis.
            // Moving right and down sets PiOver2, then Pi, then finally 0.75 Pi. With no movement
            // the previous angle is kept.
            if (oldPos.X < pos.X)
                baseAngle = MathHelper.PiOver2;
            if (oldPos.X > pos.X)
                baseAngle = MathHelper.PiOver2 + MathHelper.Pi;
            if (oldPos.Y < pos.Y)
                baseAngle = MathHelper.Pi;
            if (oldPos.Y > pos.Y)
                baseAngle = MathHelper.TwoPi;
            if (oldPos.X < pos.X && oldPos.Y < pos.Y)
                baseAngle = MathHelper.Pi - MathHelper.PiOver4;
            if (oldPos.X > pos.X && oldPos.Y < pos.Y)
                baseAngle = 1.25f * MathHelper.Pi;
            if (oldPos.X < pos.X && oldPos.Y > pos.Y)
                baseAngle = 2.25f * MathHelper.Pi;
            if (oldPos.X > pos.X && oldPos.Y > pos.Y)
                baseAngle = MathHelper.TwoPi - MathHelper.PiOver4;

            oldPos = pos;                  
        }

        public void Draw(SpriteBatch spriteBatch)
        {            
            spriteBatch.Draw(tankBase, pos, null, Color.White, baseAngle, origin, .5f, SpriteEffects.None, 0f);
            // The quarter turn offsets the turret's rotation from the Atan2 angle, which is zero
            // along +X. Both sprites are drawn at half scale.
            spriteBatch.Draw(tankTurret, pos, null, Color.White, angle + MathHelper.PiOver2, new Vector2(origin.X, origin.Y + 23), .5f, SpriteEffects.None, 0f);
        }
    }
}
