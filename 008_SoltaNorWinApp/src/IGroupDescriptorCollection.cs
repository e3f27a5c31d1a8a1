using System.Collections.Generic;

namespace SoltaNor.WinApp
{
    /// <summary>
    /// Interface für Objekte mit membarer GroupDescriptor Sammlung
    /// </summary>
    public interface IGroupDescriptorCollection
    {
        /// <summary>
        /// Fügt <paramref name="gd"/> der GroupDescriptor Sammlung hinzu.
        /// </summary>
        /// <param name="gd">Der hinzuzufügende GroupDescriptor</param>
        void AddGroupDescriptor(GroupDescriptor gd);

        /// <summary>
        /// Gibt die Gruppen der in dieser Sammlung vorhandene GroupDescriptors zurück
        /// </summary>
        IList<GroupDescriptor> Groups { get; }
    }
}
