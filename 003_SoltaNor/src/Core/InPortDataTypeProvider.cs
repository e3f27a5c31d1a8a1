using System;
using System.Collections.Generic;
using SoltaNor.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core {
  /// <summary>
  /// Standard In-Port-Datatype-Provider.
  /// </summary>
  public class InPortDataTypeProvider : InPortDataTypeProviderBase,
      IExtension<INode>, IStorable {

    public const string EXT_ID = "DNCore:InPortTypeProvider";

    /// <summary>
    /// Erstellt einen Provider ohne unterstützte Typen.
    /// </summary>
    public InPortDataTypeProvider () {
      // A default-constructed provider supports no types until CommitChanges.
      this.supportedTypes = new Type[0];
    }


    /// <summary>
    /// Der man eine liste von typen mit übergibt wird der Provider wie ein Static-Type-Provider.
    /// </summary>
    /// <param name="types">Typen welche unterstützt werden.</param>
    public InPortDataTypeProvider (params Type[] types) {
      // DataTypeList starts empty here, not filled from types. RejectChanges syncs it.
      this.supportedTypes = types;
    }


    /// <summary>
    /// Routine zum Lesen der durch diesen Provider bereitgestellten Datentypen.
    /// </summary>
    public override Type[] SupportedDataTypes {
      get { return supportedTypes; }
    }


    /// <summary>
    /// List mit allen durch diesen typeprovider unterstützten typeprovidern, so es gibt.
    /// Das ist eine sicht fenster auf dei SuportedDataTypes.
    /// </summary>
    public IList<Type> DataTypeList {
      get { return dataTypeList; }
    }


    /// <summary>
    /// Diese methode muss aufgerufen werden wenn im DataTypeList etwas geändert wurde.
    /// Damit die Typprüfer mitbekommen, was gerade nun los ist.
    /// </summary>
    public void CommitChanges () {
      // Edits to DataTypeList take effect only here. The array is replaced and listeners are
      // notified.
      supportedTypes = dataTypeList.ToArray();
      OnSupportedDataTypesChanged();
    }


    /// <summary>
    /// Macht die änderungen im über <see cref="DataTypeList"/> änderbaren
    /// Typen rückgängig. Gilt auch gleichzeitig als Resync.
    /// </summary>
    public void RejectChanges () {
      // Discards uncommitted edits by refilling from the last committed array.
      dataTypeList.Clear();
      dataTypeList.AddRange(supportedTypes);
    }


    //
    // ExtensionHandlingAgreement
    //
    public string Id { get { return EXT_ID; } }
    public void AfterAttaching (INode g) { }
    public void AfterDetaching (INode o) { }


    //
    // Storable-Implementation
    //

    public void OnStore (IPropertyWriter pw) {
    }


    public void OnRestore (IPropertyReader pr) {
    }


    public void AfterRestoring () {
    }


    /// <summary>
    /// Gibt an, ob dieser Extender mit dem Storing-Framework arbeitet.
    /// </summary>
    public bool IsUsingStorage {
      // False, so the empty OnStore and OnRestore above are not used for this provider.
      get { return false; }
    }


    private Type[] supportedTypes;
    private readonly List<Type> dataTypeList = new List<Type>();
  }
}
