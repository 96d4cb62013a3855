/*
 * Checks the TorriNo utilities one by one: storagers on an XML file and the registry, AppStorage's
 * window and first-run values, encryption, version checks against a version.txt reached by a file:
 * URL, and downloading. Each test gets a fresh temporary folder that Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using TorriNo;
using TorriNo.Utils;
using TorriNo.Utils.Storages;
using Xunit;

namespace DralaviaNote.Tests
{
    public class TorriNoTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly AppSettings settings = new AppSettings("Example", "TorriNoTests", "example", "1.11");

        public TorriNoTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void StoragersKeepValuesAcrossInstances()
        {
            string file = Path.Combine(folder, "settings.xml");
            // Each value is written through its own instance, so reading both through a third
            // shows that they reach the file.
            new FileStorager(file).SetValue("Name", 42);
            new FileStorager(file).SetOnStartup(true, "\"app.exe\"");
            var fileStorager = new FileStorager(file);
            // The number 42 comes back as the string "42", and a missing key yields the given
            // default.
            Assert.Equal("42", fileStorager.GetValue("Name", "none"));
            Assert.Equal("none", fileStorager.GetValue("Other", "none"));
            Assert.True(fileStorager.GetOnStartup());

            new RegistryStorager(settings.AppNameForRegistry, RegistryStorageType.CURRENT_USER).SetValue("Name", 42);
            var registryStorager = new RegistryStorager(settings.AppNameForRegistry, RegistryStorageType.CURRENT_USER);
            Assert.Equal("42", registryStorager.GetValue("Name", "none"));
            Assert.Equal("none", registryStorager.GetValue("Other", "none"));
        }

        [Fact]
        public void AppStorageRoundsDimensionsAndReportsTheFirstRunOnce()
        {
            var storage = new AppStorage(new FileStorager(Path.Combine(folder, "settings.xml")));
            Assert.Null(storage.GetWindowDimensions("main"));
            Assert.False(storage.IsWindowMaximized("main"));

            storage.SetWindowDimensions("main", 100.6, 50.4, 800, 600);
            // Coordinates round to the nearest integer: 100.6 to 101 and 50.4 to 50.
            Assert.Equal(new Rectangle(101, 50, 800, 600), storage.GetWindowDimensions("main"));
            Assert.True(storage.IsFirstRun);
            // The first read reports the first run, and the next read on the same instance does
            // not.
            Assert.False(storage.IsFirstRun);
        }

        [Fact]
        public void CryptDecryptsWhatItEncryptedWithThePasswordOnly()
        {
            string encrypted = Crypt.Encrypt("Příliš žluťoučký kůň", "password");
            Assert.NotEqual("Příliš žluťoučký kůň", encrypted);
            Assert.Equal("Příliš žluťoučký kůň", Crypt.Decrypt(encrypted, "password"));
            // Two encryptions of the same text with the same password give different results.
            Assert.NotEqual(encrypted, Crypt.Encrypt("Příliš žluťoučký kůň", "password"));
            string other;
            // A wrong password may throw CryptographicException or give other text, and either way
            // the original must not come back.
            try
            {
                other = Crypt.Decrypt(encrypted, "other");
            }
            catch (CryptographicException)
            {
                other = null;
            }
            Assert.NotEqual("Příliš žluťoučký kůň", other);
        }

        [Fact]
        public void UpdateManagerComparesTheFirstTokenOfVersionTxt()
        {
            // The trailing slash matters because the installer URL is this URL with the file name
            // appended.
            string url = new Uri(folder).AbsoluteUri + "/";
            var updateManager = new UpdateManager(settings, url);
            // Only the first token is compared: 1.11 equals the current version, so the later 1.25
            // is ignored.
            File.WriteAllText(Path.Combine(folder, "version.txt"), "1.11\r\n1.25 comes soon\n");
            Assert.False(updateManager.IsNewVersion());
            File.WriteAllText(Path.Combine(folder, "version.txt"), "1.25\r\nnews\n");
            // The file is read again on each call, so the rewritten 1.25 now counts as newer.
            Assert.True(updateManager.IsNewVersion());
            Assert.Equal(url + "setup-example.exe", updateManager.InstallatorUrl);

            Assert.True(UpdateManager.IsNewerThan("1.25", "1.11"));
            Assert.False(UpdateManager.IsNewerThan("1.1", "1.11"));
        }

        [Fact]
        public void DownloaderWritesWhatItFetchedToAFile()
        {
            File.WriteAllText(Path.Combine(folder, "version.txt"), "1.25");
            string target = Path.Combine(folder, "downloaded.txt");
            // A file: URL works here, so no server is needed.
            new Downloader().DownloadToFile(new Uri(Path.Combine(folder, "version.txt")).AbsoluteUri, target);
            Assert.Equal("1.25", File.ReadAllText(target));
        }
    }
}
