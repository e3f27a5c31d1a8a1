using System;
using SoltaNor.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core {
  /// <summary>
  /// Typprovider, der einen einzigen Typen fest vorgibt.
  /// </summary>
  public class InPortSingleDataTypeProvider :InPortDataTypeProviderBase, IExtension<INode>, IStorable {
    public const string EXT_ID = "DNCore:InPortSingleTypeProvider";


    /// <summary>
    /// Erstellt einen Provider ohne vorgegebenen Typ.
    /// </summary>
    public InPortSingleDataTypeProvider () {
    }


    public InPortSingleDataTypeProvider (Type type) {
      supportedDataType = type;
    }


    /// <summary>
    /// Der Datentype den der provider bereitstellt.
    /// </summary>
    public Type SupportedDataType {
      get { return supportedDataType; }
      set {
        // Notification is raised only on an actual change.
        if (supportedDataType == value)
          return;
        supportedDataType = value;
        OnSupportedDataTypesChanged();
      }
    }


    /// <summary>
    /// Routine zum Lesen der durch diesen Provider bereitgestellten Datentypen.
    /// </summary>
    public override Type[] SupportedDataTypes {
      get {
        if (supportedDataType == null)
          return EMPTY_LIST;
        // A new array is built per read, so callers cannot change the provider's state.
        return new Type[] { supportedDataType };
      }
    }


    private static readonly Type[] EMPTY_LIST = new Type[0];
    private static int idCnt;
    /// <summary>
    /// idCnt is static, so every instance gets a distinct Id suffix, for example ":0", ":1".
    /// </summary>
    private readonly String extId = EXT_ID + ':' + idCnt++;
    private Type supportedDataType;


    //
    // Extension
    //
    public string Id { get { return extId; } }
    public void AfterAttaching (INode g) { }
    public void AfterDetaching (INode o) { }


    //
    // Storable
    //
    public void OnStore (IPropertyWriter pw) { }
    public void OnRestore (IPropertyReader pr) { }
    public void AfterRestoring () { }
    public bool IsUsingStorage { get { return false; } }
  }
}
