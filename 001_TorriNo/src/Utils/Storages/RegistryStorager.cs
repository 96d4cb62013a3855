  /*
   * Implements IStorager over the Windows registry. Settings are string values under a
   * per-application subkey of Software in the chosen hive, and the startup flag is a value named
   * after the application under the Run key. Every call opens and closes its own key, so no handle
   * is kept between calls.
   */
  using System;
  using Microsoft.Win32;

  namespace TorriNo.Utils.Storages
  {
  public class RegistryStorager : IStorager
  {
      RegistryKey root;
      string appNameForRegistry;
      public RegistryStorager(string appNameForRegistry, RegistryStorageType type)
      {
          root = type == RegistryStorageType.CURRENT_USER ? Registry.CurrentUser : Registry.LocalMachine;
          this.appNameForRegistry = appNameForRegistry;
      }

      /// <summary>
      /// Built again from appNameForRegistry on each access.
      /// </summary>
      private string GetPath { get { return "Software\\Dralavia\\" + appNameForRegistry; } }
      public string GetValue(string name, string defaultValue)
      {
          RegistryKey storageKey = root.OpenSubKey(GetPath);

          if (storageKey != null)
          {
              // Gives defaultValue when the name is absent; ToString turns a stored non-string
              // value into text.
              string value = storageKey.GetValue(name, defaultValue).ToString();
              storageKey.Close();
              return value;
          }
          return defaultValue;
      }

      public void SetValue(string name, object value)
      {
          // Opened writable, and created if absent, so the first write works on a fresh machine.
          RegistryKey subKey = root.OpenSubKey(GetPath, true);
          if (subKey == null)
          {
              subKey = root.CreateSubKey(GetPath);
          }
          // Always stored as a string value, so reads return text.
          subKey.SetValue(name, value.ToString(), RegistryValueKind.String);
          subKey.Close();
      }

      public void SetOnStartup(bool on, string executionString)
      {
          // If the Run key cannot be opened, the call does nothing and raises no error.
          RegistryKey startupKey = root.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);

          if (startupKey != null)
          {
              if (on)
              {
                  startupKey.SetValue(appNameForRegistry, executionString, RegistryValueKind.String);
              }
              else
              {
                  // Passing false means no exception is thrown when the value is already absent.
                  startupKey.DeleteValue(appNameForRegistry, false);
              }
              startupKey.Close();
          }
      }
      public bool GetOnStartup()
      {
          RegistryKey startupKey = root.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
          if (startupKey != null)
          {
              string currentValue = (string)startupKey.GetValue(appNameForRegistry, "");
              startupKey.Close();
              // Any non-empty value counts as enabled, whatever command it holds.
              return currentValue != "";
          }
          return false;
      }

  }
  }
