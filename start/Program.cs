/*
 * Finds the repository root and prepares a save folder under the temp directory, then hands both
 * paths to Boot. Boot runs for up to its default frame count, and its result becomes the process
 * exit code.
 */
using System;
using System.IO;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        static string FindRepoRoot()
        {
            // Walks up from the executable's folder. The first ancestor holding Game.csproj is the
            // root; if none does, the current directory is used.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                {
                    return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        // dotnet run --project start [--fresh]: --fresh starts from a new profile.
        public static int Main(string[] args)
        {
            string repoRoot = FindRepoRoot();
            string saveFolder = Path.Combine(Path.GetTempPath(), "hospital-game-start");
            // --fresh only deletes a folder that already exists. The folder is created again
            // either way, so it always exists before Boot starts.
            if (Array.IndexOf(args, "--fresh") >= 0 && Directory.Exists(saveFolder))
            {
                Directory.Delete(saveFolder, true);
            }
            Directory.CreateDirectory(saveFolder);
            Console.WriteLine("Save folder: " + saveFolder);

            using (var boot = new Boot(repoRoot, saveFolder))
            {
                Boot.Result result = boot.Run(Boot.DefaultMaxFrames);
                Console.WriteLine(result.Message);
                // Exits with 0 only if the hospital view reached the screen, and with 1 otherwise.
                return result.HospitalViewOnScreen ? 0 : 1;
            }
        }
    }
}
