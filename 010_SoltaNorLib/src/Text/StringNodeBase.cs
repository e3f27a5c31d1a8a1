/*
 * A base node maps one string input to one string output, and concrete nodes lower-case,
 * upper-case, reverse, trim, cut, replace in and match within that string. StringNodeBase.Work
 * checks that the source token has a positive state and holds a string, then calls the subclass's
 * Process with the whole TokenSet so that it can read its extra ports; otherwise it marks the
 * result not set. The nodes with extra ports add them in their constructors, seed defaults in
 * OnInitPortDefaults, and exclude some ports from the min/max calculation in a Work override
 * before delegating to the base. They also list their ports through GetInPortOrder to place them
 * on the left edge. The replace and match nodes keep their last built Regex between calls.
 */
#region

using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

#endregion

namespace SoltaNor.Lib.Text
{
    /// <summary>
    /// Base class for string processing nodes.
    /// </summary>
    /// <remarks>This node implements the provided string processing method. The string input is named 
    /// "source" and the result is output is named "result".</remarks>
    public abstract class StringNodeBase : VisualNode
    {
        protected InPort srcIP;
        protected OutPort resOP;

        public StringNodeBase()
            : base(true, false)
        {
            srcIP = new InPort(this, "source", typeof(string));
            resOP = new OutPort(this, "result", typeof(string));
            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        /// The default returns no ports, so nodes that do not override this attach no
        /// PortVisualization. Overrides return ports in the order they should appear.
        /// </summary>
        protected virtual InPort[] GetInPortOrder()
        {
            return new InPort[0];
        }

        /// <summary>
        /// Each listed port gets a left-side visualization numbered 100 plus its position, so
        /// NStringTrim's source, mode and chars ports get 100, 101 and 102. Ports left out of the
        /// list, such as NStringReplace's count and startAt, get none here.
        /// </summary>
        protected override void InitVisualization(NodeVisualization nVis)
        {
            var inPorts = GetInPortOrder();
            for (int i = 0; i < inPorts.Length; i++)
            {
                var inPort = inPorts[i];
                inPort.AttachExtension(new PortVisualization(PortOrientation.LEFT, 100 + i));
            }
        }

        /// <summary>
        /// Receives the source text and the TokenSet, so that overrides can read their own extra
        /// ports from it.
        /// </summary>
        protected abstract string Process(string text, TokenSet ts);

        public override void Work(TokenSet ts)
        {
            var srcToken = ts[srcIP];
            // The type test also rejects null, so Process is never called with null text.
            if (srcToken.State > 0 && srcToken.Value is string)
            {
                var source = (string) srcToken.Value;
                resOP.UpdateToken(Process(source, ts), ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
                resOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }

    /// <summary>
    /// Node implementation providing a string as all lower-case string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringToLower : StringNodeBase 
    {
        protected override string Process(string text, TokenSet ts)
        {
            // Uses invariant-culture casing rules, so the result does not depend on the current
            // culture.
            return text.ToLowerInvariant();
        }
    }

    /// <summary>
    /// Node implementation providing a string as all upper-case string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringToUpper : StringNodeBase 
    {
        protected override string Process(string text, TokenSet ts)
        {
            return text.ToUpperInvariant();
        }
    }

    /// <summary>
    /// Node implementation providing a string as mirrored string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringReverse : StringNodeBase 
    {
        protected override string Process(string text, TokenSet ts)
        {
            // Reverses the char values one by one, so "abc" becomes "cba".
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }

    /// <summary>
    /// Node implementation providing a trimmed string.
    /// </summary>
    [ResourceNodeInfo("Text")]
	public class NStringTrim : StringNodeBase 
	{
        private readonly InPort modeIP;
        private readonly InPort charsIP;
        private const StringTrimMode DEF_MODE = StringTrimMode.Both;

        public NStringTrim()
        {
            modeIP = new InPort(this, "mode", typeof(StringTrimMode)) {IsMandatory = false};
            charsIP = new InPort(this, "chars", typeof(string)) {IsMandatory = false};
        }

        protected override InPort[] GetInPortOrder()
        {
            return new[] {srcIP, modeIP, charsIP};
        }

        public override void Work(TokenSet ts)
        {
            // The chars port is optional and is kept out of the min/max calculation before the
            // base checks the source.
            ts.ExcludeFromMinMaxCalculation(charsIP.Name);
            base.Work(ts);
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            modeIP.UpdateToken(new Token(DEF_MODE, TokenState.Valid));
        }

	    protected override string Process(string text, TokenSet ts)
	    {
            var modeToken = ts[modeIP];
            var trimMode = modeToken.GetValue(DEF_MODE);

            var charsToken = ts[charsIP];
            // A missing chars value becomes an empty array, and the Trim methods then strip white
            // space instead. For example, "  ab  " gives "ab" in Both mode, while chars "x" in
            // Start mode turn "xxabx" into "abx".
            var charString = charsToken.GetValue<string>(null) ?? String.Empty;
            var trimChars = charString.ToCharArray();

            switch (trimMode)
            {
                case StringTrimMode.Start:
                    return text.TrimStart(trimChars);
                case StringTrimMode.End:
                    return text.TrimEnd(trimChars);
                case StringTrimMode.Both:
                    return text.Trim(trimChars);
                default:
                    // Reached only by a mode value outside the three named members.
                    throw new ArgumentOutOfRangeException();
            }
	    }
	}

    /// <summary>
    /// Node implementation providing a the substring of a string.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringSubstring : StringNodeBase 
    {
        private readonly InPort startIP;
        private readonly InPort lengthIP;
        private const int DEF_START = 0;

        public NStringSubstring()
        {
            // The start port is mandatory, but OnInitPortDefaults seeds it with DEF_START, which
            // is 0.
            startIP = new InPort(this, "start", typeof(int));
            lengthIP = new InPort(this, "length", typeof(int)) {IsMandatory = false};
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            startIP.UpdateToken(new Token(DEF_START, TokenState.Valid));
        }

        protected override InPort[] GetInPortOrder()
        {
            return new[] { srcIP, startIP, lengthIP };
        }

	    public override void Work(TokenSet ts)
	    {
            ts.ExcludeFromMinMaxCalculation(lengthIP.Name);
            base.Work(ts);
	    }

	    protected override string Process(string text, TokenSet ts)
	    {
            var sToken = ts[startIP];
            var s = sToken.GetValue(DEF_START);
            var lToken = ts[lengthIP];
            // A length of -1 means no length was given. For "abcdef", start 2 gives "cdef", and
            // start 2 with length 3 gives "cde". A start past the text, or a start plus length
            // past its end, makes Substring throw ArgumentOutOfRangeException.
            var l = lToken.GetValue(-1);
            return l < 0 ? text.Substring(s) : text.Substring(s, l);
	    }
	}

    /// <summary>
    /// Node implementation providing a the string with replaced substrings.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringReplace : StringNodeBase 
    {
        private readonly InPort needleIP;
        private readonly InPort replaceIP;
        private readonly InPort regexModeIP;
        private readonly InPort countIP;
        private readonly InPort startAtIP;
        private const bool DEF_REGEX = false;
        private string lastExpr;
        private System.Text.RegularExpressions.Regex regex;

        public NStringReplace()
        {
            // Renames the inherited source port, and Work still reads it through srcIP.
            srcIP.Name = "haystack";
            needleIP = new InPort(this, "needle", typeof(string));
            replaceIP = new InPort(this, "replace", typeof(string));
            regexModeIP = new InPort(this, "regex", typeof(bool)) {IsMandatory = false};
            countIP = new InPort(this, "count", typeof(int)) {IsMandatory = false};
            startAtIP = new InPort(this, "startAt", typeof(int)) {IsMandatory = false};
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            regexModeIP.UpdateToken(new Token(DEF_REGEX, TokenState.Valid));
        }

        protected override InPort[] GetInPortOrder()
        {
            return new[] { srcIP, needleIP, replaceIP, regexModeIP };
        }

        public override void Work(TokenSet ts)
        {
            ts.ExcludeFromMinMaxCalculation(countIP.Name, startAtIP.Name);
            base.Work(ts);
        }

	    protected override string Process(string text, TokenSet ts)
	    {
            var nToken = ts[needleIP];
	        var needle = nToken.GetValue<string>(null);
            var rToken = ts[replaceIP];
	        var replace = rToken.GetValue<string>(null);
            // An empty or missing needle, or a missing replacement, returns the text unchanged.
            if (String.IsNullOrEmpty(needle) || replace == null)
                return text;
            var modeToken = ts[regexModeIP];
            var regexMode = modeToken.GetValue(DEF_REGEX);
            var countToken = ts[countIP];
            // Int32.MaxValue means no limit, and a count of zero or less leaves the text
            // unchanged.
            var count = countToken.GetValue(Int32.MaxValue);
            if (count <= 0)
                return text;
            var atToken = ts[startAtIP];
	        var atIndex = atToken.GetValue(0);
	        if (regexMode)
            {
                // The Regex is built once and reused until the needle changes, and lastExpr
                // records the pattern it was built from.
                if (needle != lastExpr)
                    regex = null;
                if (regex == null)
                    regex = new System.Text.RegularExpressions.Regex(needle);
                lastExpr = needle;
	            // Replaces at most count matches, searching from atIndex. With pattern "a+",
	            // replacement "-" and count 1, "baab aab" becomes "b-b aab". The replacement may
	            // use substitutions such as $1.
	            return regex.Replace(text, replace, count, atIndex);
            }
	        // Plain mode replaces every case-sensitive occurrence, so count and startAt are used
	        // only in regex mode.
	        return text.Replace(needle, replace);
	    }
	}

    /// <summary>
    /// Node implementation providing a piece of a string as matched substring.
    /// </summary>
    [ResourceNodeInfo("Text")]
    public class NStringMatch : StringNodeBase 
    {
        private readonly InPort needleIP;
        private readonly InPort regexModeIP;
        private readonly InPort startAtIP;
        private const bool DEF_REGEX = false;
        private string lastExpr;
        private System.Text.RegularExpressions.Regex regex;

        public NStringMatch()
        {
            srcIP.Name = "haystack";
            needleIP = new InPort(this, "needle", typeof(string));
            regexModeIP = new InPort(this, "regex", typeof(bool)) {IsMandatory = false};
            startAtIP = new InPort(this, "startAt", typeof(int)) { IsMandatory = false };
            // Renames the inherited result port, and Work still writes to it through resOP.
            resOP.Name = "match";
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            regexModeIP.UpdateToken(new Token(DEF_REGEX, TokenState.Valid));
        }

        protected override InPort[] GetInPortOrder()
        {
            return new[] {srcIP, needleIP, regexModeIP, startAtIP};
        }

	    public override void Work(TokenSet ts)
	    {
	        ts.ExcludeFromMinMaxCalculation(startAtIP.Name);
	        base.Work(ts);
	    }

	    protected override string Process(string text, TokenSet ts)
	    {
            var nToken = ts[needleIP];
	        var needle = nToken.GetValue<string>(null);
            // An empty or missing needle returns the whole text as the match.
            if (String.IsNullOrEmpty(needle))
                return text;
            var modeToken = ts[regexModeIP];
	        var regexMode = modeToken.GetValue(DEF_REGEX);
            var atToken = ts[startAtIP];
	        var atIndex = atToken.GetValue(0);
            // Outside regex mode the needle is a wildcard pattern. After escaping, ? matches any
            // one character and * matches any run of characters, so "a?c*" becomes "a.c.*" and
            // matches "abcdef" inside "xxabcdef".
            if (!regexMode)
            {
                needle = System.Text.RegularExpressions.Regex.Escape(needle);
                needle = needle.Replace(@"\?", ".");
                needle = needle.Replace(@"\*", ".*");
            }
            // The cache is keyed by the final pattern, so it rebuilds whenever the needle or its
            // wildcard translation changes.
            if (needle != lastExpr)
                regex = null;
            if (regex == null)
                regex = new System.Text.RegularExpressions.Regex(needle);
            lastExpr = needle;
	        // Returns the first match at or after atIndex, and when nothing matches, Value is the
	        // empty string.
	        return regex.Match(text, atIndex).Value;
	    }
	}
}
