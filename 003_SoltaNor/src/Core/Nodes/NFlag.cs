using System;
using SoltaNor.Core;
using SoltaNor.Persistence;
using SoltaNor.Properties;

namespace SoltaNor.Core.Nodes {
  /// <summary>
  /// Diese Knoten stellt einen Flag zur verfügung.
  /// </summary>
  [StaticNodeInfo(typeof(NFlag), "GetNodeInfo")]
  public class NFlag : Node, IFlag {

    /// <summary>
    /// Gibt die:<see cref="NodeInfo"/> zu <see cref="NFlag"/> zurück.
    /// </summary>
    /// <returns>Die <see cref="NodeInfo"/> zu dieser Knoten-Klasse.</returns>
    public static NodeInfoAttribute GetNodeInfo () {
      return new NodeInfoAttribute(Resources.NFlag_Caption,
        Resources.NodeGroup_System,
        Resources.NFlag_Description);
    }


    /// <summary>
    /// Konstruktor von <see cref="NFlag"/>. Legt die Eingänge an.
    /// </summary>
    public NFlag () {
      // The flag state is shared with the graph, so the node is not run in parallel.
      IsParallelizable = false;
      nameIP = new InPort(this, "name", new Type[] { typeof(string) });
      // Queueing is off, so only the latest name and flag token count.
      nameIP.CanHaveQueue = false;
      flagIP = new InPort(this, "flag");
      flagIP.CanHaveQueue = false;
    }


    public override void OnInitPortDefaults () {
      base.OnInitPortDefaults();
      // The static counter makes default names unique per process, for example Flag_0001,
      // Flag_0002. It is not reset on restore.
      nameIP.UpdateToken(new Token("Flag_" + (++globalFlagCnt).ToString("0000")));
      flagIP.UpdateToken(new Token(TokenState.NotSet));
    }


    /// <summary>
    /// Hauptarbeitsmethode diesees Knotens.
    /// </summary>
    public override void Work () {
      // The name is taken only from a new, valid token. Otherwise the previous name stays.
      if (nameIP.IsCurrentTokenNew
        && nameIP.CurrentTokenState == TokenState.Valid) {
        name = nameIP.CurrentTokenValue as string;
      }
      if (flagIP.IsCurrentTokenNew) {
        TokenState tmp = flagIP.CurrentTokenState;
        // The graph is notified only when the state changes, not on every token.
        if (state != tmp) {
          state = tmp;
          if (this.Graph != null) {
            this.Graph.NotifyGraphFlagChanged(this);
          }
        }
      }
    }

    public override void OnStore (IPropertyWriter pw) {
      base.OnStore(pw);
      pw.WriteProperty("name", name);
    }


    public override void OnRestore (IPropertyReader pr) {
      base.OnRestore(pr);
      // The restored name goes through the port, so Work picks it up as a new token.
      if (pr.ContainsProperty("name")) {
        nameIP.UpdateToken(new Token(pr.ReadPropertyAsString("name", name)));
      }
    }

    public string FlagName { get { return name; } }
    public TokenState FlagState { get { return state; } }


    readonly InPort nameIP;
    readonly InPort flagIP;
    string name;
    TokenState state;


    /// <summary>
    /// Globaler Zähler für die Namensgebung.
    /// </summary>
    static int globalFlagCnt = 0;
  }
}
