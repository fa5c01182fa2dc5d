/*
 * Hands the command line to Host.Run, which plays its commands.
 */
namespace Play
{
    public static class Program
    {
        public static void Main(string[] args) { Host.Run(args); }
    }
}
