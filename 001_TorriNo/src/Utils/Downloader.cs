  /*
   * Wraps a WebClient that is set up once with no proxy and UTF-8 text decoding, and uses it to
   * fetch a URL as a string or to save it to a file.
   */
  using System.Text;
  using System.Net;

  namespace TorriNo.Utils
  {
  public class Downloader
  {
      public WebClient Client { get; set; }
      public Downloader()
      {
          Client = new WebClient();
          // A null proxy sends requests directly instead of through the system proxy settings.
          Client.Proxy = null;
          Client.Encoding = Encoding.UTF8;
      }

      public string DownloadString(string url)
      {
          return Client.DownloadString(url);
      }

      public void DownloadToFile(string url, string file)
      {
          Client.DownloadFile(url, file);
      }
  }
  }
