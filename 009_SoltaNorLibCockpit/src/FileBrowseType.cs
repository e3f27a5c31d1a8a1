namespace SoltaNor.Lib.Cockpit {
    /// <summary>
    /// Whether the file control's dialog opens an existing file or names one to save.
    /// </summary>
    public enum FileBrowseType {
        Open,
        Save
    }
}
