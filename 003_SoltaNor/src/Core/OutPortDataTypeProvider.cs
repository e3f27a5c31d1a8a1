/*
 * Holds a single data type for out ports and raises SupportedDataTypeChanged when a different type
 * is assigned. An OutPort that uses it as its DataTypeProvider subscribes to this event and
 * rechecks its connections, except when the new type is null.
 */
using System;
using SoltaNor.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core {
  /// <summary>
  /// Standard Out-Port-Type-Provider.
  /// </summary>
  public class OutPortDataTypeProvider : IOutPortDataTypeProvider, IExtension<INode>, IStorable {

    public const string EXT_ID = "DNCore:OutPortTypeProvider";
    private static int idCnt;
    /// <summary>
    /// The static counter gives each instance its own Id, so the first instance gets suffix ":0"
    /// and the next gets ":1".
    /// </summary>
    private readonly String extId = EXT_ID + ':' + idCnt++;
    private Type supportedType;


    /// <summary>
    /// Wird ausgelöst, wenn sich der unterstützte Datentyp ändert.
    /// </summary>
    public event EventHandler SupportedDataTypeChanged;


    /// <summary>
    /// Property der den unterstützten datentypen liefert.
    /// </summary>
    public Type SupportedDataType {
      get { return supportedType; }
      set {
        // Assigning the same type again raises no event, so connected ports are not disconnected
        // and reconnected for nothing.
        if (supportedType == value)
          return;
        supportedType = value;
        if (SupportedDataTypeChanged != null)
          SupportedDataTypeChanged(this, EventArgs.Empty);
      }
    }


    //
    // ExtensionHandlingAgreement
    //
    public string Id { get { return extId; } }
    public void AfterAttaching (INode g) { }
    public void AfterDetaching (INode o) { }


    //
    // Storable-Implementation
    //
    public void OnStore (IPropertyWriter pw) { }
    /// <summary>
    /// The stored type is neither written nor read back.
    /// </summary>
    public void OnRestore (IPropertyReader pr) { }
    public void AfterRestoring () { }
    public bool IsUsingStorage { get { return false; } }
  }
}
