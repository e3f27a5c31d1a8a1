using System;

namespace SoltaNor.Core
{
    using SoltaNor.Model;

    /// <summary>
    /// Stellt einen Token dar, der einen <see cref="Port"/> passiert
    /// </summary>
    [Serializable]
    public struct Token
    {
        /// <summary>
        /// Immutable value type. default(Token) has a null value and stream, and index 0.
        /// </summary>
        private readonly object value;
        private readonly TokenState state;
        private readonly Stream stream;
        private readonly long index;

        #region Construktor

        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="value">Netto-Informationen</param>
        public Token(object value)
        {
            // Constructors without a state argument mark the token Valid. Constructors without a
            // stream leave it null and set index 0.
            this.value = value;
            this.state = TokenState.Valid;
            this.stream = null;
            this.index = 0;
        }

        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="value">Netto-Informationen</param>
        /// <param name="stream">Stream</param>
        /// <param name="index">Index im Stream</param>
        public Token(object value, Stream stream, long index)
        {
            this.value = value;
            this.state = TokenState.Valid;
            this.stream = stream;
            this.index = index;
        }

        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="state">Zustand</param>
        public Token(TokenState state)
        {
            this.value = null;
            this.state = state;
            this.stream = null;
            this.index = 0;
        }

        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="state">Zustand</param>
        /// <param name="stream">Stream</param>
        /// <param name="index">Index im Stream</param>
        public Token(TokenState state, Stream stream, long index)
        {
            this.value = null;
            this.state = state;
            this.stream = stream;
            this.index = index;
        }
        
        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="value">Netto-Informationen</param>
        /// <param name="state">Zustand</param>
        public Token(object value, TokenState state)
        {
            this.value = value;
            this.state = state;
            this.stream = null;
            this.index = 0;
        }

        /// <summary>
        /// Erstellt einen neuen Token mit gewünschtem Dateninhalt
        /// </summary>
        /// <param name="value">Netto-Informationen</param>
        /// <param name="state">Zustand</param>
        /// <param name="stream">Stream</param>
        /// <param name="index">Index im Stream</param>
        public Token(object value, TokenState state, Stream stream, long index)
        {
            this.value = value;
            this.state = state;
            this.stream = stream;
            this.index = index;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Nutzdaten des Tokens
        /// </summary>
        public object Value { get { return value; } }
        
        /// <summary>
        /// Zustand des Tokens
        /// </summary>
        public TokenState State { get { return state; } }

        /// <summary>
        /// Stream-Instanz
        /// </summary>
        public Stream Stream { get { return stream; } }

        /// <summary>
        /// Index im Stream
        /// </summary>
        public long Index { get { return index; } }

        #endregion

        #region converter methods

        public T GetValue<T>()
        {
            return GetValue(default(T));
        }

        public T GetValue<T>(T def)
        {
            // NotSet always yields def, even when a value is present.
            if (this.state == TokenState.NotSet)
            {
                return def;
            }
            // return the default if no value is set
            if (!typeof(T).IsByRef && this.value == null)
            {
                return def;
            }
            // A direct cast. A value of another type throws InvalidCastException; a boxed value
            // type must match T exactly, so a boxed int read as long throws.
            return (T)this.value;
        }

        public T GetValue<T>(T def, bool mustBeValid)
        {
            // With mustBeValid, every state except Valid yields def. Without it, only NotSet
            // yields def.
            if ((mustBeValid&&this.state != TokenState.Valid)||(!mustBeValid&&this.state == TokenState.NotSet))
            {
                return def;
            }
            // return the default if no value is set
            if (!typeof(T).IsByRef && this.value == null)
            {
                return def;
            }
            return (T)this.value;
        }

        #endregion

        #region variable overrides

        /// <summary>
        /// Gibt einen String mit diagnostischen Informationen wieder
        /// </summary>
        /// <returns>Diagnostische Token-Informationen</returns>
        public override string ToString()
        {
            // For example "Token (s1, 4, Valid, 42)". Without a stream the name part is left out,
            // and a null value prints as an empty string.
            return "Token (" + (stream != null ? stream.Name + ", " : "") + index + ", " + Enum.GetName(typeof(TokenState), state) + ", " + Convert.ToString(value) + ")";
        }

        /// <summary>
        /// Prüft auf Gleichheit
        /// </summary>
        /// <param name="obj">Weitere Instanz, die zu vergleichen ist</param>
        /// <returns>True, wenn stream, index, state und value gleich sind</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is Token))
            {
                return false;
            }
            return this == (Token) obj;
        }

