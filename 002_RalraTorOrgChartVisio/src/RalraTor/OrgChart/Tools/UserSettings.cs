/*
 * Process-wide user settings kept as an XML file. The Obj singleton is created and loaded on first
 * access, reading the file under a per-user folder, or writing a new one with defaults when the
 * file is missing. Entries in DebugOptions that match three fixed identifiers clear the
 * CheckLicense flag and set the two tracing flags. Load errors are swallowed so the current values
 * stay in place; save errors go to Tools.HandleError.
 */
#region using
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Collections.Specialized;
#endregion

namespace RalraTor.OrgChart.Tools
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class UserSettings
  {
    #region Private Consts
    /// <summary>
    /// Stamped into Version on every save; loading does not compare it, and CheckVersion returns
    /// true regardless.
    /// </summary>
    private const string _UserSettingsVersion = "2.06";
    #endregion

    #region Public Constants
    /// <summary>
    /// Matched against DebugOptions entries by exact, case-sensitive string equality.
    /// </summary>
    private const string _DebugOption01 = "B61A7741-CA3C-4061-BEF0-67F4DED799EB";
    private const string _DebugOption02 = "B7A8A6C1-5535-40CB-9065-3D68B532D318";
    private const string _DebugOption03 = "467EF9B5-53BC-462D-922A-80084A37C877";
    #endregion

    #region Private Static Members
    private static UserSettings _singletonObject = null;
    private static string _UserDataDirectory = string.Empty;
    private static string _UserSettingsFile = string.Empty;
    #endregion

    #region Public Static Properties
    /// <summary>
    /// The first access constructs and loads the instance; later accesses return that same object
    /// without reloading.
    /// </summary>
    internal static UserSettings Obj
    {
      get
      {
        if (_singletonObject == null)
        {
          _singletonObject = new UserSettings();
          _singletonObject.LoadFromFile();
        }

        return _singletonObject;
      }
    }

    /// <summary>
    /// Drops the last three segments of Application.UserAppDataPath and appends
    /// Resource.AuthorCompany, so a\b\c\d\e becomes a\b plus the company folder; the result is
    /// cached. A path with fewer than three segments makes the Join count negative and throws.
    /// </summary>
    public static string UserDataDirectory
    {
      get
      {
        if (string.IsNullOrEmpty(_UserDataDirectory))
        {
          var appDataPath = System.Windows.Forms.Application.UserAppDataPath;
          var appDataPathParts = appDataPath.Split(System.IO.Path.DirectorySeparatorChar);
          var str = Path.DirectorySeparatorChar.ToString();
          appDataPath = string.Join(str, appDataPathParts, 0, appDataPathParts.Length - 3);
          _UserDataDirectory = appDataPath + str + OrgChart.Visio.Resource.AuthorCompany;
        }
        return _UserDataDirectory;
      }
    }

    public static string UserSettingsFile
    {
      get
      {
        if (string.IsNullOrEmpty(_UserSettingsFile))
        {
          var str = Path.DirectorySeparatorChar.ToString();
          _UserSettingsFile = UserDataDirectory + str + OrgChart.Visio.Resource.UserSettingsFileName;
        }
        return _UserSettingsFile;
      }
    }

    /// <summary>
    /// Returns the UTF-16 text that DecryptString produces from a fixed Base64 constant.
    /// </summary>
    internal static string Password
    {
      get
      {
        var encryptedMessage = UserSettings.EncryptString("Password");
        return DecryptString("UABBAFMAUwBXAE8AUgBEAA==");
      }
    }
    #endregion

    #region Public Instance Properties
    /// <summary>
    /// These public fields are what XmlSerializer writes and reads; the internal flag properties
    /// below are derived from DebugOptions and are not serialized.
    /// </summary>
    public string Version = string.Empty;
    public bool AutoTidyUpOn;

    public StringCollection DebugOptions = new StringCollection();

    /// <summary>
    /// True unless some DebugOptions entry equals _DebugOption01.
    /// </summary>
    internal bool CheckLicense
    {
      get
      {
        var useLicenseCheck = true;
        foreach (var s in DebugOptions)
        {
          if (s == _DebugOption01)
          {
            useLicenseCheck = false;
            break;
          }
        }
        return useLicenseCheck;
      }
    }

    /// <summary>
    /// True when any DebugOptions entry equals _DebugOption02.
    /// </summary>
    internal bool TurnOnTrace
    {
      get
      {
        var turnOnTrace = false;
        foreach (var s in DebugOptions)
        {
          if (s == _DebugOption02)
          {
            turnOnTrace = true;
          }
        }
        return turnOnTrace;
      }
    }

    /// <summary>
    /// True when any DebugOptions entry equals _DebugOption03.
    /// </summary>
    internal bool UseDetailTracing
    {
      get
      {
        var useDetailTracing = false;
        foreach (var s in DebugOptions)
        {
          if (s == _DebugOption03)
          {
            useDetailTracing = true;
          }
        }
        return useDetailTracing;
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// The public parameterless constructor is required by XmlSerializer.
    /// </summary>
    public UserSettings()
    {
      // Default Constructor
    }
    #endregion

    #region Public Methods
    #region LoadFromFile
    public void LoadFromFile()
    {
      LoadFromFile(UserSettingsFile);
    }

    /// <summary>
    /// Deserializes into a separate instance and copies its three members into this one; DTDs are
    /// refused and no resolver is used. A missing file causes a default file to be written. Any
    /// exception keeps the current values.
    /// </summary>
    private void LoadFromFile(string fileName)
    {
      UserSettings us = null;
      try
      {
        if (File.Exists(fileName))
        {
          XmlSerializer xs = new XmlSerializer(typeof(UserSettings));
          using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
          using (XmlReader xr = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
          {
            us = (UserSettings)xs.Deserialize(xr);
            Version = us.Version;
            AutoTidyUpOn = us.AutoTidyUpOn;
            // The collection is replaced rather than appended to, so loading twice does not
            // duplicate entries.
            DebugOptions = new StringCollection();
            foreach (var opt in us.DebugOptions)
            {
              DebugOptions.Add(opt);
            }
          }
        }
        else
        {
          SaveToFile(fileName);
        }
      }
      catch (Exception ex)
      {
        var msg = ex.Message;
        /* Ignore errors. If any error happens, we will just not use the user settings file and use the default
         configuration. */
      }
    }
    #endregion

    #region SaveToFile
    public void SaveToFile()
    {
      SaveToFile(UserSettingsFile);
    }

    /// <summary>
    /// An empty name is skipped. Otherwise Version is set to the current constant, the folder is
    /// created if needed, and the file is overwritten with this instance's public fields.
    /// </summary>
    private void SaveToFile(string fileName)
    {
      try
      {
        if (fileName.Length > 0)
        {
          Version = _UserSettingsVersion;

          if (!Directory.Exists(Path.GetDirectoryName(fileName)))
          {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
          }

          XmlSerializer xs = new XmlSerializer(typeof(UserSettings));
          using (StreamWriter w = new StreamWriter(fileName))
          {
            xs.Serialize(w, this);
          }
        }
      }
      catch (Exception ex)
      {
        Tools.HandleError(Tools.enumErrorLevel.Critical, "UserSettings:SaveToFile", ex);
      }
    }
    #endregion
    #endregion

    #region Internal Methods
    internal bool CheckVersion()
    {
      return true;
    }
    #endregion

    #region Private Static Methods
    /// <summary>
    /// Only an encoding: the UTF-16 bytes of the value as Base64, reversed by DecryptString.
    /// </summary>
    private static string EncryptString(string value)
    {
      var data = Encoding.Unicode.GetBytes(value);
      var ret = Convert.ToBase64String(data);
      return ret;
    }

    /// <summary>
    /// Input that is not valid Base64 throws FormatException from FromBase64String.
    /// </summary>
    private static string DecryptString(string value)
    {
      var data = Convert.FromBase64String(value);
      string ret = Encoding.Unicode.GetString(data);
      return ret;
    }
    #endregion
  }
}
