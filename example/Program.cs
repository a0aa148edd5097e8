// The game started as Unity would start it: builds the scene, then reads typed commands, a line each, runs the
// frames and prints the screen as text. An optional first argument seeds Random so that a run can be repeated.
using System;
using System.Globalization;

public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0)
            UnityEngine.Random.InitState(int.Parse(args[0]));
        Scene scene = new Scene();
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(scene.Run(line));
    }
}
