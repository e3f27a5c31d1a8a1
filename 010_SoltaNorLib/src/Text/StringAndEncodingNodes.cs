/*
 * Four text nodes convert between strings and bytes: two use a chosen text encoding and two use
 * base64. Each Work reads the source token from the TokenSet. It then writes the converted value
 * to the output port with the set's minimum token state, stream and index, or marks the output as
 * not set when the source value is null (or, for base64 decoding, not valid base64). The encode
 * and decode nodes share GetEncoder, which turns a StringEncoding value plus a codepage number
 * into an Encoding. Their optional encoding and codepage ports are seeded in OnInitPortDefaults
 * with CodePage mode and the codepage of Encoding.Default.
 */
#region

using System;
using System.Text;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

#endregion

namespace SoltaNor.Lib.Text
{
    /// <summary>
    /// Enum for string encoding modes.
    /// </summary>
    public enum StringEncoding
    {
        CodePage,
        ASCII,
        UTF8,
        UTF7,
        UTF32,
        Unicode,
        BigEndianUnicode
    }

    /// <summary>
    /// Node that encodes a string as byte array using a certain encoding.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringEncode : VisualNode
    {
        private readonly InPort srcIP;
        private readonly InPort encodingIP;
        private readonly InPort codepageIP;
        private readonly OutPort resOP;
        /// <summary>
        /// Together with DEF_CODEPAGE this makes an unconnected node use the codepage of
        /// Encoding.Default.
        /// </summary>
        private const StringEncoding DEF_ENCODING = StringEncoding.CodePage;
        private static readonly int DEF_CODEPAGE = Encoding.Default.CodePage;

        public NStringEncode() : base(true, false)
        {
            srcIP = new InPort(this, "string", typeof(string));
            encodingIP = new InPort(this, "encoding", typeof(StringEncoding)) {IsMandatory = false};
            codepageIP = new InPort(this, "codepage", typeof(int)) {IsMandatory = false};
            resOP = new OutPort(this, "bytes", typeof(byte[]));
            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        /// Puts valid tokens on the optional encoding and codepage ports so that they carry a value
        /// even when nothing is connected to them.
        /// </summary>
        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            encodingIP.UpdateToken(new Token(DEF_ENCODING, TokenState.Valid));
            codepageIP.UpdateToken(new Token(DEF_CODEPAGE, TokenState.Valid));
        }

        public override void Work(TokenSet ts)
        {
            // The codepage port is left out of the min/max calculation, and the result written
            // below is stamped with ts.MinTokenState.
            ts.ExcludeFromMinMaxCalculation(codepageIP.Name);
            var srcToken = ts[srcIP];
            var text = srcToken.GetValue<string>(null);
            var codepageToken = ts[codepageIP];
            var codepage = codepageToken.GetValue(DEF_CODEPAGE);
            var encodingToken = ts[encodingIP];
            var encoding = encodingToken.GetValue(DEF_ENCODING);
            // The encoder is chosen before the null check. The codepage value matters only in
            // CodePage mode, and every other mode ignores it.
            var encoder = GetEncoder(encoding, codepage);
            if (text != null)
                resOP.UpdateToken(encoder.GetBytes(text), ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }

        /// <summary>
        /// Maps each named StringEncoding to the matching static Encoding. Only CodePage uses the
        /// codepage argument, through Encoding.GetEncoding, which throws for a codepage number the
        /// platform does not support. A value outside the enum reaches the default branch and
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static Encoding GetEncoder(StringEncoding encoding, int codepage)
        {
            switch (encoding)
            {
                case StringEncoding.ASCII:
                    return Encoding.ASCII;
                case StringEncoding.UTF8:
                    return Encoding.UTF8;
                case StringEncoding.UTF7:
                    return Encoding.UTF7;
                case StringEncoding.UTF32:
                    return Encoding.UTF32;
                case StringEncoding.Unicode:
                    return Encoding.Unicode;
                case StringEncoding.BigEndianUnicode:
                    return Encoding.BigEndianUnicode;
                case StringEncoding.CodePage:
                    return Encoding.GetEncoding(codepage);
                default:
                    throw new ArgumentOutOfRangeException("encoding");
            }
        }
    }

    /// <summary>
    /// Node that decodes a byte array as a string using a certain encoding.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringDecode : VisualNode
    {
        private readonly InPort srcIP;
        private readonly InPort encodingIP;
        private readonly InPort codepageIP;
        private readonly OutPort resOP;
        private const StringEncoding DEF_ENCODING = StringEncoding.CodePage;
        private static readonly int DEF_CODEPAGE = Encoding.Default.CodePage;

        public NStringDecode() : base(true, false)
        {
            srcIP = new InPort(this, "bytes", typeof(byte[]));
            encodingIP = new InPort(this, "encoding", typeof(StringEncoding)) {IsMandatory = false};
            codepageIP = new InPort(this, "codepage", typeof(int)) {IsMandatory = false};
            resOP = new OutPort(this, "string", typeof(string));
            AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            encodingIP.UpdateToken(new Token(DEF_ENCODING, TokenState.Valid));
            codepageIP.UpdateToken(new Token(DEF_CODEPAGE, TokenState.Valid));
        }

        public override void Work(TokenSet ts)
        {
            ts.ExcludeFromMinMaxCalculation(codepageIP.Name);
            var srcToken = ts[srcIP];
            var data = srcToken.GetValue<byte[]>(null);
            var codepageToken = ts[codepageIP];
            var codepage = codepageToken.GetValue(DEF_CODEPAGE);
            var encodingToken = ts[encodingIP];
            var encoding = encodingToken.GetValue(DEF_ENCODING);
            // Uses the same lookup as NStringEncode, so both nodes accept the same encoding and
            // codepage choices. Bytes only round-trip to the same text when both nodes use the
            // same choice.
            var encoder = NStringEncode.GetEncoder(encoding, codepage);
            if (data != null)
                resOP.UpdateToken(encoder.GetString(data), ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }

    /// <summary>
    /// Node that encodes a byte array as base64 string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NEncodeToBase64 : VisualNode
    {
        private readonly InPort srcIP;
        private readonly OutPort resOP;

        public NEncodeToBase64() : base(true, false)
        {
            srcIP = new InPort(this, "data", typeof(byte[]));
            resOP = new OutPort(this, "string", typeof(string));
        }

        public override void Work(TokenSet ts)
        {
            var srcToken = ts[srcIP];
            var data = srcToken.GetValue<byte[]>(null);
            // Every 3 input bytes become 4 characters, padded with '=' at the end, so 5 bytes give
            // 8 characters.
            if (data != null)
                resOP.UpdateToken(Convert.ToBase64String(data), ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }

    /// <summary>
    /// Node that decodes a byte array from a base64 encoded string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NDecodeFromBase64 : VisualNode
    {
        private readonly InPort srcIP;
        private readonly OutPort resOP;

        public NDecodeFromBase64() : base(true, false)
        {
            srcIP = new InPort(this, "string", typeof(string));
            resOP = new OutPort(this, "data", typeof(byte[]));
        }

        public override void Work(TokenSet ts)
        {
            var srcToken = ts[srcIP];
            var text = srcToken.GetValue<string>(null);
            byte[] data = null;
            if (text != null)
            {
                // Text that is not valid base64 makes FromBase64String throw FormatException. The
                // exception is swallowed, so data stays null and the output is marked not set
                // instead of the node failing.
                try
                {
                    data = Convert.FromBase64String(text);
                }
                catch (FormatException)
                {
                }
            }
            if (data != null)
                resOP.UpdateToken(data, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
