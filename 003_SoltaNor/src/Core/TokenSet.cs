using System;
using System.Collections.Generic;
using System.Collections;
using SoltaNor.Model;

namespace SoltaNor.Core
{
    /// <summary>
    /// Eine Menge von Token, deren Schlüssel der Name des <see cref="Port"/> ist.
    /// </summary>
    public class TokenSet : IDictionary<string, Token>, ICollection<KeyValuePair<string, Token>>
    {
        /// <summary>
        /// Tokens keyed by port name. minTS and maxTS start at the identities for min and max, so
        /// an empty set reports MinTokenState Valid and MaxTokenState NotSet.
        /// </summary>
        private readonly Dictionary<string, Token> dict;
        private TokenState minTS = TokenState.Valid;
        private TokenState maxTS = TokenState.NotSet;
        private long lastIndex = 0;
        private Stream lastStream = null;
        /// <summary>
        /// Readonly, so only constructors set it. Add and the indexer never change it.
        /// </summary>
        private readonly bool hasNewTokens = false;
        private List<String> minMaxExcludedPorts = null;

        /// <summary>
        /// Erstellt ein neues TokenSet.
        /// </summary>
        public TokenSet()
        {
            dict = new Dictionary<string, Token>();
            // A set built by hand always reports HasNewToken true.
            hasNewTokens = true;
        }

        /// <summary>
        /// Erstellt ein neues TokenSet.
        /// </summary>
        /// <param name="capacity">Startgröße des zugrunde liegenden Dictionary-Objekts.</param>
        public TokenSet(int capacity)
        {
            dict = new Dictionary<string, Token>(capacity);
            hasNewTokens = true;
        }

        /// <summary>
        /// Erstellt ein neues TokenSet mit Werten aus dem InPorts der Node
        /// </summary>
        /// <param name="node">Node, deren InPorts ausgelesen werden</param>
        public TokenSet(INode node)
        {
            dict = new Dictionary<string, Token>();
            foreach (InPort ip in node.GetChildrenByType<InPort>())
            {
                Token t = ip.CurrentToken;
                // Duplicate port names make Dictionary.Add throw ArgumentException. noteStream is
                // true, so the last port whose token has a stream sets IndexOfSet and StreamOfSet.
                this.Add(ip.Name, t, true);
                if (t.State < minTS) { minTS = t.State; }
                if (t.State > maxTS) { maxTS = t.State; }
                if (ip.IsCurrentTokenNew)
                {
                    hasNewTokens = true;
                }
            }
        }

        /// <summary>
        /// Erstellt ein neues TokenSet mit Werten aus dem InPorts der Node
        /// </summary>
        /// <param name="node">Node, deren InPorts ausgelesen werden</param>
        /// <param name="excludeInPorts">String-Array mit Namen der InPorts, die nicht zum TokenSet hinzugefügt werden sollen</param>
        public TokenSet(INode node, params string[] excludeInPorts)
        {
            dict = new Dictionary<string, Token>();
            foreach (InPort ip in node.GetChildrenByType<InPort>())
            {
                bool found = false;
                foreach (string ep in excludeInPorts)
                {
                    // Excluded ports are matched by exact, case-sensitive name.
                    if (ep == ip.Name)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    continue;
                }
                Token t = ip.CurrentToken;
                this.Add(ip.Name, t, true);
                if (t.State < minTS) { minTS = t.State; }
                if (t.State > maxTS) { maxTS = t.State; }
                if (ip.IsCurrentTokenNew)
                {
                    hasNewTokens = true;
                }
            }
        }

        /// <summary>
        /// Definiert, dass bestimmte Ports von der Min- und Max-Berechnung ausgenommen werden sollen.
        /// </summary>
        /// <param name="portNames">Namen der Ports, die von der Berechnung ausgenommen werden sollen</param>
        public void ExcludeFromMinMaxCalculation(params string[] portNames)
        {
            // Exclusions accumulate across calls and duplicates do no harm. They also apply to
            // every later Add.
            if (this.minMaxExcludedPorts == null)
            {
                this.minMaxExcludedPorts = new List<String>();
            }
            this.minMaxExcludedPorts.AddRange(portNames);
            RecalcMinAndMaxTokenStates();
        }

