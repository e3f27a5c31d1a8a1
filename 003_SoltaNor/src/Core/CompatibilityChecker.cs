using System;

namespace SoltaNor.Core {
    /// <summary>
    /// Checks the for compatibility with the values, that arrive at the port <paramref name="p"/>.
    /// </summary>
    public delegate bool CompatibilityChecker<TPort>(TPort p, out Type typeSelection)
        where TPort : Port;
}
