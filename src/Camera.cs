/*
 * Keeps a 2D view position, rotation and zoom, and turns them into one matrix for drawing the
 * world. The view origin is fixed at the centre of the viewport given to the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Tanker
{
    class Camera
    {
        // Variables
        public Vector2 pos { get; set; }
        public Vector2 origin;
        public float rotation { get; set; }
        public float scale { get; set; }

        public Camera(Viewport viewport, Vector2 startPos)
        {
            // Uses integer division, so an odd viewport width such as 801 gives an origin x of
            // 400.
            origin = new Vector2(viewport.Width / 2, viewport.Height / 2);
            pos = startPos;
            scale = 1.0f;
        }

        public Matrix GetTransformMatrix()
        {
            // Moves pos to zero, rotates and scales around it, then shifts it to the screen
            // centre. With an 800x600 viewport, pos (1000,500) and scale 1, world point (1000,500)
            // is drawn at (400,300).
            return
                Matrix.CreateTranslation(new Vector3(-pos, 0.0f)) *
                    Matrix.CreateRotationZ(-rotation) *
                    Matrix.CreateScale(scale, scale, 1) *
                    Matrix.CreateTranslation(new Vector3(origin, 0.0f));
        }
    }
}
