  /*
   * Contract for named string settings and a startup flag, shared by the file and registry
   * backends.
   */
  namespace TorriNo.Utils.Storages
  {
  public interface IStorager
  {
      void SetValue(string name, object value);
      string GetValue(string name, string defaultValue);

      bool GetOnStartup();
      void SetOnStartup(bool on, string executionString);
  }
  }
