using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using SoltaNor.Properties;

namespace SoltaNor.Persistence {
  public struct PropertyWrapper {
    /// <summary>
    /// Name der Property
    /// </summary>
    public readonly string name;
    /// <summary>
    /// Wert der Property für XML
    /// </summary>
    public readonly string value;
    /// <summary>
    /// Gibt an, ob der Propertyinhalt in XML-Struktur angegeben ist.
    /// </summary>
    public readonly bool xml;


    /// <summary>
    /// Gibt an, ob der Propretywert <see cref="value"/> den XML-Textinhalt
    /// eines 'propertyContent' nodes darstellt.
    /// </summary>
    public PropertyWrapper (string name, string value, bool xml) {
      this.name = name;
      this.value = value;
      this.xml = xml;
    }
  }


  /// <summary>
  /// Diese Klasse kann dazu verwendet werden, Darstellungen in XML, als auch das
  /// Übertragen von zugehörigen Einstellungen in Repräsentationen, effektiv
  /// en-/dekodieren. Überträgt das Verzeichnis in denen settingsgroups 
  /// zur Gruppierung (und um persistierung möglich zu machen)
  /// liegen sollen.
  /// </summary>
  public class SettingsManager {
    private const string SETTINGS_FILE_SUFFIX = ".settings.xml";


    private readonly DirectoryInfo settingsDir;
    private readonly Dictionary<string, Dictionary<string, PropertyWrapper>> groups
      = new Dictionary<string, Dictionary<string, PropertyWrapper>>();


    public SettingsManager (string settingsPath) {
      if (settingsPath != null) {
        settingsDir = new DirectoryInfo(settingsPath);
      }
    }


    /// <summary>
    /// Registriert eine neue Settingsgruppe.
    /// </summary>
    /// <param name="name">Name der Settingsgruppe.
    /// </param>
    public void RegisterGroup (string name) {
      // A duplicate name throws. Groups are never replaced.
      if (groups.ContainsKey(name)) {
        throw new System.InvalidOperationException(Resources.SettingsManager_GroupNameStillExists);
      }
      groups.Add(name, new Dictionary<string, PropertyWrapper>());
    }


    public bool ContainsGroup (string name) {
      return groups.ContainsKey(name);
    }


    public IPropertyWriter GetWriter (string groupName) {
      // An unregistered group name throws KeyNotFoundException. The writer works on the live
      // dictionary.
      return new XmlPropertyWriter(groups[groupName]);
    }


    public IPropertyReader GetReader (string groupName) {
      return new XmlPropertyReader(groups[groupName]);
    }


    public IPropertyStorage GetStorage (string groupName) {
      return new XmlPropertyStorage(groups[groupName]);
    }


    /// <summary>
    /// Schreibt die Settings die registriert und in Settings abgelegt sind in XML-Files auf Platte.
    /// </summary>
    public void WriteAllGroups () {
      // Without a directory the settings exist only in memory.
      if (settingsDir == null) {
        return;
      }
      foreach (KeyValuePair<string, Dictionary<string, PropertyWrapper>> group in groups) {
        WriteSettingFile(group.Key, group.Value);
      }
    }


    private void WriteSettingFile (string name, IDictionary<string, PropertyWrapper> props) {
      // The file name is the group name plus ".settings.xml", for example "ui.settings.xml". The
      // backslash separator assumes Windows paths.
      string path = settingsDir.FullName + '\\' + name + SETTINGS_FILE_SUFFIX;
      XmlWriterSettings set = new XmlWriterSettings() {
        IndentChars = "  ",
        Indent = true
      };
      // Any existing file is overwritten.
      XmlWriter writer = XmlWriter.Create(path, set);
      Xml.StartEl(writer, "settingsGroup");
      Xml.Attr(writer, "name", name);
      Xml.StartEl(writer, "properties");
      XmlPropertyWriter wr = new XmlPropertyWriter(props);
      wr.WriteToXml(writer);
      Xml.EndEl(writer);
      Xml.EndEl(writer);
      writer.Close();
    }


    /// <summary>
    /// Liest die Settings der registrierten Gruppen aus den XML-Files im Settings-Verzeichnis.
    /// Wird ein File nicht gefunden, so wird die Gruppe ohne Exception übersprungen.
    /// </summary>
    public void ReadAllGroups () {
      if (settingsDir == null) {
        return;
      }
      foreach (KeyValuePair<string, Dictionary<string, PropertyWrapper>> group in groups) {
        ReadSettingFile(group.Key, group.Value);
      }
    }


    private void ReadSettingFile (string name, IDictionary<string, PropertyWrapper> props) {
      string path = settingsDir.FullName + '\\' + name + SETTINGS_FILE_SUFFIX;
      // A missing file leaves the group's values untouched.
      if (!File.Exists(path)) {
        return;
      }
      XmlReader reader = XmlReader.Create(path);
      XPathDocument doc = new XPathDocument(reader);
      // XPathDocument has read everything by this point, so closing the reader early is fine.
      reader.Close();
      XPathNavigator nav = doc.CreateNavigator();
      // The query uses the "dn" prefix, which must match the namespace the file was written with.
      XPathNavigator properties = Xml.SelectSingle(nav, "/dn:settingsGroup/dn:properties");
      XmlPropertyReader rd = new XmlPropertyReader(props);
      rd.ReadFromXml(properties);
    }
  }
}
