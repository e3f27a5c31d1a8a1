/*
 * Splits an incoming enumerable into single tokens and sends them out one per Work call. The whole
 * input is enumerated at once into a queue, and each element becomes a token with the input's
 * minimum token state, all sharing one new Stream. A NotSet input becomes one NotSet token in the
 * same queue.
 */
using System.Collections;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using System.Collections.Generic;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NEnumeration: VisualNode
  {
    private readonly InPort iP;
    private readonly OutPort oP;

    private readonly Queue<Token> queue;

    public NEnumeration()
      : base(true, false)
    {
      iP = new InPort(this, "enumeration");

      var gm = new GenericDataTypeManager(iP,
                        typeof(IEnumerable<>));
      AttachExtension(gm);

      oP = new OutPort(this, "element", 
                       gm.GetOutPortProvider(0));

      queue = new Queue<Token>();
      // When the input has connections after a change, leftover elements from the earlier source
      // are discarded.
      iP.ConnectionChange += (port, count) =>
                               {
                                 if (count > 0)
                                   queue.Clear();
                               };
    }


    public override void Work(TokenSet ts)
    {
      if(ts.HasNewToken)
      {
        if (ts.MinTokenState == TokenState.NotSet)
        {
          queue.Enqueue(new Token(TokenState.NotSet));
        }
        else
        {
          var enu = iP.CurrentToken.GetValue<IEnumerable>(null);
          if(enu != null)
          {
            var e = enu.GetEnumerator();
            var stream = new Stream(this);
            long index = 0;
            while(e.MoveNext())
            {
              // Indexes count up from 0, so a three-element list gives tokens 0, 1 and 2 in one
              // stream; a null value or an empty sequence adds nothing.
              queue.Enqueue(new Token(e.Current, ts.MinTokenState, stream,
                            index++));
            }
          }
        }
      }

      if(queue.Count > 0)
      {
        oP.UpdateToken(queue.Dequeue());
        // Reactivate is set only while tokens remain, so the queue drains one token per call.
        if(queue.Count > 0)
          Reactivate = true;
      }
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NEnumeration_pic;
    }
  }
}
