/*
 * Turns the shared method node into a static-method call. Only MethodInfo objects that
 * ClrTools.CheckMethod approves with its flag true are accepted, IsMethodStatic reports true, and
 * the selector is told on each Show to offer static methods only. Creator casts a MemberInfo to
 * MethodInfo before passing it on.
 */
using System;
using SoltaNor.Core;
using System.Reflection;
using SoltaNor.Ext.Objects;

namespace SoltaNor.Lib.Objects
{
    [StaticNodeInfo(typeof(NStaticMethod), "GetNodeInfo")]
    public class NStaticMethod : NAbstractMethod
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("static invoke", ".NET", "Ruft eine statische .NET-Methode auf.");
        }

        public static NStaticMethod Creator(MemberInfo memberInfo)
        {
            return new NStaticMethod((MethodInfo)memberInfo);
        }



        // ==========================================================================
        // == Methoden
        // ==========================================================================

        public NStaticMethod() { }

        public NStaticMethod(MethodInfo methodInfo)
            : base(methodInfo) { }

        protected override void CheckMethodBase(MethodBase mI)
        {
            if (mI == null) { throw new ArgumentNullException("mI"); }
            // Checks run null, then type, then ClrTools, whose reason becomes the exception
            // message.
            if (!(mI is MethodInfo)) { throw new ArgumentException("Es wurde ein Konstruktor an Stelle einer Methode übergeben.", "mI"); }
            string reason;
            if (!ClrTools.CheckMethod((MethodInfo)mI, true, out reason)) { throw new ArgumentException(reason, "mI"); }
        }

        protected override bool IsMethodStatic
        {
            get { return true; }
        }

        protected override void InitSelector(MethodSelector selector)
        {
            base.InitSelector(selector);
            // Needed at every Show because instance-method nodes share this selector and set it to
            // false.
            selector.MustBeStatic = true;
        }
    }
}
