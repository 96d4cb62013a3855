  /*
   * Implements IStorager as a flat key-value store kept in an XML file. The constructor loads each
   * child element of the root into a dictionary, reads are served from that dictionary, and every
   * write rewrites the whole file. The startup flag is just the key "onStartup" holding "1" or
   * "0".
   */
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  namespace TorriNo.Utils.Storages
  {
  public class FileStorager : IStorager
  {
      Dictionary<string, string> storage = new Dictionary<string, string>();
      readonly string filePath;
      public FileStorager(string filePath)
      {
          this.filePath = filePath;
          if (File.Exists(filePath))
          {
              // DTDs are prohibited and no resolver is used. Element names become keys, so two
              // elements with the same name make ToDictionary throw.
              this.storage = XElement.Load(XmlReader.Create(new StringReader(File.ReadAllText(filePath)),
                      new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true }))
                  .Elements()
                  .ToDictionary(k => k.Name.ToString(), v => v.Value);
          }
      }

      public bool GetOnStartup()
      {
          return GetValue("onStartup", "0") == "1";
      }

      public string GetValue(string name, string defaultValue)
      {
          return storage.ContainsKey(name) ? storage[name] : defaultValue;
      }

      /// <summary>
      /// executionString is not used here; only the flag is stored.
      /// </summary>
      public void SetOnStartup(bool on, string executionString)
      {
          SetValue("onStartup", on ? "1" : "0");
      }

      public void SetValue(string name, object value)
      {
          storage[name] = value.ToString();
          // Keys become element names, so they must be valid XML names or XElement throws.
          new XElement("root", storage.Select(kv => new XElement(kv.Key, kv.Value)))
              .Save(filePath, SaveOptions.OmitDuplicateNamespaces);
      }
  }
  }