        /// <summary>
        /// Gibt den Hash-Code wieder (Hash über stream, index, state und, falls nicht null, value)
        /// </summary>
        /// <returns>Hash-Code</returns>
        public override int GetHashCode()
        {
            // Null parts are skipped and the rest are XOR-combined, so equal tokens hash alike.
            if (stream == null)
            {
                return value == null ? index.GetHashCode() ^ state.GetHashCode() : index.GetHashCode() ^ state.GetHashCode() ^ value.GetHashCode();
            }
            return value == null ? stream.GetHashCode() ^ index.GetHashCode() ^ state.GetHashCode() : stream.GetHashCode() ^ index.GetHashCode() ^ state.GetHashCode() ^ value.GetHashCode();

        }

        public static bool operator ==(Token t1, Token t2)
        {
            // value is compared with object ==, which is reference equality. Two tokens holding
            // separately boxed equal numbers therefore differ.
            return t1.stream == t2.stream && t1.index == t2.index && t1.state == t2.state && t1.value == t2.value;
        }

        public static bool operator !=(Token t1, Token t2)
        {
            // Exact negation of ==.
            return t1.stream != t2.stream || t1.index != t2.index || t1.state != t2.state || t1.value != t2.value;
        }
        #endregion

        /// <summary>
        /// The same state under the remoting name (Valid, Invalid, NotSet).
        /// </summary>
        internal static Remoting.RemoteTokenState ToRemote(TokenState state)
        {
            return (Remoting.RemoteTokenState)Enum.Parse(typeof(Remoting.RemoteTokenState), state.ToString());
        }

        /// <summary>
        /// Gibt den kleineren der übergebenen TokenStates wieder
        /// </summary>
        /// <param name="ts1">Token1</param>
        /// <param name="ts2">Token2</param>
        /// <returns>kleinerer Wert</returns>
        public static TokenState Min(TokenState ts1, TokenState ts2)
        {
            // Compares the underlying integers, so the result follows the numeric order of
            // TokenState.
            return ((int)ts1 < (int)ts2) ? ts1 : ts2;
        }

        /// <summary>
        /// Gibt den größeren der übergebenen TokenStates wieder
        /// </summary>
        /// <param name="ts1">Token1</param>
        /// <param name="ts2">Token2</param>
        /// <returns>größerer Wert</returns>
        public static TokenState Max(TokenState ts1, TokenState ts2)
        {
            return ((int)ts1 > (int)ts2) ? ts1 : ts2;
        }

        /// <summary>
        /// Gibt den kleinsten der übergebenen TokenStates wieder
        /// </summary>
        /// <param name="states">TokenStates</param>
        /// <returns>kleinster Wert</returns>
        public static TokenState MinOfAll(params TokenState[] states)
        {
            // An empty input returns Valid, the same starting value TokenSet uses for its minimum.
            if (states.Length == 0)
            {
                return TokenState.Valid;
            }
            TokenState retVal = states[0];
            for (int i = 1; i < states.Length; i++)
            {
                if ((int)states[i]<(int)retVal)
                {
                    retVal = states[i];
                }
            }
            return retVal;
        }
        /// <summary>
        /// An empty input returns NotSet, the same starting value TokenSet uses for its maximum.
        /// </summary>
        public static TokenState MaxOfAll(params TokenState[] states)
        {
            if (states.Length == 0)
            {
                return TokenState.NotSet;
            }
            TokenState retVal = states[0];
            for (int i = 1; i < states.Length; i++)
            {
                if ((int)states[i] > (int)retVal)
                {
                    retVal = states[i];
                }
            }
            return retVal;
        }

    }
}
