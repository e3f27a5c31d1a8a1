/*
 * Distinguishes created from destroyed connections, as passed to IGraph.OnConnectionAffected.
 */
namespace SoltaNor.Core {
    public enum ConnectionEventTyp {
        Created,
        Destroyed
    }
}