        /// <summary>
        /// Gibt den kleinsten Wert des TokenState wieder, welcher von der Knotenfunktion verwendet werden kann.
        /// </summary>
        public TokenState MinTokenState { get { return minTS; } }

        /// <summary>
        /// Gibt den größten Wert des TokenState wieder, welcher von der Knotenfunktion verwendet werden kann.
        /// </summary>
        public TokenState MaxTokenState { get { return maxTS; } }

        /// <summary>
        /// Gibt den Wert des Index wieder, des von der Instanz referenzierten Streams.
        /// </summary>
        public long IndexOfSet { get { return lastIndex; } }

        /// <summary>
        /// Gibt die Instanz des von der Instanz referenzierten Streams.
        /// </summary>
        public Stream StreamOfSet { get { return lastStream; } }

        /// <summary>
        /// Resets to the identities and rescans every entry, so a set emptied by Clear or Remove
        /// reports Valid/NotSet again. IndexOfSet and StreamOfSet are left untouched.
        /// </summary>
        private void RecalcMinAndMaxTokenStates()
        {
            minTS = TokenState.Valid;
            maxTS = TokenState.NotSet;
            foreach (KeyValuePair<string, Token> keyValuePair in dict)
            {
                bool found = false;
                if (minMaxExcludedPorts != null)
                {
                    string key = keyValuePair.Key;
                    foreach (string exclPort in minMaxExcludedPorts)
                    {
                        if (exclPort == key)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    TokenState ts = keyValuePair.Value.State;
                    if (ts < minTS) { minTS = ts; }
                    if (ts > maxTS) { maxTS = ts; }
                }
            }
        }

        /// <summary>
        /// Gibt wieder, ob eine der aktuellen Tokens neu ist.
        /// </summary>
        public bool HasNewToken { get { return hasNewTokens; } }

        /// <summary>
        /// Gibt den Token des angegebenen Ports wieder.
        /// </summary>
        /// <param name="port">Der Port.</param>
        /// <returns>Token</returns>
        public Token this[Port port] { get { return dict[port.Name]; } }

        #region IDictionary<string,Token> Members

        /// <summary>
        /// Fügt ein Element mit dem angegebenen Schlüssel und Wert in <see cref="Dictionary"/> ein.
        /// </summary>
        /// <param name="portId">Schlüssel des hinzuzufügenden Elements.</param>
        /// <param name="token">Wert des hinzuzufügenden Elements.</param>
        /// <exception cref="ArgumentException">Das <see cref="Dictionary"/> enthält bereits einen Schlüssel.</exception>
        public void Add(string portId, Token token)
        {
            Add(portId, token, true);
        }

        /// <summary>
        /// Fügt ein Element mit dem angegebenen Schlüssel und Wert in <see cref="Dictionary"/> ein.
        /// </summary>
        /// <param name="portId">Schlüssel des hinzuzufügenden Elements.</param>
        /// <param name="noteStream"><c>True</c>, wenn der Stream mit dem Index im <see cref="TokenSet"/>
        ///     vermerkt werden soll.</param>
        /// <param name="token">Wert des hinzuzufügenden Elements.</param>
        /// <exception cref="ArgumentException">Das <see cref="Dictionary"/> enthält bereits einen Schlüssel.</exception>
        public void Add(string portId, Token token, bool noteStream)
        {
            // Dictionary.Add throws on a duplicate key before any field below changes, so a failed
            // Add leaves the set as it was.
            dict.Add(portId, token);
            // Tokens without a stream never overwrite the noted stream. For example, adding (s1,
            // 4) and then a token with no stream still leaves IndexOfSet 4.
            if (noteStream && token.Stream != null)
            {
                lastIndex = token.Index;
                lastStream = token.Stream;
            }
            bool found = false;
            if (minMaxExcludedPorts != null)
            {
                foreach (string exclPort in minMaxExcludedPorts)
                {
                    if (exclPort == portId)
                    {
                        found = true;
                        break;
                    }
                }
            }
            // An excluded port is stored, but its state is ignored by MinTokenState and
            // MaxTokenState.
            if (!found)
            {
                if (token.State < minTS) { minTS = token.State; }
                if (token.State > maxTS) { maxTS = token.State; }
            }
        }

        /// <summary>
        /// Überprüft das <see cref="TokenSet"/>, ob dieser einen Token für einen bestimmten Port enthält.
        /// </summary>
        /// <param name="portId">Schlüssel des Ports.</param>
        /// <returns><c>True</c>, wenn er vorhanden ist, sonst <c>false</c>.</returns>
        public bool ContainsKey(string portId)
        {
            return dict.ContainsKey(portId);
        }

        /// <summary>
        /// Fragt die Schlüsssel ab.
        /// </summary>
        public ICollection<string> Keys { get { return dict.Keys; } }
       
        /// <summary>
        /// Löscht den Token des Ports
        /// </summary>
        /// <param name="portId">Schlüssel des Ports, der entfernt werden soll</param>
        /// <returns><c>True</c>, wenn der Schlüssel des Ports gefunden wurde, sonst <c>False</c>.</returns>
        public bool Remove(string portId)
        {
            bool retVal = dict.Remove(portId);
            RecalcMinAndMaxTokenStates();
            return retVal;
        }

        /// <summary>
        /// Liest einen Token aus
        /// </summary>
        /// <param name="portId">Schlüssel des Tokens</param>
        /// <param name="value">Der Token in der Referenz</param>
        /// <returns><c>True</c>, wenn er den Port auslesen konnte, sonst <c>False</c></returns>
        public bool TryGetValue(string portId, out Token value)
        {
            return dict.TryGetValue(portId, out value);
        }

        /// <summary>
        /// Fragt die Tokens ab.
        /// </summary>
        public ICollection<Token> Values { get { return dict.Values; } }

        /// <summary>
        /// Gibt den Token der angegebenen Port-ID wieder oder legt ihn fest.
        /// </summary>
        /// <param name="portId">Schlüssel des Ports.</param>
        /// <returns>Wert</returns>
        public Token this[string portId]
        {
            get
            {
                return dict[portId];
            }
            set
            {
                // Replaces the token without updating IndexOfSet or StreamOfSet.
                dict[portId] = value;
                RecalcMinAndMaxTokenStates();
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string,Token>> Members

        /// <summary>
        /// Fügt dem Systemlexikon einen Wert hinzu.
        /// </summary>
        /// <param name="item">Das Objekt, das zum Systemlexikon hinzugefügt werden soll.</param>
        /// <exception cref="ArgumentNullException">Der Schlüssel von <paramref name="item"/> ist mit null besetzt.</exception>
        public void Add(KeyValuePair<string, Token> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Löscht den Systemlexikoninhalt.
        /// </summary>
        public void Clear()
        {
            dict.Clear();
            RecalcMinAndMaxTokenStates();
        }

        /// <summary>
        /// Überprüft das <see cref="TokenSet"/>-Objekt, ob die Ports einen bestimmten Wert enthalten.
        /// </summary>
        /// <param name="item">Das Objekt, das in <see cref="TokenSet"/> gesucht werden soll.</param>
        /// <returns><c>True</c>, wenn sich <paramref name="item"/> im <see cref="TokenSet"/>-Objekt befindet, andernfalls <c>false</c>.</returns>
        /// <seealso cref="Add(KeyValuePair&lt;string,Token&gt;)"/>
        /// <seealso cref="ContainsKey(string)" />
        public bool Contains(KeyValuePair<string, Token> item)
        {
            // The token is compared with Token's ==, so stream, index, state and value must all
            // match.
            return dict.ContainsKey(item.Key) && dict[item.Key] == item.Value;
        }

        /// <summary>
        /// Kopiert die Ports eines <see cref="TokenSet"/>-Objekts in ein eindimensional Array, beginnend bei dem angegebenen Array-Index.
        /// </summary>
        /// <param name="array">Ein eindimensionales <see cref="Array"/>-Objekt, das die kopierten Elemente empfängt.</param>
        /// <param name="arrayIndex">Der nullbasierte Index in der Reihenfolge des <paramref name="array"/>-Parameters, an dem das Kopieren beginnt.</param>
        /// <exception cref="ArgumentNullException">Der <paramref name="array"/>-Parameter ist auf null gesetzt.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Der <paramref name="arrayIndex"/>-Parameter ist weniger als 0.</exception>
        /// <exception cref="ArgumentException">Das TokenSet-Objekt enthält mehr Elemente als die im <paramref name="array"/>-Parameter verfügbare Anzahl der von Stellen von dem von <paramref name="arrayIndex"/> angegebenen Index ausgehend.</exception>
        /// <exception cref="ArithmeticException">Der <paramref name="array"/>-Parameter ist mehrdimensional.</exception>
        public void CopyTo(KeyValuePair<string, Token>[] array, int arrayIndex)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException("arrayIndex");
            if (array.Rank != 1)
                throw new ArithmeticException("array ist nicht eindimensional.");
            // Counts free slots from arrayIndex. For example, 3 entries, a length of 5 and
            // arrayIndex 3 leave 2 slots, so the call throws.
            if (dict.Count > array.Length - arrayIndex)
                throw new ArgumentException("Die Größe von array passt nicht zur Größe des TokenSets.");
            int index = arrayIndex;
            foreach (KeyValuePair<string, Token> kvp in dict)
            {
                array[index++] = kvp;
            }
        }

        /// <summary>
        /// Gibt die Anzahl der Container im <see cref="TokenSet"/>-Objekt wieder.
        /// </summary>
        public int Count { get { return dict.Count; } }

        /// <summary>
        /// Gibt immer <c>false</c> zurück.
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Entfernt ein spezifisches Objekt aus dem <see cref="TokenSet"/>-Objekt.
        /// </summary>
        /// <param name="item">Der aus dem TokenSet-Objekt zu entfernende Schlüssel.</param>
        public bool Remove(KeyValuePair<string, Token> item)
        {
            // Removes by key alone; item.Value is not compared.
            bool retVal = dict.Remove(item.Key);
            RecalcMinAndMaxTokenStates();
            return retVal;
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,Token>> Members

        /// <summary>
        /// Gibt einen Enumerator wieder, der das <see cref="TokenSet"/> durchläuft.
        /// </summary>
        /// <returns>
        /// Ein <see cref="TokenSet"/>-Enumerator, der das <see cref="TokenSet"/>-Objekt durchlaufen kann.
        /// </returns>
        public IEnumerator<KeyValuePair<string, Token>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gibt einen Enumerator wieder, der das <see cref="TokenSet"/> durchläuft.
        /// </summary>
        /// <returns>
        /// Ein <see cref="TokenSet"/>-Enumerator, der das <see cref="TokenSet"/>-Objekt durchlaufen kann.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Prüft, dass <see cref="TokenState">minimale</see> Zustand aller InPorts,
        /// außer einer vorgegebenen Ausnahmemenge.
        /// </summary>
        /// <param name="node">Die zu prüfende Node.</param>
        /// <param name="excludes">Auszunehmende Ports.</param>
        public static TokenState MinInPortTokenState(INode node, params InPort[] excludes)
        {
            // Valid is returned when there are no ports or all of them are excluded.
            TokenState retVal = TokenState.Valid;
            foreach (InPort ip in node.GetChildrenByType<InPort>())
            {
                // Array.IndexOf matches excluded ports with Equals.
                if (Array.IndexOf(excludes, ip) > -1)
                {
                    continue;
                }
                TokenState ts = ip.CurrentTokenState;
                if (ts < retVal)
                {
                    retVal = ts;
                }
                if (retVal == TokenState.NotSet)
                {
                    // NotSet is treated as the lowest state, so further ports cannot lower the
                    // result.
                    break;
                }
            }
            return retVal;
        }
    }
}
