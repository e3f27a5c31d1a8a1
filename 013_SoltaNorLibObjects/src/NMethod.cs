/*
 * Turns the shared method node into an instance-method call. CheckMethodBase accepts only
 * MethodInfo objects that ClrTools.CheckMethod approves with its flag false, IsMethodStatic
 * reports false, and each time the panel opens the selector is set to allow non-static methods.
 * Creator casts a MemberInfo to MethodInfo before passing it on.
 */
using System;
using SoltaNor.Core;
using System.Reflection;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using System.Windows.Forms;

namespace SoltaNor.Lib.Objects
{
    [StaticNodeInfo(typeof(NMethod), "GetNodeInfo")]
    public class NMethod : NAbstractMethod
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("invoke", ".NET", "Ruft eine .NET-Methode auf.");
        }

        public static NMethod Creator(MemberInfo memberInfo)
        {
            return new NMethod((MethodInfo)memberInfo);
        }


       
        // ==========================================================================
        // == Methoden
        // ==========================================================================

        public NMethod() { }
        
        public NMethod(MethodInfo methodInfo)
            : base(methodInfo) { }

        protected override void CheckMethodBase(MethodBase mI)
        {
            if (mI == null) { throw new ArgumentNullException("mI"); }
            // Constructors are rejected here, since NConstructor handles them.
            if (!(mI is MethodInfo)) { throw new ArgumentException("Es wurde ein Konstruktor an Stelle einer Methode übergeben.", "mI"); }
            string reason;
            if (!ClrTools.CheckMethod((MethodInfo)mI, false, out reason)) { throw new ArgumentException(reason, "mI"); }
        }

        protected override bool IsMethodStatic
        {
            get { return false; }
        }

        protected override void InitSelector(MethodSelector selector)
        {
            base.InitSelector(selector);
            // Must be set on every Show because the selector is shared with static-method nodes,
            // which set it to true.
            selector.MustBeStatic = false;
        }
    }
}
