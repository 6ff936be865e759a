namespace Tanker
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (TankerGame game = new TankerGame())
            {
                game.Run();
            }
        }
    }
#endif
}
