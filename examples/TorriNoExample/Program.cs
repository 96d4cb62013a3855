/*
 * Exercises the TorriNo library as an application would and prints each result. Window settings go
 * through one AppStorage into a temporary XML file, and a second instance over the same file reads
 * them back. Text is then encrypted and decrypted with one password, and two version strings are
 * compared without network access. The app asks UpdateManager about a newer version, and downloads
 * version.txt, only when a base URL is given.
 */
using System;
using System.IO;
using TorriNo;
using TorriNo.Utils;
using TorriNo.Utils.Storages;

namespace TorriNoExample
{
    /// <summary>
    /// Uses TorriNo as an application would and prints what each call returned.
    /// Usage: TorriNoExample.exe [BASE_URL], where BASE_URL holds version.txt (a file: URL of a
    /// local folder works).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var settings = new AppSettings("TorriNo Example", "TorriNoExample", "torrino-example", "1.00");

            string file = Path.Combine(Path.GetTempPath(), "torrino-example.xml");
            // Removing a file left by an earlier run makes the storage start empty, and
            // File.Delete does not throw when the file is absent.
            File.Delete(file);
            var storage = new AppStorage(new FileStorager(file));
            Console.WriteLine("IsFirstRun: " + storage.IsFirstRun);
            // Fractional coordinates are rounded to whole pixels, so 100.6 reads back as 101.
            storage.SetWindowDimensions("main", 100.6, 50.2, 800, 600);
            storage.SetWindowMaximized("main", true);
            storage.LastVersionOfNews = settings.Version;

            // A fresh FileStorager over the same path has nothing in memory, so what it prints
            // came from the file.
            var restarted = new AppStorage(new FileStorager(file));
            Console.WriteLine("Read back from " + file + " by a new instance:");
            Console.WriteLine("  GetWindowDimensions: " + restarted.GetWindowDimensions("main"));
            Console.WriteLine("  IsWindowMaximized: " + restarted.IsWindowMaximized("main"));
            Console.WriteLine("  IsFirstRun: " + restarted.IsFirstRun);
            Console.WriteLine("  LastVersionOfNews: " + restarted.LastVersionOfNews);

            string encrypted = Crypt.Encrypt("Hello, TorriNo", "password");
            Console.WriteLine("Crypt.Encrypt: " + encrypted);
            Console.WriteLine("Crypt.Decrypt: " + Crypt.Decrypt(encrypted, "password"));

            Console.WriteLine("UpdateManager.IsNewerThan(\"1.25\", \"1.00\"): " + UpdateManager.IsNewerThan("1.25", settings.Version));
            if (args.Length == 0)
            {
                Console.WriteLine("Give a base URL that holds version.txt to check for a new version.");
                return;
            }
            var updateManager = new UpdateManager(settings, args[0]);
            Console.WriteLine("UpdateManager.IsNewVersion: " + updateManager.IsNewVersion());
            Console.WriteLine("UpdateManager.InstallatorUrl: " + updateManager.InstallatorUrl);
            string downloaded = Path.Combine(Path.GetTempPath(), "torrino-example-version.txt");
            // TrimEnd leaves exactly one slash before version.txt whether or not the base URL ends
            // with one.
            new Downloader().DownloadToFile(args[0].TrimEnd('/') + "/version.txt", downloaded);
            Console.WriteLine("Downloader.DownloadToFile: " + downloaded + " holds " + File.ReadAllText(downloaded).Trim());
        }
    }
}
