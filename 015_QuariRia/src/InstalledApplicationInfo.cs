/*
 * Per-application settings the user keeps between runs, written by XmlSerializer as attributes of
 * one element. Version cannot be written as an XML attribute, so InstalledVersion is ignored and
 * round-tripped through InstalledVersionString.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace QuariRia
{
  [Serializable]
  [DebuggerDisplay("{"
    + nameof(InstalledApplicationInfo.AppKey) +"}"
    + " {"
    + nameof(InstalledApplicationInfo.InstalledVersion) +"}")]
  public class InstalledApplicationInfo
  {
    [XmlAttribute]
    public string AppKey
    {
      get;
      set;
    }

    [XmlAttribute]
    public bool AutoInstallEnabled
    {
      get;
      set;
    }

    [XmlIgnore]
    public Version InstalledVersion
    {
      get;set;
    }

    [XmlAttribute]
    public string InstalledVersionString
    {
      get
      {
        // A missing version is written as an empty attribute, which the setter turns back into
        // null.
        if(InstalledVersion == null)
        {
	        return string.Empty;
        }
        return InstalledVersion.ToString();
      }
      set
      {
	      if (string.IsNullOrWhiteSpace(value))
	      {
		      InstalledVersion = null;
		      return;
        }
        InstalledVersion = Version.Parse(value);
      }
    }

    [XmlAttribute]
    public bool IsManualInstallation
    {
      get ;
      set;
    }

    [XmlAttribute]
    public string Path
    {
      get ;
      set;
    }
  }
}
