/*
 * Runs the game: a title menu, then a play loop in which the player tank moves around a tile map
 * built from an image, shoots projectiles toward the mouse, and fights enemies that spawn on the
 * screen edges. A single flag switches Update and Draw between the menu and play states. During
 * play, the camera's transform is inverted each frame to turn mouse and spawn points from screen
 * space into world space. Then input, spawning, updates of the enemy and projectile lists, and
 * collision run in a fixed order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tanker
{
    public class TankerGame : Game
    {
        //Graphics Devices
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Viewport viewport;

        Player player;
        Input input;

        //Sprite Positions
        Vector2 mPos;
        Vector2 crosshairPos;

        //Sprite Textures
        Texture2D projectilePrimary;
        Texture2D projectileSecondary;
        Texture2D mapTile;
        Texture2D enemyTexture;
        Texture2D playerBase;
        Texture2D map;
        Texture2D crosshair;
        Texture2D titleScreenBackground;
        Texture2D edgeTileX;
        Texture2D edgeTileY;
        Texture2D edgeTileC;
        
        List<Projectile> projectiles;
        List<Projectile> enemyProjectiles;

        List<Vector2> tilePos;
        List<Vector2> edgeXPos;
        List<Vector2> edgeYPos;
        List<Vector2> edgeCPos;

        List<Enemy> enemies;
        TimeSpan enemySpawnTime;
        TimeSpan prevSpawnTime;

        Random random;

        //Keyboard States
        KeyboardState kbState;
        KeyboardState prevKBState;

        //Mouse States
        MouseState mouseState;
        MouseState prevMouseState;

        //Gamepad States
        GamePadState padState;
        GamePadState prevPadState;
        
        //Collision
        Rectangle rect1;
        Rectangle rect2;

        //Camera
        Camera camera;
        Matrix transformMatrix;
        
        //Game Font
        SpriteFont font;

        //Player's Score
        int score;

        //Title Screen
        bool isTitleShown;
        Color startColor;
        Color exitColor;

        public TankerGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            // Requests a 1280x720 back buffer.
            graphics.PreferredBackBufferHeight = 720;            
        }
        
        protected override void Initialize()
        {
            player = new Player();
            input = new Input();
            viewport = GraphicsDevice.Viewport;            
            // Enemies first spawn every two seconds. Update shortens this once the score passes
            // 500.
            enemySpawnTime = TimeSpan.FromSeconds(2);
            projectiles = new List<Projectile>();
            enemyProjectiles = new List<Projectile>();
            tilePos = new List<Vector2>();
            edgeCPos = new List<Vector2>();
            edgeXPos = new List<Vector2>();
            edgeYPos = new List<Vector2>();
            enemies = new List<Enemy>();
            random = new Random();
            score = 0;
            // The game opens on the title menu; Update switches off this flag when Start is
            // clicked.
            isTitleShown = true;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            //Load Player Textures
            playerBase = this.Content.Load<Texture2D>("images/TankBase");

            //Position Player on Map
            Vector2 playerPos = new Vector2(1000, 1000);

            // The player and the camera are both given the same start position so the view opens
            // centred on the tank's spawn.
            player.Initialize(playerPos, playerBase,
                this.Content.Load<Texture2D>("images/TankTurret"));
            
            //Crosshair Texture
            crosshair = this.Content.Load<Texture2D>("images/crosshair");

            //Set Game Camera
            camera = new Camera(GraphicsDevice.Viewport, playerPos);

            //Load Projectile Sprites
            projectilePrimary = this.Content.Load<Texture2D>("images/Bullet");
            projectileSecondary = this.Content.Load<Texture2D>("images/Bullet2");

            //Load Enemy Sprites
            enemyTexture = this.Content.Load<Texture2D>("images/enemy");

            //Load Boundary Sprites
            edgeTileC = this.Content.Load<Texture2D>("images/edgeTileC");
            edgeTileX = this.Content.Load<Texture2D>("images/edgeTileX");
            edgeTileY = this.Content.Load<Texture2D>("images/edgeTileY");

            //BUILD THE MAP
            mapTile = this.Content.Load<Texture2D>("images/tile2");
            map = this.Content.Load<Texture2D>("images/Map");

            // GetData copies the map's pixels row by row, so index i is column i % width and row i
            // / width. A pixel with non-zero alpha becomes one tile. With width 40 and 32-pixel
            // tiles, i = 85 gives column 5, row 2, placed at (160, 64).
            Color[] colors = new Color[map.Width * map.Height];
            map.GetData(colors);

            int mapWidth = map.Width;
            // Tile width is used for X positions, while Y positions use the tile height.
            int tiles = mapTile.Width;

            for (int i = 0; i < colors.Length; i++)
            {                
                if (colors[i].A != 0)
                {
                    Vector2 pos = new Vector2(i % mapWidth * tiles, (i / mapWidth) * tiles);                    
                    tilePos.Add(pos);                     
                }
            }

            // Corner pieces in order: top-left, top-right, bottom-right, bottom-left of the full
            // map area.
            edgeCPos.Add(new Vector2(0, 0));
            edgeCPos.Add(new Vector2((mapWidth * tiles) - tiles, 0));
            edgeCPos.Add(new Vector2((mapWidth * tiles) - tiles, (map.Height * mapTile.Height) - mapTile.Height));
            edgeCPos.Add(new Vector2(0, (map.Height * mapTile.Height) - mapTile.Height));
            
            // Each map column gets one edge tile on the top row and one on the bottom row; the
            // modulo leaves i unchanged inside this loop.
            for (int i = 0; i < mapWidth; i++)
            {                
                edgeXPos.Add(new Vector2(i % mapWidth * tiles, 0));
                edgeXPos.Add(new Vector2(i % mapWidth * tiles, (map.Height * mapTile.Height) - mapTile.Height));
            }

            // Each map row gets one edge tile on the left column and one on the right column.
            for (int i = 0; i < map.Height; i++)
            {                
                edgeYPos.Add(new Vector2(0, i % map.Height * mapTile.Height));
                edgeYPos.Add(new Vector2((mapWidth * tiles) - tiles, i % map.Height * mapTile.Height));
            }
            //END OF MAP CODE. :(           
            
            font = Content.Load<SpriteFont>("gameFont");
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (isTitleShown)
            {
                // These hit boxes sit at the same points where Draw writes Start and Exit, with
                // fixed sizes.
                Rectangle startRect = new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - 15, GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - 12, 52, 18);
                Rectangle exitRect = new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - 15, GraphicsDevice.Viewport.TitleSafeArea.Height / 2 + 12, 41, 18);

                // The cursor's hit box is 8 by 8 and offset 8 pixels from the mouse point.
                rect2 = new Rectangle(Mouse.GetState().X + 8, Mouse.GetState().Y + 8, 8, 8);

                //Cursor
                crosshairPos.X = Mouse.GetState().X;
                crosshairPos.Y = Mouse.GetState().Y;

                if (rect2.Intersects(startRect))
                {
                    startColor = Color.Yellow;
                    exitColor = Color.White;

                    // A held button counts as a click, since no previous mouse state is compared
                    // here.
                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        isTitleShown = false;
                    }
                }
                else if (rect2.Intersects(exitRect))
                {
                    exitColor = Color.Yellow;
                    startColor = Color.White;

                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        this.Exit();
                    }
                }
                else
                {
                    startColor = Color.White;
                    exitColor = Color.White;
                }
            }
            else
            {
                // The camera matrix is what Draw hands to SpriteBatch to map world to screen, so
                // its inverse maps screen points, such as the mouse or viewport edges, into world
                // coordinates.
                transformMatrix = Matrix.Invert(camera.GetTransformMatrix());

                padState = GamePad.GetState(PlayerIndex.One);
                if (padState.Buttons.Back == ButtonState.Pressed)
                    this.Exit();

                prevPadState = padState;
                
                mouseState = Mouse.GetState();
                mPos.X = mouseState.X;
                mPos.Y = mouseState.Y;
                // mPos is the mouse in world space, and it is used as the aim target for both
                // turret and projectiles.
                mPos = Vector2.Transform(mPos, transformMatrix);

                // Shifting by half the crosshair's size centres the sprite on the mouse point.
                crosshairPos = mPos;
                crosshairPos.X -= crosshair.Width / 2;
                crosshairPos.Y -= crosshair.Height / 2;

                prevMouseState = mouseState;

                kbState = Keyboard.GetState();
                prevKBState = kbState;

                float movementX = input.movementX(kbState, padState);
                if (movementX != 0)
                {
                    // Movement is scaled by the player's speed, and the camera follows the player
                    // only on frames where that axis moved.
                    player.pos.X += movementX * player.speed;
                    camera.pos = player.pos;
                }

                float movementY = input.movementY(kbState, padState);
                if (movementY != 0)
                {
                    player.pos.Y += movementY * player.speed;
                    camera.pos = player.pos;
                }

                // Secondary is checked first, and type 2 against type 1 is passed on to
                // Projectile.
                if (input.FireSecondary(gameTime, player, mouseState, padState))
                {
                    AddProjectile(projectileSecondary, player.pos, mPos, 2);
                }

                if (input.FirePrimary(gameTime, player, mouseState, padState))
                {
                    AddProjectile(projectilePrimary, player.pos, mPos, 1);
                }

                // Player.Update runs after movement so it sees this frame's change in position for
                // the hull angle.
                player.Update(gameTime, mPos);
                                
                // Spawns once the elapsed time since the last spawn exceeds the interval. With a
                // 2s interval and the last spawn at 4s, a frame at 6.1s gives 4.1 > 4 and spawns.
                if ((gameTime.TotalGameTime - enemySpawnTime) > prevSpawnTime)
                {
                    prevSpawnTime = gameTime.TotalGameTime;

                    AddEnemy(Vector2.Zero, enemyTexture);

                    // Once set, the one-second interval stays for the rest of the game.
                    if (score > 500)
                        enemySpawnTime = TimeSpan.FromSeconds(1);
                }

                // Enemies and projectiles update and drop inactive items before collision runs.
                // Anything CheckCollision deactivates is therefore removed on the next frame.
                UpdateEnemies(player.pos);
                UpdateProjectiles();
                CheckCollision();
                
                // Keeps the player's position at least one tile inside the map's outer edge.
                player.pos.X = MathHelper.Clamp(player.pos.X, mapTile.Width, (map.Width * mapTile.Width) - mapTile.Width);
                player.pos.Y = MathHelper.Clamp(player.pos.Y, mapTile.Height, (map.Height * mapTile.Width - mapTile.Width));

                // The game ends by exiting as soon as health reaches zero.
                if (player.health <= 0)
                    this.Exit();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Adds another projectile to the game on mouseclick.
        /// </summary>
        /// <param name="texture">the texture of the projectile</param>
        /// <param name="pos">the position of the projectile</param>
        /// <param name="destinationPos">where the projectile should go when shot</param>
        /// <param name="type">what type of projectile should the sprite be</param>
        public void AddProjectile(Texture2D texture, Vector2 pos, Vector2 destinationPos, int type)
        {
            Projectile newProjectile = new Projectile();
            newProjectile.Initialize(GraphicsDevice.Viewport, texture, pos, destinationPos, type);
            projectiles.Add(newProjectile);
        }

        /// <summary>
        /// Checks if projectiles are within display bounds. Updates active projectiles, removes inactive projectiles.
        /// </summary>
        private void UpdateProjectiles()
        {
            // Iterating backward lets RemoveAt delete the current item without skipping the next
            // one.
            for (int i = projectiles.Count - 1; i >= 0; i--)
            {
                projectiles[i].Update();

                Vector2 location = projectiles[i].pos;
                // The camera matrix brings the projectile into screen space, so any shot that
                // leaves the visible title-safe area is deactivated and removed in the same pass.
                location = Vector2.Transform(location, camera.GetTransformMatrix());

                if (location.X + projectiles[i].texture.Width / 2 > GraphicsDevice.Viewport.TitleSafeArea.Width ||
                    (location.X < 0) || ((location.Y + projectiles[i].texture.Height / 2 > GraphicsDevice.Viewport.TitleSafeArea.Height) ||
                    (location.Y < 0)))
                    projectiles[i].active = false;

                if (!projectiles[i].active)
                {
                    projectiles.RemoveAt(i);
                }
            }

            // Same backward pattern; these are removed only when the projectile itself clears its
            // active flag.
            for (int i = enemyProjectiles.Count - 1; i >= 0; i--)
            {
                enemyProjectiles[i].Update();

                if (!enemyProjectiles[i].active)
                {
                    enemyProjectiles.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Adds enemies to game.
        /// </summary>
        /// <param name="pos">enemy's position</param>
        /// <param name="texture">enemy's texture</param>
        public void AddEnemy(Vector2 pos, Texture2D texture)
        {
            // Only the enemy texture produces an enemy; any other texture adds nothing.
            if (texture == enemyTexture)
            {
                Enemy newEnemy;
                Color colorValue;

                // Colour tiers by score: below 100 white, 100 to 224 yellow, 225 and above red.
                if (score < 100)
                    colorValue = Color.White;
                else if (score < 225)
                    colorValue = Color.Yellow;
                else
                    colorValue = Color.Red;

                // Next(1, 400) yields 1 to 399, split into bands: 1 to 100 top edge, 101 to 200
                // left, 201 to 300 bottom, 301 to 399 right. Each start point is in screen space
                // and then moved into world space with the inverse camera matrix set earlier this
                // frame.
                int randomEdge = random.Next(1, 400);
                if (randomEdge <= 100)
                {
                    newEnemy = new CarEnemy(enemyTexture, new Vector2(random.Next(GraphicsDevice.Viewport.Width), 0), GraphicsDevice.Viewport, colorValue);
                    newEnemy.pos = Vector2.Transform(newEnemy.pos, transformMatrix);
                }
                else if (randomEdge <= 200)
                {
                    newEnemy = new CarEnemy(enemyTexture, new Vector2(0, random.Next(GraphicsDevice.Viewport.Height)), GraphicsDevice.Viewport, colorValue);
                    newEnemy.pos = Vector2.Transform(newEnemy.pos, transformMatrix);
                }
                else if (randomEdge <= 300)
                {
                    newEnemy = new CarEnemy(enemyTexture, new Vector2(random.Next(GraphicsDevice.Viewport.Width), GraphicsDevice.Viewport.Height), GraphicsDevice.Viewport, colorValue);
                    newEnemy.pos = Vector2.Transform(newEnemy.pos, transformMatrix);
                }
                else
                {
                    newEnemy = new CarEnemy(enemyTexture, new Vector2(GraphicsDevice.Viewport.Width, random.Next(GraphicsDevice.Viewport.Height)), GraphicsDevice.Viewport, colorValue);
                    newEnemy.pos = Vector2.Transform(newEnemy.pos, transformMatrix);
                }

                enemies.Add(newEnemy);
            }
        }

        /// <summary>
        /// Updates player to check where enemies are. Updates active enemies, removes inactive enemies.
        /// </summary>
        /// <param name="playerPos">player's position</param>
        public void UpdateEnemies(Vector2 playerPos)
        {
            // Iterates backward so enemies that went inactive during their own Update can be
            // removed safely.
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                enemies[i].Update(playerPos);
                if (!enemies[i].active)
                {
                    enemies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Checks for collision of enemies and projectiles. Subtracts health from both.
        /// </summary>
        public void CheckCollision()
        {
            // The player's box is offset 4 pixels and sized at half the texture minus 4, in line
            // with the half-scale drawing. Touching an enemy costs its damage and deactivates it
            // without adding score.
            rect1 = new Rectangle((int)player.pos.X + 4, (int)player.pos.Y + 4, (player.Width / 2) - 4, (player.Height / 2) - 4);

            foreach (var enemy in enemies)
            {
                rect2 = new Rectangle((int)enemy.pos.X, (int)enemy.pos.Y, enemy.Width, enemy.Height);
                if (rect1.Intersects(rect2))
                {
                    player.health -= enemy.damage;
                    enemy.active = false;
                }
            }

            // Every projectile is tested against every enemy. Setting active false is only a flag
            // here, so the projectile keeps testing the remaining enemies this frame.
            foreach (var projectile in projectiles)
            {
                foreach (var enemy in enemies)
                {
                    // The enemy's box is shifted left by half its width when it is left of the
                    // player, and by a full width otherwise.
                    if (enemy.pos.X < player.pos.X)
                        rect2 = new Rectangle((int)enemy.pos.X - (enemy.Width / 2), (int)enemy.pos.Y, enemy.Width, enemy.Height);
                    else
                        rect2 = new Rectangle((int)enemy.pos.X - enemy.Width, (int)enemy.pos.Y, enemy.Width, enemy.Height);
                    // The projectile's box is centred on its position.
                    rect1 = new Rectangle((int)projectile.pos.X - (projectile.Width / 2), (int)projectile.pos.Y - (projectile.Height / 2), projectile.Width, projectile.Height);
                    if (rect1.Intersects(rect2))
                    {
                        enemy.health -= projectile.damage;
                        projectile.active = false;

                        if (enemy.health <= 0)
                            score += enemy.value;
                    }
                }
            }
        }
        protected override void Draw(GameTime gameTime)
        {
            if (isTitleShown)
            {
                // The title menu is drawn without a transform, so crosshairPos here is raw mouse
                // screen coordinates.
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();

                spriteBatch.DrawString(font, "Start", new Vector2((GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - 15, (GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - 12), startColor);
                spriteBatch.DrawString(font, "Exit", new Vector2((GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - 15, (GraphicsDevice.Viewport.TitleSafeArea.Height / 2) + 12), exitColor);

                spriteBatch.Draw(crosshair, crosshairPos, Color.White);

                spriteBatch.End();
            }
            else
            {
                GraphicsDevice.Clear(Color.CornflowerBlue);
                // Deferred mode draws in call order, so tiles come first and then edges, enemies,
                // projectiles, player and crosshair, each on top of the last, all in world space
                // through the camera matrix.
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.GetTransformMatrix());

                foreach (var tile in tilePos)
                {
                    spriteBatch.Draw(mapTile, tile, Color.White);
                }

                foreach (var edge in edgeXPos)
                {
                    spriteBatch.Draw(edgeTileX, edge, Color.White);
                }

                foreach (var edge in edgeYPos)
                {
                    spriteBatch.Draw(edgeTileY, edge, Color.White);
                }

                foreach (var edge in edgeCPos)
                {
                    spriteBatch.Draw(edgeTileC, edge, Color.White);
                }

                foreach (var enemy in enemies)
                {
                    enemy.Draw(spriteBatch);
                }

                for (int i = 0; i < projectiles.Count; i++)
                {
                    projectiles[i].Draw(spriteBatch);
                }

                player.Draw(spriteBatch);

                //Crosshair
                spriteBatch.Draw(crosshair, crosshairPos, Color.White);

                spriteBatch.End();                

                //User Interface
                spriteBatch.Begin();
                spriteBatch.DrawString(font, "Score: " + score, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Width - 130, GraphicsDevice.Viewport.TitleSafeArea.Height - 60), Color.White);
                spriteBatch.DrawString(font, "Health: " + player.health, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Width - 130, GraphicsDevice.Viewport.TitleSafeArea.Height - 40), Color.White);
                spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
