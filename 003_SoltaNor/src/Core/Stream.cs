using System;
using SoltaNor.Core;

namespace SoltaNor.Core {

  /// <summary>
  /// Stellt einen Stream (einen Strom von Datenwerten wie z.B. Audio- oder Videodaten) dar.
  /// </summary>
  /// 
  public class Stream {
    /// <summary>
    /// Initialisiert einen Stream mit benutzerdefinierten Namen.
    /// </summary>
    /// <param name="source">Der erzeugende Knoten.</param>
    /// <param name="name">Der Name des Streams.
    /// </param>
    public Stream (INode source, string name) {
      this.source = source;
      this.name = name;
      this.ended = false;
      // -1 means no sample yet. The first NotifyNextSample makes it 0.
      this.lastIndex = -1;
    }

    /// <summary>
    /// Initialisiert einen Stream mit zufallsgenerierten Namen.
    /// </summary>
    /// <param name="source">Der erzeugende Knoten.</param>
    public Stream (INode source) : this (source, BuildNewStreamId(source)) {
    }


    /// <summary>
    /// Ruft den Produzenten dieses Streams ab.
    /// </summary>
    public INode Source {
      get { return source; }
    }


    /// <summary>
    /// Ruft den Namen des Streams ab.
    /// </summary>
    public String Name {
      get { return name; }
    }


    /// <summary>
    /// Gibt den Index des zuletzt erzeugten Samples zurück.
    /// </summary>
    public long LastPublishedIndex {
      get { return lastIndex; }
    }


    /// <summary>
    /// Gibt an, dass der Stream beendet wurde (Und keine Samples
    /// mehr folgen).
    /// </summary>
    public bool IsEnded {
      get { return ended; }
    }


    /// <summary>
    /// Meldet den versenden eines neuen Samples.
    /// </summary>
    public void NotifyNextSample () {
      // Each call advances the index by one. Calls made after the stream has ended are not
      // checked.
      lastIndex++;
    }


    /// <summary>
    /// Meldet dass das Ende des Streams erreicht ist.
    /// </summary>
    public void NotifyEndOfStream () {
      ended = true;
    }


    /// <summary>
    /// Gibt ein string-Representation des Streams zurück.
    /// </summary>
    /// <returns>Die String-Representation.
    /// </returns>
    public override string ToString () {
      return "Stream[" + name + "]";
    }


    /// <summary>
    /// Erstellt ID für Streams.
    /// </summary>
    /// <param name="source">Producer des Streams</param>
    /// <returns>Die Stream-Id</returns>
    public static string BuildNewStreamId (INode source) {
      // Names are random numbers from 1 to 99998, padded to five digits, for example "00042". They
      // are not unique, and source is not used.
      return rand.Next(1, 99999).ToString("00000");
    }


    private readonly INode source;
    private readonly String name;
    private long lastIndex = -1;
    private bool ended;
    /// <summary>
    /// The Random instance is shared and not synchronised.
    /// </summary>
    private static readonly Random rand = new Random();
  }
}
