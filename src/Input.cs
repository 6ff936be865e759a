/*
 * Turns keyboard, mouse and gamepad state into movement amounts and fire decisions. The two stored
 * times hold when each weapon last fired, so one Input instance must persist across frames for the
 * cooldowns to work.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tanker
{
    class Input
    {                
        public TimeSpan prevFireTime1;
        public TimeSpan prevFireTime2;

        /// <summary>
        /// The gamepad stick's analog value wins when it points the same way as the branch,
        /// otherwise a held key gives a full step. A is tested before D, so if A is held while the
        /// stick is pushed right to 0.4, the first branch is entered and returns -1.
        /// </summary>
        public float movementX(KeyboardState kbState, GamePadState padState)
        {
            if (kbState.IsKeyDown(Keys.A) || padState.ThumbSticks.Left.X < 0)
            {
                if (padState.ThumbSticks.Left.X < 0)
                    return padState.ThumbSticks.Left.X;
                else
                    return -1;
            }
            else if (kbState.IsKeyDown(Keys.D) || padState.ThumbSticks.Left.X > 0)
            {
                if (padState.ThumbSticks.Left.X > 0)
                    return padState.ThumbSticks.Left.X;
                else
                    return 1;
            }
            return 0;
        }

        public float movementY(KeyboardState kbState, GamePadState padState)
        {
            // Results are negated because the stick reports up as positive while screen Y grows
            // downward, so W or stick-up both give a negative value.
            if (kbState.IsKeyDown(Keys.W) || padState.ThumbSticks.Left.Y > 0)
            {
                if (padState.ThumbSticks.Left.Y > 0)
                    return -padState.ThumbSticks.Left.Y;
                else
                    return -1;
            }
            else if (kbState.IsKeyDown(Keys.S) || padState.ThumbSticks.Left.Y < 0)
            {
                if (padState.ThumbSticks.Left.Y < 0)
                    return -padState.ThumbSticks.Left.Y;
                else
                    return 1;
            }
            return 0;
        }

        public bool FirePrimary(GameTime gameTime, Player player, MouseState mouseState, GamePadState padState)
        {
            if (mouseState.LeftButton == ButtonState.Pressed || padState.IsButtonDown(Buttons.RightTrigger))
            {
                // Fires only when strictly more than the player's cooldown has passed. With a 0.7s
                // cooldown and a last shot at 3.0s, holding at 3.5s gives false and at 3.8s fires
                // and records 3.8s.
                if (gameTime.TotalGameTime - prevFireTime1 > player.primary)
                {
                    prevFireTime1 = gameTime.TotalGameTime;
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        public bool FireSecondary(GameTime gameTime, Player player, MouseState mouseState, GamePadState padState)
        {
            // The secondary triggers only while the primary control is not held, so holding both
            // fires only the primary.
            if ((mouseState.RightButton == ButtonState.Pressed && mouseState.LeftButton != ButtonState.Pressed)
                || (padState.IsButtonDown(Buttons.LeftTrigger) && padState.IsButtonUp(Buttons.RightTrigger)))
            {
                if (gameTime.TotalGameTime - prevFireTime2 > player.secondary)
                {
                    prevFireTime2 = gameTime.TotalGameTime;
                    return true;
                }
                else
                    return false;
            }
            return false;
        }
    }
}
