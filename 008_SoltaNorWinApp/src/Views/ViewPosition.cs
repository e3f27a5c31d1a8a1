namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// Position einer View.
    /// </summary>
    enum ViewPosition
    {
        /// <summary>
        /// Dokument.
        /// </summary>
        Document,
        /// <summary>
        /// Oberhalb der DocumentViews.
        /// </summary>
        Top,
        /// <summary>
        /// Versteckt oben.
        /// </summary>
        TopAutoHide,
        /// <summary>
        /// Rechts von DocumentViews.
        /// </summary>
        Right,
        /// <summary>
        /// Versteckt rechts.
        /// </summary>
        RightAutoHide,
        /// <summary>
        /// Unterhalb von DocumentViews.
        /// </summary>
        Bottom,
        /// <summary>
        /// Versteckt unten.
        /// </summary>
        BottomAutoHide,
        /// <summary>
        /// Links von DocumentViews.
        /// </summary>
        Left,
        /// <summary>
        /// Versteckt Links.
        /// </summary>
        LeftAutoHide,
        /// <summary>
        /// Schwebend.
        /// </summary>
        Floating,
        /// <summary>
        /// Ausgeblendet.
        /// </summary>
        Hidden,
        /// <summary>
        /// Unbekannt.
        /// </summary>
        Unknown
    }
}
