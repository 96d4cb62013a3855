  /*
   * Selects which registry hive RegistryStorager uses: current user or local machine.
   */
  namespace TorriNo.Utils.Storages
  {
  public enum RegistryStorageType
  {
      CURRENT_USER, LOCAL_MACHINE
  };
  }
